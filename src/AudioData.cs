/*
 * Pairs an audio clip with a start time given as a float.
 */
using UnityEngine;

internal class AudioData {

	public AudioClip clip;
	public float startTime;

	public AudioData() {
	}

}
