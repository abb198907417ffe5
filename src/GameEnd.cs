/*
 * End screen: Init wires three named buttons to handlers that each set onKillMessage and close the
 * screen, asking for other apps, a restart or the main menu. Go also starts the sound.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class GameEnd : Game 
{
    public string messageToReplay;
//-------------------------------
	override protected void Init()
    {	
		Menu.attachTapAction(this.gameObject, "button-others", this.onOthers);
		Menu.attachTapAction(this.gameObject, "button-restart", this.onRestart);
		Menu.attachTapAction(this.gameObject, "button-close", this.onMenu);
    }
    //-------------------------------
    public override void Go()
    {
        base.Go();
        SoundStartPlay();
    }
    //-------------------------------
	void openStore()
	{
		Application.OpenURL(ACCOUNT.GetStoreURL());
	}
    //-------------------------------
	void onOthers()
	{
		this.onKillMessage = MESSAGE_OTHER_APPS;
		this.Close();
    }
    //-------------------------------
    void onRestart()
    {
		// Restart opens the first MAIN level by its id.
		this.onKillMessage = "MESSAGE_OPEN_GAME:" + LEVELS.GetLevel(GameType.MAIN, 0).id;
        this.Close();
    }
    //-------------------------------
	void onMenu()
	{
		this.onKillMessage = MESSAGE_MAIN_MENU;
		this.Close();
	}
    //-------------------------------
	override protected void onAndroidEscape()
	{
		onMenu();
	}
}
