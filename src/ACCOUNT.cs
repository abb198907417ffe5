using System;
using System.Collections.Generic;

/// <summary>
/// The player's account: a RecordAccount kept in an encrypted file through XMLStoreClass, loaded
/// on first use. Results, stars and fails in a row per level, version, money, music and the levels
/// unlocked. The mutators that callers never follow with Save save themselves.
/// </summary>
public class ACCOUNT : XMLStoreClass
{
	/// <summary>
	/// The free allowances of the main story, smallest first: the first is free from the start, the
	/// later ones are unlocked by watching ads.
	/// </summary>
	public static int[] FREE_LEVELS_COUNTS = new int[] { 5, 10 };

	private static RecordAccount record = null;

	private static string FileName()
	{
		return "0-account.xml";
	}

	private static RecordAccount Record()
	{
		if (record == null)
		{
			record = (RecordAccount)LoadFromEncrypted(typeof(RecordAccount), FileName());
			if (record == null)
			{
				record = new RecordAccount();
				record.money = new Money();
				record.results = new RecordResult[0];
				record.musicOn = true;
				record.soundOn = true;
			}
		}
		return record;
	}

	public static void Save()
	{
		SaveToEncrypted(Record(), FileName());
	}

	public static RecordAccount.Version GetVersion()
	{
		return Record().version;
	}

	public static void SetVersion(RecordAccount.Version version)
	{
		Record().version = version;
	}

	public static bool IsFull()
	{
		return Record().version == RecordAccount.Version.FULL;
	}

	public static void SetFull()
	{
		Record().version = RecordAccount.Version.FULL;
		Save();
	}

	public static bool GetXK()
	{
		return Record().xk;
	}

	/// <summary>
	/// Ads mode: levels beyond the first free allowance were unlocked by watching ads.
	/// </summary>
	public static bool IsAdsMode()
	{
		return GetLevelsUnlocked() > FREE_LEVELS_COUNTS[0];
	}

	public static bool GetMusicState()
	{
		return Record().musicOn;
	}

	public static RecordAccount.SEX GetSex()
	{
		return Record().sex;
	}

	private static RecordResult GetResult(string levelId)
	{
		foreach (RecordResult r in Record().results)
		{
			if (r.scene_id == levelId)
				return r;
		}
		return null;
	}

	/// <summary>
	/// A win keeps the best stars, clears the fails in a row and marks the first win time; a fail
	/// (0 stars) adds one to the fails in a row.
	/// </summary>
	public static void AddResults(string levelId, int stars)
	{
		RecordResult r = GetResult(levelId);
		if (r == null)
		{
			r = new RecordResult() { scene_id = levelId };
			List<RecordResult> list = new List<RecordResult>(Record().results);
			list.Add(r);
			Record().results = list.ToArray();
		}
		if (stars > 0)
		{
			r.stars = Math.Max(r.stars, stars);
			r.fails_inrow = 0;
			if (r.first_win_time == 0)
				r.first_win_time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
		else
		{
			r.fails_inrow++;
		}
		Save();
	}

	public static int GetStars(string levelId)
	{
		RecordResult r = GetResult(levelId);
		return r != null ? r.stars : 0;
	}

	public static int GetFailsInRow(string levelId)
	{
		RecordResult r = GetResult(levelId);
		return r != null ? r.fails_inrow : 0;
	}

	/// <summary>
	/// The number of levels won at least once.
	/// </summary>
	public static int GetSolvedNumber()
	{
		int n = 0;
		foreach (RecordResult r in Record().results)
		{
			if (r.stars > 0)
				n++;
		}
		return n;
	}

	/// <summary>
	/// Never less than the first free allowance.
	/// </summary>
	public static int GetLevelsUnlocked()
	{
		return Math.Max(Record().levels_unlocked, FREE_LEVELS_COUNTS[0]);
	}

	/// <summary>
	/// Raises the levels unlocked to the smallest allowance that covers levelsCount, or to the
	/// largest when none does; it never lowers them.
	/// </summary>
	public static void UpdateLevelsUnlocked(int levelsCount)
	{
		int count = FREE_LEVELS_COUNTS[FREE_LEVELS_COUNTS.Length - 1];
		for (int i = FREE_LEVELS_COUNTS.Length - 1; i >= 0; i--)
		{
			if (FREE_LEVELS_COUNTS[i] >= levelsCount)
				count = FREE_LEVELS_COUNTS[i];
		}
		Record().levels_unlocked = Math.Max(GetLevelsUnlocked(), count);
		Save();
	}

	public static void SetPuzzle(int[] tileSlots)
	{
		Record().puzzle_ixs = tileSlots;
	}

	public static void AddMoney(Money money)
	{
		Record().money = Record().money.Add(money);
		Save();
	}

	/// <summary>
	/// This app's store page; the app's id is the full version's product id without its last part.
	/// </summary>
	public static string GetStoreURL()
	{
		return "https://play.google.com/store/apps/details?id=" + IAB.ID0.Substring(0, IAB.ID0.LastIndexOf('.'));
	}
}
