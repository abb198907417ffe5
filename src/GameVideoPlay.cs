/*
 * Plays a bundled movie full screen when the game starts; Init does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameVideoPlay : Game
{
  protected override void Init()
  {
  }

  protected override void StartGame()
  {
    Debug.Log((object) "play video");
    Handheld.PlayFullScreenMovie("smeshariki-1.mp4");
  }
}
