/*
 * Tests for scene-effect components, all built on a base scene that places objects under
 * ObjBase.Root and records in a log on Root every message that reaches it. A test builds its
 * objects with Obj and Box and adds the component under test through Add, which sets fields while
 * the object is inactive. It then drives the engine with Engine.Frame and Engine.RunSeconds, and
 * drives input with Tap, Drag and Send. Assertions read alpha, transforms, children and the Sent
 * log. The static audio list, Root and Engine.exceptions are shared across tests, so the
 * constructor resets them and disposal checks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A level's scene objects as the scene holds them: under the game, here Root, so that the scene's
/// messages reach them, and the messages they send up are logged. No sound of an earlier test is
/// still recent.
/// </summary>
public abstract class ObjectsScene : GameScene, IDisposable
{
	/// <summary>
	/// Records messages on Root. CatchMessage is private, so only name-based dispatch such as
	/// Unity's SendMessage can reach it. Renaming it or changing its string parameter would leave
	/// got empty and make every Sent assertion fail.
	/// </summary>
	public class MessageLog : MonoBehaviour
	{
		/// <summary>
		/// Keeps one entry per arrival, in order, with duplicates included. Assert.Single(Sent,
		/// "SOLID") and Assert.Single(Sent, "JOINED") depend on repeats being kept.
		/// </summary>
		public readonly List<string> got = new List<string>();
		void CatchMessage(string message) { got.Add(message); }
	}

	/// <summary>
	/// C# runs the GameScene constructor first, so the camera and the menu and interface prefabs
	/// exist before Root is built.
	/// </summary>
	protected ObjectsScene()
	{
		// The field is reached by its string name, so a rename of audioList on ObjBase has to be
		// made here too. It is cleared before initROOT, so the new Root starts without the earlier
		// test's list.
		SetStatic(typeof(ObjBase), "audioList", null);
		ObjBase.initROOT();
		// Sent looks this component up on Root. Without it, every read of Sent would dereference a
		// null component.
		ObjBase.Root.AddComponent<MessageLog>();
	}

	/// <summary>Each test also fails on an exception that a component's callback threw.</summary>
	void IDisposable.Dispose()
	{
		// The list is copied before Dispose, so the assertion sees what this test threw whatever
		// Dispose does to Engine.exceptions. Dispose comes before the assert so the scene is torn
		// down even when the assertion fails.
		List<Exception> thrown = new List<Exception>(Engine.exceptions);
		Dispose();
		Assert.Empty(thrown);
	}

	/// <summary>Every message that went down through Root.</summary>
	protected static List<string> Sent { get { return ObjBase.Root.GetComponent<MessageLog>().got; } }

	/// <summary>
	/// Some tests assert right after Send with no frame in between (Hider, States), so those
	/// components must react during the send itself.
	/// </summary>
	protected static void Send(string message) { ObjBase.SendMessageUp(message); }

	/// <summary>A visible object (a renderer with a material) under the parent, or under Root.</summary>
	protected static GameObject Obj(string name, float x = 0, float y = 0, GameObject parent = null)
	{
		// A null parent means Root. The object then sits where Root's messages reach it.
		GameObject go = Child(parent ?? ObjBase.Root, name);
		go.transform.localPosition = new Vector3(x, y, 0);
		// Each object gets a new Material instead of one shared instance, so no two test objects
		// share a material.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go;
	}

	/// <summary>A 40 x 40 box collider, so that taps and rays reach the object.</summary>
	protected static GameObject Box(GameObject go)
	{
		// The depth of 1 gives the box thickness along the camera's view axis.
		go.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		return go;
	}

	/// <summary>Adds the component with its fields set before Awake, as a scene load does.</summary>
	protected static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		// Unity runs Awake on an active object as soon as the component is added. Deactivating
		// first lets set run before Awake, and restoring the original state keeps an inactive
		// object inactive. A null set just adds the component.
		bool active = go.activeSelf;
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		go.SetActive(active);
		return c;
	}

	/// <summary>Presses on the object, moves the finger by the given screen distance in steps, releases.</summary>
	protected static void Drag(GameObject go, Vector3 by, int steps = 5)
	{
		// Engine.Frame runs before the press, so the button-down lands in its own frame after a
		// frame without it.
		Vector3 start = Camera.main.WorldToScreenPoint(go.transform.position);
		Engine.Frame();
		Input.mousePosition = start;
		Input.SetMouseButton(0, true);
		Engine.Frame();
		for (int i = 1; i <= steps; i++)
		{
			// Moves in equal steps. For example, by = (100,0,0) with steps = 5 gives offsets 20,
			// 40, 60, 80 and 100, and the last equals by exactly. With steps = 0 the finger is
			// pressed and released without moving.
			Input.mousePosition = start + by * i / steps;
			Engine.Frame();
		}
		Input.SetMouseButton(0, false);
		// Two frames after the release let code that reacts to it run before the caller checks
		// anything.
		Engine.Frames(2);
	}

	protected static float Alpha(GameObject go) { return ObjBase.GetAlpha(go); }

	protected static AnimationClip Clip(string name, float length) { return new AnimationClip() { name = name, length = length }; }

	/// <summary>
	/// Length in samples is the seconds times 44100, truncated. For example, 0.4 s gives 17640
	/// samples, mono at 44100 Hz, not streamed.
	/// </summary>
	protected static AudioClip Sound(string name, float length) { return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false); }

	/// <summary>A legacy Animation holding one clip, as set in the inspector.</summary>
	protected static Animation Animated(GameObject go, float length)
	{
		// The clip is stored under the name "clip", which is the key tests use in anim["clip"].
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(Clip("clip", length), "clip");
		// Also set as the default clip, so code reading anim.clip finds it.
		anim.clip = anim.GetClip("clip");
		return anim;
	}

	/// <summary>An object with a collider that hits another, as the physics engine would deliver it.</summary>
	protected static Collision HitBy(string name)
	{
		// The hitting object is placed at (1000,1000), away from everything the tests tap near the
		// origin. Only its collider and a null second argument are passed.
		return new Collision(Box(Obj(name, 1000, 1000)).GetComponent<Collider>(), null);
	}

	/// <summary>A plist atlas of frames (name, width, height) and its material of the same name.</summary>
	protected static Material Atlas(string name, params (string pic, int w, int h)[] frames)
	{
		// One plist entry per frame, with offset zero, spriteSize w by h, textureRect at the
		// origin with size w by h, and not rotated. For example, ("fly1", 10, 10) gives spriteSize
		// {10,10} and textureRect {{0,0},{10,10}}.
		string dict = string.Concat(frames.Select(f => "<key>" + f.pic + "</key><dict><key>spriteOffset</key><string>{0,0}</string><key>spriteSize</key><string>{"
			+ f.w + "," + f.h + "}</string><key>textureRect</key><string>{{0,0},{" + f.w + "," + f.h + "}}</string><key>textureRotated</key><false/></dict>"));
		// The atlas text is registered under the bare name and the material under "materials/"
		// plus the same name.
		Resources.Register(name, new TextAsset("<?xml version=\"1.0\"?><plist version=\"1.0\"><dict><key>frames</key><dict>" + dict + "</dict></dict></plist>"));
		Material mat = new Material();
		Resources.Register("materials/" + name, mat);
		return mat;
	}

	protected static GameObject Prefab(string name)
	{
		// Clones of a registered prefab get Unity's "(Clone)" suffix, which is why the slider and
		// states tests compare against names like "pic1(Clone)".
		GameObject go = Engine.NewPrefab(name);
		Resources.Register(name, go);
		return go;
	}

	/// <summary>
	/// GetChild(0) throws when the object has no children, so this is only called where at least
	/// one child is expected.
	/// </summary>
	protected static string FirstChild(GameObject go) { return go.transform.GetChild(0).name; }
}

/// <summary>Scene effects: animation, fades, blinks, scaling, smoke and particles, explosions, slides and states.</summary>
public class EffectsTests : ObjectsScene
{
	[Fact]
	public void AnimatorPlaysItsClipTheSetNumberOfTimesThenReportsTheEnd()
	{
		GameObject go = Obj("door");
		Animation anim = Animated(go, 0.5f);
		Add<ObjectAnimator>(go, a => { a.playOnAwake = true; a.playNumber = 2; a.onFinishMessage = "OPENED"; });
		// Two plays of a 0.5 s clip end at 1.0 s. The check at 0.9 s falls before the end and the
		// one at 1.1 s after it.
		Engine.RunSeconds(0.9f);
		Assert.DoesNotContain("OPENED", Sent);
		Engine.RunSeconds(0.2f);
		Assert.Contains("OPENED", Sent);
		Assert.False(anim.isPlaying);
	}

	[Fact]
	public void AnimatorLoopingThereAndBackPlaysTheClipBackwardsAndReportsEachRoundTrip()
	{
		GameObject go = Box(Obj("swing"));
		Animated(go, 0.5f);
		// Box is needed because the animator is started by Tap, which only reaches objects with a
		// collider.
		ObjectAnimator a = Add<ObjectAnimator>(go, x => { x.isLoop = true; x.frontAndBack = true; x.onLoopMessage = "SWUNG"; });
		Tap(go);
		Assert.Equal(1, a.getSpeed());
		// At 0.6 s the forward half (0.5 s) is over, so the speed is expected to be -1. The loop
		// message comes only after the return pass, ending at 1.0 s, and the second wait reaches
		// 1.1 s.
		Engine.RunSeconds(0.6f);
		Assert.Equal(-1, a.getSpeed());
		Assert.DoesNotContain("SWUNG", Sent);
		Engine.RunSeconds(0.5f);
		Assert.Contains("SWUNG", Sent);
		Assert.Equal(1, a.getSpeed());
	}

	[Fact]
	public void AnimatorFadeRisesOnItsMessageAndReportsTheEnd()
	{
		GameObject go = Obj("glow");
		Add<ObjectAnimatorFade>(go, f => { f.messageToStart = "SHINE"; f.fadeTime = 0.5f; f.onFinishMessage = "SHONE"; });
		// One frame with no message shows the fade starting from fully transparent before anything
		// is sent.
		Engine.Frame();
		Assert.Equal(0, Alpha(go));
		Send("SHINE");
		// Halfway through a 0.5 s rise the alpha is about 0.5. The 0.4 to 0.6 range absorbs frame
		// stepping.
		Engine.RunSeconds(0.25f);
		Assert.InRange(Alpha(go), 0.4f, 0.6f);
		Engine.RunSeconds(0.3f);
		Assert.Equal(1, Alpha(go));
		Assert.Contains("SHONE", Sent);
	}

	[Fact]
	public void AnimatorFadeThereAndBackInALoopFallsAgainAndStartsOver()
	{
		GameObject go = Obj("lamp");
		Add<ObjectAnimatorFade>(go, f => { f.playOnAwake = true; f.fadeTime = 0.2f; f.frontAndBack = true; f.isLoop = true; f.onLoopMessage = "BLINKED"; });
		// With fadeTime 0.2 the rise ends at 0.2 s and the fall at 0.4 s. At 0.3 s the alpha is
		// mid-fall, around 0.5. At 0.45 s one round trip has been reported and the next rise has
		// begun, so alpha is low but above zero.
		Engine.RunSeconds(0.3f);
		Assert.InRange(Alpha(go), 0.3f, 0.7f);
		Engine.RunSeconds(0.15f);
		Assert.Contains("BLINKED", Sent);
		Assert.InRange(Alpha(go), 0.01f, 0.5f);
	}

	[Fact]
	public void AnimatorOnMovePlaysAtTheSpeedOfTheMove()
	{
		GameObject go = Obj("wheel");
		Animation anim = Animated(go, 1);
		Add<ObjectAnimatorOnMove>(go, m => m.rate = new Vector3(0.5f, 0, 0));
		// The first frame, with no movement, must leave the clip's speed at 0.
		Engine.Frame();
		Assert.Equal(0, anim["clip"].speed);
		go.transform.localPosition = new Vector3(2, 5, 0);
		Engine.Frame();
		Assert.Equal(50, anim["clip"].speed, 2);
	}

	[Fact]
	public void AnimationPlayerPlaysTheNextClipOnTapTheMessagesClipAndRunsTheQueuedAction()
	{
		GameObject go = Box(Obj("bear"));
		// clips and messagesToStart are matched by index, so "JUMP" (index 1) selects the jump
		// clip. The first tap plays clip 0, walk.
		ObjectAnimationPlayer player = Add<ObjectAnimationPlayer>(go, p =>
		{
			p.clips = new[] { Clip("walk", 0.5f), Clip("jump", 0.5f) };
			p.messagesToStart = new[] { "WALK", "JUMP" };
		});
		Animation anim = go.GetComponent<Animation>();
		Tap(go);
		Assert.Equal("walk", anim.clip.name);
		Send("JUMP");
		Engine.Frame();
		Assert.Equal("jump", anim.clip.name);
		bool done = false;
		// Queues clip 0 with a callback. The test expects walk to be current by 0.6 s, but the
		// callback only after 1.1 s.
		player.Play(0, () => done = true);
		Engine.RunSeconds(0.6f);
		Assert.Equal("walk", anim.clip.name);
		Assert.False(done);
		Engine.RunSeconds(0.5f);
		Assert.True(done);
	}

	[Fact]
	public void FadeOneWayFadesTheObjectAndItsChildrenAndReports()
	{
		GameObject go = Obj("ghost");
		GameObject eyes = Obj("eyes", 0, 0, go);
		Add<ObjectFade>(go, f => { f.messageToStart = "VANISH"; f.oneWay = true; f.messageFadeFinish = "GONE"; });
		// Alpha is read on the child eyes, so the fade must reach children as well as the object
		// itself.
		Send("VANISH");
		Engine.RunSeconds(0.5f);
		Assert.Equal(0.29f, Alpha(eyes), 2);
		Engine.RunSeconds(0.6f);
		Assert.Equal(0, Alpha(eyes));
		Assert.Contains("GONE", Sent);
	}

	[Fact]
	public void FadeSwitchesTheColliderAtItsThresholdAndATapRestartsItOnceStopped()
	{
		GameObject go = Box(Obj("stone"));
		// The field name minColliderAplpha is used as it stands. Below alpha 0.5 the collider is
		// expected off, and it is expected on again once the rise has finished.
		Add<ObjectFade>(go, f => { f.fadeTime = 0.5f; f.minColliderAplpha = 0.5f; f.messageRiseFinish = "SOLID"; });
		Tap(go);
		Engine.RunSeconds(0.3f);
		Assert.False(go.GetComponent<Collider>().enabled);
		Engine.RunSeconds(0.8f);
		Assert.True(go.GetComponent<Collider>().enabled);
		// Exactly one SOLID must be logged, so the rise report must not repeat on later frames.
		Assert.Single(Sent, "SOLID");
		Tap(go);
		Engine.RunSeconds(0.3f);
		Assert.False(go.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void FadeITweenGoesOutAndBackOnceOnItsMessage()
	{
		GameObject go = Obj("cloud");
		Add<ObjectFadeITween>(go, f => { f.messageToStart = "FADE"; f.fadeTime = 0.5f; });
		Send("FADE");
		// Out in 0.5 s and back by 1.1 s. The further 0.3 s at full alpha shows that the fade does
		// not loop, and the second FADE shows that it can be restarted.
		Engine.RunSeconds(0.5f);
		Assert.InRange(Alpha(go), 0, 0.05f);
		Engine.RunSeconds(0.6f);
		Assert.Equal(1, Alpha(go));
		Engine.RunSeconds(0.3f);
		Assert.Equal(1, Alpha(go));
		Send("FADE");
		Engine.RunSeconds(0.5f);
		Assert.InRange(Alpha(go), 0, 0.05f);
	}

	[Fact]
	public void BlinkBlinksTheSetNumberOfTimesOnTapAndStopsVisible()
	{
		GameObject go = Box(Obj("runner"));
		Add<ObjectBlink>(go, b => { b.blinkTime = 0.6f; b.alphaMin = 0.2f; });
		Tap(go);
		// Shortly after the tap the alpha sits near alphaMin 0.2. By 0.8 s the blinking is over,
		// and alpha stays at 1.
		Engine.RunSeconds(0.1f);
		Assert.InRange(Alpha(go), 0.19f, 0.25f);
		Engine.RunSeconds(0.7f);
		Assert.Equal(1, Alpha(go));
		Engine.RunSeconds(0.3f);
		Assert.Equal(1, Alpha(go));
	}

	[Fact]
	public void HiderHidesAtStartAndShowsAndSwitchesOnMessages()
	{
		GameObject go = Box(Obj("bird"));
		GameObject wing = Obj("wing", 0, 0, go);
		Add<ObjectHider>(go, h => { h.hideOnAwake = true; h.messageToUnhide = "SHOW"; h.messageToSwitch = "TOGGLE"; });
		// The hidden state covers both the child's renderer and the object's collider.
		Engine.Frame();
		Assert.False(wing.GetComponent<Renderer>().enabled);
		Assert.False(go.GetComponent<Collider>().enabled);
		// No frame runs between each Send and its asserts, so unhiding and switching must happen
		// during the send.
		Send("SHOW");
		Assert.True(wing.GetComponent<Renderer>().enabled);
		Assert.True(go.GetComponent<Collider>().enabled);
		Send("TOGGLE");
		Assert.False(go.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void HideUnhideHidesFirstThenAppearsAfterItsTimeAndATapStopsIt()
	{
		GameObject go = Box(Obj("mole", 0, 0));
		Add<ObjectHideUnhide>(go, h =>
		{
			h.startOnAwake = true;
			// All times are 1 s. The object starts hidden, offset by hideVector (y = -50) with its
			// collider off, and it is visible and back at y = 0 by 2.1 s.
			h.invisibleTimeMin = h.invisibleTimeMax = h.visibleTimeMin = h.visibleTimeMax = 1;
			h.hideVector = new Vector3(0, -50, 0);
		});
		Engine.Frame();
		Assert.Equal(0, Alpha(go));
		Assert.Equal(-50, go.transform.localPosition.y);
		Assert.False(go.GetComponent<Collider>().enabled);
		Engine.RunSeconds(2.1f);
		Assert.Equal(1, Alpha(go));
		Assert.Equal(0, go.transform.localPosition.y);
		Assert.True(go.GetComponent<Collider>().enabled);
		// After the tap the object must stay visible through a further 2 s, so the cycle no longer
		// hides it.
		Tap(go);
		Engine.RunSeconds(2);
		Assert.Equal(1, Alpha(go));
	}

	[Fact]
	public void OnMoveFaderShowsTheObjectsInTheirRangeFadingAtTheEdges()
	{
		GameObject far = Obj("far-hill");
		GameObject go = Obj("camera-rig");
		// The Rect has x 100 and width 300, so the range runs along x from 100 to 400. At x 0 the
		// hill is inactive, at 150 it is half faded, and at 250 it is fully shown.
		Add<ObjectOnMoveFader>(go, f => { f.objNames = new[] { "far-hill" }; f.visibleRanges = new[] { new Rect(100, 0, 300, 0) }; });
		Engine.Frame();
		Assert.False(far.activeSelf);
		go.transform.localPosition = new Vector3(150, 0, 0);
		Engine.Frame();
		Assert.True(far.activeSelf);
		Assert.Equal(0.5f, Alpha(far), 3);
		go.transform.localPosition = new Vector3(250, 0, 0);
		Engine.Frame();
		Assert.Equal(1, Alpha(far));
	}

	[Fact]
	public void ScalePulsesOnTapAndReturnsToItsSize()
	{
		GameObject go = Box(Obj("star"));
		Add<ObjectScale>(go, s => s.scaleTo = 2);
		Tap(go);
		// The peak of 2 comes at 0.5 s, and by 1.1 s the scale is back to exactly one.
		Engine.RunSeconds(0.5f);
		Assert.Equal(2, go.transform.localScale.x, 2);
		Engine.RunSeconds(0.6f);
		Assert.Equal(Vector3.one, go.transform.localScale);
	}

	[Fact]
	public void ScaleToGrowsByItsFactorOnEachMessage()
	{
		GameObject go = Obj("balloon");
		Add<ObjectScaleTo>(go, s => { s.messageToStart = "GROW"; s.scaleTo = new Vector3(2, 3, 1); s.scaleTime = 0.5f; });
		Send("GROW");
		// Each message multiplies the current scale: (2,3,1) first, then 2×2, 3×3 and 1×1 gives
		// (4,9,1). It does not scale to a fixed target.
		Engine.RunSeconds(0.6f);
		Assert.Equal(new Vector3(2, 3, 1), go.transform.localScale);
		Send("GROW");
		Engine.RunSeconds(0.6f);
		Assert.Equal(new Vector3(4, 9, 1), go.transform.localScale);
	}

	[Fact]
	public void ScaleUpDownGrowsToItsMaximumOnTapAndShrinksOnMessage()
	{
		GameObject go = Box(Obj("flower"));
		Add<ObjectScaleUpDown>(go, s =>
		{
			s.startFromMin = true;
			s.scaleMin = new Vector2(0.5f, 0.5f);
			s.scaleMax = new Vector2(1.5f, 1.5f);
			s.scaleTime = 0.5f;
			s.messageScaleDown = "SHRINK";
		});
		// The Vector2 limits set only x and y, so z stays 1 in every assert.
		Engine.Frame();
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), go.transform.localScale);
		Tap(go);
		Engine.RunSeconds(0.6f);
		Assert.Equal(new Vector3(1.5f, 1.5f, 1), go.transform.localScale);
		Send("SHRINK");
		Engine.RunSeconds(0.6f);
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), go.transform.localScale);
	}

	[Fact]
	public void ScaleXYHalfPulseStretchesEachAxisAndKeepsThePeak()
	{
		GameObject go = Obj("spring");
		Add<ObjectScaleXY>(go, s => { s.startMessage = "STRETCH"; s.half = true; s.scaleX = 2; s.scaleY = 1; s.scaleTime = 0.5f; });
		Send("STRETCH");
		// A half pulse does not come back. At 0.25 s x is midway at 1.5, it stays at 2 afterwards,
		// and scaleY 1 leaves y alone.
		Engine.RunSeconds(0.25f);
		Assert.Equal(1.5f, go.transform.localScale.x, 1);
		Engine.RunSeconds(0.5f);
		Assert.Equal(2, go.transform.localScale.x, 1);
		Assert.Equal(1, go.transform.localScale.y);
	}

	[Fact]
	public void ScalePositionScalesAlongTheWayAndStopsAtItsEnd()
	{
		GameObject go = Obj("piece");
		Add<ObjectScalePosition>(go, s => { s.posTo = new Vector3(100, 0, 0); s.scaleTo = new Vector3(2, 2, 2); });
		Engine.Frame();
		// Position 50 of the way 0 to 100 is t = 0.5, so the scale is 1 + 0.5 × (2 - 1) = 1.5. At
		// 300, past the end, the scale stays at scaleTo.
		go.transform.position = new Vector3(50, 0, 0);
		Engine.Frame();
		Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), go.transform.localScale);
		go.transform.position = new Vector3(300, 0, 0);
		Engine.Frame();
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
	}

	[Fact]
	public void SmokeGivesOffPuffsThatDriftWithTheWindAndGoAtTheEndOfTheirLife()
	{
		GameObject puff = Engine.NewPrefab("puff");
		puff.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		GameObject chimney = Obj("chimney", 0, 100);
		Add<ObjectSmoke>(chimney, s => { s.sample = puff; s.cloudLifeTime = 1; s.messageToPause = "STOP"; });
		// With a 1 s cloud life, two puffs exist at 1.1 s, all above the chimney's y of 100.
		Engine.RunSeconds(1.1f);
		ObjectSmokeSample[] clouds = (ObjectSmokeSample[])UnityEngine.Object.FindObjectsOfType(typeof(ObjectSmokeSample));
		Assert.Equal(2, clouds.Length);
		Assert.All(clouds, c => Assert.True(c.transform.position.y > 100));
		Send("STOP");
		Engine.RunSeconds(1.2f);
		// c == null uses UnityEngine.Object's equality, which is true for destroyed objects. After
		// STOP no new puffs may appear, so all are gone by 2.3 s.
		Assert.All(clouds, c => Assert.True(c == null));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(ObjectSmokeSample)));
	}

	[Fact]
	public void CloudSpreadsItsParticlesInItsAreaAndKeepsThemDrifting()
	{
		Prefab("dust");
		GameObject go = Obj("cloud");
		Add<ObjectCloud>(go, c => { c.particleName = "dust"; c.particlesNumber = 3; c.size = new Vector2(200, 100); c.particleOscillationWidth = 20; c.particleOscillationTime = 0.5f; });
		Engine.Frame();
		Assert.Equal(3, go.transform.childCount);
		Transform dust = go.transform.GetChild(0);
		Vector3 first = dust.localPosition;
		Engine.RunSeconds(1);
		Assert.NotEqual(first, dust.localPosition);
		for (int i = 0; i < 3; i++)
		{
			Vector3 p = go.transform.GetChild(i).localPosition;
			// A size of 200 by 100 gives half extents of 100 and 50, which every particle must
			// stay within even while drifting.
			Assert.True(Mathf.Abs(p.x) <= 100 && Mathf.Abs(p.y) <= 50);
		}
	}

	[Fact]
	public void RainShowsItsDropsForItsTimeThenReportsAndGoes()
	{
		GameObject rain = Obj("rain");
		Animated(rain, 0.5f);
		GameObject drops = Obj("drops", 0, 0, rain);
		// The drops child carries a SpriteTextureMap2D and must start fully transparent.
		drops.AddComponent<SpriteTextureMap2D>();
		Add<ObjectRain>(rain, r => { r.messageToStart = "RAIN"; r.onFinishMessage = "DRY"; r.rainTime = 1; });
		Engine.Frame();
		Assert.Equal(0, Alpha(drops));
		Send("RAIN");
		Engine.RunSeconds(0.25f);
		Assert.Equal(1, Alpha(drops));
		// rainTime 1 ends at 1.0 s, and by 1.1 s DRY has been sent and the rain object destroyed.
		Engine.RunSeconds(0.85f);
		Assert.Contains("DRY", Sent);
		Assert.True(rain == null);
	}

	[Fact]
	public void SnowFallSendsCopiesOfItsHiddenFlakeAlongItsMoveAndRemovesThem()
	{
		GameObject gen = Obj("snow", 0, 200);
		GameObject flake = Obj("flake", 0, 0, gen);
		Add<ObjectSnowFallGenerator>(gen, g =>
		{
			g.messageToStart = "SNOW";
			g.itemsNumber = 3;
			g.moveVector = new Vector3(0, -100, 0);
			g.moveTimeMin = g.moveTimeMax = 0.5f;
		});
		Engine.Frame();
		// The template flake, child 0, is hidden on the first frame. Copies are read as children 1
		// to 3 right after Send, so they must exist before any frame runs.
		Assert.False(flake.activeSelf);
		Send("SNOW");
		Transform[] flakes = Enumerable.Range(1, 3).Select(i => gen.transform.GetChild(i)).ToArray();
		// Starting at y 200 and moving -100 over 0.5 s, a linear path puts a flake at 200 - 100 ×
		// 0.45 / 0.5 = 110 at 0.45 s. By 0.55 s the copies are gone and only the template remains.
		Engine.RunSeconds(0.45f);
		Assert.All(flakes, f => Assert.InRange(f.position.y, 100, 120));
		Engine.RunSeconds(0.1f);
		Assert.All(flakes, f => Assert.True(f == null));
		Assert.Equal(1, gen.transform.childCount);
	}

	[Fact]
	public void ParticleEmitsSpritesThatFlyForTheirTimeAndGo()
	{
		GameObject go = Obj("fire");
		Add<ObjectParticle>(go, p =>
		{
			p.material = new Material();
			p.sprName = "spark";
			p.startOnAwake = true;
			p.nFrom = p.nTo = 1;
			p.delayMin = p.delayMax = 0.2f;
			p.timeMin = p.timeMax = 0.5f;
		});
		// The 0.2 s delay means spark1 exists by 0.25 s. Its 0.5 s life ends by 0.7 s, before the
		// final check at 0.75 s.
		Engine.RunSeconds(0.25f);
		GameObject spark = GameObject.Find("spark1");
		Vector3 from = spark.transform.position;
		Engine.RunSeconds(0.2f);
		Assert.True(spark.transform.position.x > from.x && spark.transform.position.y > from.y);
		Engine.RunSeconds(0.3f);
		Assert.True(spark == null);
	}

	[Fact]
	public void ExplosionChildsThrowsItsChildrenOnCollisionThenReportsAndGoes()
	{
		GameObject crate = Box(Obj("crate"));
		GameObject left = Obj("board1", -10, 0, crate);
		Obj("board2", 10, 0, crate);
		Add<ObjectExplosionChilds>(crate, e => { e.pieceLifeTime = 0.5f; e.onExplodeMessage = "BROKEN"; });
		Engine.Frame();
		// Delivers the collision by name, as physics would. One frame later the boards must be
		// detached, and the left board pushed beyond its start at x -10.
		crate.SendMessage("OnCollisionEnter", HitBy("stone"));
		Engine.Frame();
		Assert.Equal(0, crate.transform.childCount);
		Assert.True(left.transform.position.x < -10);
		Engine.RunSeconds(0.7f);
		Assert.Contains("BROKEN", Sent);
		Assert.True(crate == null);
		Assert.True(left == null);
	}

	[Fact]
	public void ExplosionNewMakesItsPiecesThrowsThemOnTapAndGathersThemAgainForItsStartMessage()
	{
		GameObject jar = Box(Obj("jar"));
		Obj("shard", 0, 0, jar);
		Add<ObjectExplosionNew>(jar, e => { e.pieceCount = 3; e.destroyOnExplode = false; e.pieceLifeTime = 0.5f; e.startMessage = "SHAKE"; });
		// Three pieces are expected as children after the first frame.
		Engine.Frame();
		Assert.Equal(3, jar.transform.childCount);
		Tap(jar);
		// Tap runs its own frames, so the explosion has already emptied the jar here.
		// destroyOnExplode false keeps the jar, and the pieces come back inactive by 0.7 s.
		Assert.Equal(0, jar.transform.childCount);
		Assert.False(jar.GetComponent<Collider>().enabled);
		Engine.RunSeconds(0.7f);
		Assert.Equal(3, jar.transform.childCount);
		Assert.All(ObjBase.GetChilds(jar), p => Assert.False(p.activeSelf));
		Assert.True(jar.GetComponent<Collider>().enabled);
		Engine.RunSeconds(1.5f);
		// After the extra 1.5 s wait, SHAKE must throw the pieces again at once.
		Send("SHAKE");
		Assert.Equal(0, jar.transform.childCount);
	}

	[Fact]
	public void ExplosionSpriteBreaksIntoPiecesOfItsPictureOnItsMessageThenReportsAndGoes()
	{
		GameObject branch = Box(Obj("branch"));
		// The atlas frames chip1.png (12×8) and chip2.png (6×4) both match the piece name "chip".
		branch.GetComponent<Renderer>().sharedMaterial = Atlas("pieces", ("chip1.png", 12, 8), ("chip2.png", 6, 4));
		Add<ObjectExplosionSprite>(branch, e => { e.pieceName = "chip"; e.pieceNumber = 4; e.startMessage = "CUT"; e.onExplodeMessage = "FELL"; });
		Engine.Frame();
		Send("CUT");
		Engine.Frame();
		Assert.Contains("FELL", Sent);
		Assert.True(branch == null);
		ObjectFallSimple[] pieces = (ObjectFallSimple[])UnityEngine.Object.FindObjectsOfType(typeof(ObjectFallSimple));
		Assert.Equal(4, pieces.Length);
		// Mixed pieces take pictures pieceNFrom to pieceNTo, both ends included.
		Assert.Equal(new[] { new Vector2(6, 4), new Vector2(12, 8) }, pieces.Select(p => p.GetComponent<SpriteTextureMap2D>().getSize()).Distinct().OrderBy(v => v.x));
	}

	[Fact]
	public void HorovodTurnsItsChildrenRoundTheirEllipse()
	{
		GameObject go = Obj("dance");
		GameObject first = Obj("a", 100, 0, go);
		Obj("b", -100, 0, go);
		GameObject third = Obj("c", 0, 50, go);
		Obj("d", 0, -50, go);
		Add<ObjectHorovod>(go, h => h.rotationTime = 2);
		// The children lie on an ellipse with radii 100 along x and 50 along y. With rotationTime
		// 2, 0.5 s is a quarter turn: a moves from (100,0) to (0,50), and c moves from (0,50) to
		// (-100,0).
		Engine.Frame();
		Engine.RunSeconds(0.5f);
		Assert.Equal(0, first.transform.localPosition.x, 2);
		Assert.Equal(50, first.transform.localPosition.y, 2);
		Assert.Equal(-100, third.transform.localPosition.x, 2);
	}

	[Fact]
	public void IdlePlaysItsIdleClipAndNowAndThenAnotherThenIdleAgain()
	{
		GameObject go = Obj("bear");
		Add<ObjectIdle>(go, i => { i.clipIdle = Clip("breathe", 1); i.clips = new[] { Clip("wave", 0.3f) }; i.delayMin = i.delayMax = 0.5f; });
		// Obj adds no Animation, so ObjectIdle must provide it by the time Add returns. The 0.5 s
		// delay brings wave in at 0.55 s, and the 0.3 s clip ends before 0.9 s.
		Animation anim = go.GetComponent<Animation>();
		Assert.Equal("breathe", anim.clip.name);
		Engine.RunSeconds(0.55f);
		Assert.Equal("wave", anim.clip.name);
		Engine.RunSeconds(0.35f);
		Assert.Equal("breathe", anim.clip.name);
		Assert.True(anim.isPlaying);
	}

	[Fact]
	public void SliderShowsItsSlidesForwardAndBackOnItsMessage()
	{
		// Slides are found by slideName plus a number, so the prefabs pic1 to pic3 must exist.
		// Each slide replaces the placeholder, leaving one child.
		foreach (string name in new[] { "pic1", "pic2", "pic3" }) Prefab(name);
		GameObject go = Obj("slider");
		Obj("placeholder", 0, 0, go);
		Add<ObjectSlider>(go, s => { s.slideName = "pic"; s.slideCount = 3; s.startMessage = "SHOW"; });
		Engine.Frame();
		Assert.Equal("pic1(Clone)", FirstChild(go));
		Send("SHOW");
		Engine.RunSeconds(0.6f);
		Assert.Equal("pic2(Clone)", FirstChild(go));
		Engine.RunSeconds(0.5f);
		Assert.Equal("pic3(Clone)", FirstChild(go));
		Engine.RunSeconds(2);
		Assert.Equal("pic1(Clone)", FirstChild(go));
		Assert.Equal(1, go.transform.childCount);
	}

	[Fact]
	public void SliderSpriteStepsThroughTheAtlasFramesOnTap()
	{
		Material mat = Atlas("frames", ("fly1", 10, 10), ("fly2", 20, 10));
		GameObject go = Box(Obj("fly"));
		Obj("placeholder", 0, 0, go).GetComponent<Renderer>().sharedMaterial = mat;
		Add<ObjectSliderSprite>(go, s => { s.slideName = "fly"; s.slideCount = 2; s.switchOnTap = true; });
		Engine.Frame();
		// The shown frame is told apart by width: 10 for fly1 and 20 for fly2. A third tap wraps
		// back to 10 after slideCount 2.
		Func<float> shown = () => go.transform.GetChild(0).GetComponent<SpriteTextureMap2D>().getSize().x;
		Assert.Equal(10, shown());
		Tap(go);
		Assert.Equal(20, shown());
		Tap(go);
		Assert.Equal(10, shown());
		Assert.Equal(1, go.transform.childCount);
	}

	[Fact]
	public void StatesSwapInTheMessagesStateAndGoBackAfterItsTime()
	{
		Prefab("calm");
		Prefab("angry");
		GameObject go = Obj("face");
		Obj("placeholder", 0, 0, go);
		Add<ObjectStates>(go, s => { s.baseStateName = "calm"; s.stateNames = new[] { "angry" }; s.stateSwitchMessages = new[] { "POKE" }; s.stateDuration = 0.5f; });
		Engine.Frame();
		Assert.Equal("calm(Clone)", FirstChild(go));
		Send("POKE");
		// The swap is checked without a frame, and stateDuration 0.5 brings calm back by 0.6 s.
		Assert.Equal("angry(Clone)", FirstChild(go));
		Engine.RunSeconds(0.6f);
		Assert.Equal("calm(Clone)", FirstChild(go));
		Assert.Equal(1, go.transform.childCount);
	}

	[Fact]
	public void PartReportsOnceWhenThePartsOfItsKeyComeTogether()
	{
		GameObject a = Obj("half-a");
		GameObject b = Obj("half-b", 100, 0);
		// Only a has okDXY (10, 10). b is moved to (5,-5), which is 5 away from a on each axis and
		// so within the limit.
		Add<ObjectPart>(a, p => { p.okMessage = "JOINED"; p.okDXY = new Vector2(10, 10); });
		Add<ObjectPart>(b);
		Engine.Frame();
		Assert.DoesNotContain("JOINED", Sent);
		b.transform.position = new Vector3(5, -5, 0);
		// Two frames pass, and JOINED must still be logged only once.
		Engine.Frames(2);
		Assert.Single(Sent, "JOINED");
	}

	[Fact]
	public void PipelineTurnsItsPipesOnTapAndReportsWhenAllAreStraight()
	{
		GameObject go = Obj("pipes");
		GameObject[] pipes = { Box(Obj("pipe1", -100, 0, go)), Box(Obj("pipe2", 100, 0, go)) };
		Add<ObjectPipeline>(go, p => p.onCompleteMessage = "WATER");
		Engine.Frame();
		foreach (GameObject pipe in pipes)
		{
			// Each pipe gets at most four taps, with 0.6 s after each for its turn. The
			// ObjectRotorTap read here is added by no line of the test.
			for (int i = 0; i < 4 && pipe.GetComponent<ObjectRotorTap>().isRotated(); i++)
			{
				Tap(pipe);
				Engine.RunSeconds(0.6f);
			}
		}
		Engine.Frame();
		Assert.Contains("WATER", Sent);
		Assert.All(pipes, p => Assert.False(p.GetComponent<Collider>().enabled));
		Assert.All(pipes, p => Assert.NotNull(p.GetComponent<ObjectScale>()));
	}

	[Fact]
	public void SfxShowsPlaysItsAnimationAndSoundAndFadesOutOverTheClip()
	{
		GameObject go = Obj("splash");
		Animation anim = Animated(go, 0.4f);
		SFX sfx = Add<SFX>(go, s => { s.fade = true; s.onActivateAudio = Sound("splash", 0.4f); });
		// Alpha is set to 0 first, so the 1 read after Activate shows that Activate itself makes
		// the object visible.
		ObjBase.SetAlpha(go, 0);
		sfx.Activate();
		Assert.Equal(1, Alpha(go));
		Assert.True(anim.isPlaying);
		Assert.True(go.GetComponent<AudioSource>().isPlaying);
		// After 0.45 s, past the 0.4 s clip, the object is expected fully faded and the animation
		// stopped.
		Engine.RunSeconds(0.45f);
		Assert.Equal(0, Alpha(go));
		Assert.False(anim.isPlaying);
	}
}
