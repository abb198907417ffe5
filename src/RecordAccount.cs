/*
 * Serializable player account holding sex, money, score, per-scene results, completed quests,
 * version, sound and language settings, and puzzle data. ToString shows only the version and
 * money.
 */
using System;

[Serializable]
public class RecordAccount
{
    public enum SEX
    {
        UNKNOWN, MALE, FEMALE
    };

    public enum Version
    {
        /// <summary>
        /// ROOT compares the version against FULL to decide the start-up set-up and whether levels
        /// are locked.
        /// </summary>
        WILD, FULL, LITE
    };


    public SEX sex;
    public Money money;
    public int score;
    public RecordResult[] results;
    public string[] quest_complete_ids;
    public Version version;
    public bool musicOn;
    public bool soundOn;
    public Language language;
    public bool microphoneOn;

	public int[] puzzle_ixs;
	public bool xk = false;
	public int levels_unlocked;


    public RecordAccount()
    {
    }

    public override string ToString()
    {
        return "RecordAccount[version=" + version.ToString() + ", money=" + money + "]";
    }
}
