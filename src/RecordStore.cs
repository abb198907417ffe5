/*
 * Plain data records for weapons, pages, persons, questions, ratings, maps, quests and shop items,
 * held in public fields for serialization. RecordRating alone adds behavior: a skin name that
 * depends on the account's sex, and a text dump for logging.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class RecordWeapon {
	public string id;
	public string visual;
	public enum WeaponType {FINDER=0, SOLVER=1, TIMER=2};
	public WeaponType type;
	public float add_time;
	public int require_arena_n;
}

[System.Serializable]
public class RecordPage {
	public string id;
	public string visual;
}


[System.Serializable]
public class RecordPerson {
	public string id;
	public StringLocalized name;
	public string visual;
	public enum Type {UNKNOWN=0, TARGET=1, MONSTER=2};
	public RecordPerson.Type type;
	public StringLocalized action;
}


[System.Serializable]
public class RecordQuestion {
	public StringLocalized question;
	public StringLocalized answer;
	public string answerVisual;
	public string askAudio;
	public string answerAudio;
}


public class RecordRating {
	public string visual;
	public StringLocalized name;
	public string achievementId;
	public int score;
	public int stars;
	public int scenes;
	/// <summary>
	/// Returns visual plus '-MAN' for a male account and visual unchanged otherwise, so 'hero'
	/// becomes 'hero-MAN'.
	/// </summary>
	public string GetSkin() { //определим есть ли после основного скина скин для муж или жен
		string sex = "";
		if (ACCOUNT.GetSex()==RecordAccount.SEX.MALE) sex = "-MAN";
		return visual + sex;
	}

	public override string ToString() {
		// Calls name.getString(), so name must be set before this runs.
		return "RecordRating[ visual=" + visual + ", name="+name.getString()+", scenes="+scenes+", stars="+stars+", scores="+score;
	}
}



[System.Serializable]
public class RecordMap {
	public string id;
	public string name;
	public string visual;
	public RecordArena[] arenas;
}

[System.Serializable]
public class RecordQuest {
	public string id;
	public string pic;
	public StringLocalized txt_title;
	public int level_idx_from;
	public int level_idx_to;
	public int required_prev_stars;
	public float required_time;
}

[System.Serializable]
public class RecordShop {
	public string id;
	public Money cost;
}
