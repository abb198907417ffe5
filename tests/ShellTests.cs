/*
 * Drives the title, end and exit screens through taps and the Escape key. Each test checks which
 * level gets loaded, what the log records and that no exception was thrown. ShellScreen builds a
 * GAME object holding the named buttons and adds the screen component with a field set before it
 * wakes. It then runs one second so the screen is up before TapAndLoad or PressBack act on it.
 * Stars put into the account beforehand decide where Start sends the player.
 */
using UnityEngine;
using Xunit;

/// <summary>The shell screens: the title (GameStart), the end screen (GameEnd) and the exit menu (MenuExit).</summary>
public class ShellTests : GameScene
{
	/// <summary>The shell screen's scene: its buttons and the screen without the level interface, faded in.</summary>
	static GameObject ShellScreen<T>(params string[] buttons) where T : Game
	{
		GameObject scene = new GameObject("GAME");
		// Buttons sit 150 apart along x from -300, so three buttons land at -300, -150 and 0, each
		// on its own spot.
		for (int i = 0; i < buttons.Length; i++) Button(scene, buttons[i], -300 + 150 * i, 0);
		// The object is inactive while the component is added, so interfaceOn is false before the
		// component's Awake runs when the object is reactivated.
		scene.SetActive(false);
		scene.AddComponent<T>().interfaceOn = false;
		scene.SetActive(true);
		Engine.RunSeconds(1);
		return scene;
	}

	static string TapAndLoad(GameObject scene, string button)
	{
		Tap(ObjBase.findWithNameDeep(scene, button));
		// Waits up to 5 seconds for any level name. If nothing loaded, the empty name is returned
		// and the caller's Equal fails on it.
		RunUntil(() => Application.loadedLevelName != "", 5);
		return Application.loadedLevelName;
	}

	static void PressBack()
	{
		// Escape is held for a single frame and then released.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
	}

	static void StarFirstMainLevels(int count)
	{
		// Gives one star to each of the first count MAIN levels in index order; count 2 stars
		// indices 0 and 1.
		for (int i = 0; i < count; i++) ACCOUNT.AddResults(LEVELS.GetLevel(GameType.MAIN, i).id, 1);
	}

	[Fact]
	public void StartSendsANewPlayerToTheFirstLevel()
	{
		GameObject scene = ShellScreen<GameStart>("button-start");
		Assert.Equal("scene-0A", TapAndLoad(scene, "button-start"));
		Assert.Contains("FLURRY: levelComplete start stars=1 time=0", Engine.log);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// With 2 levels starred, Start opens scene-1A; with 5, the purchase screen; with 24, the
	/// index. In all three cases the first-level completion event is not logged.
	/// </summary>
	[Theory]
	[InlineData(2, "scene-1A")]
	[InlineData(5, "purchase-android")]
	[InlineData(24, "index")]
	public void StartSendsAReturningPlayerToTheFirstLevelWithoutAStarOrTheMenu(int starred, string loaded)
	{
		StarFirstMainLevels(starred);
		GameObject scene = ShellScreen<GameStart>("button-start");
		Assert.Equal(loaded, TapAndLoad(scene, "button-start"));
		Assert.DoesNotContain("FLURRY: levelComplete start stars=1 time=0", Engine.log);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EndRestartOpensTheFirstLevel()
	{
		GameObject scene = ShellScreen<GameEnd>("button-others", "button-restart", "button-close");
		Assert.Equal("scene-0A", TapAndLoad(scene, "button-restart"));
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData("button-others", "other-apps")]
	[InlineData("button-close", "index")]
	[InlineData("Escape", "index")]
	public void EndOtherButtonsAndBackKey(string button, string loaded)
	{
		GameObject scene = ShellScreen<GameEnd>("button-others", "button-restart", "button-close");
		if (button == "Escape") PressBack();
		else Tap(ObjBase.findWithNameDeep(scene, button));
		Assert.True(RunUntil(() => Application.loadedLevelName == loaded, 5));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>MENU-EXIT opened as the tetris index's back key opens it.</summary>
	static GameObject OpenExit(System.Action onKill)
	{
		// The onKill action is set before Activate, so it is already in place for whatever closes
		// the menu.
		Menu menu = PUBLIC.GetMenu("MENU-EXIT", Camera.main.transform, 10).GetComponent<MenuExit>();
		menu.SetOnKillAction(onKill);
		menu.Activate();
		return OpenedMenu("MENU-EXIT");
	}

	[Fact]
	public void ExitYesQuits()
	{
		Tap(ObjBase.findWithNameDeep(OpenExit(null), "button-yes"));
		Engine.Frame();
		Assert.Contains("Application.Quit", Engine.log);
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ExitBackKeyAndCloseDismissWithoutQuitting(bool backKey)
	{
		bool killed = false;
		GameObject menu = OpenExit(() => killed = true);
		if (backKey) PressBack();
		else Tap(ObjBase.findWithNameDeep(menu, "button-close"));
		Assert.True(RunUntil(() => Find("MENU-EXIT") == null, 5));
		Assert.True(killed);
		// A pauseCount of 0 shows that no pause is left behind once the menu is gone.
		Assert.Equal(0, Game.pauseCount);
		Assert.DoesNotContain("Application.Quit", Engine.log);
		Assert.Empty(Engine.exceptions);
	}
}
