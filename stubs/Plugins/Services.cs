// Plain stand-ins for outside services that cannot be had here: BANNER (the ad networks: an AdMob banner and
// interstitial, a Chartboost interstitial and rewarded video), FLURRY (analytics), UTNotifications (local
// notifications) and GooglePlayDownloader (the Android expansion-file downloader). No ad is ever loaded,
// analytics events are only logged, notifications are kept in a list, and the downloader is not on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>Ads: Has* and Required* are logged and answer false, Show* call their callback at once, the banner's visible flag is kept.</summary>
public static class BANNER
{
	static bool bannerVisible;

	public static void CreateChartBoost() { Debug.Log("BANNER: Chartboost created"); }
	public static void RequestRewardedVideo() { Debug.Log("BANNER: rewarded video requested, none loaded"); }
	public static void CreateAdMob() { Debug.Log("BANNER: AdMob created"); }
	public static void RequestInterstitial() { Debug.Log("BANNER: interstitial requested, none loaded"); }
	public static bool HasInterstitial() { return Asked("HasInterstitial"); }
	public static bool RequiredInterstitial() { return Asked("RequiredInterstitial"); }
	public static bool HasRewardedVideo() { return Asked("HasRewardedVideo"); }
	public static bool RequiredRewardedVideo() { return Asked("RequiredRewardedVideo"); }

	/// <summary>Each question is logged, so a run shows what the game asked; the answer is always no.</summary>
	static bool Asked(string question)
	{
		Debug.Log("BANNER: asked " + question);
		return false;
	}

	public static void ShowInterstitial(Action onClosed)
	{
		Debug.Log("BANNER: no interstitial shown");
		if (onClosed != null) onClosed();
	}

	public static void ShowRewardedVideo(Action<int> onComplete)
	{
		Debug.Log("BANNER: no rewarded video shown");
		if (onComplete != null) onComplete(0);
	}

	public static void ShowBanner() { bannerVisible = true; }
	public static void HideBanner() { bannerVisible = false; }
	public static void Create() { bannerVisible = true; }
	public static void Close() { bannerVisible = false; }
	public static bool IsVisible() { return bannerVisible; }

	/// <summary>No banner is ever loaded, so it takes no room on the screen.</summary>
	public static Vector2 getSize() { return Vector2.zero; }
}

/// <summary>Analytics: each event is logged.</summary>
public static class FLURRY
{
	static void Event(string text) { Debug.Log("FLURRY: " + text); }

	/// <summary>The level is a RecordLevel of the project, or null; its id is logged.</summary>
	static string Id(object level)
	{
		if (level == null) return "none";
		FieldInfo f = level.GetType().GetField("id");
		return f != null ? (string)f.GetValue(level) : level.ToString();
	}

	public static void open() { Event("session opened"); }
	public static void levelStart(object level) { Event("levelStart " + Id(level)); }
	public static void levelComplete(string levelId, int stars, float time) { Event("levelComplete " + levelId + " stars=" + stars + " time=" + time); }
	public static void levelFailed(string levelId) { Event("levelFailed " + levelId); }
	public static void levelAbort(object level) { Event("levelAbort " + Id(level)); }
	public static void bufferEvent(string eventName, string value) { Event(eventName + " " + value); }
}

namespace UTNotifications
{
	public class ScheduledNotification
	{
		public int seconds;
		public string title;
		public string text;
		public int id;
		public int badgeNumber;
	}

	/// <summary>Keeps the scheduled notifications in a list that CancelAllNotifications clears.</summary>
	public class Manager
	{
		static readonly Manager instance = new Manager();
		public static Manager Instance { get { return instance; } }

		public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
		public int badge;

		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId) { return true; }

		public void CancelAllNotifications() { scheduled.Clear(); }

		public void SetBadge(int bandgeNumber) { badge = bandgeNumber; }

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
		{
			scheduled.RemoveAll(n => n.id == id);
			scheduled.Add(new ScheduledNotification() { seconds = triggerInSeconds, title = title, text = text, id = id, badgeNumber = badgeNumber });
		}
	}
}

/// <summary>
/// The expansion-file downloader: not running on Android unless a test says so. The expansion files live in
/// expansionFilePath; the main one is there once a file named main.*.obb exists, which FetchOBB cannot make.
/// </summary>
public static class GooglePlayDownloader
{
	public static bool runningOnAndroid = false;
	public static string expansionFilePath = null;

	public static bool RunningOnAndroid() { return runningOnAndroid; }

	public static string GetExpansionFilePath() { return expansionFilePath; }

	static string Find(string expansionPath, string prefix)
	{
		if (expansionPath == null || !Directory.Exists(expansionPath)) return null;
		string[] files = Directory.GetFiles(expansionPath, prefix + ".*.obb");
		return files.Length > 0 ? files[0] : null;
	}

	public static string GetMainOBBPath(string expansionPath) { return Find(expansionPath, "main"); }
	public static string GetPatchOBBPath(string expansionPath) { return Find(expansionPath, "patch"); }

	public static void FetchOBB() { Debug.Log("GooglePlayDownloader: fetching the expansion file"); }
}
