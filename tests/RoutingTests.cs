/*
 * Checks how ROOT turns the messages sent up to it into scene loads, and how its setup configures
 * the app. Route is the path most tests share: set the current level, send the message, run one
 * frame, then read the loaded scene's name. The level must be set first because which scene a
 * message reaches depends on it.
 */
using UnityEngine;
using Xunit;

/// <summary>ROOT: its setup and the routing of the messages sent up to it.</summary>
public class RoutingTests : GameScene
{
	/// <summary>Sends the message up to ROOT from the given current level; the scene loaded after the frame.</summary>
	static string Route(string currentLevel, string message)
	{
		// A null level clears the current level instead of being looked up.
		Game.SetCurrLevel(currentLevel == null ? null : LEVELS.GetLevel(currentLevel));
		ObjBase.SendMessageUp(message);
		// The load is read only after a frame has run, so the frame must come after the message.
		Engine.Frame();
		return Application.loadedLevelName;
	}

	[Fact]
	public void OpenGameOpensTheLastFreeLevel()
	{
		Assert.Equal("scene-2A", Route(null, "MESSAGE_OPEN_GAME:scene-2A"));
		Assert.Equal("scene-2A", Game.GetCurrLevel().id);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Each row gives the current level, the message and the scene expected. For example, NEXT_GAME
	/// from scene-12 and OPEN_GAME of an unknown level both end on end, and scene-3 opened from no
	/// level lands on purchase-android.
	/// </summary>
	[Theory]
	[InlineData(null, "MESSAGE_OPEN_GAME:scene-3", "purchase-android")]
	[InlineData(null, "MESSAGE_OPEN_GAME:scene-tetris-5", "scene-tetris-5")]
	[InlineData("scene-1", "MESSAGE_OPEN_GAME:no-such-level", "end")]
	[InlineData("scene-1", "MESSAGE_NEXT_GAME", "scene-1A")]
	[InlineData("scene-2A", "MESSAGE_NEXT_GAME", "purchase-android")]
	[InlineData("scene-12", "MESSAGE_NEXT_GAME", "end")]
	[InlineData("scene-tetris-5", "MESSAGE_NEXT_GAME", "index-tetris")]
	[InlineData("scene-puzzle-2", "MESSAGE_RESTART_GAME", "scene-puzzle-2")]
	[InlineData(null, "MESSAGE_MAIN_MENU", "index")]
	[InlineData("scene-memory-3", "MESSAGE_MAIN_MENU", "index-memory")]
	[InlineData("scene-puzzle-1", "MESSAGE_INDEX_MENU", "index-puzzle")]
	[InlineData("scene-1", "MESSAGE_INDEX_TETRIS", "index-tetris")]
	[InlineData("scene-1", "MESSAGE_INDEX_PUZZLE", "index-puzzle")]
	[InlineData("scene-1", "MESSAGE_INDEX_MEMORY", "index-memory")]
	[InlineData(null, "MESSAGE_BUY_MENU", "purchase-android")]
	[InlineData(null, "MESSAGE_OTHER_APPS", "other-apps")]
	[InlineData(null, "MESSAGE_LOCKED", "purchase-unlock")]
	public void MessageOpensItsScene(string currentLevel, string message, string scene)
	{
		Assert.Equal(scene, Route(currentLevel, message));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PurchaseSceneOnIPhone()
	{
		// Only the platform differs from the scene-3 row above, so the purchase scene's name
		// follows the platform.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Assert.Equal("purchase-ios", Route(null, "MESSAGE_OPEN_GAME:scene-3"));
	}

	[Fact]
	public void UrlIsOpenedOnceAndOtherMessagesReachTheGameButPlay()
	{
		Game.SetCurrLevel(LEVELS.GetLevel("scene-1"));
		GameObject scene = new GameObject("GAME");
		// The object stays inactive until its fields are set, so the Game starts with the messages
		// and flags this test chose.
		scene.SetActive(false);
		Game game = scene.AddComponent<Game>();
		game.interfaceOn = false;
		game.messageToFail = "PLAY";
		game.messageToWin = "DONE";
		scene.SetActive(true);

		ObjBase.SendMessageUp("http://example.org/a");
		ObjBase.SendMessageUp("https://example.org/b");
		// PLAY is the fail message, yet the fails in a row stay 0. DONE, the win message, gives
		// scene-1 one star and loads no scene.
		ObjBase.SendMessageUp("PLAY");
		ObjBase.SendMessageUp("DONE");
		Engine.Frame();

		Assert.Equal(new[] { "http://example.org/a", "https://example.org/b" }, Engine.openedURLs);
		Assert.Equal(0, ACCOUNT.GetFailsInRow("scene-1"));
		Assert.Equal(1, ACCOUNT.GetStars("scene-1"));
		Assert.Equal("", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AwakeSetsUpDarknessLanguageAnalyticsAdsNotificationsAndBilling()
	{
		// English is set first, so the Russian checked below shows that setup replaced it.
		PUBLIC.language = Language.English;
		ObjBase.initROOT();
		Engine.Frame();

		Assert.Equal(cam.transform, PUBLIC.DARKNESS.transform.parent);
		Assert.Equal(1f, PUBLIC.DARKNESS.getAlpha());
		Assert.Equal(Language.Russian, PUBLIC.language);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.NotNull(ObjBase.Root.GetComponent<NotificationsManager>());
		Assert.True(IAB.IsReady());
		foreach (string line in new[] { "FLURRY: session opened", "BANNER: Chartboost created", "BANNER: AdMob created" })
			Assert.Contains(line, Engine.log);
		Assert.Empty(Engine.exceptions);
	}
}
