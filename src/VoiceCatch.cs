/*
 * Listens to a microphone each frame and keeps a running average of background loudness. A rise
 * above that average starts a voice capture. After more than a second of quiet, that stretch is
 * cut from the recording, noise-gated, rescaled and played back through the object's AudioSource.
 * During playback a VoiceCatchData built from the clip tells when each word begins, so word
 * callbacks fire and the mouth sprite animates until playback stops. disableRecord is a counter:
 * StartCatching lowers it, PauseCatching and EndCatching raise it, and the microphone is restarted
 * only while it is zero. Callbacks are added by assigning to the write-only properties, and every
 * assignment appends.
 */
using System;
using System.Collections;
using UnityEngine;

public class VoiceCatch : ObjBase
{
	private const int dPOS = 10;
	public string messageToStart;
	public string messageToStop;
	public string mouthSpriteName;
	public bool startOnAwake = true;
	private VoiceCatchData voiceData;
	private ArrayList onStartRecording;
	private ArrayList onStartSpeachAction;
	private ArrayList onStartWordAction;
	private ArrayList onEndSpeachAction;
	private AudioSource audioSource;
	private AudioClip recordClip;
	private AudioClip voiceClip;
	private float noizeVolume = -1f;
	private float noizeSumm;
	private int noizeCount;
	private bool noizeCollected;
	private int voiceStartPos = -1;
	private float voiceStartTime = -1f;
	private float voicePauseTime = -1f;
	private float recordStartTime = -1f;
	/// <summary>
	/// Starts at 1, so nothing is recorded until StartCatching runs, either from Start when
	/// startOnAwake is set or from a message. Two pauses need two StartCatching calls before
	/// recording resumes.
	/// </summary>
	private int disableRecord = 1;
	private bool isSpeachStarted;
	private bool speachPause;
	private AnimatedSprite mouthSpr;
	private int lastPos;

	private void Start()
	{
		GameObject gameObject = findWithNameDeep(mouthSpriteName);
		if (gameObject != null)
		{
			mouthSpr = gameObject.GetComponent<AnimatedSprite>();
		}
		if (startOnAwake)
		{
			StartCatching();
		}
		LogMicrophones();
	}

	private AudioSource getAudio()
	{
		if (audioSource == null)
		{
			audioSource = gameObject.GetComponent<AudioSource>();
		}
		return audioSource;
	}

	private bool isAudioPlaying()
	{
		if (getAudio() != null)
		{
			return getAudio().isPlaying;
		}
		return false;
	}

	/// <summary>
	/// Keeps the mean of all loudness values seen. Once the count passes 2^30-1, the sum collapses
	/// to the current mean with a count of 1, so the mean is kept but the next value weighs half.
	/// </summary>
	private void countNoize(float vol)
	{
		noizeCount++;
		noizeSumm += vol;
		noizeVolume = noizeSumm / (float)noizeCount;
		if (noizeCount > 1073741823)
		{
			Debug.Log("~~~~~~~~ clear noizeSumm");
			noizeSumm /= noizeCount;
			noizeCount = 1;
		}
	}

	/// <summary>
	/// Copies samples posFrom to posTo-1 into a new one-channel clip at the device frequency, or
	/// returns null when posTo is not after posFrom. Samples quieter than half the noise mean
	/// become 0, and louder ones shrink by that amount. Non-zero samples are then stretched so the
	/// smallest magnitude maps to 0 and the largest to 1, keeping the sign. Example: noise 0.1
	/// gives a gate of 0.05, so 0.3 becomes 0.25; with min 0.05 and max 0.45 it ends as 0.5.
	/// </summary>
	private AudioClip getClipPart(AudioClip clip, int posFrom, int posTo)
	{
		int length = posTo - posFrom;
		if (length <= 0)
		{
			return null;
		}
		float[] samples = new float[clip.samples * clip.channels];
		clip.GetData(samples, 0);
		float[] part = new float[length];
		float maxVol = 0f;
		float minVol = float.MaxValue;
		for (int i = 0; i < length; i++)
		{
			float sample = samples[posFrom + i];
			float threshold = noizeVolume * 0.5f;
			if (!(Mathf.Abs(sample) < threshold))
			{
				sample = Mathf.Sign(sample) * (Mathf.Abs(sample) - threshold);
			}
			else
			{
				sample = 0f;
			}
			part[i] = sample;
			maxVol = Mathf.Max(maxVol, Mathf.Abs(part[i]));
			if (part[i] != 0f)
			{
				minVol = Mathf.Min(minVol, Mathf.Abs(part[i]));
			}
		}
		if (maxVol > minVol)
		{
			for (int j = 0; j < part.Length; j++)
			{
				if (part[j] != 0f)
				{
					part[j] = Mathf.Sign(part[j]) * (Mathf.Abs(part[j]) - minVol) / (maxVol - minVol);
				}
			}
		}
		AudioClip audioClip = AudioClip.Create("voice", length, 1, getDeviceFrequency(), false);
		audioClip.SetData(part, 0);
		return audioClip;
	}

