/*
 * Builds the lane-runner scenes in code and plays them frame by frame, checking the menu each game
 * opens, its bars, and the stars and fails in a row stored in ACCOUNT. BodyMover and PassingThing
 * stand in for physics. The first moves pushed bodies by their velocity, and the second reports an
 * obstacle or bonus touching the runner. Each test builds the scene objects before StartLevel, and
 * the lambda given to StartLevel sets the game component's fields. Time then runs through Engine,
 * RunSeconds or RunUntil, with input as taps, keys or touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Plays the physics engine's part for a body a game pushes: moves it by its velocity every frame.</summary>
public class BodyMover : MonoBehaviour
{
	void Update()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		// Plain Euler integration: for example, a velocity of 300 upward over a 0.1 s frame moves
		// the object 30 up. Objects without a Rigidbody stay put.
		if (body != null) transform.position += body.velocity * Time.deltaTime;
	}
}

/// <summary>
/// Plays the physics engine's part for an obstacle or bonus that a clip carries past a runner: when it is halfway
/// through its clip, it touches the runner unless the runner then plays dodgeClip.
/// </summary>
public class PassingThing : MonoBehaviour
{
	public GameObject runner;
	public AnimationClip dodgeClip;
	/// <summary>
	/// shown holds the time the object was last enabled, and the halfway point is measured from it.
	/// </summary>
	float shown;
	/// <summary>
	/// passed limits each enabling to one check, so a thing touches the runner at most once per
	/// pass.
	/// </summary>
	bool passed;

	void OnEnable() { shown = Time.time; passed = false; }

	void Update()
	{
		Animation a = GetComponent<Animation>();
		// Halfway is the clip's length divided by its speed and by two; a 4 s clip at speed 1 is
		// checked 2 s after enabling.
		if (passed || Time.time - shown < a.clip.length / a[a.clip.name].speed / 2) return;
		passed = true;
		// The runner dodges only if the clip playing at that moment is dodgeClip; otherwise it
		// gets OnCollisionEnter with this thing's collider.
		if (runner.GetComponent<Animation>().clip != dodgeClip) runner.SendMessage("OnCollisionEnter", new Collision(GetComponent<Collider>(), null));
	}
}

/// <summary>The lane runners: the six GameRun* games and GameRace.</summary>
public class RunGamesTests : GameScene
{
	/// <summary>
	/// Three lanes at y -100, 0 and 100. LaneScene puts WALKER in the middle lane, so one tap moves
	/// it 100 up or down.
	/// </summary>
	static readonly Vector3[] Ways = { new Vector3(0, -100, 0), new Vector3(0, 0, 0), new Vector3(0, 100, 0) };

	internal static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }

	/// <summary>A child tagged tag at the local position (x, y).</summary>
	internal static GameObject Tagged(GameObject parent, string tag, float x, float y, string name = null)
	{
		// The child takes the tag as its name when no name is given.
		GameObject go = Child(parent, name ?? tag);
		go.tag = tag;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// A lane runner's scene: WALKER in the middle lane, the bars, the lane buttons and SEGMENTS with a
	/// prototype holding (tag, x, y) triples, after an empty start segment when startSeg.
	/// </summary>
	GameObject LaneScene(out GameObject walker, bool startSeg, params object[] segItems)
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBarSliderLine>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Button(scene, "button-up", 450, 250);
		Button(scene, "button-down", 450, -250);
		walker = Child(scene, "WALKER");
		walker.AddComponent<BodyMover>();
		ObjectAnimationPlayer player = walker.AddComponent<ObjectAnimationPlayer>();
		// A looping run clip of 1 s and a hit clip of 0.5 s for the walker's player.
		player.clips = new AnimationClip[] { Clip("run", 1), Clip("hit", 0.5f) };
		player.messagesToStart = new string[0];
		GameObject segs = Child(scene, "SEGMENTS");
		// The empty start segment comes before seg, so items in seg reach the walker later.
		if (startSeg) Child(segs, "start");
		GameObject seg = Child(segs, "seg");
		// segItems is read in triples of tag, x and y. The coordinates must be boxed ints, since a
		// float fails the cast, and a length that is not a multiple of three runs past the end.
		for (int i = 0; i < segItems.Length; i += 3) Tagged(seg, (string)segItems[i], (int)segItems[i + 1], (int)segItems[i + 2]);
		return scene;
	}

	static void SetRun(GameRun g, float runTime, int failCountMax)
	{
		g.ways = Ways;
		g.runTime = runTime;
		g.failCountMax = failCountMax;
		g.walkerMoveImpulse = 300;
		// One-element clip arrays, with the element left null, so the games have a sound slot to
		// pick from.
		g.onItemAudios = new AudioClip[1];
		g.onObstacleAudios = new AudioClip[1];
	}

	static float BarCount(string name) { return Find(name).GetComponent<ProgressBar>().GetCount(); }

	// ---- GameRun -------------------------------------------------------------------------------------

	[Fact]
	public void RunDodgesTheObstacleToAWin()
	{
		GameObject walker;
		// A single obstacle at x 300 in the middle lane. Tapping up moves the walker to the top
		// lane, y 100, clear of it.
		GameObject scene = LaneScene(out walker, false, "OBSTACLE", 300, 0);
		StartLevel<GameRun>("scene-4", scene, g => SetRun(g, 5, 3));
		Tap(Find("button-up"));
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 10));
		Assert.Equal(100, walker.transform.position.y, 1);
		Assert.Equal(3, ACCOUNT.GetStars("scene-4"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RunObstaclesAddFailsABonusTakesOneBackAndTheLimitFails()
	{
		GameObject walker;
		// Obstacle, bonus, obstacle and obstacle arrive in the middle lane about 2 s apart, and
		// with no input the walker meets each one.
		GameObject scene = LaneScene(out walker, false, "OBSTACLE", 300, 0, "BONUS", 500, 0, "OBSTACLE", 700, 0, "OBSTACLE", 900, 0);
		StartLevel<GameRun>("scene-4", scene, g => SetRun(g, 30, 2));
		float start = Time.time;
		// Expected fail bar per sample: a hit moves it to 2, the bonus takes one back to 1, then
		// the next hit returns it to 2. The last reading of 1 comes with the fail menu.
		float[] expected = { 2, 1, 2, 1 };
		for (int i = 0; i < expected.Length; i++)
		{
			// Each wait runs up to the absolute time start + 2(i + 1). This keeps the rounding of
			// frame steps from adding up over the four samples.
			Engine.RunSeconds(start + 2 * i + 2 - Time.time);
			Assert.Equal(expected[i], BarCount("PROGRESS-FAIL"));
		}
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-4"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RunFailsInARowShortenTheRunAndAllowMoreFails()
	{
		// Two zero results make two fails in a row before the level starts.
		ACCOUNT.AddResults("scene-4", 0);
		ACCOUNT.AddResults("scene-4", 0);
		GameObject walker;
		GameObject scene = LaneScene(out walker, false, "OBSTACLE", 300, 0);
		StartLevel<GameRun>("scene-4", scene, g => SetRun(g, 8, 2));
		float start = Time.time;
		// With those fails the bar holds 4 instead of the configured 2, the run ends between 7 and
		// 8 s instead of 8, and it gives 2 stars.
		Assert.Equal(4, BarCount("PROGRESS-FAIL"));
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 10));
		Assert.InRange(Time.time - start, 7, 8);
		Assert.Equal(2, ACCOUNT.GetStars("scene-4"));
	}

	[Fact]
	public void RunAutoPilotChangesLanesWithoutInputUntilTheEnd()
	{
		GameObject walker;
		GameObject scene = LaneScene(out walker, false);
		GameRun_AutoPilot pilot = scene.AddComponent<GameRun_AutoPilot>();
		// The autopilot pushes every 0.2 to 0.4 s, so within 1 s the walker has left the middle
		// lane without any tap.
		pilot.pushDelayMin = 0.2f;
		pilot.pushDelayMax = 0.4f;
		StartLevel<GameRun>("scene-4", scene, g => SetRun(g, 3, 3));
		Engine.RunSeconds(1);
		Assert.NotEqual(0, walker.transform.position.y);
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 5));
		// After the win the walker's velocity is zero, so no push is still moving it.
		Assert.Equal(Vector3.zero, walker.GetComponent<Rigidbody>().velocity);
	}

	// ---- GameRunHarvest ------------------------------------------------------------------------------

	static void SetHarvest(GameRunHarvest g, int failCountMax)
	{
		g.ways = Ways;
		// Two items are enough to win.
		g.itemsCountMax = 2;
		g.failCountMax = failCountMax;
		g.onItemAudios = new AudioClip[1];
		g.onObstacleAudios = new AudioClip[1];
	}

	[Fact]
	public void HarvestStepsUpALaneAndCollectsTheItemsToAWin()
	{
		GameObject walker;
		// Both items sit in the top lane and the obstacle in the middle. One tap up both collects
		// the items and avoids the obstacle.
		GameObject scene = LaneScene(out walker, false, "ITEM", 300, 100, "ITEM", 600, 100, "OBSTACLE", 800, 0);
		StartLevel<GameRunHarvest>("scene-6", scene, g => SetHarvest(g, 3));
		Tap(Find("button-up"));
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 10));
		Assert.Equal(100, walker.transform.localPosition.y, 1);
		Assert.Equal(3, ACCOUNT.GetStars("scene-6"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void HarvestMissedItemsReachTheFailLimitThatANewPlayerGetsOneMoreOf()
	{
		GameObject walker;
		// The items sit in the bottom lane while the walker stays in the middle, so with
		// countMissedItems each missed item counts as a fail.
		GameObject scene = LaneScene(out walker, true, "ITEM", 300, -100, "ITEM", 600, -100);
		StartLevel<GameRunHarvest>("scene-6", scene, g => { SetHarvest(g, 1); g.countMissedItems = true; });
		// failCountMax is 1, but the bar shows 2: the extra fail a player gets before any result
		// is stored.
		Assert.Equal(2, BarCount("PROGRESS-FAIL"));
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 30));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-6"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameRunTime ---------------------------------------------------------------------------------

	/// <summary>Scene-2A (gold 35 s, copper 90 s) with GameRunTime, started after the app has run a while (START, the menus).</summary>
	GameObject RunTimeLevel(params object[] segItems)
	{
		// The 20 s pass before the level is built, so the timings measured after RunTimeLevel
		// leave them out.
		Engine.RunSeconds(20);
		GameObject walker;
		GameObject scene = LaneScene(out walker, false, segItems);
		StartLevel<GameRunTime>("scene-2A", scene, g =>
		{
			g.ways = Ways;
			g.onObstacleAudios = new AudioClip[1];
			g.bonusMessageProto = Engine.NewPrefab("bonus-message");
			g.obstacleMessageProto = Engine.NewPrefab("obstacle-message");
		});
		return walker;
	}

	[Fact]
	public void RunTimeDodgesTheObstaclesAndReachesTopSpeedToAWin()
	{
		RunTimeLevel("OBSTACLE", 300, 0);
		// Tapping down moves the walker to the bottom lane, away from the obstacle in the middle
		// lane.
		Tap(Find("button-down"));
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 40));
		Assert.Equal(3, ACCOUNT.GetStars("scene-2A"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>Top speed comes by itself after 95 % of the gold time (33 s), or sooner or later.</summary>
	[Theory]
	[InlineData("BONUS", 2, 3)]
	[InlineData("OBSTACLE", 1, 2)]
	[InlineData("OBSTACLE", 5, 0)]
	public void RunTimeBonusesSpeedUpObstaclesSlowDownToFewerStarsOrTheTimeout(string tag, int perSegment, int stars)
	{
		object[] items = new object[perSegment * 3];
		// perSegment items of one tag in the middle lane at x 100, 250, 400 and so on. The x
		// values stay ints, as LaneScene needs.
		for (int i = 0; i < perSegment; i++) { items[3 * i] = tag; items[3 * i + 1] = 100 + 150 * i; items[3 * i + 2] = 0; }
		RunTimeLevel(items);
		float start = Time.time;
		// Zero stars means the level is expected to end on the fail menu, within the 95 s limit.
		Assert.True(RunUntil(() => Find(stars > 0 ? "MENU-WIN" : "MENU-FAIL") != null, 95));
		Assert.Equal(stars, ACCOUNT.GetStars("scene-2A"));
		// Bonuses bring the win within 30 s, while hits hold it off until at least 36 s.
		if (tag == "BONUS") Assert.InRange(Time.time - start, 0, 30);
		else Assert.InRange(Time.time - start, 36, 95);
	}

	// ---- GameRunCompetition --------------------------------------------------------------------------

	/// <summary>The lane scene with the rival ENEMY in the top lane and PROGRESS as a ProgressFishki with a marker for each.</summary>
	GameObject CompetitionScene(out GameObject walker, params object[] segItems)
	{
		GameObject scene = LaneScene(out walker, false, segItems);
		// The plain PROGRESS bar is swapped for a ProgressFishki bar with two markers at x -100.
		ObjBase.Delete(Find("PROGRESS"));
		GameObject bar = Child(scene, "PROGRESS");
		for (int i = 1; i <= 2; i++) Child(bar, "fishka-" + i).transform.localPosition = new Vector3(-100, 0, 0);
		bar.AddComponent<ProgressFishki>();
		// The rival starts in the top lane, y 100, the lane that a tap on button-up reaches.
		Child(scene, "ENEMY").transform.localPosition = new Vector3(0, 100, 0);
		return scene;
	}

	static void SetCompetition(GameRunCompetition g, float runTime)
	{
		g.ways = Ways;
		g.runTime = runTime;
		g.enemieNames = new string[] { "ENEMY" };
		g.walkerMoveImpulse = 300;
		g.onItemAudios = new AudioClip[1];
		g.onObstacleAudios = new AudioClip[1];
	}

	/// <summary>
	/// Positive when the walker is ahead of the rival along x, negative when behind.
	/// </summary>
	static float Lead(GameObject walker) { return walker.transform.position.x - Find("ENEMY").transform.position.x; }

	[Fact]
	public void CompetitionBumpsTheRivalBackOnceAheadToAWin()
	{
		GameObject walker;
		GameObject scene = CompetitionScene(out walker);
		StartLevel<GameRunCompetition>("scene-8", scene, g => SetCompetition(g, 10));
		// The test first waits until the walker leads, then moves into the rival's lane.
		Assert.True(RunUntil(() => Lead(walker) > 0, 10));
		Tap(Find("button-up"));
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 10));
		Assert.Equal(3, ACCOUNT.GetStars("scene-8"));
		// After the win the first marker is at full scale and the second at half.
		Assert.Equal(Vector3.one, Find("fishka-1").transform.localScale);
		Assert.Equal(Vector3.one * 0.5f, Find("fishka-2").transform.localScale);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>The rival, 300 ahead at first, draws level with the walker by itself; an obstacle hit sends it ahead, a bonus back.</summary>
	[Theory]
	[InlineData("OBSTACLE", -300, -150)]
	[InlineData("BONUS", 5, 50)]
	public void CompetitionObstacleSpeedsTheRivalUpABonusSlowsItDown(string tag, float leadMin, float leadMax)
	{
		GameObject walker;
		GameObject scene = CompetitionScene(out walker, tag, 500, 0);
		StartLevel<GameRunCompetition>("scene-8", scene, g => SetCompetition(g, 10));
		// The item is matched by its exact start x of 500. This works because the position was set
		// from an int.
		GameObject item = Array.Find(GameObject.FindGameObjectsWithTag(tag), o => o.transform.position.x == 500);
		RunUntil(() => item.transform.position.x < 100);
		// The check comes 0.75 s after the item passes x 100, when the hit or bonus has already
		// moved the rival.
		Engine.RunSeconds(0.75f);
		Assert.InRange(Lead(walker), leadMin, leadMax);
	}

	[Fact]
	public void CompetitionEndsBehindTheRivalAfterALateObstacleAsAFail()
	{
		GameObject walker;
		// The obstacle at x 800 is hit late in the 10 s run, leaving the walker behind at the end.
		GameObject scene = CompetitionScene(out walker, "OBSTACLE", 800, 0);
		StartLevel<GameRunCompetition>("scene-8", scene, g => SetCompetition(g, 10));
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 12));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-8"));
	}

	[Fact]
	public void CompetitionInCatchModeWinsOnTouchingTheRival()
	{
		GameObject walker;
		GameObject scene = CompetitionScene(out walker);
		// With catchRadius set, the walker wins by touching the rival. Staying in the middle lane
		// for 8 s gives no win, and moving up into the rival's lane does, with one star.
		StartLevel<GameRunCompetition>("scene-8", scene, g => { SetCompetition(g, 10); g.catchRadius = 60; });
		Engine.RunSeconds(8);
		Assert.Null(Find("MENU-WIN"));
		Tap(Find("button-up"));
		Assert.True(RunUntil(() => Find("MENU-WIN") != null, 5));
		Assert.Equal(1, ACCOUNT.GetStars("scene-8"));
	}

	// ---- GameRunNJump --------------------------------------------------------------------------------

	static readonly AnimationClip RunClip = Clip("run", 1), JumpClip = Clip("jump", 1), DownClip = Clip("down", 1);

	/// <summary>A thing that a 4 s clip carries past the runner, dodged by dodgeClip.</summary>
	static void Passing(GameObject parent, string name, string tag, GameObject runner, AnimationClip dodgeClip)
	{
		// Every passing thing starts at the origin of the scene and is moved only by its clip.
		GameObject go = Tagged(parent, tag, 0, 0, name);
		go.AddComponent<BoxCollider>();
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(Clip("pass-" + name, 4), "pass-" + name);
		// The 4 s clip becomes the default clip that PassingThing reads, so the touch check comes
		// 2 s after enabling.
		anim.clip = anim.GetClip("pass-" + name);
		PassingThing thing = go.AddComponent<PassingThing>();
		thing.runner = runner;
		thing.dodgeClip = dodgeClip;
	}

	GameObject NJumpLevel(float runTime, bool bonus)
	{
		// RunClip is static and shared by the tests, so setting its loop mode here also holds for
		// later tests.
		RunClip.wrapMode = WrapMode.Loop;
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBarSliderLine>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Button(scene, "button-jump", 450, 250);
		Button(scene, "button-down", 450, -250);
		GameObject runner = Child(scene, "RUNNER");
		// A low obstacle is dodged by jumping and a high one by ducking. The fish bonus has no
		// dodge clip, so it always reaches the runner.
		Passing(scene, "low", "OBSTACLE", runner, JumpClip);
		Passing(scene, "high", "OBSTACLE", runner, DownClip);
		if (bonus) Passing(scene, "fish", "BONUS", runner, null);
		StartLevel<GameRunNJump>("scene-9A", scene, g =>
		{
			g.runTime = runTime;
			g.clipRun = RunClip;
			g.clipJump = JumpClip;
			g.clipDown = DownClip;
		});
		return runner;
	}

	[Fact]
	public void NJumpJumpsOverLowAndDucksUnderHighObstaclesToAWin()
	{
		GameObject runner = NJumpLevel(15, false);
		GameObject obstacle = null;
		// The lambda both checks for the win and stores the next low or high obstacle in obstacle.
		// The loop goes on while an obstacle was found, and a timeout also ends it.
		while (RunUntil(() => Find("MENU-WIN") != null || (obstacle = Find("low") ?? Find("high")) != null, 20) && obstacle != null)
		{
			Animation a = obstacle.GetComponent<Animation>();
			// Runs until 0.5 s before the obstacle's halfway point, so the dodge clip is playing
			// when PassingThing checks.
			Engine.RunSeconds(a.clip.length / a[a.clip.name].speed / 2 - 0.5f);
			Tap(Find(obstacle.name == "low" ? "button-jump" : "button-down"));
			RunUntil(() => !obstacle.activeSelf);
			// Clearing obstacle keeps the obstacle just passed from being seen by the next check.
			obstacle = null;
		}
		Assert.NotNull(Find("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-9A"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NJumpHitsCostLivesABonusGivesOneBackAndNoLivesFail()
	{
		NJumpLevel(100, true);
		ProgressBar lives = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		List<float> seen = new List<float> { lives.GetCount() };
		Assert.True(RunUntil(() =>
		{
			// Records each new value of the lives bar, so the rise the bonus causes can be found
			// afterwards.
			if (lives.GetCount() != seen[seen.Count - 1]) seen.Add(lives.GetCount());
			return Find("MENU-FAIL") != null;
		}, 90));
		Assert.Equal(0, seen[seen.Count - 1]);
		// At least one value above the one before it shows that a bonus gave a life back.
		Assert.True(seen.Where((n, i) => i > 0 && n > seen[i - 1]).Any());
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-9A"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameRunTeam ---------------------------------------------------------------------------------

	GameObject[] TeamLevel(float raceTime)
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		GameObject[] runners = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			Button(scene, "button-" + (i + 1), -300 + 600 * i, -300);
			runners[i] = Child(scene, "RUNNER-" + (i + 1));
			// The runners stand at x -300 and 300, each above its own button.
			runners[i].transform.localPosition = new Vector3(-300 + 600 * i, 0, 0);
			ObjectAnimationPlayer player = runners[i].AddComponent<ObjectAnimationPlayer>();
			player.clips = new AnimationClip[] { Clip("run", 1), Clip("jump", 1), Clip("bump", 1) };
			player.messagesToStart = new string[0];
		}
		GameObject log = Engine.NewPrefab("log");
		log.tag = "OBSTACLE";
		// The log prefab is the only obstacle the game spawns, with a 100 by 100 collider.
		log.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		StartLevel<GameRunTeam>("scene-10", scene, g =>
		{
			g.runnerNames = new string[] { "RUNNER-1", "RUNNER-2" };
			g.obstacleProtos = new GameObject[] { log };
			g.raceTime = raceTime;
		});
		return runners;
	}

	/// <summary>Each runner jumps, by its button or its arrow key, when an obstacle is about to reach it.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TeamJumpsBothRunnersOverTheObstaclesToAWin(bool keys)
	{
		GameObject[] runners = TeamLevel(10);
		KeyCode[] arrows = { KeyCode.LeftArrow, KeyCode.RightArrow };
		while (Find("MENU-WIN") == null && Time.time < 30)
		{
			List<Touch> touches = new List<Touch>();
			for (int i = 0; i < 2; i++)
			{
				// An obstacle counts as near when it is 0 to 120 to the right of the runner.
				bool near = GameObject.FindGameObjectsWithTag("OBSTACLE").Any(o => o.transform.position.x - runners[i].transform.position.x is > 0 and < 120);
				// The key is set every frame to near, so it is released again once the obstacle is
				// past.
				if (keys) Input.SetKey(arrows[i], near);
				else if (near) touches.Add(new Touch { position = Camera.main.WorldToScreenPoint(Find("button-" + (i + 1)).transform.position), phase = TouchPhase.Began });
			}
			// The touches are replaced every frame, so a tap lasts one frame and an empty array
			// clears it.
			Input.touches = touches.ToArray();
			Engine.Frame();
		}
		Assert.NotNull(Find("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-10"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TeamRunnersHitByObstaclesUseUpTheFailsAndFail()
	{
		TeamLevel(90);
		ProgressBar fails = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		// With no input the fail bar reaches 3 within 10 s, and the fail menu opens within 20 s.
		Assert.True(RunUntil(() => fails.GetCount() == 3, 10));
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 20));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-10"));
	}

	// ---- GameRace ------------------------------------------------------------------------------------

	static GameObject RaceItem(string name, string tag)
	{
		GameObject item = Engine.NewPrefab(name);
		item.tag = tag;
		// A 60 by 60 box, so items hit the racer's radius-30 sphere.
		item.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		return item;
	}

	/// <summary>Scene-11 with GameRace: items start at (0, 300) and come down past RACER at y -250.</summary>
	GameObject RaceLevel(float shift, int lives, float raceTime)
	{
		GameObject scene = new GameObject("GAME");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Bar<ProgressBarSliderLine>(scene, "PROGRES");
		GameObject racer = Child(scene, "RACER");
		racer.transform.localPosition = new Vector3(0, -250, 0);
		racer.AddComponent<SphereCollider>().radius = 30;
		StartLevel<GameRace>("scene-11", scene, g =>
		{
			g.racerName = "RACER";
			g.obstaclesProtos = new GameObject[] { RaceItem("stone", "OBSTACLE") };
			g.bonusesProto = new GameObject[] { RaceItem("star", "BONUS") };
			g.obstacleStartPos = new Vector3(0, 300, 0);
			g.obstacleStartShift = shift;
			g.lifeCountMax = lives;
			g.raceTime = raceTime;
			// 4410 samples at 44100 Hz make a 0.1 s clip.
			g.crashAudio = AudioClip.Create("crash", 4410, 1, 44100, false);
		});
		return racer;
	}

	[Fact]
	public void RaceSteersAsideFromTheComingStonesToAWin()
	{
		GameObject racer = RaceLevel(10, 5, 30);
		while (Find("MENU-WIN") == null && Time.time < 40)
		{
			Vector3 at = racer.transform.position;
			// The stone looked for is one up to 150 above the racer and less than 100 to either
			// side of it.
			GameObject stone = GameObject.FindGameObjectsWithTag("OBSTACLE").FirstOrDefault(o => o.transform.position.y - at.y is > 0 and < 150 && Math.Abs(o.transform.position.x - at.x) < 100);
			// Moves the racer 200 from the stone, on the side it already is. With a stone at x 20
			// and the racer at 0, the racer goes to -180.
			if (stone != null) racer.transform.position = new Vector3(stone.transform.position.x + (stone.transform.position.x > at.x ? -200 : 200), at.y, at.z);
			Engine.Frame();
		}
		Assert.NotNull(Find("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-11"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RaceCrashesCostLivesABonusGivesOneBackAndNoLivesFail()
	{
		// A shift of 0 keeps every item at x 0, straight at the racer, so both stones and stars
		// reach it.
		RaceLevel(0, 8, 60);
		ProgressBar lives = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		List<float> seen = new List<float> { lives.GetCount() };
		Assert.True(RunUntil(() =>
		{
			if (lives.GetCount() != seen[seen.Count - 1]) seen.Add(lives.GetCount());
			return Find("MENU-FAIL") != null;
		}, 60));
		Assert.True(seen.Where((n, i) => i > 0 && n > seen[i - 1]).Any());
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-11"));
	}

	[Theory]
	[InlineData(0, 5, 30)]
	[InlineData(2, 7, 25)]
	public void RaceFailsInARowGiveMoreLivesAndAShorterRace(int fails, int lives, int seconds)
	{
		for (int i = 0; i < fails; i++) ACCOUNT.AddResults("scene-11", 0);
		RaceLevel(100, 5, 30);
		// With two fails in a row, lives go from 5 to 7 and the race shortens from 30 s to 25 s.
		Assert.Equal(lives, Find("PROGRESS-FAIL").GetComponent<ProgressBar>().GetCount());
		Assert.Equal(seconds, Find("PROGRES").GetComponent<ProgressBar>().maxCount);
	}
}
