using UnityEngine;
using Xunit;

/// <summary>
/// The aim and throw mini-games: the test plays the physics engine's part (it delivers the
/// collisions and moves what the engine would move).
/// </summary>
public class AimGamesTests : GameScene
{
	const string Level = "scene-5";

	static AnimationClip Clip(string name, float length = 0.2f)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	static void Collide(GameObject obj, GameObject other)
	{
		Collider c = other.GetComponent<Collider>();
		obj.SendMessage("OnCollisionEnter", new Collision(c, new ContactPoint[] { new ContactPoint(Vector3.up, c) }));
	}

	/// <summary>Presses the mouse at a world point, drags it to another and releases it.</summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(from);
		Input.SetMouseButton(0, true);
		Engine.Frames(3);
		Input.mousePosition = Camera.main.WorldToScreenPoint(to);
		Engine.Frames(3);
		Input.SetMouseButton(0, false);
		Engine.Frames(3);
	}

	static void AssertResult(string menu, int stars)
	{
		Assert.NotNull(OpenedMenu(menu));
		Assert.Equal(stars, ACCOUNT.GetStars(Level));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameFly ----

	GameObject flyer, obstacle;
	GameObject[] targets;

	GameFly StartFly()
	{
		GameObject scene = new GameObject("GAME");
		GameObject loc = Child(scene, "LOC");
		GameObject start = Child(loc, "START");
		flyer = Child(start, "FLYER");
		flyer.AddComponent<SphereCollider>().radius = 20;
		flyer.AddComponent<Rigidbody>();
		targets = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			targets[i] = Child(loc, "TARGET-" + (i + 1));
			targets[i].tag = "TARGET";
			targets[i].transform.position = new Vector3(200 + 200 * i, 0, 0);
			targets[i].AddComponent<BoxCollider>().size = new Vector3(60, 60, 10);
		}
		obstacle = Child(loc, "WALL");
		obstacle.tag = "OBSTACLE";
		obstacle.AddComponent<BoxCollider>();
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		GameObject dot = Engine.NewPrefab("DOT");
		GameObject boom = Engine.NewPrefab("BOOM");
		boom.AddComponent<ObjectExplosion>().pieceLifeTime = 1;
		return StartLevel<GameFly>(Level, scene, g =>
		{
			g.locationNames = new string[] { "LOC" };
			g.floorY = -300;
			g.traceItem = dot;
			g.failExplosionProto = boom;
			g.clipIdle = Clip("idle");
			g.clipPrepare = Clip("prepare");
			g.clipFly = Clip("fly");
			g.clipLanding = Clip("landing");
		});
	}

	/// <summary>Pulls the flyer back down-left so that it flies up-right, and lets it fly a little.</summary>
	void Launch()
	{
		Vector3 p = flyer.transform.position;
		Drag(p, p - new Vector3(150, 150, 0));
		Engine.Frames(5);
	}

	[Fact]
	public void FlyLandsOnEachTargetAndWins()
	{
		StartFly();
		foreach (GameObject target in targets)
		{
			Launch();
			Collide(flyer, target);
			Assert.True(RunUntil(() => flyer.transform.parent == target.transform, 5));
			Engine.RunSeconds(1);
		}
		AssertResult("MENU-WIN", 3);
	}

	[Fact]
	public void FlyCrashesOnFloorAndObstacleUntilFail()
	{
		GameFly game = StartFly();
		Launch();
		Assert.True(RunUntil(() => !flyer.activeSelf, 5));
		Assert.True(RunUntil(() => flyer.activeSelf, 5));
		Launch();
		Collide(flyer, obstacle);
		Assert.True(RunUntil(() => !flyer.activeSelf, 0.6f));
		Assert.True(RunUntil(() => flyer.activeSelf, 5));
		Assert.Equal("START", flyer.transform.parent.name);
		Launch();
		AssertResult("MENU-FAIL", 0);
	}
}
