using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The tap and choose mini-games, each played from its level's start through taps and messages.</summary>
public class TapGamesTests : GameScene
{
	readonly GameObject scene;

	public TapGamesTests() { scene = new GameObject("GAME"); }

	static T Tappable<T>(GameObject parent, string name, float x, float y) where T : Component
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		return go.AddComponent<T>();
	}

	static void AssertResult(int stars)
	{
		Assert.NotNull(OpenedMenu(stars > 0 ? "MENU-WIN" : "MENU-FAIL"));
		string id = Game.GetCurrLevel().id;
		Assert.Equal(stars, ACCOUNT.GetStars(id));
		Assert.Equal(stars > 0 ? 0 : 1, ACCOUNT.GetFailsInRow(id));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameActions ----

	List<GameActionsButton> StartActions()
	{
		List<GameActionsButton> buttons = new List<GameActionsButton>();
		for (int i = 0; i < 3; i++)
		{
			GameActionsButton b = Tappable<GameActionsButton>(scene, "action-" + i, -200 + 200 * i, 0);
			b.animator = b.gameObject.AddComponent<Animator>();
			b.actionTrigger = "act";
			buttons.Add(b);
		}
		ProgressBar bar = Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameActions>("scene-2", scene, g => { g.buttons = buttons; g.progressFail = bar; });
		return buttons;
	}

	[Fact]
	public void ActionsTappedInListOrderWin()
	{
		List<GameActionsButton> buttons = StartActions();
		foreach (GameActionsButton b in buttons) Tap(b.gameObject);
		AssertResult(3);
		Assert.All(buttons, b => Assert.Equal(new[] { "act" }, b.animator.triggers));
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void ActionsWrongTapsCostStarsAndTheThirdFails(int wrong, int stars)
	{
		List<GameActionsButton> buttons = StartActions();
		for (int i = 0; i < wrong; i++) Tap(buttons[2].gameObject);
		if (stars > 0) foreach (GameActionsButton b in buttons) Tap(b.gameObject);
		AssertResult(stars);
	}
}