	/// <summary>
	/// Runs each frame while playback plays. speachPause turns false on the first frame a word is
	/// under the clamped playback position and back to true in a gap. That way word callbacks fire
	/// once per word, with the seconds left in that word.
	/// </summary>
	private void updateSpeach(AudioSource audio)
	{
		float[] samples = new float[audio.clip.samples * audio.clip.channels];
		audio.clip.GetData(samples, 0);
		int pos = Mathf.Min(samples.Length - 1, audio.timeSamples);
		float wordLen = voiceData.getWordLen(pos);
		if (speachPause)
		{
			if (wordLen > 0f)
			{
				speachPause = false;
				if (onStartWordAction != null)
				{
					for (int i = 0; i < onStartWordAction.Count; i++)
					{
						((Action<float>)onStartWordAction[i])(wordLen);
					}
				}
			}
		}
		else if (wordLen <= 0f)
		{
			speachPause = true;
		}
	}

	/// <summary>
	/// Also reached after each recording ends. Callbacks get the clip before voiceData is built,
	/// and speachPause starts true so the first word found triggers the word callbacks.
	/// </summary>
	public void StartSpeach(AudioClip clip)
	{
		playAudio(clip);
		isSpeachStarted = true;
		voiceClip = clip;
		if (onStartSpeachAction != null)
		{
			for (int i = 0; i < onStartSpeachAction.Count; i++)
			{
				((Action<AudioClip>)onStartSpeachAction[i])(voiceClip);
			}
		}
		voiceData = new VoiceCatchData(clip);
		speachPause = true;
		if (mouthSpr != null)
		{
			mouthSpr.Play();
		}
	}

	private void endSpeach()
	{
		isSpeachStarted = false;
		if (onEndSpeachAction != null)
		{
			for (int i = 0; i < onEndSpeachAction.Count; i++)
			{
				((Action<AudioClip>)onEndSpeachAction[i])(voiceClip);
			}
		}
		if (mouthSpr != null)
		{
			mouthSpr.Stop();
		}
	}

	public Action OnStartRecording
	{
		set
		{
			if (onStartRecording == null)
			{
				onStartRecording = new ArrayList();
			}
			onStartRecording.Add(value);
		}
	}

	public Action<AudioClip> OnStartSpeachAction
	{
		set
		{
			if (onStartSpeachAction == null)
			{
				onStartSpeachAction = new ArrayList();
			}
			onStartSpeachAction.Add(value);
		}
	}

	public Action<float> OnStartWordAction
	{
		set
		{
			if (onStartWordAction == null)
			{
				onStartWordAction = new ArrayList();
			}
			onStartWordAction.Add(value);
		}
	}

	public Action<AudioClip> OnEndSpeachAction
	{
		set
		{
			if (onEndSpeachAction == null)
			{
				onEndSpeachAction = new ArrayList();
			}
			onEndSpeachAction.Add(value);
		}
	}

	public bool IsCatching()
	{
		if (disableRecord > 0)
		{
			return false;
		}
		return true;
	}

	public bool IsSpeaching()
	{
		return isAudioPlaying();
	}

	public bool IsRecording()
	{
		if (voiceStartTime >= 0)
		{
			return true;
		}
		return false;
	}

	public bool IsBusy()
	{
		if (IsSpeaching())
		{
			return true;
		}
		if (IsRecording())
		{
			return true;
		}
		return false;
	}

	public void StartCatching()
	{
		disableRecord = Mathf.Max(0, disableRecord - 1);
	}

	public void EndCatching()
	{
		disableRecord++;
		Microphone.End(getDeviceName());
	}

	public void PauseCatching()
	{
		disableRecord++;
	}

	/// <summary>
	/// Speech threshold: 1.5 times the noise mean, never below 0.03. Before any noise is counted
	/// the mean is -1, so the threshold is 0.03; a mean of 0.04 gives 0.06.
	/// </summary>
	private float getNoizeVolume()
	{
		return Mathf.Max(noizeVolume * 1.5f, 0.03f);
	}

	private void startVoiceRecord(int pos)
	{
		voiceStartPos = Mathf.Max(0, pos - 10);
		voiceStartTime = Time.time;
		if (onStartRecording != null)
		{
			for (int i = 0; i < onStartRecording.Count; i++)
			{
				((Action)onStartRecording[i])();
			}
		}
	}

