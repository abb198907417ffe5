/*
 * Checks sound and touch in a running scene. On the sound side, level music is tested against the
 * account's music setting, the music is lowered under intro narration, and one clip name is not
 * replayed within a quarter second. On the touch side, TouchObject turns mouse presses and finger
 * touches into touch, tap and slide callbacks. Probe counts those callbacks, Target places one
 * under a collider, and Screen maps its position to the screen coordinates that the fake input
 * uses.
 */
using UnityEngine;
using Xunit;

public class SoundTouchTests : GameScene
{
	public SoundTouchTests()
	{
		// Clears ObjBase's static audioList before each test, so clips played in an earlier test
		// do not carry over.
		SetStatic(typeof(ObjBase), "audioList", null);
	}

	static AudioClip Clip(string name, float seconds)
	{
		// One channel at 44100 samples a second, so the length is seconds * 44100 samples; 10
		// seconds gives 441000.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static AudioSource Music() { return SoundManager.MANAGER.GetComponent<AudioSource>(); }

	// ---- sound ----

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LevelMusicPlaysUnlessTheAccountHasMusicOff(bool musicOn)
	{
		// GetMusicState comes first; then musicOn is forced on the private record reached through
		// reflection, and the asserts expect the level to follow that value.
		ACCOUNT.GetMusicState();
		((RecordAccount)GetStatic(typeof(ACCOUNT), "record")).musicOn = musicOn;
		AudioClip music = Clip("music", 10);
		StartLevel<Game>("scene-1", new GameObject("GAME"), g => g.soundEnvironment = music);
		Assert.Equal(musicOn, Music().isPlaying);
		Assert.Equal(musicOn ? music : null, Music().clip);
		Assert.Equal(!musicOn, SoundManager.MANAGER.isMuted());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void IntroNarrationLowersTheMusicUntilItEnds()
	{
		// The narration clip lasts 2 seconds, which is why the volume is checked again after
		// RunSeconds(2).
		Resources.Register("sounds/scene1-text-intro", Clip("intro", 2));
		Game.SetCurrLevel(LEVELS.GetLevel("scene-1"));
		GameObject scene = new GameObject("GAME");
		// Kept inactive while soundEnvironment is set, so the Game wakes with its music already
		// assigned.
		scene.SetActive(false);
		scene.AddComponent<Game>().soundEnvironment = Clip("music", 10);
		scene.SetActive(true);
		OpenedMenu("MENU-INTRO");
		// While the intro narration plays, the music is expected at 0.3, and back at 1 once the
		// narration has run.
		Assert.Equal(0.3f, Music().volume);
		Engine.RunSeconds(2);
		Assert.Equal(1f, Music().volume);
		Assert.True(Music().isPlaying);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheSameClipNameIsNotPlayedTwiceWithinAQuarterSecond()
	{
		ObjBase a = new GameObject("A").AddComponent<ObjBase>();
		ObjBase b = new GameObject("B").AddComponent<ObjBase>();
		// Both clips are named ding, so b's play at the same moment is skipped, while a clip with
		// another name (dong) still plays on b.
		a.playAudio(Clip("ding", 1));
		b.playAudio(Clip("ding", 1));
		Assert.True(a.GetComponent<AudioSource>().isPlaying);
		Assert.False(b.GetComponent<AudioSource>().isPlaying);
		b.playAudio(Clip("dong", 1));
		Assert.True(b.GetComponent<AudioSource>().isPlaying);

		// After 1.2 seconds, well past the quarter-second guard, ding may play again.
		Engine.RunSeconds(1.2f);
		b.playAudio(Clip("ding", 1));
		Assert.True(b.GetComponent<AudioSource>().isPlaying);
		Engine.RunSeconds(1.2f);
		// With the static mute set, playAudio leaves the source silent. Mute is cleared right
		// after so later calls play again.
		ObjBase.mute = true;
		a.playAudio(Clip("dong", 1));
		ObjBase.mute = false;
		Assert.False(a.GetComponent<AudioSource>().isPlaying);
	}

	// ---- touch ----

	class Probe : TouchObject
	{
		/// <summary>
		/// Counters for the TouchObject callbacks. slid sums every slide delta, so a test can
		/// compare the total with the pointer's travel.
		/// </summary>
		public int touches, taps;
		public Vector2 slid;
		protected override void onTouchAction() { touches++; }
		protected override void onTapAction() { taps++; }
		protected override void onSlideAction(Vector2 delta) { slid += delta; }
	}

	static Probe Target(GameObject parent, string name, float x)
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = new Vector3(x, 0, 0);
		// A 240 by 240 box, so probes at -200 and 200 (spans -320..-80 and 80..320) or at 0 and
		// 400 (-120..120 and 280..520) never overlap.
		go.AddComponent<BoxCollider>().size = new Vector3(240, 240, 1);
		Probe probe = go.AddComponent<Probe>();
		Engine.Frame();
		return probe;
	}

	static Vector3 Screen(Component c) { return Camera.main.WorldToScreenPoint(c.transform.position); }

	[Fact]
	public void ATapOnAnObjectRunsItsActionsAndSendsItsMessageToRoot()
	{
		ObjBase.initROOT();
		Probe button = Target(ObjBase.Root, "button", 0);
		Probe other = Target(ObjBase.Root, "other", 400);
		int taps = 0;
		button.onTapActionExtern = () => taps++;
		// The tap also sends onTapMessage to Root; the test expects MESSAGE_OTHER_APPS to end in
		// the other-apps level within a second.
		button.onTapMessage = Game.MESSAGE_OTHER_APPS;
		Tap(button.gameObject);
		Assert.Equal(1, taps);
		Assert.Equal(1, button.taps);
		Assert.True(button.touches > 0);
		// other at x 400 lies outside the tapped collider, so none of its callbacks ran.
		Assert.Equal(0, other.touches + other.taps);
		Assert.True(RunUntil(() => Application.loadedLevelName == "other-apps", 1));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// A 0.1 second press is a tap when it stays still or moves 20, but not when it moves 100. A 1
	/// second press is never a tap. In every case the summed slide equals dx.
	/// </summary>
	[Theory]
	[InlineData(0.1f, 0, true)]
	[InlineData(0.1f, 20, true)]
	[InlineData(0.1f, 100, false)]
	[InlineData(1.0f, 0, false)]
	public void AMousePressIsATapWhenShortAndStillAndASlideWhenItMoves(float seconds, float dx, bool tap)
	{
		Probe probe = Target(null, "obj", 0);
		Vector3 p = Screen(probe);
		Input.mousePosition = p;
		Input.SetMouseButton(0, true);
		// The pointer reaches the full dx halfway through the press and stays there. For 0.1
		// seconds and dx 100, it is at 100 from 0.05 seconds on.
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			Engine.Frame();
			Input.mousePosition = p + Vector3.right * dx * Mathf.Min(1, (t + Time.deltaTime) * 2 / seconds);
		}
		Input.SetMouseButton(0, false);
		Engine.Frames(3);
		Assert.Equal(tap ? 1 : 0, probe.taps);
		Assert.Equal(dx, probe.slid.x, 3);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FingersTouchAndTapEachObjectUnderThem()
	{
		Probe left = Target(null, "left", -200);
		Probe right = Target(null, "right", 200);
		// Two fingers begin, one on each probe. Only the left one then moves 10 up and ends. That
		// gives left three touch calls (began, moved, ended) and one tap, while right gets only
		// its began.
		Input.touches = new[] { new Touch { position = Screen(left), phase = TouchPhase.Began }, new Touch { position = Screen(right), phase = TouchPhase.Began } };
		Engine.Frame();
		Input.touches = new[] { new Touch { position = Screen(left) + Vector3.up * 10, deltaPosition = Vector2.up * 10, phase = TouchPhase.Moved } };
		Engine.Frame();
		Input.touches = new[] { new Touch { position = Screen(left) + Vector3.up * 10, phase = TouchPhase.Ended } };
		Engine.Frame();
		// Null touches means no finger is down.
		Input.touches = null;
		Engine.Frames(2);
		Assert.Equal(new[] { 3, 1 }, new[] { left.touches, right.touches });
		Assert.Equal(1, left.taps);
		Assert.Equal(new Vector2(0, 10), left.slid);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// freeze blocks taps on a freezable probe, while a probe with freezable false still counts the
	/// tap.
	/// </summary>
	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 1)]
	public void AFrozenObjectIgnoresTapsUnlessNotFreezable(bool freezable, int taps)
	{
		Probe probe = Target(null, "obj", 0);
		probe.freezable = freezable;
		probe.freeze();
		Tap(probe.gameObject);
		Assert.Equal(taps, probe.taps);
	}
}
