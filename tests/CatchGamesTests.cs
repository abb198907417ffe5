using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The catch and dodge mini-games, played from the start of their level.</summary>
public class CatchGamesTests : GameScene
{
	readonly GameObject scene;

	public CatchGamesTests() { scene = new GameObject("GAME"); }

	void AssertResult(int stars, string menu)
	{
		Assert.NotNull(OpenedMenu(menu));
		Assert.Equal(stars, ACCOUNT.GetStars("scene-1"));
		Assert.Empty(Engine.exceptions);
	}

	void Bars(params string[] names)
	{
		foreach (string name in names) Bar<ProgressBar>(scene, name);
	}

	// GameBall: every bounce counts; a ball off screen is lost.

	GameObject Ball()
	{
		Bars("PROGRESS", "PROGRESS-FAIL");
		GameObject ball = Child(scene, "ball");
		ball.AddComponent<ObjectRigidBody>();
		StartLevel<GameBall>("scene-1", scene, g => { g.countMax = 3; });
		return ball;
	}

	static void Bounce(GameObject ball)
	{
		ball.SendMessage("OnCollisionEnter", new Collision(null, null));
		ball.SendMessage("OnCollisionExit", new Collision(null, null));
		Engine.Frame();
	}

	[Fact]
	public void BallWinsAfterCountMaxBounces()
	{
		GameObject ball = Ball();
		for (int i = 0; i < 3; i++) Bounce(ball);
		AssertResult(3, "MENU-WIN");
	}

	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(2, 1, "MENU-WIN")]
	[InlineData(3, 0, "MENU-FAIL")]
	public void BallLostOffScreenIsPutBackAndCostsAStar(int losses, int stars, string menu)
	{
		GameObject ball = Ball();
		for (int i = 0; i < losses; i++)
		{
			ball.transform.position = new Vector3(0, -2000, 0);
			Engine.Frame();
		}
		if (losses < 3)
		{
			Assert.Equal(Vector3.zero, ball.transform.position);
			for (int i = 0; i < 3; i++) Bounce(ball);
		}
		AssertResult(stars, menu);
	}
}
