/*
 * Quit confirmation: the yes button quits the game, and the Escape key only closes this menu
 * instead of going to the main menu.
 */
using UnityEngine;


public class MenuExit : Menu {
    Vector3 basePos;

    protected override void init()
    {
		attachTapAction (gameObject,"button-yes", onExit);
    }

    void onExit()
    {
        Debug.Log("-- Quit --");
        PUBLIC.QuitGame();
    }

	protected override void onAndroidEscape()
	{
        Close();
	}
}
