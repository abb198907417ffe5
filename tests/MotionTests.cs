/*
 * Exercises the scene's motion components in a stepped engine loop. Each test builds objects under
 * Root with Obj and Add, drives the mouse, tilt and keys through Input, advances the engine by
 * frames or seconds, then checks positions, angles, velocities, callbacks and the designer
 * messages that MessageLog gathers into the shared messages list. The MotionScene constructor has
 * to run before any test body so that Root, its log and the pause button exist when the test
 * objects are made. Dispose then fails the test if the engine recorded any exception while it ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A level's scene without its game (for the motion, layout and helper tests): Root (which routes the designer messages), a camera of one
/// world unit a pixel, a button (the scene's TouchObjects start the touch controller) and a log of
/// the messages that reach the scene's objects.
/// </summary>
public abstract class MotionScene : GameScene, IDisposable
{
	/// <summary>
	/// Shared with the MessageLog on Root; tests read it to see which designer messages went out,
	/// and Assert.Single on it also checks that a message went out only once.
	/// </summary>
	protected readonly List<string> messages = new List<string>();

	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets its own Root, log and button.
	/// </summary>
	protected MotionScene()
	{
		// Root has to exist before the log component and the button can be attached to it.
		ObjBase.initROOT();
		ObjBase.Root.AddComponent<MessageLog>().log = messages;
		Button(ObjBase.Root, "button-pause", 480, 350);
	}

	/// <summary>Every test also asserts that no callback threw.</summary>
	void IDisposable.Dispose()
	{
		// The list is copied before the scene's teardown runs, so the check sees it as the test
		// left it. The assertion comes last, so the teardown still runs when it fails.
		Exception[] thrown = Engine.exceptions.ToArray();
		// An explicit interface implementation cannot be called by its simple name, so this call
		// goes to the Dispose that the class inherits.
		Dispose();
		Assert.Empty(thrown);
	}

	/// <summary>A scene object under Root, with a box collider of the given size when box > 0.</summary>
	protected static GameObject Obj(string name, float x = 0, float y = 0, float box = 0)
	{
		GameObject go = Child(ObjBase.Root, name);
		go.transform.localPosition = new Vector3(x, y, 0);
		// The collider is box by box in x and y and 1 deep. Tests that Tap or Touch an object pass
		// a size, for example 40, and the rest pass none.
		if (box > 0) go.AddComponent<BoxCollider>().size = new Vector3(box, box, 1);
		return go;
	}

	/// <summary>Adds the component with its fields set before Awake, as a scene load does.</summary>
	protected static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		// An inactive object's new component gets no Awake until the object is activated, so the
		// set action's fields are already in place when Awake runs.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>Holds the finger (the mouse) at a world point for two frames.</summary>
	protected static void Touch(float x, float y)
	{
		// The position is set before the button goes down, so the press lands at that point. A
		// later Touch while the button is still down moves the held finger, which is how the drag
		// and rotor tests trace a path.
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
		Input.SetMouseButton(0, true);
		Engine.Frames(2);
	}

	/// <summary>Lifts the finger; the touch controller's objects see the release in the third frame.</summary>
	protected static void Lift()
	{
		Input.SetMouseButton(0, false);
		Engine.Frames(3);
	}

	/// <summary>
	/// Compares the Euclidean distance. For example, expected (60, 40, 0) against actual (60.3,
	/// 40.3, 0) is about 0.42 apart and passes the default 0.5.
	/// </summary>
	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.5f)
	{
		Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", was " + actual);
	}

	protected static void Near(float expected, float actual, float tolerance = 0.5f)
	{
		Assert.True(Mathf.Abs(expected - actual) <= tolerance, "expected " + expected + ", was " + actual);
	}

	/// <summary>The angle of the object's rotation from none at all, in degrees.</summary>
	protected static float Turned(GameObject go)
	{
		// The rotation is compared with the identity. Quaternion.Angle gives 0 to 180, so a full
		// turn reads 0 and half a turn reads 180, which is what the rotate test relies on.
		return Quaternion.Angle(Quaternion.AngleAxis(0, Vector3.forward), go.transform.rotation);
	}

	protected static float AngleZ(GameObject go)
	{
		// eulerAngles.z lies in [0, 360) and is mapped to (-180, 180]. For example, 315 becomes
		// -45, 90 stays 90 and 180 stays 180. It is the world angle, not the local one.
		float z = go.transform.eulerAngles.z;
		return z > 180 ? z - 360 : z;
	}

	/// <summary>Stands for the scene's other objects: records every designer message broadcast down.</summary>
	public class MessageLog : ObjBase
	{
		/// <summary>
		/// Set by the MotionScene constructor to the shared messages list.
		/// </summary>
		public List<string> log;

		/// <summary>
		/// Appends every message that reaches it, repeats included, so a message sent each frame
		/// would show up several times.
		/// </summary>
		protected override void CatchMessage(string message)
		{
			log.Add(message);
		}
	}
}


public class MotionTests : MotionScene
{
	[Fact]
	public void AcceleratedMovesByTiltAndReportsLeavingTheScreenOnce()
	{
		GameObject go = Obj("car");
		// With maxVelocity (100, 50) and tilt (0.5, -0.5), the expected velocity is (0.5·100,
		// -0.5·50) = (50, -25).
		Add<ObjectAccelerated>(go, c => { c.maxVelocity = new Vector2(100, 50); c.onOutOfScreenMessage = "CAR-OUT"; });
		Engine.Frame();
		Input.acceleration = new Vector3(0.5f, -0.5f, 0);
		Engine.Frame();
		Near(new Vector3(50, -25, 0), go.GetComponent<Rigidbody>().velocity);
		// x 600 puts the car off the screen. Running three frames and then asserting Single checks
		// that the message is not sent again on each frame it stays out.
		go.transform.localPosition = new Vector3(600, 0, 0);
		Engine.Frames(3);
		Assert.Single(messages, "CAR-OUT");
	}

	[Fact]
	public void FollowCopiesTheLeadersMoveRotationAndFade()
	{
		GameObject leader = Obj("leader");
		GameObject go = Obj("shadow", 10, 0);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Add<ObjectFollow>(go, f => { f.objectName = "leader"; f.moveRate = new Vector3(0.5f, 1, 0); f.fadeRate = new Vector3(0.005f, 0, 0); });
		// The first frame lets the follower note where the leader starts before the leader moves.
		Engine.Frame();
		leader.transform.localPosition = new Vector3(100, 40, 0);
		leader.transform.localRotation = Quaternion.AngleAxis(30, Vector3.forward);
		Engine.Frame();
		// The leader's move of (100, 40) is scaled per axis by moveRate: 10 + 0.5·100 = 60 and 0 +
		// 1·40 = 40. The alpha of 0.5 matches 1 − 0.005·100, and the 30 degree turn is copied in
		// full.
		Near(new Vector3(60, 40, 0), go.transform.localPosition);
		Near(30, AngleZ(go));
		Near(0.5f, ObjBase.GetAlpha(go), 0.01f);
	}

	[Fact]
	public void FollowFingerDragsTheObjectAndGlidesBackOnRelease()
	{
		GameObject go = Obj("bird", 20, 0);
		Add<ObjectFollowFinger>(go);
		Engine.Frame();
		Touch(100, 50);
		Near(new Vector3(100, 50, 0), go.transform.localPosition);
		Lift();
		// Lift spends three frames; the extra 1.1 s is when the test expects the bird back at its
		// start of (20, 0).
		Engine.RunSeconds(1.1f);
		Near(new Vector3(20, 0, 0), go.transform.localPosition);
	}

	[Fact]
	public void FollowMatrixMovesByTheLeadersOffsetThroughTheMatrix()
	{
		GameObject leader = Obj("leader");
		GameObject go = Obj("mirror", 10, 10);
		// The object initializer leaves every other element 0, so an offset (x, y) maps to (y,
		// -x). The leader's (30, 20) gives 10 + 20 = 30 and 10 − 30 = -20.
		Add<ObjectFollowMatrix>(go, f => { f.objectName = "leader"; f.moveMatrix = new Matrix4x4 { m01 = 1, m10 = -1 }; });
		Engine.Frame();
		leader.transform.localPosition = new Vector3(30, 20, 0);
		Engine.Frame();
		Near(new Vector3(30, -20, 0), go.transform.localPosition);
	}

	[Fact]
	public void TravelerWandersWithinItsAreaAndSpeedsUpItsAnimation()
	{
		GameObject go = Obj("bug", 50, 50);
		Animation anim = Add<Animation>(go, a => a.clip = new AnimationClip { name = "walk", length = 1 });
		// travelSize is the full width and height of the area around the start (50, 50), so the
		// loop below checks half of it: |x − 50| ≤ 100 and |y − 50| ≤ 50.
		Add<ObjectTraveler>(go, t => { t.travelSize = new Vector2(200, 100); t.startOnAwake = true; t.travelPause = 0.2f; t.goAnimationRate = 2; t.rotateToGo = false; });
		Engine.Frame();
		Assert.Equal(2, anim["walk"].speed);
		HashSet<Vector3> seen = new HashSet<Vector3>();
		for (int i = 0; i < 300; i++)
		{
			Engine.Frame();
			Vector3 p = go.transform.localPosition;
			Assert.True(Mathf.Abs(p.x - 50) <= 100 && Mathf.Abs(p.y - 50) <= 50, p.ToString());
			seen.Add(p);
		}
		// More than 100 distinct positions over 300 frames shows the bug keeps moving, not just
		// that it stays inside the area.
		Assert.True(seen.Count > 100);
	}

	[Fact]
	public void OscillatorSwingsOnItsMessageAndReportsTheEnd()
	{
		GameObject go = Obj("leaf", 50, 0);
		Add<ObjectOscillator>(go, o => { o.messageToStart = "WIND"; o.messageOnFinish = "CALM"; o.dir = 1; o.maxDY = 0; o.oscillNum = 1; });
		Engine.Frame();
		ObjBase.SendMessageUp("WIND");
		Engine.RunSeconds(0.25f);
		// A quarter second after WIND, the test expects the leaf 15 right of its start of 50,
		// within 1.
		Near(65, go.transform.localPosition.x, 1);
		Engine.RunSeconds(1);
		Near(new Vector3(50, 0, 0), go.transform.localPosition);
		Assert.Contains("CALM", messages);
	}

	[Fact]
	public void ShakerRocksOnItsMessageAndStopsOnTheOther()
	{
		GameObject go = Obj("bell");
		Add<ObjectShaker>(go, s => { s.messageToStart = "RING"; s.messageToStop = "HUSH"; s.dir = 1; });
		Engine.Frame();
		ObjBase.SendMessageUp("RING");
		Engine.RunSeconds(0.25f);
		Near(-33.75f, AngleZ(go), 2);
		ObjBase.SendMessageUp("HUSH");
		// No frame runs after HUSH, so the reset to angle 0 has to happen while the message is
		// handled.
		Near(0, AngleZ(go), 0.01f);
	}

	[Fact]
	public void JumpRisesToItsHeightOnTapAndLandsWhereItStarted()
	{
		// The 40 box lets Tap hit the frog. The expected peak is y 100, which is 200 above the
		// start, and the landing is back at y -100.
		GameObject go = Obj("frog", 0, -100, 40);
		Add<ObjectJump>(go, j => j.onFinishMessage = "LANDED");
		float top = -100;
		Tap(go);
		Assert.True(RunUntil(() => { top = Mathf.Max(top, go.transform.localPosition.y); return messages.Contains("LANDED"); }, 2));
		Near(100, top);
		Near(new Vector3(0, -100, 0), go.transform.localPosition);
	}

	[Fact]
	public void Jump2DFliesOutAlongItsVectorAndBack()
	{
		GameObject bee = Obj("bee", 200, 0);
		// Added without Add and with its fields set after Awake, so the jump is started by the
		// explicit StartJump call.
		ObjectJump2D j = bee.AddComponent<ObjectJump2D>();
		int finished = 0;
		j.onJumpFinish = id => finished = id;
		j.jumpTime = 1;
		j.jumpVector = -300 * Vector3.right;
		j.StartJump();
		Engine.RunSeconds(0.5f);
		// At half of jumpTime the whole vector has been covered: 200 − 300 = -100. The bee is then
		// back at 200 by 1.1 s.
		Near(new Vector3(-100, 0, 0), bee.transform.localPosition);
		Engine.RunSeconds(0.6f);
		Near(new Vector3(200, 0, 0), bee.transform.localPosition);
		Assert.Equal(bee.GetInstanceID(), finished);
	}

	[Fact]
	public void JetFliesOutRepeatedlyUntilStopped()
	{
		GameObject go = Obj("spark");
		// With both angles 0 the spark flies only along +x, so the range checks look only at x.
		Add<ObjectJet>(go, j => { j.angleFrom = j.angleTo = 0; j.messageToStop = "STOP"; });
		Engine.RunSeconds(0.3f);
		Assert.InRange(go.transform.localPosition.x, 50, 150);
		Engine.RunSeconds(0.5f);
		Assert.InRange(go.transform.localPosition.x, 20, 200);
		ObjBase.SendMessageUp("STOP");
		Engine.RunSeconds(1);
		Near(Vector3.zero, go.transform.localPosition);
	}

	[Fact]
	public void FallTakesTheFingersSpeed()
	{
		GameObject go = Obj("stone", 0, 0, 60);
		Add<ObjectFall>(go);
		Engine.Frame();
		Touch(0, 0);
		// Runs four times. Each pass moves the held mouse 5 screen pixels right and runs one
		// frame, and the test expects the stone to take the finger's speed of 250 along x.
		for (int x = 5; x <= 20; x += 5)
		{
			Input.mousePosition += Vector3.right * 5;
			Engine.Frame();
		}
		Near(new Vector3(250, 0, 0), go.GetComponent<Rigidbody>().velocity, 1);
		// The finger held still for two more frames is expected to leave the stone at rest.
		Touch(20, 0);
		Assert.Equal(Vector3.zero, go.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void FallSimpleDropsByItselfAndEndsItsLife()
	{
		GameObject go = Obj("apple", 0, 100);
		int killed = 0;
		Add<ObjectFallSimple>(go, f => { f.lifeTime = 1; f.onKillAction = id => killed = id; });
		// The ID is taken while the object is alive so it can be compared with what onKillAction
		// gets.
		int id0 = go.GetInstanceID();
		Engine.RunSeconds(0.5f);
		Assert.InRange(go.transform.position.y, -100, 90);
		Engine.RunSeconds(0.6f);
		Assert.Equal(id0, killed);
		// Unity's == treats a destroyed object as null.
		Assert.True(go == null);
	}

	[Fact]
	public void FallZStartsOnTapAndShrinksWithDepth()
	{
		GameObject go = Obj("leaf", 0, 0, 40);
		Add<ObjectFallZ>(go, f => f.startSpeed = new Vector3(10, 0, 0));
		Rigidbody body = go.GetComponent<Rigidbody>();
		Engine.Frames(3);
		// Three frames with no tap must leave the leaf at rest.
		Assert.Equal(Vector3.zero, body.velocity);
		Tap(go);
		Engine.Frame();
		Assert.Equal(10, body.velocity.x);
		Assert.True(body.velocity.z > 0);
		go.transform.position = new Vector3(0, 0, 3);
		Engine.Frame();
		// At depth 3 the test expects the scale to fall to 0.25.
		Near(0.25f, go.transform.localScale.x, 0.001f);
	}

	[Fact]
	public void RotorTurnsWithTheFingerAroundIt()
	{
		GameObject go = Obj("wheel", 0, 0, 240);
		Add<ObjectRotor>(go);
		Engine.Frame();
		// The finger starts at angle 0 around the wheel's center. (100, 100) is at atan2(100, 100)
		// = 45 degrees and (0, 100) is at 90, and the wheel is expected to follow.
		Touch(100, 0);
		Touch(100, 100);
		Near(45, AngleZ(go));
		Touch(0, 100);
		Near(90, AngleZ(go));
		Lift();
	}

	[Fact]
	public void RotorTapTurnsAStepATapAndReportsComingRound()
	{
		GameObject go = Obj("tile", 0, 0, 40);
		Add<ObjectRotorTap>(go, r => { r.onZeroMessage = "ROUND"; r.blockOnZero = true; r.delayTap = 0.5f; });
		Engine.Frame();
		float start = AngleZ(go);
		// The tile is expected to start a quarter or a half turn away from zero.
		Assert.True(Mathf.Abs(start - 90) < 0.01f || Mathf.Abs(Mathf.Abs(start) - 180) < 0.01f, start.ToString());
		// Stops early once ROUND arrives. Each wait of 0.6 s is longer than delayTap so the next
		// tap counts.
		for (int i = 0; i < 3 && !messages.Contains("ROUND"); i++)
		{
			Tap(go);
			Engine.RunSeconds(0.6f);
		}
		Assert.Contains("ROUND", messages);
		Near(0, Turned(go), 0.1f);
		// blockOnZero is expected to switch off the collider so later taps miss.
		Assert.False(go.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void RotateTurnsOnItsMessage()
	{
		GameObject go = Obj("mill");
		Add<ObjectRotate>(go, r => { r.messageToStart = "SPIN"; r.linear = true; });
		Engine.Frame();
		ObjBase.SendMessageUp("SPIN");
		Engine.RunSeconds(0.5f);
		// Linear speed puts half a turn at 0.5 s. After 1.1 s the full turn reads as 0 through
		// Quaternion.Angle.
		Near(180, Turned(go), 10);
		Engine.RunSeconds(0.6f);
		Near(0, Turned(go), 0.1f);
	}

	[Fact]
	public void CompensatorTurnsBackAgainstItsParent()
	{
		GameObject parent = Obj("boat");
		parent.transform.localRotation = Quaternion.AngleAxis(60, Vector3.forward);
		GameObject go = Child(parent, "lamp");
		Add<ObjectCompensator>(go, c => c.rateXYZ = new Vector3(0, 0, 2));
		Engine.RunSeconds(2);
		// AngleZ reads the world angle. With the parent at 60, a world angle of 10 to 40 means the
		// lamp has turned back 20 to 50 degrees against it.
		Assert.InRange(AngleZ(go), 10, 40);
	}

	[Fact]
	public void Connect2DStretchesAndTurnsTowardItsTarget()
	{
		GameObject target = Obj("hook", 100, -100);
		GameObject go = Obj("rope");
		go.AddComponent<Sprite2D>().setSize(new Vector2(50, 10));
		Add<ObjectConnect2D>(go, c => c.objTargetName = "hook");
		Engine.Frame();
		Near(-45, AngleZ(go));
		// The target is √(100² + 100²) ≈ 141.4 away, and 141.4 / 50 ≈ 2.83 of the 50 wide sprite.
		// At (0, -50) it is 50 / 50 = 1, pointing at -90 degrees.
		Near(Mathf.Sqrt(2) * 2, go.transform.localScale.x, 0.01f);
		target.transform.position = new Vector3(0, -50, 0);
		Engine.Frame();
		Near(-90, AngleZ(go));
		Near(1, go.transform.localScale.x, 0.01f);
	}

	[Fact]
	public void ConnectToMovesUnderTheNamedObjectOnItsMessage()
	{
		GameObject hand = Obj("hand", 100, 0);
		GameObject go = Obj("cup", 30, 0);
		Add<ObjectConnectTo>(go, c => { c.messageToConnect = "TAKE"; c.connectToName = "hand"; });
		Engine.Frame();
		ObjBase.SendMessageUp("TAKE");
		// No frame runs, so the reparenting happens while TAKE is handled.
		Assert.Same(hand.transform, go.transform.parent);
		hand.transform.position = new Vector3(200, 0, 0);
		// The cup keeps its offset of -70 from the hand: 200 − 70 = 130.
		Near(new Vector3(130, 0, 0), go.transform.position);
	}

	[Fact]
	public void ChainsHangLinksFromTheObjectWithTheLastChildAtTheEnd()
	{
		foreach (string name in new string[] { "chain1", "chain2" })
		{
			GameObject link = Engine.NewPrefab(name);
			link.AddComponent<Rigidbody>();
			Resources.Register(name, link);
		}
		GameObject go = Obj("hook", 0, 200);
		GameObject lamp = Child(go, "lamp");
		// The lamp is made before Add, so it already exists when ObjectChains awakes. That is also
		// why the first link is child 1 and not 0.
		Add<ObjectChains>(go, c => c.chainsNumber = 3);
		Transform l1 = go.transform.GetChild(1), l2 = l1.GetChild(0), l3 = l2.GetChild(0);
		// Links take the prefab names in turn, and each new link is nested under the one before
		// it.
		Assert.Equal(new string[] { "chain1(Clone)", "chain2(Clone)", "chain1(Clone)" }, new string[] { l1.name, l2.name, l3.name });
		Near(new Vector3(0, 170, 0), l3.position);
		// The last link is expected 30 below the hook at 200, with the lamp 1 below it.
		Near(new Vector3(0, 169, 0), lamp.transform.position);
		Assert.Same(l2.GetComponent<Rigidbody>(), l1.GetComponent<HingeJoint>().connectedBody);
		Assert.Same(lamp.GetComponent<Rigidbody>(), l3.GetComponent<HingeJoint>().connectedBody);
		Assert.True((l1.GetComponent<Rigidbody>().constraints & RigidbodyConstraints.FreezePositionY) != 0);
	}

	[Fact]
	public void RigidSpinsOnTouchAtMostOncePerDelay()
	{
		GameObject go = Obj("top", 0, 0, 40);
		Add<ObjectRigid>(go, r => r.delayAnimation = 0.5f);
		// The first wait covers delayAnimation before any touch.
		Engine.RunSeconds(0.5f);
		Touch(0, 0);
		Rigidbody body = go.GetComponent<Rigidbody>();
		float once = body.angularVelocity.z;
		Assert.True(once > 0);
		Engine.RunSeconds(0.3f);
		// The finger stays down after Touch, but within the delay the spin must not grow again.
		Assert.Equal(once, body.angularVelocity.z);
		Engine.RunSeconds(0.3f);
		Near(2 * once, body.angularVelocity.z, 0.001f);
	}

	[Fact]
	public void RigidBodyKeepsItsSpeedAfterAHitAndReportsLeavingTheScreen()
	{
		GameObject go = Obj("ball");
		go.AddComponent<Rigidbody>();
		ObjectRigidBody ball = go.AddComponent<ObjectRigidBody>();
		int hit = 0, lost = 0;
		ball.onCollide = id => hit = id;
		ball.onOutScreen = id => lost = id;
		Rigidbody body = ball.getRigidBody();
		body.velocity = new Vector3(0, -8, 0);
		// Collision messages are sent by hand. Before the hit the speed is 8.
		go.SendMessage("OnCollisionEnter", new Collision(null, null));
		body.velocity = new Vector3(2, 6, 0);
		go.SendMessage("OnCollisionExit", new Collision(null, null));
		Assert.Equal(go.GetInstanceID(), hit);
		// The test expects the exit velocity from (2, 6) to come out at 45 degrees with speed 8,
		// since 5.657 = 8 / √2.
		Near(new Vector3(5.657f, 5.657f, 0), body.velocity, 0.01f);
		body.velocity = new Vector3(-8, -1, 0);
		go.SendMessage("OnCollisionExit", new Collision(null, null));
		// (-8, -1) keeps its direction and is scaled to length exactly 8.
		Near(new Vector3(-8, -1, 0).normalized * 8, body.velocity, 0.01f);
		Engine.Frame();
		Assert.Equal(0, lost);
		go.transform.position = new Vector3(0, -400, 0);
		Engine.Frame();
		Assert.Equal(go.GetInstanceID(), lost);
	}

	[Fact]
	public void BallisticFliesToItsTargetAndReportsTheHit()
	{
		GameObject basket = Obj("basket", 300, 0);
		GameObject go = Obj("ball", 0, 0, 20);
		go.AddComponent<Rigidbody>();
		ObjectBallistic ball = Add<ObjectBallistic>(go, b => { b.startOnAwake = false; b.floorY = -300; b.onTargetMessage = "HIT"; b.onFloorMessage = "MISS"; });
		Engine.Frame();
		ball.Throw(basket, 1);
		Engine.RunSeconds(0.5f);
		// Halfway through the one second flight, the ball is expected near x 150 of the 300,
		// within 5.
		Near(new Vector3(150, 122.5f, 0), go.transform.position, 5);
		Assert.True(RunUntil(() => messages.Contains("HIT"), 1));
		Vector3 stop = go.transform.position;
		Engine.RunSeconds(0.5f);
		// The position is unchanged after another half second, so the ball is held still after the
		// hit.
		Assert.Equal(stop, go.transform.position);
		Assert.DoesNotContain("MISS", messages);
	}

	[Fact]
	public void PatrolMovesBetweenItsPlaces()
	{
		GameObject a = Obj("hive-1", -100, 0), b = Obj("hive-2", 100, 0);
		GameObject bee = Obj("bee");
		ObjectPatrol patrol = Add<ObjectPatrol>(bee, p => { p.places = new GameObject[] { a, b }; p.moveTime = 0.5f; p.delayTime = 0.5f; });
		Assert.True(RunUntil(() => patrol.GetCurrentPlace() != null, 2));
		GameObject first = patrol.GetCurrentPlace();
		// Vector3.back is (0, 0, -1), so the bee is expected at its place, one unit nearer in z.
		Near(first.transform.position + Vector3.back, bee.transform.position);
		Assert.True(RunUntil(() => patrol.GetCurrentPlace() != null && patrol.GetCurrentPlace() != first, 2));
		Near(patrol.GetCurrentPlace().transform.position + Vector3.back, bee.transform.position);
	}

	[Fact]
	public void DragFollowsTheFingerWithinItsRangeAndGoesBackOnRelease()
	{
		GameObject go = Obj("piece", 0, 0, 40);
		int released = 0;
		Add<ObjectDrag>(go, d => { d.dragDXY = new Vector2(100, 0); d.onBackMessage = "BACK"; d.onReleaseAction = id => released = id; });
		Engine.Frame();
		Touch(0, 0);
		Touch(60, 30);
		// dragDXY (100, 0) allows no y movement, so the finger's y of 30 is dropped.
		Near(new Vector3(60, 0, 0), go.transform.localPosition);
		Touch(150, 0);
		Near(new Vector3(100, 0, 0), go.transform.localPosition);
		Lift();
		// Lift's three frames are enough for the release action and BACK. The glide back takes
		// another 0.4 s.
		Assert.Equal(go.GetInstanceID(), released);
		Assert.Contains("BACK", messages);
		Engine.RunSeconds(0.4f);
		Near(Vector3.zero, go.transform.localPosition);
	}

	[Fact]
	public void DragAxisSlidesAlongItsAxisOnlyAndGoesBack()
	{
		GameObject go = Obj("tile", 0, 0, 40);
		int released = 0, back = 0;
		Add<ObjectDragAxis>(go, d => { d.dragToSet = new Vector3[] { new Vector3(100, 0, 0) }; d.backTime = 0.2f; d.onReleaseAction = id => released = id; d.onBackAction = id => back = id; });
		Engine.Frame();
		Touch(0, 0);
		Touch(60, 20);
		Near(new Vector3(60, 0, 0), go.transform.localPosition);
		Touch(150, 0);
		Near(new Vector3(100, 0, 0), go.transform.localPosition);
		// Sliding back to -50 is expected to stop at the start, 0, not past it.
		foreach (float x in new float[] { 50, 0, -50 }) Touch(x, 0);
		Near(Vector3.zero, go.transform.localPosition);
		Touch(70, 0);
		Lift();
		Assert.Equal(go.GetInstanceID(), released);
		// 0.3 s covers backTime of 0.2 before onBackAction is checked.
		Engine.RunSeconds(0.3f);
		Near(Vector3.zero, go.transform.localPosition);
		Assert.Equal(go.GetInstanceID(), back);
	}

	[Fact]
	public void FlyToTargetFliesACopyIntoTheTargetAndCallsBack()
	{
		GameObject hand = Obj("hand", 200, 100);
		GameObject item = Obj("apple");
		item.transform.localScale = Vector3.one * 2;
		object done = null;
		// The original is expected hidden while a clone named with Unity's "(Clone)" suffix flies.
		FlyToTarget.GoTo(item, hand, 0.5f, p => done = p, "eaten", 0.5f, true);
		Assert.False(item.activeSelf);
		GameObject copy = Find("apple(Clone)");
		Engine.RunSeconds(0.25f);
		Near(new Vector3(100, 50, 0), copy.transform.position, 5);
		// Halfway, the copy is expected halfway to (200, 100) and at scale 1.5.
		Near(1.5f, copy.transform.localScale.x, 0.05f);
		Assert.Null(done);
		Engine.RunSeconds(0.3f);
		Assert.True(copy == null);
		// The callback gets "eaten" only after the copy is gone.
		Assert.Equal("eaten", done);
	}

	// ---- the rules they rest on ----

	[Fact]
	public void AcceleratedWaitsForItsMessageThenSteersByFingerWithoutTilt()
	{
		GameObject go = Obj("car");
		Add<ObjectAccelerated>(go, c => { c.startOnAwake = false; c.messageToStart = "GO"; c.maxVelocity = new Vector2(100, 100); });
		Engine.Frame();
		Touch(0, 0);
		Touch(128, 0);
		// Before GO the car must not respond to the finger.
		Assert.Equal(Vector3.zero, go.GetComponent<Rigidbody>().velocity);
		ObjBase.SendMessageUp("GO");
		Touch(128, 0);
		Touch(384, -96);
		// The drag from (128, 0) to (384, -96) is a move of (256, -96), which the test expects to
		// give (50, -25).
		Near(new Vector3(50, -25, 0), go.GetComponent<Rigidbody>().velocity);
		Lift();
		Assert.Equal(Vector3.zero, go.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void TravelerOnlyGoesOnTapWithoutPauseAndFacesItsWay()
	{
		// The 1000 box makes sure the tap lands.
		GameObject go = Obj("fish", 0, 0, 1000);
		Add<Animation>(go, a => a.clip = new AnimationClip { name = "swim", length = 1 });
		Add<ObjectTraveler>(go, t => { t.travelSize = new Vector2(400, 400); t.travelPause = -1; });
		Engine.Frame();
		Vector3 from = go.transform.localPosition;
		Engine.RunSeconds(3);
		// travelPause -1 keeps the fish still until it is tapped.
		Assert.Equal(from, go.transform.localPosition);
		Tap(go);
		Engine.RunSeconds(4);
		Vector3 way = go.transform.localPosition - from;
		Assert.True(way.magnitude > 1);
		// Atan2 of the move, converted to degrees, is expected to match the fish's angle.
		Near(Mathf.Atan2(way.y, way.x) * 180 / Mathf.PI, AngleZ(go), 0.5f);
	}

	[Fact]
	public void JumpLoopStopsOnItsMessageOnceLanded()
	{
		GameObject go = Obj("ball", 0, 0);
		Add<ObjectJump>(go, j => { j.startOnAwake = j.loop = true; j.onLoopMessage = "HOP"; j.messageToStop = "SIT"; j.onFinishMessage = "SAT"; });
		Engine.RunSeconds(1.5f);
		Assert.Single(messages, "HOP");
		ObjBase.SendMessageUp("SIT");
		Engine.Frame();
		// One frame after SIT the ball is still in the air, so stopping waits for the landing.
		Assert.True(go.transform.localPosition.y > 50);
		Engine.RunSeconds(1);
		Assert.Single(messages, "HOP");
		Assert.Contains("SAT", messages);
		Assert.Equal(Vector3.zero, go.transform.localPosition);
	}

	[Fact]
	public void JumpWithoutLimitFallsBelowTheScreenAndReportsIt()
	{
		GameObject go = Obj("ball", 0, 0);
		Add<ObjectJump>(go, j => { j.startOnAwake = true; j.limited = false; j.onLimitMessage = "FELL"; });
		Engine.RunSeconds(1.1f);
		Assert.True(go.transform.localPosition.y < 0);
		Assert.True(RunUntil(() => messages.Contains("FELL"), 2));
		// limited false lets the ball pass the screen bottom of y -384 before FELL.
		Assert.True(go.transform.localPosition.y <= -384);
	}

	[Fact]
	public void FallKillsItselfOnlyOffTheScreen()
	{
		GameObject go = Obj("stone", 300, 300, 40);
		Add<ObjectFall>(go, f => f.killOutside = true);
		Engine.Frames(3);
		Assert.True(go != null);
		// x 0 is inside the screen, so only y puts the stone out.
		go.transform.position = new Vector3(0, -500, 0); // out past the bottom edge alone
		Engine.Frame();
		Assert.True(go == null);
	}

	[Theory]
	[InlineData("TARGET", "HIT")]
	[InlineData("OBSTACLE", "CRASH")]
	[InlineData(null, "MISS")]
	public void BallisticByTagEndsOnWhatItMeets(string meets, string expected)
	{
		GameObject nest = Obj("nest", 300, 0, 100);
		GameObject go = Obj("bird", 0, 0, 10);
		go.AddComponent<Rigidbody>();
		int met = 0;
		Add<ObjectBallistic>(go, b =>
		{
			b.velocity = new Vector3(30, 49, 0); b.targetTag = "TARGET"; b.obstacleTag = "OBSTACLE"; b.floorY = -300;
			b.onTargetMessage = "HIT"; b.onObstacleMessage = "CRASH"; b.onFloorMessage = "MISS";
			b.onTargetAction = b.onObstacleAction = id => met = id;
		});
		Engine.RunSeconds(0.9f);
		if (meets != null)
		{
			nest.tag = meets;
			// Sends a collision with a contact whose normal points left. In the null case nothing
			// is sent, so the ball falls to floorY.
			go.SendMessage("OnCollisionEnter", new Collision(nest.GetComponent<Collider>(), new ContactPoint[] { new ContactPoint(Vector3.left, nest.GetComponent<Collider>()) }));
		}
		Assert.True(RunUntil(() => messages.Count > 0, 1));
		// Exactly one message must arrive, and it must be the expected one.
		Assert.Equal(new string[] { expected }, messages);
		Assert.Equal(meets == null ? 0 : nest.GetInstanceID(), met);
		if (meets == "TARGET") Near(new Vector3(265.4f, 50, 0), go.transform.position);
	}

	[Fact]
	public void FlyToTargetWithoutTargetShrinksInPlace()
	{
		GameObject item = Obj("pear", 40, 0);
		bool done = false;
		// A null target and a sixth argument of 0 are expected to keep the item visible and shrink
		// the copy where it stands.
		FlyToTarget.GoTo(item, null, 0.2f, p => done = true, null, 0);
		Assert.True(item.activeSelf);
		GameObject copy = Find("pear(Clone)");
		Engine.RunSeconds(0.1f);
		Near(new Vector3(40, 0, 0), copy.transform.position);
		// At half of the 0.2 s, the copy's scale is expected to be about 0.5.
		Near(0.5f, copy.transform.localScale.x, 0.06f);
		Engine.RunSeconds(0.15f);
		Assert.True(done && copy == null);
	}
}
