/*
 * Runs the app's start-up in Awake and routes string messages to scene changes. MessageManager
 * maps each message to a scene or level. Level ids arrive as "MESSAGE_OPEN_GAME:id", and opening a
 * level requires the full version or a free level, otherwise the purchase scene opens. Other
 * messages are broadcast down the hierarchy as CatchMessage. Update also unloads unused resources
 * at most every five seconds.
 */
using UnityEngine;

public class ROOT : MonoBehaviour 
{
	void Awake()
	{
		UnityEngine.Debug.Log ("------ ROOT.Awake");

		// dark
		PUBLIC.createDarkness ();

		// Full accounts are switched to full before the rest of start-up, and they skip the extra
		// BANNER set-up at the end.
		if (ACCOUNT.GetVersion () == RecordAccount.Version.FULL) 
		{
			PUBLIC.switchToFull ();
		}

		// language
        PUBLIC.language = Language.Russian;

		// Flurry
		FLURRY.open ();

		// ====================== Advertisement ====================
		BANNER.CreateChartBoost ();
		BANNER.RequestRewardedVideo ();

		this.gameObject.AddComponent<NotificationsManager>();

		//Screen should never sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// ================== in-app billing ======================
		IAB.Init ();

		if (ACCOUNT.GetVersion () != RecordAccount.Version.FULL) 
		{
			BANNER.CreateAdMob ();
			BANNER.RequestInterstitial ();
		}
	}

	public void MessageManager(string message)
	{
		string id = null;
		// An https URL is opened here and an http one by the switch's default below; the routing
		// goes on, so the switch still sees the message.
		if (message.Contains ("https://")) 
		{
			goToURL (message);
		}

		if (message.Contains ("MESSAGE_OPEN_GAME")) 
		{
			// The text between the first and second colon is the level id, and the message is
			// reduced to its bare name so the switch matches it.
			string[] ids = message.Split(new char[]{':'});
			id = ids[1];
			message = "MESSAGE_OPEN_GAME";
		}



		switch (message) {

		case "MESSAGE_OPEN_GAME" :
			{
				openGame(id);
				break;
			}
		case "MESSAGE_NEXT_GAME" :
			{
				openGameNext();
				break;
			}
		case "MESSAGE_RESTART_GAME" :
			{
				openGame(Game.GetCurrLevel());
				break;
			}
		case "MESSAGE_MAIN_MENU" :
			{
				OpenIndex();
				break;
			}
		case "MESSAGE_INDEX_MENU" :
			{
				OpenIndex();
				break;
			}
		case "MESSAGE_INDEX_TETRIS" :
			{
				OpenIndex(GameType.TETRIS);
				break;
			}
		case "MESSAGE_INDEX_PUZZLE" :
			{
				OpenIndex(GameType.PUZZLE);
				break;
			}
		case "MESSAGE_INDEX_MEMORY" :
			{
				OpenIndex(GameType.MEMORY);
				break;
			}
		case "MESSAGE_BUY_MENU" :
			{
				openScenePurchase();
				break;
			}
		case "MESSAGE_OTHER_APPS" :
			{
				openScene("other-apps");
				break;
			}
		case "MESSAGE_LOCKED" :
			{
				openScene ("purchase-unlock");
				break;
			}
		default :
			{
				if(message.Contains ("http://"))
				{
					Application.OpenURL (message);
				}else{
					SendMessageDown (message);
				}
				break;
			}
		}
	}

	public void SendMessageDown(string message)
	{
		// PLAY and null are never broadcast; DontRequireReceiver lets objects without CatchMessage
		// ignore the message.
		if(message != null && message != "PLAY")
		{
			BroadcastMessage ("CatchMessage", message, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static void OpenIndex()
	{
		RecordLevel level = Game.GetCurrLevel ();
		// With no current level, the main index is chosen.
		GameType gameType = level != null ? LEVELS.GetGameType (level.id) : GameType.MAIN;
		OpenIndex (gameType);
	}

	private static void OpenIndex(GameType gameType)
	{
		string sceneName = "index";
		// Any other game type, MAIN included, keeps the plain index scene.
		switch (gameType) 
		{
		case GameType.TETRIS:
			{
				sceneName = "index-tetris";
				break;
			}
		case GameType.PUZZLE:
			{
				sceneName = "index-puzzle";
				break;
			}
		case GameType.MEMORY:
			{
				sceneName = "index-memory";
				break;
			}
		}

		PUBLIC.StartScene (sceneName);
	}

	private void openScenePurchase()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			openScene("purchase-ios");
		} else {
			openScene("purchase-android");
		}
	}

	private void openScene(string sceneName)
	{
		PUBLIC.StartScene (sceneName);
	}


	private void openGame(RecordLevel level)
	{
		if (level != null) 
		{
			UnityEngine.Debug.Log("openGame: " + level.id + " isFree=" + LEVELS.IsFreeLevel(level.id));
			// Locked levels send the player to the purchase scene instead of loading the level.
			if(ACCOUNT.IsFull() || LEVELS.IsFreeLevel(level.id))
			{
				Game.SetCurrLevel (level);
				openScene(level.visual);
			}else{
				openScenePurchase();
			}
		} else 
		{
			// A null level, such as one for an unknown id, goes to the end scene for the main game
			// or otherwise to the index for the current level's type.
			GameType type = LEVELS.GetGameType (Game.GetCurrLevel().id);
			if(type==GameType.MAIN)
			{
				openScene ("end");
			}else{
				OpenIndex();
			}
		}
	}

	private void openGame(string level_id)
	{
		openGame (LEVELS.GetLevel (level_id));
	}

	private void openGameNext()
	{
		RecordLevel cur = Game.GetCurrLevel ();
		if (cur != null) 
		{
			RecordLevel next = LEVELS.GetNextLevel(cur.id);
			if(next != null)
			{
				openGame(next);
			}else{
				GameType gametype = LEVELS.GetGameType(cur.id);
				// When there is no next level, the last level of its type leads to the end or
				// index scene, and any earlier position opens the purchase scene.
				if(LEVELS.GetLevelIndex(cur.id) >= LEVELS.GetLevelsCount(gametype)-1)
				{
					if(gametype==GameType.MAIN)
					{
						openScene ("end");
					}else{
						OpenIndex();
					}
				}else{
					openScenePurchase ();
				}
			}
		}
	}

	private void goToURL(string url)
	{
		Application.OpenURL(url);
	}

	private float unloadTime = 0;
	void Update()
	{
		refreshMemory ();
	}

	private void refreshMemory()
	{
		// unloadTime starts at 0, so the first unload happens once more than five seconds of game
		// time have passed.
		float dt = Time.time - unloadTime;
		if (dt > 5.0f) 
		{
			Resources.UnloadUnusedAssets ();
			unloadTime = Time.time;
		}
	}
}