	/// <summary>
	/// The microphone stops before the cut, so once playback ends Update finds it idle and restarts
	/// it with a fresh clip.
	/// </summary>
	private void endVoiceRecord(int pos)
	{
		Microphone.End(getDeviceName());
		AudioClip audioClip = getClipPart(recordClip, voiceStartPos, pos);
		voiceStartPos = -1;
		voiceStartTime = -1f;
		StartSpeach(audioClip);
	}

	private float getMiddle(float[] samples, int posFrom, int posTo)
	{
		posFrom = Mathf.Max(0, posFrom);
		float sum = 0f;
		float count = posTo - posFrom;
		if (count > 0f)
		{
			for (int i = posFrom; i <= posTo; i++)
			{
				sum += Mathf.Abs(samples[i]);
			}
			sum /= count;
		}
		return sum;
	}

	private void Update()
	{
		if (frozen)
		{
			return;
		}
		if (isAudioPlaying())
		{
			updateSpeach(getAudio());
			return;
		}
		if (isSpeachStarted)
		{
			endSpeach();
		}
		if (Microphone.IsRecording(getDeviceName()))
		{
			int position = Microphone.GetPosition(getDeviceName());
			float[] samples = new float[recordClip.samples * recordClip.channels];
			recordClip.GetData(samples, 0);
			float middle = getMiddle(samples, position - 10, position);
			// The first second after each microphone start only feeds the noise mean;
			// noizeCollected then stays true, even across restarts.
			if (Time.time - recordStartTime > 1f)
			{
				noizeCollected = true;
			}
			if (middle > getNoizeVolume() && noizeCollected)
			{
				countNoize(middle);
				voicePauseTime = -1f;
				if (voiceStartPos < 0)
				{
					startVoiceRecord(lastPos);
				}
			}
			else
			{
				countNoize(middle);
				// During a capture, the first quiet frame starts the pause timer, and the segment
				// ends at the current position once quiet has lasted more than a second.
				if (voiceStartTime > 0f)
				{
					if (voicePauseTime < 0f)
					{
						voicePauseTime = Time.time;
					}
					else if (Time.time - voicePauseTime > 1f)
					{
						endVoiceRecord(position);
					}
				}
				else if (Time.time - recordStartTime > 3f)
				{
					// If no speech has come more than 3 seconds after the microphone started,
					// recording stops, so the next frame starts a fresh clip and timer.
					Microphone.End(getDeviceName());
				}
			}
			lastPos = position;
		}
		else
		{
			restartMicrophone();
		}
	}

	/// <summary>
	/// Records a 120-second clip without looping; a full clip stops recording, and Update then
	/// calls this again. Does nothing while catching is disabled.
	/// </summary>
	private void restartMicrophone()
	{
		if (disableRecord <= 0)
		{
			int lengthSec = 120;
			recordClip = Microphone.Start(getDeviceName(), false, lengthSec, getDeviceFrequency());
			recordStartTime = Time.time;
			lastPos = 0;
		}
	}

	private static void LogMicrophones()
	{
		if (Microphone.devices != null)
		{
			for (int i = 0; i < Microphone.devices.Length; i++)
			{
				string device = Microphone.devices[i];
			}
		}
	}

	/// <summary>
	/// Prefers the first device whose name contains built-in in any case, otherwise the first
	/// device; null when none are listed.
	/// </summary>
	public static string getDeviceName()
	{
		if (Microphone.devices != null && Microphone.devices.Length > 0)
		{
			string[] devices = Microphone.devices;
			string result;
			foreach (string device in devices)
			{
				result = device;
				if (device.ToLower().Contains("built-in"))
				{
					return result;
				}
			}
			result = Microphone.devices[0];
			return result;
		}
		return null;
	}

	public static int getDeviceFrequency()
	{
		int frequency = getDeviceFrequency(getDeviceName());
		if (frequency < 1)
		{
			frequency = 44100;
		}
		return frequency;
	}

	public static int getDeviceFrequency(string microName)
	{
		int maxFrequency;
		int minFrequency;
		Microphone.GetDeviceCaps(microName, out minFrequency, out maxFrequency);
		return maxFrequency;
	}

	/// <summary>
	/// Both checks run, so a message equal to both names starts and then ends catching.
	/// </summary>
	protected override void CatchMessage(string message)
	{
		if (message == messageToStart)
		{
			StartCatching();
		}
		if (message == messageToStop)
		{
			EndCatching();
		}
	}
}
