using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the physics engine's part for a sled on a slope: it slides along x by its velocity while the
/// ground sets its vertical speed to -fall (0 on the flat).
/// </summary>
public class Slope : MonoBehaviour
{
	public float fall;

	void Update()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		body.velocity = new Vector3(body.velocity.x, -fall, 0);
		transform.position += new Vector3(body.velocity.x * Time.deltaTime, 0, 0);
	}
}

/// <summary>The movers: GameBobsley, GameGlide, GameBallance, GameSandWalk, GameStepJump, GameSwampJump, GameRopeJump, GameIslands.</summary>
public class MoveGamesTests : GameScene
{
	static float Count(string bar) { return Find(bar).GetComponent<ProgressBar>().GetCount(); }

	static void Hit(GameObject body, GameObject other)
	{
		body.SendMessage("OnCollisionEnter", new Collision(other.GetComponent<Collider>(), null));
	}

	static GameObject Thing(GameObject parent, string name, string tag)
	{
		GameObject go = RunGamesTests.Tagged(parent, tag, 0, -300, name);
		go.AddComponent<BoxCollider>();
		return go;
	}

	// ---- GameBobsley ---------------------------------------------------------------------------------

	/// <summary>A scene with a light sled RUNNER (its Rigidbody, explosion and anime) on one hill prototype.</summary>
	static GameObject SledScene()
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBarSliderLine>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Button(scene, "button-up", 450, -250);
		Button(scene, "button-down", -450, -250);
		Child(Child(scene, "HILLS"), "hill-1");
		GameObject runner = Child(scene, "RUNNER");
		Child(runner, "explosion");
		runner.AddComponent<Rigidbody>().mass = 0.01f;
		Child(runner, "anime");
		runner.AddComponent<Slope>();
		return scene;
	}

	static GameObject SledLevel(string level, int maxFailCount, int maxDist)
	{
		StartLevel<GameBobsley>(level, SledScene(), g =>
		{
			g.maxFailCount = maxFailCount;
			g.maxDist = maxDist;
			g.failSpeed = 1;
		});
		return Find("RUNNER");
	}

	[Fact]
	public void BobsleyPushesAlongTheHillsToTheEndToAWin()
	{
		SledLevel("scene-12", 5, 3000);
		while (Find("MENU-WIN") == null && Time.time < 20) Tap(Find("button-down"));
		Assert.NotNull(Find("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-12"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BobsleyObstacleInjuresOnceABonusHealsAndASteepFallWhilePushingFails()
	{
		GameObject runner = SledLevel("scene-12", 2, 100000);
		GameObject stone = Thing(Find("GAME"), "stone", "OBSTACLE"), star = Thing(Find("GAME"), "star", "BONUS");
		Hit(runner, stone);
		Engine.Frame();
		Assert.Equal(1, Count("PROGRESS-FAIL"));
		Engine.RunSeconds(1);
		Hit(runner, stone);
		Engine.Frame();
		Assert.Equal(1, Count("PROGRESS-FAIL"));
		Hit(runner, star);
		Engine.Frame();
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		Assert.False(star.activeSelf);
		Tap(Find("button-down"));
		runner.GetComponent<Slope>().fall = 500;
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 5));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-12"));
	}

	// ---- GameGlide -----------------------------------------------------------------------------------

	static GameObject GlideLevel(int maxDist)
	{
		StartLevel<GameGlide>("scene-7A", SledScene(), g =>
		{
			g.maxFailCount = 2;
			g.maxDist = maxDist;
		});
		return Find("RUNNER");
	}

	[Fact]
	public void GlideJumpsAlongTheHillsToTheEndToAWin()
	{
		GlideLevel(3000);
		while (Find("MENU-WIN") == null && Time.time < 20) Tap(Find("button-up"));
		Assert.NotNull(Find("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-7A"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GlideJumpsOnlyFromTheGround()
	{
		GameObject runner = GlideLevel(100000);
		GameObject ground = Thing(Find("GAME"), "ground", "Untagged");
		Rigidbody body = runner.GetComponent<Rigidbody>();
		runner.SendMessage("OnCollisionExit", new Collision(ground.GetComponent<Collider>(), null));
		Tap(Find("button-up"));
		Assert.Equal(0, body.velocity.x);
		Hit(runner, ground);
		Tap(Find("button-up"));
		Assert.True(body.velocity.x < 0);
	}

	[Fact]
	public void GlideObstacleIsAMistakeOnceABonusTakesItBackAndTheLimitFails()
	{
		GameObject runner = GlideLevel(100000);
		GameObject stone = Thing(Find("GAME"), "stone", "OBSTACLE"), rock = Thing(Find("GAME"), "rock", "OBSTACLE"), star = Thing(Find("GAME"), "star", "BONUS");
		Engine.RunSeconds(1);
		Hit(runner, stone);
		Engine.Frame();
		Hit(runner, stone);
		Engine.Frame();
		Assert.Equal(1, Count("PROGRESS-FAIL"));
		Hit(runner, star);
		Engine.Frame();
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		Assert.False(star.activeSelf);
		Engine.RunSeconds(2.5f);
		Hit(runner, stone);
		Engine.RunSeconds(1);
		Hit(runner, rock);
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 3));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-7A"));
	}

	// ---- GameBallance --------------------------------------------------------------------------------

	/// <summary>
	/// Scene-6 with GameBallance (its own times 5, 8 and 10 s): PLATFORM tilts and BALL slides 300 at the
	/// 45 degree limit. The player holds the mouse against the tilt until letGo, then tips the device.
	/// </summary>
	static void Balance(float letGo)
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBarSliderLine>(scene, "PROGRESS");
		GameObject ball = Child(Child(scene, "PLATFORM"), "BALL");
		StartLevel<GameBallance>("scene-6", scene, g =>
		{
			g.shakeNames = new string[] { "PLATFORM" };
			g.moveNames = new string[] { "BALL" };
			g.forceMax = 60;
			g.timeCooper = 5;
			g.timeSilver = 8;
			g.timeGold = 10;
		});
		float start = Time.time;
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < start + 15)
		{
			float angle = ball.transform.localPosition.x * 45 / 300;
			Input.mousePosition = new Vector3(512 + 512 * Math.Clamp(-angle / 5, -1f, 1f), 384, 0);
			if (Time.time - start > letGo) Input.acceleration = new Vector3(3, 0, 0);
			Engine.Frame();
		}
	}

	[Fact]
	public void BallanceKeptLevelAgainstThePushesUntilTheGoldTimeWins()
	{
		Balance(100);
		Assert.NotNull(Find("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-6"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>Tipping over before the copper time fails; after it, it wins the stars of the time kept.</summary>
	[Theory]
	[InlineData(2, 0)]
	[InlineData(6, 1)]
	[InlineData(8.5f, 2)]
	public void BallanceTippedOverEndsWithTheStarsOfTheTimeKept(float letGo, int stars)
	{
		Balance(letGo);
		Assert.NotNull(Find(stars > 0 ? "MENU-WIN" : "MENU-FAIL"));
		Assert.Equal(stars, ACCOUNT.GetStars("scene-6"));
	}

	// ---- GameSandWalk --------------------------------------------------------------------------------

	/// <summary>
	/// Scene-5 with GameSandWalk on a road of 1000: the walker (an Animator in ROAD at y 300) runs 100 a
	/// second and its health of 100 drains 30 a second, so it reaches about 333.
	/// </summary>
	static GameObject SandLevel()
	{
		GameObject scene = new GameObject("GAME");
		GameObject road = Child(scene, "ROAD");
		road.transform.localPosition = new Vector3(0, 300, 0);
		GameObject walker = Child(road, "WALKER");
		GameObject[] segs = new GameObject[3];
		string[] names = { "seg", "seg-first", "seg-last" };
		for (int i = 0; i < 3; i++)
		{
			segs[i] = Child(scene, names[i]);
			segs[i].AddComponent<BoxCollider>().size = new Vector3(1024, 700, 1);
		}
		GameObject shadow = Child(scene, "shadow");
		StartLevel<GameSandWalk>("scene-5", scene, g =>
		{
			g.progress = Bar<ProgressBarSliderLine>(scene, "PROGRESS");
			g.progressFail = Bar<ProgressBar>(scene, "PROGRESS-FAIL");
			g.walkerProgress = Bar<ProgressBarSliderLine>(scene, "HEALTH");
			g.walker = walker.AddComponent<Animator>();
			g.roadContainer = road.transform;
			g.segProto = segs[0];
			g.segFirstProto = segs[1];
			g.segLastProto = segs[2];
			g.shadowProtos = new List<GameObject> { shadow };
			g.walkerWalkAudio = new List<AudioClip> { null };
			g.walkerStopAudio = new List<AudioClip> { null };
			g.roadLength = 1000;
			g.walkerSpeed = 100;
		});
		return walker;
	}

	/// <summary>The shadows named prefix, from the top of the road down.</summary>
	static List<GameObject> Shadows(string prefix)
	{
		return ObjBase.GetChilds(Find("ROAD")).Where(o => o.name.StartsWith(prefix)).OrderByDescending(o => o.transform.localPosition.y).ToList();
	}

	static void RunTo(GameObject shadow)
	{
		Tap(shadow);
		RunUntil(() => Find("WALKER").transform.position == shadow.transform.position || Find("MENU-FAIL") != null, 20);
	}

	[Fact]
	public void SandWalkRunsFromShadowToShadowToTheEndOfTheRoadToAWin()
	{
		SandLevel();
		foreach (GameObject shadow in Shadows("correct-")) RunTo(shadow);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-5"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SandWalkAWrongShadowCostsHealthOnceAndAFarRunTheRestToTheFail()
	{
		SandLevel();
		RunTo(Shadows("wrong-")[0]);
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		RunTo(Shadows("correct-").Last());
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-5"));
	}

	/// <summary>Each correct shadow lies 75-90 % of the reach from the last one; after three fails in a row, 60-80 %.</summary>
	[Theory]
	[InlineData(0, 0.75f, 0.9f)]
	[InlineData(3, 0.6f, 0.8f)]
	public void SandWalkShadowsComeCloserAfterFailsInARow(int fails, float min, float max)
	{
		for (int i = 0; i < fails; i++) ACCOUNT.AddResults("scene-5", 0);
		Vector3 from = SandLevel().transform.localPosition;
		Assert.NotEmpty(Shadows("correct-"));
		foreach (GameObject shadow in Shadows("correct-"))
		{
			Assert.InRange((shadow.transform.localPosition - from).magnitude, min * 333.3f, max * 333.4f);
			from = shadow.transform.localPosition;
		}
	}

	// ---- GameStepJump --------------------------------------------------------------------------------

	static GameObject StepProto(string name, int stepCount, bool fish, float placeY = 0)
	{
		GameObject proto = Engine.NewPrefab(name);
		if (fish)
		{
			Child(proto, "fish");
			Child(proto, "waves");
			proto.AddComponent<GameStepJump_Fish>().moving = true;
		}
		else
		{
			Child(proto, "place").transform.localPosition = new Vector3(0, placeY, 0);
			proto.AddComponent<GameStepJump_Step>().stepCount = stepCount;
		}
		return proto;
	}

	/// <summary>Scene-9A with GameStepJump on steps of 200 from the given prototypes, 10 steps to go.</summary>
	static void StepLevel(params GameObject[] protos)
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Button(scene, "button-step", 300, -300);
		Button(scene, "button-jump", 450, -300);
		Child(scene, "WALKER");
		StartLevel<GameStepJump>("scene-9A", scene, g =>
		{
			g.stepProtos = protos;
			g.maxCount = 10;
			g.clipIdle = RunGamesTests.Clip("idle", 1);
			g.clipStep = RunGamesTests.Clip("step", 0.3f);
			g.clipJump = RunGamesTests.Clip("jump", 0.3f);
			g.onFailAudio = AudioClip.Create("fail", 4410, 1, 44100, false);
		});
	}

	/// <summary>The platform k steps ahead of the walker, if any.</summary>
	static GameStepJump_Step Ahead(int k)
	{
		float x = Find("WALKER").transform.position.x - 200 * k;
		return ObjBase.GetChilds(Find("STEPS")).Select(o => o.GetComponent<GameStepJump_Step>()).FirstOrDefault(s => Math.Abs(s.GetPlace().x - x) < 50);
	}

	/// <summary>A platform fit to land on: there, surfaced and not diving.</summary>
	static bool Safe(GameStepJump_Step step)
	{
		GameObject fish = ObjBase.findWithNameDeep(step.gameObject, "fish");
		return step.IsAvailable() && (fish == null || fish.transform.localPosition.y >= 0);
	}

	/// <summary>Steps when the next platform is fit to land on, else jumps when the one after is, else waits.</summary>
	static void StepOrJump()
	{
		GameStepJump_Step one = Ahead(1), two = Ahead(2);
		if (one != null && Safe(one)) Tap(Find("button-step"));
		else if (two != null && Safe(two)) Tap(Find("button-jump"));
		Engine.RunSeconds(0.4f);
	}

	[Fact]
	public void StepJumpStepsAndJumpsOverGapsAndDivedFishToAWin()
	{
		StepLevel(StepProto("stone", 1, false), StepProto("rock", 2, false), StepProto("fish", 1, true));
		while (Find("MENU-WIN") == null && Time.time < 30) StepOrJump();
		Assert.Equal(3, ACCOUNT.GetStars("scene-9A"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void StepJumpAJumpOntoARaisedRockCountsTwoAStepIntoAGapIsAMistakeAndTheThirdFails()
	{
		StepLevel(StepProto("rock", 2, false, 60));
		Tap(Find("button-jump"));
		Engine.RunSeconds(0.5f);
		Assert.Equal(2, Count("PROGRESS"));
		for (int i = 1; i <= 3; i++)
		{
			Tap(Find("button-step"));
			Engine.RunSeconds(0.8f);
			Assert.Equal(3 - i, Count("PROGRESS-FAIL"));
		}
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Equal(2, Count("PROGRESS"));
	}

	[Fact]
	public void StepJumpStandingOnAFishThatDivesIsAMistake()
	{
		StepLevel(StepProto("stone", 1, false), StepProto("fish", 1, true));
		while (Find("WALKER").transform.parent.GetComponent<GameStepJump_Fish>() == null) StepOrJump();
		Assert.True(RunUntil(() => Count("PROGRESS-FAIL") == 2, 5));
	}

	// ---- GameSwampJump -------------------------------------------------------------------------------

	/// <summary>An ITEM prototype: a plain lily, or a volcano (its fire) or a bridge (its plank, child "item") that switch each second.</summary>
	static GameObject SwampProto(string kind)
	{
		GameObject proto = Engine.NewPrefab(kind);
		proto.tag = "ITEM";
		if (kind == "volcano") { Child(proto, "fire"); proto.AddComponent<GameSwampJump_Volcano>(); }
		if (kind == "bridge") { Child(proto, "item"); proto.AddComponent<GameSwampJump_Bridge>(); }
		return proto;
	}

	/// <summary>Scene-8 with GameSwampJump: a grid 5 wide and 7 high of two ways of the given items, 10 rows to go.</summary>
	static GameObject SwampLevel(string kind)
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Button(scene, "button-left", -450, -300);
		Button(scene, "button-right", 450, -300);
		GameObject jumper = Child(scene, "JUMPER");
		jumper.transform.localPosition = new Vector3(0, -200, 0);
		StartLevel<GameSwampJump>("scene-8", scene, g =>
		{
			g.itemsProtos = new GameObject[] { SwampProto(kind) };
			g.itemsProperties = new Vector3[] { new Vector3(0, 1, -1) };
			g.gameStepsMax = 10;
			g.NX = 5;
			g.NY = 7;
			g.clipIdle = RunGamesTests.Clip("idle", 1);
			g.clipJump = RunGamesTests.Clip("jump", 0.5f);
		});
		return jumper;
	}

	/// <summary>The item of that kind on the row above the jumper, dn columns to the side, if any.</summary>
	static GameObject Cell(string kind, int dn)
	{
		Vector3 at = Find("JUMPER").transform.position + new Vector3(150 * dn, 150, 0);
		return ObjBase.GetChilds(Find("GAME")).FirstOrDefault(o => o.name.StartsWith(kind + "-") && Math.Abs(o.transform.position.x - at.x) < 10 && Math.Abs(o.transform.position.y - at.y) < 10);
	}

	static void Jump(int dn)
	{
		Tap(Find(dn < 0 ? "button-left" : "button-right"));
		Engine.RunSeconds(0.6f);
	}

	[Fact]
	public void SwampJumpJumpsFromLilyToLilyUpTheGridToAWin()
	{
		SwampLevel("lily");
		while (Find("MENU-WIN") == null && Time.time < 20) Jump(Cell("lily", -1) != null ? -1 : 1);
		Assert.Equal(3, ACCOUNT.GetStars("scene-8"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// A miss: a jump into a gap beside the lilies, a stay on a volcano whose fire lights, or a landing on a
	/// bridge just after its plank has gone. The jumper is carried on to a safe item.
	/// </summary>
	[Theory]
	[InlineData("lily", null)]
	[InlineData("volcano", "ITEM")]
	[InlineData("bridge", "Untagged")]
	public void SwampJumpAnUnsafeLandingIsAMistake(string kind, string landOn)
	{
		SwampLevel(kind);
		while (landOn == null && Cell(kind, -1) != null && Cell(kind, 1) != null) Jump(-1);
		int dn = Cell(kind, -1) == null ? -1 : 1;
		if (landOn != null)
		{
			GameObject target = Cell(kind, dn);
			RunUntil(() => target.tag != landOn);
			RunUntil(() => target.tag == landOn);
		}
		Jump(dn);
		Engine.RunSeconds(1);
		Assert.Equal(2, Count("PROGRESS-FAIL"));
	}

	/// <summary>Three misses fail; after two fails in a row, five do, on a path a quarter shorter.</summary>
	[Theory]
	[InlineData(0, 3, 10)]
	[InlineData(2, 5, 8)]
	public void SwampJumpMissesFailAndFailsInARowGiveTwoMoreOnAShorterPath(int fails, int misses, int rows)
	{
		for (int i = 0; i < fails; i++) ACCOUNT.AddResults("scene-8", 0);
		SwampLevel("lily");
		Assert.Equal(misses, Count("PROGRESS-FAIL"));
		Assert.Equal(rows, Find("PROGRESS").GetComponent<ProgressBar>().maxCount);
		while (Find("MENU-FAIL") == null && Time.time < 30) Jump(Cell("lily", -1) == null ? -1 : 1);
		Assert.Equal(fails + 1, ACCOUNT.GetFailsInRow("scene-8"));
	}

	// ---- GameRopeJump --------------------------------------------------------------------------------

	/// <summary>
	/// Scene-4 with GameRopeJump: in LOCATION/TARGETS the start point holding JUMPER, a rope at x 300 hanging
	/// from y 200 with its segments at y 100 and 0, a point at (600, 100), FINISH at (900, 100) and a ledge at
	/// (600, -400) that a fall from the rope passes.
	/// </summary>
	static void RopeLevel()
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBarSliderLine>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		string[] buttons = { "button-up", "button-down", "button-jump" };
		for (int i = 0; i < 3; i++) Button(scene, buttons[i], 150 * i, -320);
		GameObject targets = Child(Child(scene, "LOCATION"), "TARGETS");
		Child(RunGamesTests.Tagged(targets, "POINT", 0, 0, "start"), "JUMPER").transform.localPosition = new Vector3(0, 0, -1);
		Child(Find("JUMPER"), "body");
		GameObject rope = Child(targets, "rope");
		rope.transform.localPosition = new Vector3(300, 200, 0);
		Child(Child(rope, "seg-1"), "seg-2");
		Find("seg-1").transform.localPosition = Find("seg-2").transform.localPosition = new Vector3(0, -100, 0);
		RunGamesTests.Tagged(targets, "POINT", 600, 100, "point");
		RunGamesTests.Tagged(targets, "POINT", 900, 100, "FINISH");
		RunGamesTests.Tagged(targets, "POINT", 600, -400, "ledge");
		StartLevel<GameRopeJump>("scene-4", scene, g =>
		{
			g.clipIdlePoint = RunGamesTests.Clip("idle-point", 1);
			g.clipIdleRope = RunGamesTests.Clip("idle-rope", 1);
			g.clipJump = RunGamesTests.Clip("jump", 0.5f);
			g.clipClimpUp = RunGamesTests.Clip("climb", 0.3f);
			g.clipFail = RunGamesTests.Clip("fall", 0.3f);
		});
	}

	static void Press(string button)
	{
		Tap(Find(button));
		Engine.RunSeconds(1.5f);
	}

	[Fact]
	public void RopeJumpCatchesTheRopeClimbsUpAndJumpsOnToTheFinishToAWin()
	{
		RopeLevel();
		Press("button-jump");
		Assert.Equal("seg-2", Find("JUMPER").transform.parent.name);
		Assert.Equal(300, Find("PROGRESS").GetComponent<ProgressBar>().GetCount(), 1);
		Press("button-up");
		Press("button-jump");
		Press("button-jump");
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-4"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RopeJumpAMissedGrabIsAFallBackToTheRopeAndTheFifthFails()
	{
		RopeLevel();
		Press("button-jump");
		Press("button-up");
		Press("button-down");
		for (int i = 1; i <= 5; i++)
		{
			Press("button-jump");
			Assert.Equal(5 - i, Count("PROGRESS-FAIL"));
			if (i < 5) Assert.Equal("seg-2", Find("JUMPER").transform.parent.name);
		}
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
	}

	// ---- GameIslands ---------------------------------------------------------------------------------

	/// <summary>Scene-1 with GameIslands: BOAT, the wave, islands of the given tag and rocks, 10 moves of half a second.</summary>
	static void IslandsLevel(string islandTag, int waterMax)
	{
		GameObject scene = new GameObject("GAME");
		GameObject sea = Child(scene, "SEA");
		GameObject island = RunGamesTests.Tagged(sea, islandTag, 0, 0, "island"), rock = RunGamesTests.Tagged(sea, "OBSTACLE", 0, 0, "rock");
		GameObject boat = Child(scene, "BOAT");
		GameObject dot = Engine.NewPrefab("dot");
		dot.AddComponent<SpriteRenderer>();
		Animation wave = Child(scene, "WAVE").AddComponent<Animation>();
		wave.AddClip(RunGamesTests.Clip("wave", 1), "wave");
		wave.clip = wave.GetClip("wave");
		StartLevel<GameIslands>("scene-1", scene, g =>
		{
			g.itemsProtos = new List<GameObject> { island };
			g.obstaclesProtos = new List<GameObject> { rock };
			g.boat = boat;
			boat.AddComponent<Animator>();
			g.traceDot = dot;
			g.waveMove = wave;
			g.progress = Bar<ProgressBar>(scene, "PROGRESS");
			g.actionAudios = new AudioClip[1];
			g.moveTime = 0.5f;
			g.totalSteps = 10;
			g.progressWaterMax = waterMax;
		});
	}

	static float Water() { return Find("PROGRESS-CIRCLE").GetComponent<ProgressBar>().GetCount(); }

	/// <summary>The column (0-4) of a position in row j (0-3) as GameIslands lays them out in its range 1000 wide.</summary>
	static int Column(float x, int j) { return (int)Math.Round(4 * (x / (1000 * Math.Pow(j / 3.0, 1.2)) + 0.5)); }

	/// <summary>
	/// What the move toward dir meets: the rocks and islands of the next row that the boat's new column will
	/// pass within one column of (rocks) or land on (islands). The boat keeps to the columns of the coming row.
	/// </summary>
	static void Ahead(int dir, out int rocks, out int islands)
	{
		bool odd = Count("PROGRESS") % 2 > 0;
		int to = Math.Clamp(Column(Find("BOAT").transform.localPosition.x, 2) + dir, odd ? 0 : 1, odd ? 4 : 3);
		GameObject[] next = ObjBase.GetChilds(Find("SEA")).Where(o => o.activeSelf && Math.Abs(o.transform.localPosition.y - 186.7f) < 1).ToArray();
		rocks = next.Count(o => o.tag == "OBSTACLE" && Math.Abs(Column(o.transform.localPosition.x, 1) - to) <= 1);
		islands = next.Count(o => o.tag != "OBSTACLE" && Column(o.transform.localPosition.x, 1) == to);
	}

	/// <summary>Steers by the arrow key: the boat takes its move and the sea comes one row on.</summary>
	static void Steer(int dir)
	{
		KeyCode key = dir < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow;
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.RunSeconds(0.7f);
	}

	[Fact]
	public void IslandsSteersPastTheRocksAndTakesWaterFromTheIslandsToAWin()
	{
		IslandsLevel("BONUS", 10);
		for (int i = 0; i < 10; i++)
		{
			int leftRocks, leftIslands, rightRocks, rightIslands;
			Ahead(-1, out leftRocks, out leftIslands);
			Ahead(1, out rightRocks, out rightIslands);
			Steer(leftRocks < rightRocks || (leftRocks == rightRocks && leftIslands >= rightIslands) ? -1 : 1);
		}
		GameObject menu = OpenedMenu("MENU-WIN");
		Assert.Equal("вода: " + Water(), ObjBase.findWithNameDeep(menu, "txt-result").GetComponent<ObjectText>().TextRus);
		Assert.Equal(Water() > 8 ? 3 : Water() > 5 ? 2 : 1, ACCOUNT.GetStars("scene-1"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>With islands that are no bonus, every move costs one water and each rock passed two more, to the fail.</summary>
	[Fact]
	public void IslandsEachMoveCostsWaterARockTwoMoreAndNoWaterFails()
	{
		IslandsLevel("Untagged", 10);
		int hits = 0;
		while (Find("MENU-FAIL") == null && Time.time < 20)
		{
			float before = Water();
			int rocks, islands, dir = 1;
			Ahead(dir, out rocks, out islands);
			if (rocks == 0) { dir = -1; Ahead(dir, out rocks, out islands); }
			Steer(dir);
			Assert.Equal(Math.Max(0, before - 1 - 2 * rocks), Water());
			hits += rocks;
		}
		Assert.True(hits > 0);
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-1"));
	}
}
