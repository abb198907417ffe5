/*
 * Plays each aim and throw mini-game (GameFly, GameThrow, GameThrowAuto, GameHockey,
 * GameHockeyThrow, GameChapay) through a scene built for it, and checks which result menu opens,
 * the stars the account records and that the engine logged no exceptions. Each Start helper builds
 * a GAME hierarchy of named children, then starts the level with the game's fields set in the
 * lambda. The tests then drive input with Drag or Tap and advance the engine by frames or seconds.
 * They stand in for physics by moving objects and sending OnCollisionEnter through Collide. Fields
 * such as flyer, gates and autoTarget carry the objects a Start helper made to the helpers and
 * asserts of the same test.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The aim and throw mini-games: the test plays the physics engine's part (it delivers the
/// collisions and moves what the engine would move).
/// </summary>
public class AimGamesTests : GameScene
{
	/// <summary>
	/// Every test plays this one level id, and AssertResult reads the stars that ACCOUNT holds for
	/// it, so a result menu alone does not pass a test.
	/// </summary>
	const string Level = "scene-5";

	/// <summary>Hears the messages that ROOT hands down to the scene, as the scene's other objects do.</summary>
	public class Heard : ObjBase
	{
		/// <summary>
		/// Messages are kept in the order they arrive, so tests can compare the HIT and MISS
		/// sequence or just look for one message.
		/// </summary>
		public readonly System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
		protected override void CatchMessage(string message) { messages.Add(message); }
	}

	static AnimationClip Clip(string name, float length = 0.2f)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	/// <summary>An Animation with its clip in its list, as the scene's inspector holds it.</summary>
	static void Anim(GameObject go, string name, float length)
	{
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(Clip(name, length), name);
		// The clip is both added under its name and set as the Animation's default clip.
		anim.clip = anim.GetClip(name);
	}

	static void Collide(GameObject obj, GameObject other)
	{
		// The contact carries the other object's collider and a normal fixed at Vector3.up,
		// whatever the real geometry would give.
		Collider c = other.GetComponent<Collider>();
		obj.SendMessage("OnCollisionEnter", new Collision(c, new ContactPoint[] { new ContactPoint(Vector3.up, c) }));
	}

	/// <summary>Presses the mouse at a world point, drags it to another and releases it.</summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		// Points are converted through the main camera, so the game reads the same world points
		// back; press, drag and release each last three frames, so they fall in separate frames.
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
			// The first target sits at (200,160,0) and the second at (400,320,0).
			targets[i].transform.position = new Vector3(200, 160, 0) * (i + 1);
			targets[i].AddComponent<BoxCollider>().size = new Vector3(60, 60, 10);
		}
		obstacle = Child(loc, "WALL");
		obstacle.tag = "OBSTACLE";
		// The wall at (100,90,0) is 20 wide and 100 tall and lies between the origin and the first
		// target.
		obstacle.transform.position = new Vector3(100, 90, 0);
		obstacle.AddComponent<BoxCollider>().size = new Vector3(20, 100, 10);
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

	/// <summary>
	/// Pulls the flyer back down-left at full strength, so that it flies up-right on an arc through
	/// the next target (each 200 right and 160 up from the last); when it meets the object, the
	/// physics engine reports the contact.
	/// </summary>
	void Launch(GameObject meets = null)
	{
		Vector3 p = flyer.transform.position;
		// The pull is 150 left and 150 down, about 212 long; the tests use it as full strength.
		Drag(p, p - new Vector3(150, 150, 0));
		if (meets == null) return;
		// Waits up to two seconds for the flyer to come within 30 units of the object, then
		// delivers the contact itself, as the physics engine would.
		Assert.True(RunUntil(() => (flyer.transform.position - meets.transform.position).magnitude < 30, 2));
		Collide(flyer, meets);
	}

	[Fact]
	public void FlyLandsOnEachTargetAndWins()
	{
		StartFly();
		foreach (GameObject target in targets)
		{
			Launch(target);
			// Landing is detected as the flyer being reparented under the target; one more second
			// passes before the next launch.
			Assert.True(RunUntil(() => flyer.transform.parent == target.transform, 5));
			Engine.RunSeconds(1);
		}
		// Landing on both targets gives three stars.
		AssertResult("MENU-WIN", 3);
	}

	[Fact]
	public void FlyCrashesOnFloorAndObstacleUntilFail()
	{
		StartFly();
		Launch();
		// A launch that meets nothing must hide the flyer within five seconds and bring it back
		// within five more.
		Assert.True(RunUntil(() => !flyer.activeSelf, 5));
		Assert.True(RunUntil(() => flyer.activeSelf, 5));
		Launch(obstacle);
		// Against the wall the flyer must vanish within 0.6 seconds, far sooner than the floor
		// case allows.
		Assert.True(RunUntil(() => !flyer.activeSelf, 0.6f));
		Assert.True(RunUntil(() => flyer.activeSelf, 5));
		// After the reset the flyer is back under START, ready to launch again.
		Assert.Equal("START", flyer.transform.parent.name);
		// This third failed launch ends the level with the fail menu and zero stars.
		Launch();
		AssertResult("MENU-FAIL", 0);
	}

	// ---- GameThrow ----

	/// <summary>A catapult at the origin, three items to throw and a target on the arc of a full pull down-left.</summary>
	Heard StartThrow()
	{
		GameObject scene = new GameObject("GAME");
		Heard heard = Child(scene, "HEARD").AddComponent<Heard>();
		Child(scene, "CATAPULT");
		Anim(Child(scene, "CATAPULT-ANIM"), "pull", 1);
		GameObject items = Child(scene, "ITEMS");
		// Three items, each with a Rigidbody, make up the set the game throws from.
		for (int i = 1; i <= 3; i++) Child(items, "item-" + i).AddComponent<Rigidbody>();
		Child(scene, "ITEM-PLACE").transform.position = new Vector3(-50, 0, 0);
		Child(scene, "TARGET").transform.position = new Vector3(500, 255, 0);
		Bar<ProgressBar>(scene, "PROGRESS").maxCount = 3; // GameThrow does not size its bars: the scene does
		GameObject dot = Engine.NewPrefab("DOT");
		StartLevel<GameThrow>(Level, scene, g =>
		{
			g.targetName = "TARGET";
			g.catapultName = "CATAPULT";
			g.catapultAnimatorName = "CATAPULT-ANIM";
			g.itemPlaceName = "ITEM-PLACE";
			g.itemProtoSetName = "ITEMS";
			g.progressBarNames = new string[] { "PROGRESS" };
			g.traceItem = dot;
			g.floorY = -300;
			// With maxFailCount 1 the second miss fails the level: the fail test records MISS,
			// HIT, MISS before the fail menu.
			g.maxFailCount = 1;
			g.onStartMessage = g.messageToStart = "THROW_START";
			g.onFinishMessage = g.messageToWin = "THROW_DONE";
			g.onFailMessage = g.messageToFail = "THROW_FAIL";
			g.onHitMessage = "HIT";
			g.onMissMessage = "MISS";
		});
		return heard;
	}

	/// <summary>Pulls back from the catapult and waits until the item has landed.</summary>
	static void Throw(Vector3 pull)
	{
		// Each drag starts at the world origin, and two seconds of play follow so the item can
		// land.
		Drag(new Vector3(0, 0, 0), pull);
		Engine.RunSeconds(2);
	}

	[Fact]
	public void ThrowHitsTheTargetWithEveryItemAndWins()
	{
		Heard heard = StartThrow();
		// Three full pulls down-left, the same pull the target was placed for.
		for (int i = 0; i < 3; i++) Throw(new Vector3(-150, -150, 0));
		Assert.Equal(new string[] { "HIT", "HIT", "HIT" }, heard.messages.FindAll(m => m == "HIT" || m == "MISS"));
		// Three hits out of three give one star in this game.
		AssertResult("MENU-WIN", 1);
	}

	[Fact]
	public void ThrowMissesPastTheLimitFailAndAShortPullThrowsNothing()
	{
		Heard heard = StartThrow();
		// A 30 by 30 pull is too short: no item flies, and neither HIT nor MISS is recorded for
		// it.
		Throw(new Vector3(-30, -30, 0));
		// Pulling down-right sends the item the wrong way: the first MISS.
		Throw(new Vector3(150, -150, 0));
		Throw(new Vector3(-150, -150, 0));
		// The second miss passes maxFailCount and fails the level.
		Throw(new Vector3(150, -150, 0));
		Assert.Equal(new string[] { "MISS", "HIT", "MISS" }, heard.messages.FindAll(m => m == "HIT" || m == "MISS"));
		AssertResult("MENU-FAIL", 0);
	}

	// ---- GameThrowAuto ----

	GameObject autoTarget;
	ProgressBar autoBar;

	/// <summary>One launcher on the left that throws three items by itself; the player steers the target.</summary>
	GameThrowAuto StartThrowAuto(bool goBack = false)
	{
		GameObject scene = new GameObject("GAME");
		GameObject launcher = Child(scene, "LAUNCHER");
		// The launcher stands at (-400,-200,0) and carries the swing animation, an ObjectAnimator
		// and the CATAPULT and ITEM-PLACE children the game looks up.
		launcher.transform.position = new Vector3(-400, -200, 0);
		Anim(launcher, "swing", 0.5f);
		Child(launcher, "CATAPULT");
		Child(launcher, "ITEM-PLACE");
		launcher.AddComponent<ObjectAnimator>();
		GameObject items = Child(scene, "ITEMS");
		for (int i = 1; i <= 3; i++) Child(items, "item-" + i);
		autoTarget = Child(scene, "TARGET");
		autoBar = Bar<ProgressBar>(scene, "PROGRESS");
		AudioClip[] audio = { AudioClip.Create("a", 100, 1, 44100, false) };
		return StartLevel<GameThrowAuto>(Level, scene, g =>
		{
			g.targetName = "TARGET";
			g.launcherNames = new string[] { "LAUNCHER" };
			g.itemProtoSetName = "ITEMS";
			g.progressBarNames = new string[] { "PROGRESS" };
			g.floorY = -300;
			g.goBack = goBack;
			g.audioOnThrow = g.audioOnTarget = g.audioOnLost = audio;
		});
	}

	/// <summary>Waits for the next throw; a catching player moves the target onto the item in flight.</summary>
	ObjectBallistic AutoThrow(GameThrowAuto game, bool catchIt, bool wait = true)
	{
		ObjectBallistic item = null;
		// The lambda assigns item as it searches, so once an ObjectBallistic appears anywhere
		// under the game, the loop stops with that item in hand.
		Assert.True(RunUntil(() => (item = game.GetComponentInChildren<ObjectBallistic>()) != null, 5));
		// After 0.4 seconds of flight, the target jumps onto the item to catch it, or to
		// (5000,5000,0), far from any flight, to miss it.
		Engine.RunSeconds(0.4f);
		autoTarget.transform.position = catchIt ? item.transform.position : new Vector3(5000, 5000, 0);
		// !item uses Unity's bool test on the object, which turns true once the item is destroyed;
		// with wait false the caller checks that itself.
		Assert.True(!wait || RunUntil(() => !item, 5));
		return item;
	}

	[Fact]
	public void ThrowAutoHitsCaughtByTheTargetWin()
	{
		GameThrowAuto game = StartThrowAuto();
		for (int i = 0; i < 3; i++) AutoThrow(game, true);
		AssertResult("MENU-WIN", 3);
	}

	[Fact]
	public void ThrowAutoMissesOnTheFloorToTheLimitFail()
	{
		GameThrowAuto game = StartThrowAuto();
		AutoThrow(game, false);
		AutoThrow(game, false);
		// Two misses leave the level running; the third brings the fail menu.
		Assert.Null(Find("MENU-FAIL"));
		AutoThrow(game, false);
		AssertResult("MENU-FAIL", 0);
	}

	[Fact]
	public void ThrowAutoGoBackScoresAHitWhenTheItemIsBackAtTheLauncher()
	{
		GameThrowAuto game = StartThrowAuto(true);
		ObjectBallistic item = AutoThrow(game, true, false);
		// With goBack, three frames after the catch the item still exists and the bar still reads
		// 0; the point is counted only when the item disappears, back at the launcher.
		Engine.Frames(3);
		Assert.True(item);
		Assert.Equal(0, autoBar.GetCount());
		Assert.True(RunUntil(() => !item, 5));
		Assert.Equal(1, autoBar.GetCount());
		AutoThrow(game, true);
		AutoThrow(game, true, false);
		AssertResult("MENU-WIN", 3);
	}

	// ---- GameHockey ----

	GameObject gates;

	/// <summary>My puck on the left, two enemy pucks in the middle and the gates on the right.</summary>
	GameObject[] StartHockey()
	{
		GameObject scene = new GameObject("GAME");
		Child(scene, "HEARD").AddComponent<Heard>();
		GameObject my = Child(Child(scene, "ITEMS-MY"), "my-1");
		GameObject enemies = Child(scene, "ITEMS-ENEMY");
		GameObject[] pucks = { my, Child(enemies, "enemy-1"), Child(enemies, "enemy-2") };
		for (int i = 0; i < 3; i++)
		{
			// My puck starts at (-300,0,0), enemy-1 at (0,0,0) and enemy-2 at (0,100,0).
			pucks[i].transform.position = new Vector3(i == 0 ? -300 : 0, i == 2 ? 100 : 0, 0);
			pucks[i].AddComponent<SphereCollider>().radius = 30;
			// Gravity is off, so the pucks move only by the velocities that the game and the test
			// give them.
			pucks[i].AddComponent<Rigidbody>().useGravity = false;
		}
		gates = Child(scene, "GATES");
		gates.tag = "OBSTACLE";
		gates.transform.position = new Vector3(400, 0, 0);
		gates.AddComponent<BoxCollider>().size = new Vector3(20, 300, 10);
		Bar<ProgressBar>(scene, "PROGRESS");
		GameObject dot = Engine.NewPrefab("DOT");
		StartLevel<GameHockey>(Level, scene, g =>
		{
			g.dotProto = dot;
			g.onBumpAudios = new AudioClip[] { AudioClip.Create("bump", 100, 1, 44100, false) };
			g.onEnemyOutMessage = "ENEMY_OUT";
		});
		return pucks;
	}

	/// <summary>The physics engine carries the enemy puck into the gates.</summary>
	void KnockOut(GameObject my, GameObject enemy)
	{
		Collide(my, enemy);
		// The enemy is moved onto the gates before the contact is reported, standing in for its
		// slide across the table.
		enemy.transform.position = gates.transform.position;
		Collide(enemy, gates);
		Engine.Frames(2);
	}

	[Fact]
	public void HockeyKnocksEveryEnemyIntoTheGatesAndWins()
	{
		GameObject[] pucks = StartHockey();
		Drag(pucks[0].transform.position, pucks[0].transform.position - new Vector3(150, 0, 0));
		KnockOut(pucks[0], pucks[1]);
		KnockOut(pucks[0], pucks[2]);
		// The test brings my puck to rest itself before checking the result.
		pucks[0].GetComponent<Rigidbody>().velocity = Vector3.zero;
		AssertResult("MENU-WIN", 1);
	}

	[Fact]
	public void HockeyShortDragBumpTowardTheGatesAndMyPuckAtTheBorder()
	{
		GameObject[] pucks = StartHockey();
		Rigidbody my = pucks[0].GetComponent<Rigidbody>();
		Drag(pucks[0].transform.position, pucks[0].transform.position - new Vector3(30, 0, 0));
		// A 30-unit drag leaves the puck still, while a 150-unit drag to the left gives (5,0,0):
		// to the right, against the pull.
		Assert.Equal(Vector3.zero, my.velocity);
		Drag(pucks[0].transform.position, pucks[0].transform.position - new Vector3(150, 0, 0));
		Assert.Equal(new Vector3(5, 0, 0), my.velocity);
		Collide(pucks[0], pucks[2]);
		// A hit enemy is sent toward the gates at speed 5: for enemy-2 at (0,100,0) the direction
		// is (400,-100,0), normalized, about (4.85,-1.21,0) once scaled.
		Assert.Equal((gates.transform.position - pucks[2].transform.position).normalized * 5, pucks[2].GetComponent<Rigidbody>().velocity);
		KnockOut(pucks[0], pucks[1]);
		// My puck meeting the gates must not remove it: after two seconds enemy-1 is gone, my puck
		// and enemy-2 remain, one point is scored and neither menu opens.
		Collide(pucks[0], gates);
		my.velocity = Vector3.zero;
		Engine.RunSeconds(2);
		Assert.False(pucks[1]);
		Assert.True(pucks[0] && pucks[2]);
		Assert.Equal(1, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		Assert.Contains("ENEMY_OUT", Find("HEARD").GetComponent<Heard>().messages);
		Assert.Null(Find("MENU-WIN"));
		Assert.Null(Find("MENU-FAIL"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameHockeyThrow ----

	GameObject slider, shaiba;

	/// <summary>The puck low in the middle with the slider beside it and the gates at the top.</summary>
	void StartHockeyThrow()
	{
		GameObject scene = new GameObject("GAME");
		slider = Button(scene, "slider", -300, -300, 60);
		shaiba = Child(Child(scene, "PLACE"), "shaiba");
		shaiba.transform.position = new Vector3(0, -300, 0);
		shaiba.AddComponent<SphereCollider>().radius = 20;
		shaiba.AddComponent<Rigidbody>().useGravity = false;
		gates = Child(scene, "gates");
		gates.transform.position = new Vector3(0, 300, 0);
		// The gates at (0,300,0) are 200 wide, straight above the puck at (0,-300,0).
		gates.AddComponent<BoxCollider>().size = new Vector3(200, 40, 10);
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		GameObject dot = Engine.NewPrefab("DOT");
		AudioClip[] audio = { AudioClip.Create("a", 100, 1, 44100, false) };
		StartLevel<GameHockeyThrow>(Level, scene, g =>
		{
			g.traceDotProto = dot;
			g.onGoalAudio = g.onBumpAudios = audio;
			// With maxCount 2, two goals win, as HockeyThrowScoresGoalsAndWins plays it.
			g.maxCount = 2;
		});
	}

	/// <summary>Touches the slider and releases it; the physics engine carries the puck into the gates or stops it short.</summary>
	void Shoot(bool goal)
	{
		Tap(slider);
		Engine.Frames(2);
		Rigidbody rigid = shaiba.GetComponent<Rigidbody>();
		// Each tap sends the puck straight up at (0,100,0), toward the gates.
		Assert.Equal(new Vector3(0, 100, 0), rigid.velocity);
		if (goal)
		{
			shaiba.transform.position = gates.transform.position;
			Collide(shaiba, gates);
		}
		else
		{
			// A missed shot leaves the puck off to the side at (200,100,0) and stopped, without
			// any contact with the gates.
			shaiba.transform.position = new Vector3(200, 100, 0);
			rigid.velocity = Vector3.zero;
		}
		Engine.RunSeconds(1);
	}

	[Fact]
	public void HockeyThrowScoresGoalsAndWins()
	{
		StartHockeyThrow();
		Shoot(true);
		Shoot(true);
		AssertResult("MENU-WIN", 3);
	}

	[Fact]
	public void HockeyThrowPuckStoppedWithoutAGoalIsAMistakeUntilFail()
	{
		StartHockeyThrow();
		Shoot(true);
		// After a goal the puck is back at its start, (0,-300,0).
		Assert.Equal(new Vector3(0, -300, 0), shaiba.transform.position);
		Shoot(false);
		Shoot(false);
		// After two stopped shots the puck has been reset and the fail bar reads 1.
		Assert.Equal(new Vector3(0, -300, 0), shaiba.transform.position);
		Assert.Equal(1, Find("PROGRESS-FAIL").GetComponent<ProgressBar>().GetCount());
		Shoot(false);
		// The one goal stays on the score bar, yet the next stopped shot fails the level with zero
		// stars.
		Assert.Equal(1, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		AssertResult("MENU-FAIL", 0);
	}

	// ---- GameChapay ----

	GameObject border;

	/// <summary>Two own checkers on the left, one enemy checker on the right and the border beyond it.</summary>
	GameObject[] StartChapay()
	{
		GameObject scene = new GameObject("GAME");
		GameObject mine = Child(scene, "ITEMS-MY");
		GameObject[] pieces = { Child(mine, "my-1"), Child(mine, "my-2"), Child(Child(scene, "ITEMS-ENEMY"), "enemy-1") };
		for (int i = 0; i < 3; i++)
		{
			// my-1 starts at (-300,0,0), my-2 at (-300,-200,0) and the enemy at (100,0,0).
			pieces[i].transform.position = new Vector3(i < 2 ? -300 : 100, i == 1 ? -200 : 0, 0);
			pieces[i].AddComponent<SphereCollider>().radius = 30;
			pieces[i].AddComponent<Rigidbody>().useGravity = false;
		}
		border = Child(scene, "BORDER");
		border.tag = "OBSTACLE";
		border.AddComponent<BoxCollider>();
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		GameObject dot = Engine.NewPrefab("DOT");
		StartLevel<GameChapay>(Level, scene, g => g.dotProto = dot);
		return pieces;
	}

	/// <summary>Flicks the checker to the right; the physics engine carries each of the others over the border, then stops it.</summary>
	void Flick(GameObject piece, params GameObject[] outs)
	{
		Drag(piece.transform.position, piece.transform.position - new Vector3(300, 0, 0));
		// A 300-unit pull gives speed 10 to the right in this game.
		Assert.Equal(new Vector3(10, 0, 0), piece.GetComponent<Rigidbody>().velocity);
		foreach (GameObject o in outs)
		{
			// A checker that goes out by itself gets no contact from the flicked piece, only its
			// move and the border contact.
			if (o != piece) Collide(piece, o);
			o.transform.position = new Vector3(500, 0, 0);
			Collide(o, border);
			Engine.Frames(2);
		}
		// Unity's bool test on the checker is false once it has been destroyed over the border, so
		// a lost checker is not touched.
		if (piece) piece.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Engine.RunSeconds(1);
	}

	[Fact]
	public void ChapayKnocksTheEnemyOverTheBorderAndWins()
	{
		GameObject[] pieces = StartChapay();
		Flick(pieces[0], pieces[2]);
		// Taking the only enemy without losing a checker gives three stars.
		AssertResult("MENU-WIN", 3);
	}

	[Theory]
	[InlineData(false, "MENU-WIN", 2)]
	[InlineData(true, "MENU-FAIL", 0)]
	public void ChapayOwnCheckerOverTheBorderIsLost(bool loseBoth, string menu, int stars)
	{
		GameObject[] pieces = StartChapay();
		Flick(pieces[0], pieces[0]);
		// An own checker over the border is destroyed and adds one to the fail bar, without ending
		// the level.
		Assert.False(pieces[0]);
		Assert.Equal(1, Find("PROGRESS-FAIL").GetComponent<ProgressBar>().GetCount());
		Assert.Null(Find("MENU-FAIL"));
		// If loseBoth is false, knocking the enemy out after one loss wins with two stars; if
		// true, losing the second own checker fails with zero.
		Flick(pieces[1], loseBoth ? pieces[1] : pieces[2]);
		AssertResult(menu, stars);
	}
}
