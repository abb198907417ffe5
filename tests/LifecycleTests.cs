/*
 * Tests for scene components. Each test builds objects with the ObjectsScene helpers and attaches
 * one component through Add, whose lambda sets its fields. It then drives the component with taps,
 * drags, broadcast messages, collisions or sounds, and advances simulated time with Engine. The
 * assertions check positions, scales, alpha, colliders, sent messages or destruction. The `==
 * null` checks rely on Unity's overloaded equality, which is true once an object has been
 * destroyed. The menu tests share OpenMenu, which lets a test edit the prefab before it is
 * instantiated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scene objects that go, freeze, block, react to slides, taps and collisions, buttons, sounds and small menus.</summary>
public class LifecycleTests : ObjectsScene
{
	[Fact]
	public void DestroyOnGoesAtItsTapAndAnyPlaceAtATouchAnywhere()
	{
		GameObject bubble = Box(Obj("bubble", 100, 0));
		Add<ObjectDestroyOn>(bubble, d => d.destroyOnTap = true);
		GameObject fog = Obj("fog");
		Add<ObjectDestroyOn>(fog, d => { d.destroyOnTouch = true; d.anyPlace = true; });
		// One tap on the bubble removes both objects. The fog has no Box and is never tapped, so
		// its anyPlace flag is what lets the touch count for it.
		Tap(bubble);
		Assert.True(bubble == null);
		Assert.True(fog == null);
	}

	[Fact]
	public void DestroyOnTapFliesOutFadingAndGoesAfterItsTime()
	{
		GameObject go = Box(Obj("balloon"));
		Add<ObjectDestroyOnTap>(go, d => { d.outFly = new Vector3(0, 100, 0); d.delayKill = 0.5f; d.fadeTo = 0; });
		Tap(go);
		// Halfway through the 0.5 s delay, the flight of 100 should be near y 50 and the fade near
		// alpha 0.5. The ranges leave room for frame steps.
		Engine.RunSeconds(0.25f);
		Assert.InRange(go.transform.localPosition.y, 30, 70);
		Assert.InRange(Alpha(go), 0.3f, 0.7f);
		// The total is now 0.6 s, which is past the 0.5 s delayKill.
		Engine.RunSeconds(0.35f);
		Assert.True(go == null);
	}

	[Fact]
	public void DestroyOnTapWaitsForItsDelayAndForItsSoundToEnd()
	{
		GameObject go = Box(Obj("coin"));
		// The delay is 0.3 s but the sound lasts 1 s. The asserts at 0.5 s and 1.1 s show the
		// object waits for the later of the two.
		Add<ObjectDestroyOnTap>(go, d => { d.delayKill = 0.3f; d.audioAction = Sound("ding", 1); });
		Tap(go);
		Engine.RunSeconds(0.5f);
		Assert.False(go == null);
		Engine.RunSeconds(0.6f);
		Assert.True(go == null);
	}

	[Fact]
	public void DestroyOnMessageGoesOnItsMessageOnceItsSoundHasEnded()
	{
		GameObject go = Obj("note");
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = Sound("la", 0.5f);
		Add<ObjectDestroyOnMessage>(go, d => d.messageToDestroy = "CLEAR");
		source.Play();
		Send("CLEAR");
		// The message arrives while the 0.5 s clip is playing, so a frame later the object is
		// still there. It goes only once the clip has had time to finish.
		Engine.Frame();
		Assert.False(go == null);
		Engine.RunSeconds(0.5f);
		Assert.True(go == null);
	}

	[Theory]
	[InlineData(true, false, RuntimePlatform.Android, true)]
	[InlineData(true, false, RuntimePlatform.IPhonePlayer, false)]
	[InlineData(false, true, RuntimePlatform.Android, false)]
	public void DestroyOnOSGoesAtStartWhenMarkedForAndroid(bool onAndroid, bool oniOS, RuntimePlatform platform, bool gone)
	{
		// The platform is set before the component exists because the removal is decided on the
		// first Frame. It is removed only when its own platform flag matches the running platform.
		Application.platform = platform;
		GameObject go = Obj("rate-button");
		Add<ObjectDestroyOnOS>(go, d => { d.onAndroid = onAndroid; d.oniOS = oniOS; });
		Engine.Frame();
		Assert.Equal(gone, go == null);
	}

	[Fact]
	public void FreezeHoldsItsPlaceAndStopsItsChildrenOnItsMessage()
	{
		GameObject leaf = Obj("leaf", 0, 100);
		GameObject stem = Obj("stem", 0, 0, leaf);
		Add<ObjectScale>(stem, s => { s.startOnAwake = true; s.loop = true; });
		Add<ObjectFreeze>(leaf, f => f.messageToStart = "STOP");
		Engine.RunSeconds(0.3f);
		Send("STOP");
		// The scale is captured right after STOP. The later equality shows the child's looping
		// scale no longer changes.
		Vector3 scale = stem.transform.localScale;
		// The leaf is moved by hand after freezing. The assert shows it is put back at (0, 100).
		leaf.transform.position = new Vector3(50, 0, 0);
		Engine.RunSeconds(0.3f);
		Assert.Equal(new Vector3(0, 100, 0), leaf.transform.position);
		Assert.Equal(scale, stem.transform.localScale);
	}

	[Fact]
	public void BlockerSwitchesOffItsAndItsChildrensCollidersOnTapAndOnOnMessage()
	{
		GameObject gate = Box(Obj("gate"));
		GameObject bar = Box(Obj("bar", 100, 0, gate));
		Add<ObjectBlocker>(gate, b => { b.blockOnTap = true; b.messageToUnblock = "OPEN"; });
		// No frame runs between Tap, Send and the asserts, so both switches take effect at once
		// and also reach the child bar.
		Tap(gate);
		Assert.False(gate.GetComponent<Collider>().enabled);
		Assert.False(bar.GetComponent<Collider>().enabled);
		Send("OPEN");
		Assert.True(gate.GetComponent<Collider>().enabled);
		Assert.True(bar.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void DoorOpensOnceOnASlideInItsDirection()
	{
		GameObject door = Box(Obj("door"));
		Add<ObjectDoor>(door, d => { d.onSlideMessage = "DOOR-OPEN"; d.slideDirection = 90; d.scaleTo = new Vector3(0.2f, 1, 1); d.openTime = 0.5f; });
		// A sideways drag does not open a door with slideDirection 90. Only the upward drag of (0,
		// 150) does, and only once.
		Drag(door, new Vector3(150, 0, 0));
		Assert.DoesNotContain("DOOR-OPEN", Sent);
		Drag(door, new Vector3(0, 150, 0));
		Assert.Single(Sent, "DOOR-OPEN");
		Assert.False(door.GetComponent<Collider>().enabled);
		// 0.6 s is past openTime 0.5, so the x scale has reached its scaleTo of 0.2.
		Engine.RunSeconds(0.6f);
		Assert.Equal(0.2f, door.transform.localScale.x, 3);
	}

	[Fact]
	public void OnSlideActionReportsAndGoesOnASlideOfItsSize()
	{
		Button(ObjBase.Root, "pad", 300, 300);
		GameObject page = Obj("page");
		bool slid = false;
		Add<ObjectOnSlideAction>(page, s => { s.onSlideMessage = "TURN"; s.onSlideDestroy = true; s.onSlideAction = () => slid = true; });
		// A short upward drag of 80 does nothing. The leftward drag of 150 runs the action, sends
		// TURN and destroys the page.
		Drag(page, new Vector3(0, 80, 0));
		Assert.False(slid);
		Drag(page, new Vector3(-150, 0, 0));
		Assert.True(slid);
		Assert.Contains("TURN", Sent);
		Assert.True(page == null);
	}

	[Fact]
	public void OnSlideMessageReportsOnceOnASlideInItsDirection()
	{
		GameObject curtain = Obj("curtain");
		Add<ObjectOnSlideMessage>(curtain, s => s.onSlideMessage = "CURTAIN");
		// With default settings neither a leftward drag nor the small rightward drag fires. A
		// rightward drag of 150 does, and the repeat sends nothing more.
		Drag(curtain, new Vector3(-150, 0, 0));
		Drag(curtain, new Vector3(30, 0, 0), 10);
		Assert.DoesNotContain("CURTAIN", Sent);
		Drag(curtain, new Vector3(150, 0, 0));
		Drag(curtain, new Vector3(150, 0, 0));
		Assert.Single(Sent, "CURTAIN");
		// The blind has slideDirection 180 and activateOnce false. It reacts to drags made on the
		// curtain, tolerates a y drift of ±5, and fires once per drag.
		Add<ObjectOnSlideMessage>(Obj("blind"), s => { s.onSlideMessage = "BLIND"; s.slideDirection = 180; s.activateOnce = false; });
		Drag(curtain, new Vector3(-150, 5, 0));
		Drag(curtain, new Vector3(-150, -5, 0));
		Assert.Equal(2, Sent.Count(m => m == "BLIND"));
	}

	[Fact]
	public void OnSideSticksToTheScreensEdges()
	{
		Screen.width = 1280;
		GameObject go = Obj("corner", 10, 10);
		Add<ObjectOnSide>(go, s => { s.alignX = ObjectOnSide.AlignX.RIGHT; s.alignY = ObjectOnSide.AlignY.BOTTOM; });
		Engine.Frame();
		// The start offset of (10, 10) is dropped. x 640 is half the width of 1280 set above.
		Assert.Equal(new Vector3(640, -384, 0), go.transform.localPosition);
	}

	[Fact]
	public void OnScreenBringsAnObjectThatLeavesTheScreenInOnTheOtherSide()
	{
		GameObject fish = Obj("fish", 600, 0);
		// A fish at x 600 with dx 50 is moved to the other side on the next frame. Moving it below
		// the screen then brings it back at the top.
		Add<ObjectOnScreen>(fish, s => s.dx = 50);
		Engine.Frame();
		Assert.Equal(-557, fish.transform.position.x, 3);
		fish.transform.position = new Vector3(0, -400, 0);
		Engine.Frame();
		Assert.Equal(new Vector3(0, 384, 0), fish.transform.position);
	}

	[Fact]
	public void TargetGrowsWhenHitAndShrinksBack()
	{
		GameObject go = Obj("target");
		Add<ObjectTarget>(go);
		// One Frame lets the component start before the first hit.
		Engine.Frame();
		go.SendMessage("OnCollisionEnter", HitBy("ball"));
		// The hit gives the full 1.5 scale at once. 0.26 s later it is part way back, and by 0.56
		// s it is at rest.
		Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), go.transform.localScale);
		Engine.RunSeconds(0.26f);
		Assert.InRange(go.transform.localScale.x, 1.2f, 1.3f);
		Engine.RunSeconds(0.3f);
		Assert.Equal(Vector3.one, go.transform.localScale);
		// A second hit after settling grows it to 1.5 again.
		go.SendMessage("OnCollisionEnter", HitBy("ball"));
		Assert.Equal(1.5f, go.transform.localScale.x);
	}

	[Fact]
	public void ColliderHandsOnWhatHitItUnlessFrozen()
	{
		ObjectCollider basket = Add<ObjectCollider>(Obj("basket"));
		List<GameObject> hits = new List<GameObject>();
		basket.onCollision = hits.Add;
		Collision apple = HitBy("apple");
		basket.gameObject.SendMessage("OnCollisionEnter", apple);
		basket.freeze();
		basket.gameObject.SendMessage("OnCollisionEnter", HitBy("pear"));
		// Only the apple reaches the callback, which receives the collider's GameObject. The pear
		// arrives after freeze and is ignored.
		Assert.Equal(new[] { apple.collider.gameObject }, hits);
	}

	[Fact]
	public void ColliderRadiusReportsEachTimeItsTargetComesWithinTheRadius()
	{
		GameObject cone = Obj("cone", 0, 300);
		Obj("catcher");
		int hits = 0;
		ObjectColliderRadius radius = Add<ObjectColliderRadius>(cone, r => { r.targetName = "catcher"; r.radius = 50; });
		radius.onCollision = g => hits++;
		Engine.Frame();
		// At (30, 30) the x/y distance to the catcher is about 42.4, inside the radius of 50. The
		// z of 200 does not stop the report.
		cone.transform.position = new Vector3(30, 30, 200);
		// Two frames inside still give one hit, so a report comes on entering, not on every frame
		// inside.
		Engine.Frames(2);
		Assert.Equal(1, hits);
		cone.transform.position = new Vector3(0, 300, 0);
		Engine.Frame();
		// After leaving and coming back to (-40, 0), the second entry is counted.
		cone.transform.position = new Vector3(-40, 0, 0);
		Engine.Frame();
		Assert.Equal(2, hits);
	}

	[Fact]
	public void ButtonShowsTheStateOfEachTapAndCanBeSet()
	{
		Prefab("off");
		Prefab("on");
		GameObject go = Box(Obj("sound-button"));
		Obj("placeholder", 0, 0, go);
		ObjectButton button = Add<ObjectButton>(go, b => b.onTapMessage = "SOUND");
		Engine.Frame();
		// After the first frame the placeholder child has been replaced by a clone of the off
		// prefab.
		Assert.Equal("off(Clone)", FirstChild(go));
		Tap(go);
		Assert.True(button.GetState());
		Assert.Equal("on(Clone)", FirstChild(go));
		Assert.Contains("SOUND", Sent);
		button.SetState(false);
		Assert.False(button.GetState());
		Assert.Equal("off(Clone)", FirstChild(go));
		// SetState(false) swaps the state child instead of adding one, so a single child remains.
		Assert.Equal(1, go.transform.childCount);
	}

	static GameObject SpriteButton(string name)
	{
		GameObject go = Box(Obj(name));
		// The two atlas frames have widths 10 and 20, so the shown width tells which picture is
		// up.
		go.GetComponent<Renderer>().sharedMaterial = Atlas("buttons", ("off.png", 10, 10), ("on.png", 20, 10));
		go.AddComponent<SpriteTextureMap2D>();
		return go;
	}

	static float Shown(GameObject go) { return go.GetComponent<SpriteTextureMap2D>().getSize().x; }

	[Fact]
	public void ButtonSpriteShowsTheNextPictureOnTapAndTheOneItsMessagesAskFor()
	{
		GameObject go = SpriteButton("heater");
		ObjectButtonSprite button = Add<ObjectButtonSprite>(go, b => { b.stateNames = new[] { "off.png", "on.png" }; b.onTapMessage = "HEAT"; });
		Tap(go);
		// A tap moves from state 0 to state 1, on.png with width 20.
		Assert.Equal(1, button.GetState());
		Assert.Equal(20, Shown(go));
		// The messages are the tap message with -OFF or -ON added. They set the state directly.
		Send("HEAT-OFF");
		Assert.Equal(0, button.GetState());
		Assert.Equal(10, Shown(go));
		Send("HEAT-ON");
		Assert.True(button.isPressed());
	}

	[Fact]
	public void ButtonTextSwitchesItsPictureAndTextFontOnTap()
	{
		GameObject go = SpriteButton("lang");
		ObjectText txt = Text(go, "txt").GetComponent<ObjectText>();
		ObjectButtonText button = Add<ObjectButtonText>(go, b => { b.buttonOn = "on.png"; b.buttonOff = "off.png"; b.typeOn = FONT.FontType.GLOW_WHITE; });
		Engine.Frame();
		// After the first frame the button starts off, showing width 10.
		Assert.Equal(10, Shown(go));
		Tap(go);
		Assert.True(button.GetState());
		Assert.Equal(20, Shown(go));
		// The tap also switches the child text to the typeOn font.
		Assert.Equal(FONT.FontType.GLOW_WHITE, txt.FontType);
	}

	[Fact]
	public void SoundPlayerPlaysAClipWithItsMessageAndReportsTheEnd()
	{
		GameObject go = Obj("radio");
		Add<ObjectSoundPlayer>(go, p => { p.audioActions = new[] { Sound("song", 0.5f) }; p.onAudioMessages = new[] { "SONG" }; p.onFinishMessage = "QUIET"; p.startOnAwake = true; });
		// startOnAwake plays on the first frame, using an AudioSource the test never added, and
		// sends SONG with it. QUIET comes once the 0.5 s clip has ended.
		Engine.Frame();
		Assert.True(go.GetComponent<AudioSource>().isPlaying);
		Assert.Contains("SONG", Sent);
		Engine.RunSeconds(0.6f);
		Assert.Contains("QUIET", Sent);
	}

	[Fact]
	public void SoundPlayerInALoopPlaysAgainAfterItsPauseUntilItsStopMessageFadesItOut()
	{
		GameObject go = Obj("birds");
		Add<ObjectSoundPlayer>(go, p => { p.audioActions = new[] { Sound("tweet", 0.5f) }; p.loop = true; p.pauseMin = p.pauseMax = 0.2f; p.messageToStop = "HUSH"; p.messageToStart = "SING"; });
		AudioSource source = go.AddComponent<AudioSource>();
		Send("SING");
		// At 0.6 s the 0.5 s clip is over and the 0.2 s pause is running. By 0.8 s the clip plays
		// again.
		Engine.RunSeconds(0.6f);
		Assert.False(source.isPlaying);
		Engine.RunSeconds(0.2f);
		Assert.True(source.isPlaying);
		Send("HUSH");
		// HUSH fades the volume to 0 and stops the source. The extra second shows the loop does
		// not start it again.
		Engine.RunSeconds(1.1f);
		Assert.Equal(0, source.volume);
		Assert.False(source.isPlaying);
		Engine.RunSeconds(1);
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void InfoGivesTheTextAndPlaysTheSoundOfTheCurrentLanguage()
	{
		ObjectInfo info = Add<ObjectInfo>(Obj("apple"), i => { i.txt_rus = "ru"; i.txt_eng = "en"; i.audio_rus = Sound("a-ru", 1); i.audio_eng = Sound("a-en", 1); });
		info.PlayAudio();
		// With the default language the Russian text and clip are used.
		Assert.Equal("ru", info.getText());
		Assert.Equal("a-ru", info.GetComponent<AudioSource>().clip.name);
		// The language is read on each call, so after switching, the next PlayAudio and getText
		// use the English pair.
		PUBLIC.language = Language.English;
		info.PlayAudio();
		Assert.Equal("en", info.getText());
		Assert.Equal("a-en", info.GetComponent<AudioSource>().clip.name);
		Assert.True(info.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void TouchObjectExtendedPlaysItsSoundsInTurnOnTaps()
	{
		GameObject go = Box(Obj("drum"));
		Add<TouchObjectExtended>(go, t => t.audioActions = new[] { Sound("boom", 0.1f), Sound("bam", 0.1f) });
		List<string> played = new List<string>();
		// Three taps 0.3 s apart give boom, bam, boom. After the last clip the order wraps to the
		// first.
		for (int i = 0; i < 3; i++)
		{
			Tap(go);
			played.Add(go.GetComponent<AudioSource>().clip.name);
			Engine.RunSeconds(0.3f);
		}
		Assert.Equal(new[] { "boom", "bam", "boom" }, played);
	}

	static T OpenMenu<T>(string name, System.Action<GameObject> build = null) where T : Menu
	{
		GameObject prefab = RegisterMenu<T>(name);
		// build edits the registered prefab before it is instantiated, so the opened copy carries
		// the edits.
		if (build != null) build(prefab);
		T menu = ((GameObject)Object.Instantiate(prefab)).GetComponent<T>();
		menu.Activate();
		return menu;
	}

	[Fact]
	public void MenuReplayShowsTheStarsAndItsReplayButtonRunsTheReplay()
	{
		Material stars = Atlas("interface", ("star-full.png", 50, 50), ("star-empty.png", 40, 40));
		MenuReplay menu = OpenMenu<MenuReplay>("MENU-REPLAY", p =>
		{
			for (int i = 1; i <= 3; i++) ObjBase.findWithNameDeep(p, "star-" + i).GetComponent<Renderer>().sharedMaterial = stars;
		});
		bool replayed = false;
		// Two stars of three give widths 50, 50, 40. With a replay action present, button-next
		// sits at x 60.
		menu.Init(2, () => replayed = true, () => { });
		Assert.Equal(new float[] { 50, 50, 40 }, new[] { 1, 2, 3 }.Select(i => Shown(menu.findWithNameDeep("star-" + i))));
		Assert.Equal(60, menu.findWithNameDeep("button-next").transform.position.x);
		Engine.RunSeconds(1);
		Tap(menu.findWithNameDeep("button-replay"));
		// After the replay tap the action runs within 3 s, and by then the menu has been
		// destroyed.
		Assert.True(RunUntil(() => replayed, 3));
		Assert.True(menu == null);
	}

	[Fact]
	public void MenuReplayWithoutReplayHidesItsButtonAndCentresNext()
	{
		MenuReplay menu = OpenMenu<MenuReplay>("MENU-REPLAY");
		// A null replay action hides the replay button and puts button-next at x 0.
		menu.Init(3, null, null);
		Assert.False(menu.findWithNameDeep("button-replay").activeSelf);
		Assert.Equal(0, menu.findWithNameDeep("button-next").transform.position.x);
	}

	[Theory]
	[InlineData("button-yes", "yes")]
	[InlineData("button-no", "no")]
	public void MenuSubmitRunsTheChosenActionAfterClosing(string button, string expected)
	{
		// The build step adds a button-no at (300, 0) under CONTENT. Each case taps one button and
		// checks its own action ran and the menu is gone.
		MenuSubmit menu = OpenMenu<MenuSubmit>("MENU-SUBMIT", p => Button(ObjBase.findWithNameDeep(p, "CONTENT"), "button-no", 300, 0));
		string chosen = null;
		menu.Init(() => chosen = "yes", () => chosen = "no");
		Engine.RunSeconds(1);
		Tap(menu.findWithNameDeep(button));
		Assert.True(RunUntil(() => chosen != null, 3));
		Assert.Equal(expected, chosen);
		Assert.True(menu == null);
	}
}
