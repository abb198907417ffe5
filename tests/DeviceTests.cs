/*
 * Drives the game's device and online features through a simulated engine and checks what they
 * leave behind: scheduled notifications, the loaded level, opened URLs, log lines, microphone
 * state and ad requests. Each test builds the scene objects a component looks up by name, adds the
 * component, and advances time with Engine.Frame, RunSeconds or RunUntil. It then asserts on
 * Engine.log, Engine.exceptions and the other recordings. Static state survives between tests, so
 * the constructor resets the downloader and GameIndex.firstStart, and the test that replaces
 * RecordApps.appsLocal restores it in a finally block. Several scenes get their component while
 * inactive and are activated afterwards, so that fields like interfaceOn are set before the
 * component runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Device and online services: reminders, expansion-file preload, other apps, videos, voice capture, ads.</summary>
public class DeviceTests : GameScene
{
	/// <summary>
	/// xUnit makes a new instance for every test, so these resets run before each one. Unless a
	/// test sets them, there is no Android downloader or expansion path, and firstStart is true, so
	/// the first index entry in IndexAsksForAnAdOnEveryEntryButTheFirst asks for no ad.
	/// </summary>
	public DeviceTests()
	{
		GooglePlayDownloader.runningOnAndroid = false;
		GooglePlayDownloader.expansionFilePath = null;
		SetStatic(typeof(GameIndex), "firstStart", true);
	}

	/// <summary>
	/// Returns the manager's own list, not a copy, so Clear on it below empties the pending
	/// notifications themselves.
	/// </summary>
	static List<UTNotifications.ScheduledNotification> Scheduled { get { return UTNotifications.Manager.Instance.scheduled; } }

	[Fact]
	public void PauseSchedulesTheNextLevelAndDayRemindersInsideTheDayWindow()
	{
		// A leftover notification and badge are planted first, so the checks below prove that
		// initROOT clears both.
		UTNotifications.Manager.Instance.ScheduleNotification(60, "old", "old", 7, null, null, 3);
		UTNotifications.Manager.Instance.SetBadge(3);
		ObjBase.initROOT();
		Assert.Empty(Scheduled);
		Assert.Equal(0, UTNotifications.Manager.Instance.badge);

		// With scene-0A finished, pausing schedules one reminder about the next level (id 100,
		// with scene-1's intro text) and three day reminders (ids 201 to 203), with badges
		// counting 1 to 4.
		ACCOUNT.AddResults("scene-0A", 2);
		Engine.ApplicationPause(true);
		Assert.Equal(new[] { 100, 201, 202, 203 }, Scheduled.Select(n => n.id));
		Assert.Equal(new[] { 1, 2, 3, 4 }, Scheduled.Select(n => n.badgeNumber));
		Assert.Equal(LEVELS.GetLevel("scene-1").txt_intro.getString(), Scheduled[0].text);
		Assert.Equal("Тебя давно не было!", Scheduled[1].title);
		// Reminders are due after 12 hours, 3 days, 7 days and 14 days; each may land up to 12
		// hours later but must fall between 8:59 and 21:00 on the clock. For example, paused at
		// 23:00, the first must come between 10:59 and 23:00 next day and also before 21:00.
		int[] hours = { 12, 72, 168, 336 };
		for (int i = 0; i < 4; i++)
		{
			DateTime at = DateTime.Now.AddSeconds(Scheduled[i].seconds);
			Assert.InRange(at, DateTime.Now.AddHours(hours[i]).AddMinutes(-1), DateTime.Now.AddHours(hours[i] + 12));
			Assert.InRange(at.Hour * 60 + at.Minute, 9 * 60 - 1, 21 * 60);
		}
		// Resuming after the list is emptied must schedule nothing again.
		Scheduled.Clear();
		Engine.ApplicationPause(false);
		Assert.Empty(Scheduled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void QuitSchedulesAgainAndNothingOnceEveryMainLevelHasAStar()
	{
		ObjBase.initROOT();
		// Quitting schedules the same four reminders as pausing; once every MAIN level has a
		// result of 1, a pause schedules none at all.
		Application.Quit();
		Assert.Equal(4, Scheduled.Count);
		foreach (RecordLevel level in LEVELS.GetLevels(GameType.MAIN)) ACCOUNT.AddResults(level.id, 1);
		Engine.ApplicationPause(true);
		Assert.Empty(Scheduled);
	}

	[Fact]
	public void PreloadOffAndroidLoadsStartAtOnce()
	{
		// Off Android the preload component loads the start level within its first frame.
		new GameObject("PRELOAD").AddComponent<GooglePlayPreload>();
		Engine.Frame();
		Assert.Equal("start", Application.loadedLevelName);
	}

	[Fact]
	public void PreloadOnAndroidFetchesAndWaitsForTheExpansionFile()
	{
		// The platform and downloader flags send the preload down the Android path, looking for
		// the expansion file in the test's directory.
		Application.platform = RuntimePlatform.Android;
		GooglePlayDownloader.runningOnAndroid = true;
		GooglePlayDownloader.expansionFilePath = dir;
		GameObject button = new GameObject("button");
		new GameObject("PRELOAD").AddComponent<GooglePlayPreload>();
		Engine.RunSeconds(2);
		// Within 2 s the preload hides the object named button, logs that it is fetching, and
		// loads no level while the file is absent.
		Assert.False(button.activeSelf);
		Assert.Contains("GooglePlayDownloader: fetching the expansion file", Engine.log);
		Assert.Equal("", Application.loadedLevelName);

		// Once main.1.obb exists in that directory, the start level must load within a second.
		File.WriteAllText(Path.Combine(dir, "main.1.obb"), "data");
		Assert.True(RunUntil(() => Application.loadedLevelName == "start", 1));
		Assert.Empty(Engine.exceptions);
	}

	// ---- other apps ----

	static GameObject OpenOtherApps()
	{
		// Each icon URL is registered with its own texture, which lets Shown check by reference
		// that every slot shows the icon of the app it names.
		foreach (RecordAppsData a in RecordApps.appsLocal) Resources.Register(a.icon_url, new Texture2D(64, 64));
		GameObject scene = new GameObject("OTHER-APPS");
		Button(scene, "button-close", 450, 330);
		Button(scene, "button-left", -450, 0);
		Button(scene, "button-right", 450, 0);
		GameObject loading = Text(scene, "txt-loading");
		for (int i = 0; i < 2; i++)
		{
			// Two app slots, APP-1 at x -200 and APP-2 at x 200, each with a 300-wide collider so
			// a tap on the slot hits it.
			GameObject app = Child(scene, "APP-" + (i + 1));
			app.transform.localPosition = new Vector3(-200 + 400 * i, 0, 0);
			app.AddComponent<BoxCollider>().size = new Vector3(300, 300, 1);
			Text(app, "txt-name");
			Text(app, "txt-about");
			Child(app, "icon").AddComponent<MeshRenderer>().sharedMaterial = new Material();
		}
		scene.SetActive(false);
		scene.AddComponent<GameOtherApps>().interfaceOn = false;
		scene.SetActive(true);
		// The loading text must hide within 2 s; one more second then runs before the slots are
		// read.
		Assert.True(RunUntil(() => !loading.activeSelf, 2));
		Engine.RunSeconds(1);
		return scene;
	}

	/// <summary>What the slot shows: the app's name and icon, or null when the slot is hidden.</summary>
	static string Shown(GameObject scene, int slot)
	{
		GameObject app = ObjBase.findWithNameDeep(scene, "APP-" + slot);
		// A hidden slot means no app in that page position, for example the second slot on a last
		// page holding one app.
		if (!app.activeSelf) return null;
		Texture icon = ObjBase.findWithNameDeep(app, "icon").GetComponent<Renderer>().sharedMaterial.mainTexture;
		Assert.Same(Resources.Load(RecordApps.appsLocal.First(a => a.app_name == Name(app)).icon_url), icon);
		return Name(app);
	}

	/// <summary>A tap that waits a frame: a button updated before the touch controller sees the release a frame later.</summary>
	static void Press(GameObject button)
	{
		Tap(button);
		Engine.Frame();
	}

	static string Name(GameObject app) { return ObjBase.findWithNameDeep(app, "txt-name").GetComponent<ObjectText>().TextRus; }

	[Fact]
	public void OtherAppsShowsTwoAppsATapOpensTheStoreAndCloseGoesToTheMenu()
	{
		RecordAppsData[] apps = RecordApps.appsLocal;
		GameObject scene = OpenOtherApps();
		Assert.Equal(apps[0].app_name, Shown(scene, 1));
		Assert.Equal(apps[1].app_name, Shown(scene, 2));
		Tap(Find("APP-2"));
		Assert.Equal(new[] { apps[1].googleplay }, Engine.openedURLs);

		Tap(Find("button-close"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "index", 3));
		// Leaving the screen also resets the static apps field of OtherApps to null.
		Assert.Null(GetStatic(typeof(OtherApps), "apps"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void OtherAppsSkipsThisAppAndAppsWithoutALinkAndPagesByTwo()
	{
		RecordAppsData[] apps = RecordApps.appsLocal;
		// An entry for this app (app_id is IAB.ID0 up to its last dot) comes first and an entry
		// without a googleplay link third. Both must be skipped, leaving apps[0], apps[1] and
		// apps[2] on pages of two.
		RecordApps.appsLocal = new[] {
			new RecordAppsData() { app_id = IAB.ID0.Substring(0, IAB.ID0.LastIndexOf('.')), app_name = "this", icon_url = "icon-this", googleplay = "https://this" },
			apps[0], new RecordAppsData() { app_id = "no-link", app_name = "no link", icon_url = "icon-none" }, apps[1], apps[2] };
		try
		{
			GameObject scene = OpenOtherApps();
			Assert.Equal(new[] { apps[0].app_name, apps[1].app_name }, new[] { Shown(scene, 1), Shown(scene, 2) });
			// Page one has no left button; page two shows apps[2] alone, hides the second slot and
			// the right button, and the left button returns to page one.
			Assert.False(ObjBase.findWithNameDeep(scene, "button-left").activeSelf);
			Press(Find("button-right"));
			Assert.Equal(new[] { apps[2].app_name, null }, new[] { Shown(scene, 1), Shown(scene, 2) });
			Assert.False(ObjBase.findWithNameDeep(scene, "button-right").activeSelf);
			Tap(Find("APP-1"));
			Assert.Equal(new[] { apps[2].googleplay }, Engine.openedURLs);
			Press(Find("button-left"));
			Assert.Equal(apps[0].app_name, Shown(scene, 1));
			Assert.Empty(Engine.exceptions);
		}
		finally { RecordApps.appsLocal = apps; }
	}

	// ---- videos ----

	[Fact]
	public void VideoScenePlaysItsMovie()
	{
		GameObject scene = new GameObject("VIDEO");
		scene.SetActive(false);
		scene.AddComponent<GameVideoPlay>().interfaceOn = false;
		scene.SetActive(true);
		Engine.RunSeconds(2);
		// Exactly one movie must be played, named with a lowercase prefix and ending in -1.mp4.
		Assert.Matches(@"^PlayFullScreenMovie: [a-z]+-1\.mp4$", Assert.Single(Engine.log, l => l.StartsWith("PlayFullScreenMovie")));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Cases: winning scene-0A and pressing next plays video-0.mp4 before scene-1; failing it and
	/// replaying plays no video; winning scene-2 leads to scene-2A with no video.
	/// </summary>
	[Theory]
	[InlineData("scene-0A", "WIN", "button-next", "video-0.mp4", "scene-1")]
	[InlineData("scene-0A", "FAIL", "button-replay", null, "scene-0A")]
	[InlineData("scene-2", "WIN", "button-next", null, "scene-2A")]
	public void LevelVideoPlaysAfterNextBeforeTheNextLevelOpens(string id, string result, string button, string video, string next)
	{
		StartLevel<Game>(id, new GameObject("GAME"), g => { g.messageToWin = "WIN"; g.messageToFail = "FAIL"; });
		ObjBase.SendMessageUp(result);
		Tap(ObjBase.findWithNameDeep(OpenedMenu("MENU-" + result), button));
		Assert.True(RunUntil(() => Application.loadedLevelName == next, 10));
		int movie = Engine.log.FindIndex(l => l.StartsWith("PlayFullScreenMovie"));
		// FindIndex gives the first movie line. With no video expected it must be -1, which also
		// passes the order check below, because the next level's StartScene line has been logged.
		Assert.Equal(video == null ? -1 : Engine.log.IndexOf("PlayFullScreenMovie: " + video), movie);
		Assert.True(movie < Engine.log.IndexOf("StartScene: " + next));
		Assert.Empty(Engine.exceptions);
	}

	// ---- voice capture ----

	static VoiceCatch Voice(List<string> events)
	{
		// Builds a VOICE object under the root with a looping mouth sprite, starting and stopping
		// on the VOICE-ON and VOICE-OFF messages. Every callback is recorded in events, with
		// lengths printed to one decimal so they compare as text.
		ObjBase.initROOT();
		GameObject obj = Child(ObjBase.Root, "VOICE");
		Child(obj, "mouth").AddComponent<AnimatedSprite>().isLoop = true;
		VoiceCatch voice = obj.AddComponent<VoiceCatch>();
		voice.mouthSpriteName = "mouth";
		voice.messageToStart = "VOICE-ON";
		voice.messageToStop = "VOICE-OFF";
		voice.OnStartRecording = () => events.Add("record");
		voice.OnStartSpeachAction = clip => events.Add("speech " + clip.length.ToString("0.0"));
		voice.OnStartWordAction = len => events.Add("word " + len.ToString("0.0"));
		voice.OnEndSpeachAction = clip => events.Add("end");
		Engine.Frame();
		return voice;
	}

	/// <summary>Writes a sound of that level into the microphone's recording, from..from+seconds of its time.</summary>
	static void Sound(VoiceCatch voice, float from, float seconds, float level)
	{
		// recordClip is private and read by reflection. The samples alternate +level and -level,
		// seconds·frequency of them written from index from·frequency, so Sound(voice, 1.5f, 0.5f,
		// 0.5f) fills half a second starting 1.5 s into the clip.
		AudioClip clip = (AudioClip)typeof(VoiceCatch).GetField("recordClip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(voice);
		float[] samples = new float[(int)(seconds * clip.frequency)];
		for (int i = 0; i < samples.Length; i++) samples[i] = i % 2 == 0 ? level : -level;
		clip.SetData(samples, (int)(from * clip.frequency));
	}

	[Fact]
	public void VoiceIsCutFromTheMicrophoneAndPlayedBackWithTheMouthMoving()
	{
		List<string> events = new List<string>();
		VoiceCatch voice = Voice(events);
		AnimatedSprite mouth = Find("mouth").GetComponent<AnimatedSprite>();
		Sound(voice, 1.5f, 0.5f, 0.5f);
		// The mouth sprite plays while the captured speech plays back and stops after the end
		// callback.
		Assert.True(RunUntil(() => voice.IsSpeaching(), 5));
		Assert.True(mouth.isPlaying());
		Assert.True(RunUntil(() => events.Contains("end"), 5));
		// Expected order: recording started, a speech clip of 1.5 s, a single word of 0.5 s (the
		// length of the written sound), then the end.
		Assert.Equal(new[] { "record", "speech 1.5", "word 0.5", "end" }, events);
		Assert.False(mouth.isPlaying());
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Cases: a sound too quiet to count, a louder sound over louder noise written from 0.2 s to
	/// 0.9 s, and a clear sound after VOICE-OFF. None may raise a callback within 2.5 s; recording
	/// stays on unless stopped, and VOICE-ON restarts it one frame later.
	/// </summary>
	[Theory]
	[InlineData(0f, 0.02f, false)]
	[InlineData(0.5f, 0.3f, false)]
	[InlineData(0f, 0.5f, true)]
	public void NoVoiceBelowTheNoiseLevelOrWhenStopped(float noise, float level, bool stop)
	{
		List<string> events = new List<string>();
		VoiceCatch voice = Voice(events);
		Sound(voice, 0.2f, 0.7f, noise);
		Sound(voice, 1.5f, 0.5f, level);
		if (stop) ObjBase.SendMessageUp("VOICE-OFF");
		Engine.RunSeconds(2.5f);
		Assert.Empty(events);
		Assert.Equal(!stop, Microphone.IsRecording(null));
		ObjBase.SendMessageUp("VOICE-ON");
		Engine.Frame();
		Assert.True(Microphone.IsRecording(null));
	}

	// ---- ads ----

	static string Asked()
	{
		// "BANNER: asked " is 14 characters, so Substring(14) keeps only the ad kind. Clearing the
		// log makes each call report only the requests made since the previous one.
		string asked = string.Join(" ", Engine.log.Where(l => l.StartsWith("BANNER: asked ")).Select(l => l.Substring(14)));
		Engine.log.Clear();
		return asked;
	}

	/// <summary>
	/// Cases: scene-0A asks for no ad; scene-1 asks RequiredInterstitial when xk is false, and
	/// HasInterstitial then HasRewardedVideo when it is true.
	/// </summary>
	[Theory]
	[InlineData("scene-0A", false, "")]
	[InlineData("scene-1", false, "RequiredInterstitial")]
	[InlineData("scene-1", true, "HasInterstitial HasRewardedVideo")]
	public void IntroAsksForAnAdByTheAccountAndTheLevelStarts(string id, bool xk, string asked)
	{
		// The account record is fetched after GetXK and its xk set to the case's value before the
		// level starts.
		ACCOUNT.GetXK();
		((RecordAccount)GetStatic(typeof(ACCOUNT), "record")).xk = xk;
		StartLevel<Game>(id, new GameObject("GAME"));
		Assert.Contains("FLURRY: levelStart " + id, Engine.log);
		Assert.Equal(asked, Asked());
	}

	/// <summary>
	/// Builds a minimal index screen: an ITEM prefab (picture, collider, GameIndexItem with no star
	/// sprites) as the item prototype, and an INDEX object holding NAVIGATE/ITEMS/item-1 and a buy
	/// button, activated once the component is configured.
	/// </summary>
	static void OpenIndex()
	{
		GameObject item = Engine.NewPrefab("ITEM");
		Child(item, "pic").AddComponent<SpriteRenderer>();
		item.AddComponent<BoxCollider>();
		GameIndexItem proto = item.AddComponent<GameIndexItem>();
		proto.starsSprites = new List<SpriteRenderer>();
		GameObject scene = new GameObject("INDEX");
		Child(Child(scene, "NAVIGATE"), "ITEMS");
		Child(ObjBase.findWithNameDeep(scene, "ITEMS"), "item-1");
		Child(scene, "button-buy");
		scene.SetActive(false);
		GameIndex index = scene.AddComponent<GameIndex>();
		index.interfaceOn = false;
		index.itemsContainer = ObjBase.findWithNameDeep(scene, "ITEMS");
		index.itemProto = proto;
		scene.SetActive(true);
		Engine.RunSeconds(1);
	}

	[Fact]
	public void IndexAsksForAnAdOnEveryEntryButTheFirst()
	{
		OpenIndex();
		// The first entry, with firstStart set by the constructor, asks for nothing; destroying
		// the screen and entering again asks for a required interstitial.
		Assert.Equal("", Asked());
		UnityEngine.Object.Destroy(Find("INDEX"));
		OpenIndex();
		Assert.Equal("RequiredInterstitial", Asked());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void UpperBannerStaysAtTheBottomEdgeAsTheCameraChanges()
	{
		GameObject obj = Child(cam, "BANNER-PLACE");
		obj.AddComponent<ObjectUpperBanner>();
		Engine.Frame();
		// The banner place sits at y = -orthographicSize: -384 with the camera as the base scene
		// sets it up, and -192 one frame after the size changes to 192.
		Assert.Equal(-384, obj.transform.localPosition.y, 3);
		cam.GetComponent<Camera>().orthographicSize = 192;
		Engine.Frame();
		Assert.Equal(-192, obj.transform.localPosition.y, 3);
	}
}
