/*
 * Plays levels end to end through the engine's frames and input. StartLevel taps the intro menu's
 * start button. Messages sent up with ObjBase.SendMessageUp, or the passing of time, then decide a
 * win or a fail, and OpenedMenu waits for the result menu before its buttons are tapped. Results
 * are read back from ACCOUNT, scene loads from Application.loadedLevelName or Engine.SceneLoaded,
 * and side effects from Engine.log. Every test also requires Engine.exceptions to stay empty, so
 * an error thrown in any frame fails it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlowTests : GameScene
{
	/// <summary>
	/// The menu buttons sit under CONTENT in the registered menu prefabs, so they are found by a
	/// deep search rather than among direct children.
	/// </summary>
	static GameObject In(GameObject menu, string name) { return ObjBase.findWithNameDeep(menu, name); }

	[Fact]
	public void WinSavesStarsOpensWinMenuAndNextOpensNextLevel()
	{
		GameObject scene = new GameObject("GAME");
		// The win message is set while the scene is still inactive, so the game has it when it
		// starts.
		StartLevel<Game>("scene-0A", scene, g => g.messageToWin = "DONE");
		// Sent as soon as the intro menu closes, so almost no level time has passed and the win is
		// worth three stars.
		ObjBase.SendMessageUp("DONE");
		GameObject win = OpenedMenu("MENU-WIN");
		Assert.Equal(3, ACCOUNT.GetStars("scene-0A"));
		Tap(In(win, "button-next"));
		// RunUntil gives up after 10 seconds of game time and returns false, which fails the
		// assert instead of hanging.
		Assert.True(RunUntil(() => Application.loadedLevelName == "scene-1", 10));
		Assert.Contains("PlayFullScreenMovie: video-0.mp4", Engine.log);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void LevelOfTheLoadedSceneFailsAtItsCopperTimeAndReplayLoadsItAgain()
	{
		// Kept across the load so Camera.main still exists for Tap after LoadLevel replaces the
		// scene.
		Object.DontDestroyOnLoad(cam);
		Application.LoadLevel("scene-0A");
		Engine.Frame();
		List<string> loaded = new List<string>();
		// Only loads from here on are recorded, so the LoadLevel above is not in the list.
		Engine.SceneLoaded += loaded.Add;
		// No level id is given; the assert below shows the current level then matches the scene
		// loaded above.
		StartLevel<Game>(null, new GameObject("GAME"), g => g.messageToWin = "DONE");
		Assert.Equal("scene-0A", Game.GetCurrLevel().id);

		// At 30.5 s the circle reads 29. At 59 s in total the fail menu is still absent, and
		// OpenedMenu's wait of up to 5 s then reaches the time limit.
		Engine.RunSeconds(30.5f);
		Assert.Equal("29", In(Find("PROGRESS-CIRCLE"), "txt").GetComponent<ObjectText>().TextRus);
		Engine.RunSeconds(28.5f);
		Assert.Null(Find("MENU-FAIL"));
		GameObject fail = OpenedMenu("MENU-FAIL");
		ObjBase.SendMessageUp("DONE"); // the win message after the time ran out is not a win
		Engine.RunSeconds(1.5f);
		Assert.Null(Find("MENU-WIN"));
		Assert.Equal(0, ACCOUNT.GetStars("scene-0A"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-0A"));
		Assert.True(In(fail, "button-replay").activeSelf);

		Tap(In(fail, "button-replay"));
		Assert.True(RunUntil(() => loaded.Count > 0, 10));
		// Exactly one load, and it is the same level, so replay reloads the scene rather than
		// moving on.
		Assert.Equal(new[] { "scene-0A" }, loaded);
		// Unlike next in the first test, replay plays no movie.
		Assert.DoesNotContain("PlayFullScreenMovie: video-0.mp4", Engine.log);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FailMessageSavesAFailAndBlocksALaterWin()
	{
		StartLevel<Game>("scene-1", new GameObject("GAME"), g => { g.messageToWin = "DONE"; g.messageToFail = "LOST"; });
		// The fail message arrives first, so the win sent straight after it must be ignored.
		ObjBase.SendMessageUp("LOST");
		ObjBase.SendMessageUp("DONE");
		GameObject fail = OpenedMenu("MENU-FAIL");
		Engine.RunSeconds(2);
		Assert.Null(Find("MENU-WIN"));
		Assert.Equal(0, ACCOUNT.GetStars("scene-1"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-1"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BackKeyOpensThePauseMenuWhoseMenuButtonAbortsTheLevelForTheIndex()
	{
		StartLevel<Game>("scene-1", new GameObject("GAME"));
		// Escape is held for one frame and then released, like a single press of the back key.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
		GameObject pause = OpenedMenu("MENU-PAUSE");
		Tap(In(pause, "button-menu"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "index", 10));
		Assert.Contains("FLURRY: levelAbort scene-1", Engine.log);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PauseMenuStopsTheClockUntilItCloses()
	{
		StartLevel<Game>("scene-0A", new GameObject("GAME"), g => g.messageToWin = "DONE");
		Engine.RunSeconds(5);
		Tap(Find("button-pause"));
		GameObject pause = OpenedMenu("MENU-PAUSE");
		// Far past the roughly one-minute limit that fails scene-0A in the test above, yet no fail
		// menu opens while paused.
		Engine.RunSeconds(100);
		Assert.Null(Find("MENU-FAIL"));

		Tap(In(pause, "button-close"));
		Assert.True(RunUntil(() => Find("MENU-PAUSE") == null, 5));
		// Closing the menu must bring the pause count back to zero, or the clock would stay
		// stopped.
		Assert.Equal(0, Game.pauseCount);
		Engine.RunSeconds(1);
		ObjBase.SendMessageUp("DONE");
		OpenedMenu("MENU-WIN");
		// Only about 6 s of unpaused time have passed, so the win still earns three stars.
		Assert.Equal(3, ACCOUNT.GetStars("scene-0A"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// On scene-0A, 5 s earns 3 stars, 20 s earns 2 and 45 s earns 1. On scene-1, 100 s earns 1.
	/// The replay button is shown only when fewer than three stars were earned.
	/// </summary>
	[Theory]
	[InlineData("scene-0A", 5, 3)]
	[InlineData("scene-0A", 20, 2)]
	[InlineData("scene-0A", 45, 1)]
	[InlineData("scene-1", 100, 1)]
	public void WinStarsComeFromTheTimeAgainstTheLevelsLimitsAndReplayShowsBelowThree(string level, float seconds, int stars)
	{
		StartLevel<Game>(level, new GameObject("GAME"), g => g.messageToWin = "DONE");
		Engine.RunSeconds(seconds);
		ObjBase.SendMessageUp("DONE");
		GameObject win = OpenedMenu("MENU-WIN");
		Assert.Equal(stars, ACCOUNT.GetStars(level));
		Assert.Equal(stars < 3, In(win, "button-replay").activeSelf);
		Assert.Empty(Engine.exceptions);
	}
}
