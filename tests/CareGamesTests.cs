/*
 * Plays six care mini-games without a real player. Each Start method builds a small GAME hierarchy
 * of named children and starts the level through StartLevel, whose lambda sets the game's fields.
 * The tests then tap buttons, move the mouse and advance Engine time. Each test ends by checking
 * which menu opened, what ACCOUNT saved and that Engine recorded no exceptions. The walker, hills,
 * heat and cutScene fields are filled by a Start method and then read by the helpers and asserts
 * that follow, so the Start call must come first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The care games: GameCheckUley, GameKopatych, GameHeating, GameCleaner, GamePeeling, GameCutBranches.</summary>
public class CareGamesTests : GameScene
{
	/// <summary>
	/// 4410 samples at 44100 Hz make a 0.1 s mono clip, used wherever a game needs an AudioClip.
	/// </summary>
	static AudioClip Sound() { return AudioClip.Create("sound", 4410, 1, 44100, false); }

	/// <summary>
	/// Only the name and length are set; the games under test receive these clips as their
	/// animations.
	/// </summary>
	static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }

	/// <summary>
	/// The wait lets the move or animation started by the tap finish before the next input.
	/// </summary>
	static void TapAndWait(string button, float seconds)
	{
		Tap(Find(button));
		Engine.RunSeconds(seconds);
	}

	// ---- GameCheckUley: three hives at x -200, 0, 200 on a segment; the walker climbs with button-up

	GameObject walker;

	/// <summary>
	/// The three hives are tagged ITEM and each has open and closed children. beeDelay sets both
	/// the minimum and maximum bee delay, so the bee's timing is fixed; rounds becomes
	/// maxRoundCount.
	/// </summary>
	void StartUley(float beeDelay, int rounds)
	{
		GameObject scene = new GameObject("GAME");
		GameObject seg = Child(scene, "SEG");
		for (int i = 0; i < 3; i++)
		{
			GameObject hive = Child(seg, "hive-" + i);
			hive.tag = "ITEM";
			// i = 0, 1, 2 gives x -200, 0 and 200.
			hive.transform.localPosition = new Vector3(i * 200 - 200, 0, 0);
			Child(hive, "open");
			Child(hive, "closed");
		}
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		// The x comes from the name length: left (4) → -200, right (5) → -100, up (2) → -400.
		foreach (string b in new[] { "left", "right", "up" }) Button(scene, "button-" + b, b.Length * 100 - 600, -300);
		walker = Child(scene, "PLAYER");
		// The walker starts under the middle hive, one step from either end hive.
		walker.transform.localPosition = new Vector3(0, -100, 0);
		ObjectAnimationPlayer anim = walker.AddComponent<ObjectAnimationPlayer>();
		anim.clips = new[] { Clip("idle", 1), Clip("walk", 1), Clip("climb", 1) };
		anim.messagesToStart = new string[0];
		StartLevel<GameCheckUley>("scene-8", scene, g =>
		{
			g.playerObj = walker;
			g.segProto = seg;
			g.beesProto = Engine.NewPrefab("BEE");
			g.beeMoveTime = 0.1f;
			g.beeDelayMin = g.beeDelayMax = beeDelay;
			g.maxRoundCount = rounds;
			g.onCorrectAudio = g.onWrongAudio = Sound();
		});
	}

	/// <summary>Walks to hive i (0 at the left) and climbs it.</summary>
	void Climb(int i)
	{
		// Each step moves toward the hive's x and waits 0.4 s. The loop stops on an exact match or
		// after three steps, so a walk that never lands on the hive cannot spin forever. For
		// example, at -200 walking to hive 2 takes two right taps.
		for (int n = 0; n < 3 && walker.transform.position.x != i * 200 - 200; n++)
			TapAndWait(walker.transform.position.x < i * 200 - 200 ? "button-right" : "button-left", 0.4f);
		TapAndWait("button-up", 1.1f);
	}

	/// <summary>
	/// A bee delay of 1000 keeps the bee from settling on any hive during play, so all three climbs
	/// succeed in both rounds.
	/// </summary>
	[Fact]
	public void CheckUleyEveryHiveOpenedOnEveryRoundWins()
	{
		StartUley(1000, 2);
		for (int round = 0; round < 2; round++)
		{
			for (int i = 0; i < 3; i++) Climb(i);
			// The pause lets the next round begin before the climbs start again.
			Engine.RunSeconds(1.2f);
		}
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-8"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Ten rounds keep the level from being won before the third mistake.
	/// </summary>
	[Fact]
	public void CheckUleyClimbingAHiveWithABeeIsAMistakeAndTheThirdFails()
	{
		StartUley(3, 10);
		ObjectPatrol bee = Find("BEE(Clone)").GetComponent<ObjectPatrol>();
		for (int m = 0; m < 3; m++)
		{
			// The first wait runs until the bee leaves a place and the second until it lands on
			// one, so the climb always targets the hive the bee has just taken.
			RunUntil(() => bee.GetCurrentPlaceIndex() < 0);
			RunUntil(() => bee.GetCurrentPlaceIndex() >= 0);
			int i = bee.GetCurrentPlaceIndex();
			Climb(i);
			// The hive is matched by world x. Its open child must stay inactive because a hive
			// holding a bee is not opened.
			GameObject hive = ObjBase.GetChilds(Find("SEG(Clone)")).First(h => h.transform.position.x == i * 200 - 200);
			Assert.False(ObjBase.findWithNameDeep(hive, "open").activeSelf);
		}
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-8"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameKopatych: four hills two units high (the indicator's two children), flattened by four buttons

	static readonly string[] hillButtons = { "button-left-down", "button-left-up", "button-right-up", "button-right-down" };
	/// <summary>
	/// StartKopatych fills this array and the tests read the hills' counts from it.
	/// </summary>
	ProgressBar[] hills = new ProgressBar[4];

	void StartKopatych(float budget)
	{
		GameObject scene = new GameObject("GAME");
		Child(scene, "KOP");
		GameObject hillsRoot = Child(scene, "HILLS"), indicators = Child(scene, "INDICATORS");
		for (int i = 0; i < 4; i++)
		{
			hills[i] = Bar<ProgressBar>(hillsRoot, "hill-" + i);
			Bar<ProgressBar>(indicators, "indicator-" + i);
			// The buttons sit at x -200, -100, 0 and 100.
			Button(scene, hillButtons[i], i * 100 - 200, -300);
		}
		Bar<ProgressBarScale>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameKopatych>("scene-4", scene, g =>
		{
			g.clipUp = Clip("up", 0.2f);
			g.clipDown = Clip("down", 0.2f);
			g.maxTotalValue = budget;
		});
	}

	/// <summary>
	/// With a growth budget of 2, six seconds of growth leaves every hill between 0.1 and 1.9, so
	/// none is full. Each pass then flattens the first hill that is still above 0, with up to 20
	/// taps.
	/// </summary>
	[Fact]
	public void KopatychHillsFlattenedAfterTheGrowthIsSpentWin()
	{
		StartKopatych(2);
		Engine.RunSeconds(6);
		Assert.All(hills, h => Assert.InRange(h.GetCount(), 0.1f, 1.9f));
		for (int n = 0; n < 20 && Find("MENU-WIN") == null; n++)
		{
			int i = System.Array.FindIndex(hills, h => h.GetCount() > 0);
			// Once every hill is flat but the menu has not appeared yet, the index is -1 and
			// button 0 is tapped instead.
			TapAndWait(hillButtons[i < 0 ? 0 : i], 0.3f);
		}
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-4"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// A budget of 100 never runs out, so the hills keep growing until the fail limit is reached: 3
	/// full hills with no prior fails, 4 after one.
	/// </summary>
	[Theory]
	[InlineData(0, 3)]
	[InlineData(1, 4)]
	public void KopatychFailsWhenFullHillsReachALimitThatGrowsWithFailsInARow(int failsBefore, int fullHills)
	{
		// Saving a result of 0 stars records a fail in a row.
		for (int i = 0; i < failsBefore; i++) ACCOUNT.AddResults("scene-4", 0);
		StartKopatych(100);
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 40));
		// A hill counts as full at 2, the height of the indicator's two children.
		Assert.Equal(fullHills, hills.Count(h => h.GetCount() >= 2));
		Assert.Equal(failsBefore + 1, ACCOUNT.GetFailsInRow("scene-4"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameHeating: two switchers, heaters and needle devices on scene-3 (gold 60 s: the bar fills in 50 s)

	ProgressBar heat;

	/// <summary>
	/// Each switcher gets a 40 x 40 collider so it can be tapped. The test never adds
	/// GameHeatingDevice itself, so the components are fetched from the device children only after
	/// StartLevel.
	/// </summary>
	GameHeatingDevice[] StartHeating()
	{
		GameObject scene = new GameObject("GAME");
		GameObject heaters = Child(scene, "HEATERS"), switchers = Child(scene, "SWITCHERS"), devices = Child(scene, "DEVICES");
		for (int i = 0; i < 2; i++)
		{
			Child(Child(heaters, "heater-" + i), "fire");
			GameObject switcher = Child(switchers, "switch-" + i);
			switcher.transform.localPosition = new Vector3(i * 100, -300, 0);
			switcher.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
			switcher.AddComponent<SpriteTextureMap2D>();
			switcher.AddComponent<ObjectButtonSprite>();
			Child(Child(devices, "device-" + i), "arrow");
		}
		heat = Bar<ProgressBarScale>(scene, "PROGRESS");
		StartLevel<GameHeating>("scene-3", scene);
		return ObjBase.GetChilds(devices).Select(d => d.GetComponent<GameHeatingDevice>()).ToArray();
	}

	static void Switch(int i) { Tap(Find("switch-" + i)); }

	[Fact]
	public void HeatingDevicesKeptInRangeFillTheHeatAndWin()
	{
		GameHeatingDevice[] devices = StartHeating();
		// A device is switched off when overheated and on when cold. This keeps both in range for
		// up to 400 × 0.2 = 80 s.
		for (int n = 0; n < 400 && Find("MENU-WIN") == null; n++)
		{
			for (int i = 0; i < 2; i++) if (devices[i].IsOn() ? devices[i].IsOverheat() : devices[i].IsCold()) Switch(i);
			Engine.RunSeconds(0.2f);
		}
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-3"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// The warm-up window moves later as fails in a row grow: 2.5–4.2 s with none, 4.2–6.5 s after
	/// two.
	/// </summary>
	[Theory]
	[InlineData(0, 2.5f, 4.2f)]
	[InlineData(2, 4.2f, 6.5f)]
	public void HeatingFillsByTheShareInRangeWarmsSlowerAfterFailsAndTimesOutCold(int failsBefore, float minWarmUp, float maxWarmUp)
	{
		for (int i = 0; i < failsBefore; i++) ACCOUNT.AddResults("scene-3", 0);
		GameHeatingDevice[] devices = StartHeating();
		Switch(0);
		float on = Time.time;
		RunUntil(() => devices[0].IsHeating());
		Assert.InRange(Time.time - on, minWarmUp, maxWarmUp);
		float before = heat.GetCount();
		Engine.Frame();
		// The expected value assumes a 0.02 s frame. With one of the two devices heating, the step
		// is 0.02 × 0.5 × 1000 / 50 = 0.2 per frame.
		Assert.Equal(0.02f * 0.5f * 1000 / 50, heat.GetCount() - before, 3);
		Switch(1);
		RunUntil(() => devices[1].IsHeating());
		before = heat.GetCount();
		Engine.Frame();
		// With both devices heating, the step doubles to 0.4 per frame.
		Assert.Equal(0.02f * 1000 / 50, heat.GetCount() - before, 3);
		// Switching both off lets them go cold, and the level times out to MENU-FAIL within 120 s.
		Switch(0);
		Switch(1);
		Assert.True(RunUntil(() => Find("MENU-FAIL") != null, 120));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameCleaner: two 100 x 100 spots to wipe

	GameObject[] StartCleaner(float releaseHeight)
	{
		// The spots sit at x -200 and 200. A pixels-per-unit of 1 makes each sprite 100 world
		// units wide. releaseHeight is the game's releaseChildrenHeight.
		GameObject scene = new GameObject("GAME");
		GameObject items = Child(scene, "DIRT");
		Texture2D texture = new Texture2D(100, 100);
		for (int i = 0; i < 2; i++)
		{
			GameObject spot = Child(items, "spot-" + i);
			spot.transform.localPosition = new Vector3(i * 400 - 200, 0, 0);
			SpriteRenderer sprite = spot.AddComponent<SpriteRenderer>();
			sprite.sprite = Sprite.Create(texture, new Rect(0, 0, 100, 100), Vector2.one / 2, 1);
			sprite.sharedMaterial = new Material();
			Child(spot, "leaf");
		}
		Bar<ProgressBar>(scene, "PROGRESS");
		StartLevel<GameCleaner>("scene-7", scene, g =>
		{
			g.itemsContainerName = "DIRT";
			g.onCleanSounds = new[] { Sound() };
			g.releaseChildrenHeight = releaseHeight;
		});
		return ObjBase.GetChilds(items);
	}

	/// <summary>Holds the mouse on the object and rubs it 20 pixels a frame over the given distance.</summary>
	static void Wipe(GameObject obj, float distance)
	{
		// The mouse first holds still for two frames. It then swings ±10 px around the centre, 20
		// px per frame, for distance / 20 frames: 120 gives 6 frames and 40 gives 2.
		Vector3 at = Camera.main.WorldToScreenPoint(obj.transform.position);
		Input.mousePosition = at;
		Input.SetMouseButton(0, true);
		Engine.Frames(2);
		for (int n = 0; n < distance / 20; n++)
		{
			Input.mousePosition = at + Vector3.right * (n % 2 == 0 ? 10 : -10);
			Engine.Frame();
		}
		Input.SetMouseButton(0, false);
		// The three frames after release let the game handle the button going up.
		Engine.Frames(3);
	}

	[Fact]
	public void CleanerEverySpotWipedWins()
	{
		// 120 px of rubbing is enough to clear a spot completely.
		foreach (GameObject spot in StartCleaner(0)) Wipe(spot, 120);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-7"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CleanerSpotFadesByTheWipedDistanceReleasesItsChildrenWhenCleanAndTimeoutFails()
	{
		GameObject[] spots = StartCleaner(50);
		ProgressBar progress = Find("PROGRESS").GetComponent<ProgressBar>();
		// After 40 px the spot is only partly faded, with alpha between 0.6 and 0.8, and progress
		// stays at 0.
		Wipe(spots[0], 40);
		Assert.InRange(ObjBase.GetAlpha(spots[0]), 0.6f, 0.8f);
		Assert.Equal(0, progress.GetCount());
		Wipe(spots[0], 100);
		// The wait gives the cleaned spot time to release its leaf child.
		Engine.RunSeconds(0.6f);
		Assert.Equal(0, ObjBase.GetAlpha(spots[0]));
		// The leaf ends at y 50, the releaseHeight passed to StartCleaner.
		Assert.Equal(50, spots[0].transform.GetChild(0).position.y, 2);
		Assert.Equal(1, progress.GetCount());
		// The second spot is never wiped, so the timeout fails the level.
		Engine.RunSeconds(120);
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GamePeeling: two boxes that slide in, each with two peels taken off by rightward swipes

	GameObject[] StartPeeling()
	{
		GameObject scene = new GameObject("GAME");
		Texture2D texture = new Texture2D(80, 80);
		for (int b = 0; b < 2; b++)
		{
			GameObject box = Child(scene, "BOX-" + b);
			// Both boxes start at x 1500, and the game slides them in one at a time.
			box.transform.localPosition = new Vector3(1500, 0, 0);
			GameObject items = Child(box, "ITEMS");
			for (int i = 0; i < 2; i++)
			{
				GameObject peel = Child(items, "peel-" + i);
				peel.transform.localPosition = new Vector3(i * 200 - 100, 0, 0);
				SpriteRenderer sprite = peel.AddComponent<SpriteRenderer>();
				sprite.sprite = Sprite.Create(texture, new Rect(0, 0, 80, 80), Vector2.one / 2, 1);
				sprite.sharedMaterial = new Material();
			}
			GameObject chank = Child(scene, "CHANK-" + b);
			chank.AddComponent<SpriteTextureMap2D>();
			// lastCader 3 gives each chank an animated sprite with frames up to 3.
			chank.AddComponent<AnimatedSprite>().lastCader = 3;
		}
		Bar<ProgressBar>(scene, "SLIDER");
		Bar<ProgressBar>(scene, "PROGRESS");
		StartLevel<GamePeeling>("scene-9", scene, g =>
		{
			g.containersNames = new[] { "BOX-0", "BOX-1" };
			g.chanksNames = new[] { "CHANK-0", "CHANK-1" };
			g.dragAngleMin = -45;
			g.dragAngleMax = 45;
			g.onPeelSound = g.onOkSound = new[] { Sound() };
		});
		// The 1.1 s wait lets the first box slide in to x 0 before the test reads it.
		Engine.RunSeconds(1.1f);
		return new[] { Find("BOX-0"), Find("BOX-1") };
	}

	/// <summary>Presses on the object and drags by the given screen offset in five steps.</summary>
	static void Swipe(GameObject obj, Vector3 by)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(obj.transform.position);
		Input.mousePosition = at;
		Input.SetMouseButton(0, true);
		Engine.Frames(2);
		for (int n = 1; n <= 5; n++)
		{
			// The drag reaches by in five equal steps, for example 12 px each for a 60 px swipe.
			Input.mousePosition = at + by * n / 5;
			Engine.Frame();
		}
		Input.SetMouseButton(0, false);
		Engine.Frames(3);
	}

	[Fact]
	public void PeelingEveryBoxPeeledWins()
	{
		foreach (GameObject box in StartPeeling())
		{
			Assert.Equal(0, box.transform.position.x, 2);
			foreach (GameObject peel in ObjBase.GetChilds(box, "ITEMS")) Swipe(peel, Vector3.right * 60);
			// When no peels are left the lookup can return null, so it is swapped for an empty
			// array.
			Assert.Empty(ObjBase.GetChilds(box, "ITEMS") ?? new GameObject[0]);
			// The wait lets the next box slide in.
			Engine.RunSeconds(1.1f);
		}
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-9"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PeelingFadesBySwipesWithinTheAnglesGoesOnFromAPartSwipeAndTimeoutFails()
	{
		GameObject peel = ObjBase.GetChilds(StartPeeling()[0], "ITEMS")[0];
		// Left and up swipes fall outside the -45 to 45 degree range, so the alpha stays 1.
		Swipe(peel, Vector3.left * 60);
		Swipe(peel, Vector3.up * 60);
		Assert.Equal(1, ObjBase.GetAlpha(peel));
		Swipe(peel, Vector3.right * 20);
		// Fading builds up across swipes: 20 px gives 0.6, 35 px gives 0.3, and by 41 px the peel
		// is removed.
		Assert.Equal(0.6f, ObjBase.GetAlpha(peel), 2);
		Swipe(peel, Vector3.right * 15);
		Assert.Equal(0.3f, ObjBase.GetAlpha(peel), 2);
		Swipe(peel, Vector3.right * 6);
		// Unity's == null is true for a destroyed object, so this checks the peel was removed.
		Assert.True(peel == null);
		Engine.RunSeconds(120);
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameCutBranches: segments of two branch slots scroll right at a steady speed past the walker
	// at x -200; four segments to go, whose branches (1 + 1 + 2) make the gold count of 4

	GameObject cutScene;

	void StartCutBranches()
	{
		// The segment starts at x -300 with branches at local (0, 100) and (-150, -100), each with
		// a 60 x 60 collider so it can be tapped.
		cutScene = new GameObject("GAME");
		GameObject seg = Child(cutScene, "SEG");
		seg.transform.localPosition = new Vector3(-300, 0, 0);
		Material wood = new Material { name = "tree" };
		for (int i = 0; i < 2; i++)
		{
			GameObject branch = Child(seg, "branch-" + i);
			branch.transform.localPosition = new Vector3(-150 * i, 100 - 200 * i, 0);
			branch.AddComponent<MeshRenderer>().sharedMaterial = wood;
			branch.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		}
		string frames = string.Concat(new[] { 1, 2, 3 }.Select(n => "<key>piece" + n + ".png</key><dict><key>frame</key><string>{{0,0},{10,10}}</string></dict>"));
		// The plist is registered under the same name as the branch material, tree, and lists
		// three frames, piece1 to piece3.
		Resources.Register("tree", new TextAsset("<plist><dict><key>frames</key><dict>" + frames + "</dict></dict></plist>"));
		GameObject walker = Child(cutScene, "walker");
		walker.transform.localPosition = new Vector3(-200, 0, 0);
		walker.AddComponent<Animation>().clip = Clip("walk", 1);
		Child(cutScene, "cutter").AddComponent<Animation>().clip = Clip("cut", 0.5f);
		Bar<ProgressBarScale>(cutScene, "PROGRESS-LEN");
		StartLevel<GameCutBranches>("scene-6", cutScene, g =>
		{
			g.treeSegName = "SEG";
			g.treeSegDist = new Vector3(-300, 0, 0);
			g.treeSegCountMax = 4;
			g.speedMin = g.speedMax = new Vector2(300, 0);
			g.targetProto = Engine.NewPrefab("TARGET");
			g.onCutAudios = new[] { Sound() };
		});
	}

	/// <summary>Taps up to count branches as each comes within 300 of the walker, until the run ends.</summary>
	void CutBranches(int count)
	{
		// The branch's x is found by adding its local x to its segment's local x.
		System.Func<GameObject, float> x = b => b.transform.parent.localPosition.x + b.transform.localPosition.x;
		// The 60 s cap stops the loop if neither menu ever opens.
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 60)
		{
			// Only active branches with no children count. They must lie in the 300 units before
			// the walker, x in (-500, -200], as the segments scroll right toward it.
			GameObject branch = ObjBase.GetChilds(cutScene).Where(g => g.name == "SEG(Clone)").SelectMany(g => ObjBase.GetChilds(g) ?? new GameObject[0])
				.FirstOrDefault(b => b.activeInHierarchy && b.transform.childCount == 0 && x(b) <= -200 && x(b) > -500);
			// count only goes down when a branch is found, so exactly count branches are tapped.
			// Frames keep running until the run ends.
			if (branch != null && count-- > 0) Tap(branch);
			Engine.Frame();
		}
	}

	[Fact]
	public void CutBranchesEveryBranchCutWins()
	{
		StartCutBranches();
		// Four cuts take every branch, the gold count, so the test expects 3 stars.
		CutBranches(4);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-6"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Three of four branches, three quarters, still wins with 1 star. Two fail the level, adding
	/// one fail in a row.
	/// </summary>
	[Theory]
	[InlineData(3, 1)]
	[InlineData(2, 0)]
	public void CutBranchesStarsNeedThreeQuartersCutOrTheRunFails(int cuts, int stars)
	{
		StartCutBranches();
		CutBranches(cuts);
		Assert.NotNull(OpenedMenu(stars > 0 ? "MENU-WIN" : "MENU-FAIL"));
		Assert.Equal(stars, ACCOUNT.GetStars("scene-6"));
		Assert.Equal(stars > 0 ? 0 : 1, ACCOUNT.GetFailsInRow("scene-6"));
		Assert.Empty(Engine.exceptions);
	}
}
