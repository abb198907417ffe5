using UnityEngine;

/// <summary>
/// Plays one clip of a set through objBase, drawn without repeats; nothing starts while the
/// object's sound is still playing, so it can be called every frame.
/// </summary>
public class AudioClipSet
{
	public AudioClip[] audioClips;
	public ObjBase objBase;

	private Randomizer rnd;

	public void Play()
	{
		if (audioClips == null || audioClips.Length == 0 || objBase == null)
			return;
		AudioSource source = objBase.GetComponent<AudioSource>();
		if (source != null && source.isPlaying)
			return;
		if (rnd == null)
			rnd = new Randomizer(audioClips.Length);
		objBase.playAudio(audioClips[rnd.GetRandom()]);
	}
}
