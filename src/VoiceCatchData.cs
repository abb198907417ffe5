/*
 * Splits a clip into word spans by loudness and reports, for a playback sample position, how many
 * seconds of the current word remain.
 */
using System.Collections;
using UnityEngine;

public class VoiceCatchData
{
	private AudioClip clip;

	private ArrayList wordPoses = new ArrayList();

	private ArrayList wordLengths = new ArrayList();

	public VoiceCatchData(AudioClip clip)
	{
		this.clip = clip;
		defineWords();
	}

	private float getMiddleVol(float[] samples, int i, int di)
	{
		float sum = 0f;
		int from = Mathf.Max(0, i);
		int to = Mathf.Min(from + di, samples.Length);
		for (int j = from; j < to; j++)
		{
			sum += Mathf.Abs(samples[j]);
		}
		sum /= (float)di;
		return sum;
	}

	/// <summary>
	/// Walks the clip in windows of about 10 ms (44100 Hz mono gives 441 samples). A window counts
	/// as loud when its mean level exceeds the clip mean by 30% of peak minus mean. A word starts
	/// at the first loud window after quiet, and its length is set at the next quiet window. A word
	/// still open at the end gets length samples.Length-1.
	/// </summary>
	private void defineWords()
	{
		if (!(clip != null) || clip.samples <= 0 || clip.channels <= 0)
		{
			return;
		}
		float[] samples = new float[clip.samples * clip.channels];
		clip.GetData(samples, 0);
		float maxVol = Mathf.Abs(samples[0]);
		float minVol = Mathf.Abs(samples[0]);
		float middle = 0f;
		foreach (float f in samples)
		{
			float vol = Mathf.Abs(f);
			maxVol = Mathf.Max(vol, maxVol);
			minVol = Mathf.Min(vol, minVol);
			middle += vol / (float)samples.Length;
		}
		float threshold = 0.3f * (maxVol - middle);
		bool inPause = true;
		float stepPart = 0.01f / clip.length;
		int step = Mathf.RoundToInt((float)samples.Length * stepPart);
		for (int j = 0; j < samples.Length - step; j += step)
		{
			float middleVol = getMiddleVol(samples, j, step);
			if (middleVol - middle > threshold)
			{
				if (inPause)
				{
					wordPoses.Add(j);
				}
				inPause = false;
				continue;
			}
			if (!inPause && wordPoses.Count > 0)
			{
				int wordPos = (int)wordPoses[wordPoses.Count - 1];
				int value = j - wordPos;
				wordLengths.Add(value);
			}
			inPause = true;
		}
		if (wordLengths.Count < wordPoses.Count)
		{
			wordLengths.Add(samples.Length - 1);
		}
	}

	/// <summary>
	/// Returns 0 outside every word. Example: a word at 1000 with length 4410 at position 2000
	/// leaves 3410 samples, about 0.077 s at 44100 Hz.
	/// </summary>
	public float getWordLen(int samplePos)
	{
		float len = 0f;
		for (int i = 0; i < wordPoses.Count && len == 0f; i++)
		{
			int wordPos = (int)wordPoses[i];
			int wordLen = (int)wordLengths[i];
			if (samplePos >= wordPos && samplePos < wordPos + wordLen)
			{
				len = wordLen - (samplePos - wordPos);
			}
		}
		return len * clip.length / (float)clip.samples;
	}
}
