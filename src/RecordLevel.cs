/*
 * Serializable level definition holding the scene name in visual, a picture, localized texts,
 * audio and video names, and three time thresholds. ROOT loads visual as the scene when the level
 * opens.
 */
using System;

[Serializable]
public class RecordLevel
{
    public string id;
    public string visual;
    public string pic;
    public StringLocalized txt_title;
    public StringLocalized txt_intro;
    public StringLocalized txt_finish;
    public StringLocalized txt_fail;
    public string audio_intro;
    public string audio_finish;
    public string audio_fail;
    public string video;

    public float timeGold;
    public float timeSilver;
    public float timeCooper;

    public override string ToString()
    {
		return "[id=" + id + ", visual=" + visual + "]";
    }
}
