/*
 * Plays one looping background clip at a time on a shared manager object. A clip change is queued
 * and carried out in Update: the current clip fades out at fadeSpeed per second, then the new clip
 * starts at maxVolume and the optional start message is sent. While muted, requests are only
 * remembered in stopedClip and replayed by Unmute. The static muteSounds flag is true from a
 * clip's start until stopSound runs or the source stops playing.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : ObjBase {
	public static SoundManager MANAGER = null;
	public static bool muteSounds = false;
	
	// Use this for initialization
	public static void init() {
		// Creates the manager only once, parented under Root; later calls do nothing.
		if(MANAGER == null) {
			initROOT();
			GameObject goFrc = new GameObject("SOUND MANAGER");
			goFrc.transform.parent = Root.transform;
			MANAGER = (SoundManager)goFrc.AddComponent<SoundManager>();
		}
	}
	
	private AudioClip newClip = null;
	private AudioClip stopedClip = null;
	private float fadeSpeed = 1f;
	private float maxVolume = 2f;
	
	private bool endSound = false;
	
	private bool muteManager = false;
	
	private string onStartMessage = null;
	
	void Awake() {
		GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Linear;
		GetComponent<AudioSource>().maxDistance = 10000000000;
		GetComponent<AudioSource>().dopplerLevel = 0;
		GetComponent<AudioSource>().loop = true;
	}
	
	void Update() {
		if (newClip != null || endSound == true) {
			if (GetComponent<AudioSource>().clip != null) {
				// Fades out first. From volume 1 at fadeSpeed 1, the clip is dropped after one
				// second, and the swap happens on a later frame.
				GetComponent<AudioSource>().volume = Mathf.Max(0, GetComponent<AudioSource>().volume - fadeSpeed * Time.deltaTime);
				if (GetComponent<AudioSource>().volume <= 0) {
					GetComponent<AudioSource>().clip = null;
				}
			} else {
				AudioClip clip = newClip;
				
				if (clip != null) {
					Destroy(GetComponent<AudioSource>().clip);
					GetComponent<AudioSource>().clip = clip;
					GetComponent<AudioSource>().Play();
					GetComponent<AudioSource>().volume = maxVolume;
					
					muteSounds = true;
				}
				newClip = null;
				endSound = false;
				// The message is sent once and then cleared, so it belongs only to this swap.
				SendMessage(onStartMessage);
				onStartMessage = null;
			}
		} else {
			if (GetComponent<AudioSource>().clip != null && GetComponent<AudioSource>().volume < maxVolume) {
				GetComponent<AudioSource>().volume = Mathf.Min(maxVolume, GetComponent<AudioSource>().volume + fadeSpeed * Time.deltaTime);
			}
		}
		if (GetComponent<AudioSource>().clip != null && !GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().clip = null;
			muteSounds = false;
			SendMessageUpwards("MessageManager", "DICTOR-OFF", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void startSound() {
		startSound(stopedClip);
		stopedClip = null;
	}
	
	public void startSound(AudioClip clip, string onStartMessage) {
		this.onStartMessage = onStartMessage;
		startSound(clip);
	}
	
	public void startSound(AudioClip clip) {
		if(!muteManager) {
			string newName = null;
			
			if (clip != null) {
				newName = clip.name;
				// A clip is queued only if it differs from the current or pending one, so
				// requesting the clip that is already playing does not restart it.
				if ((GetComponent<AudioSource>() != null && GetComponent<AudioSource>().clip == null) || GetComponent<AudioSource>().clip.name != newName || (newClip != null && newClip.name != newName)) {
					newClip = clip;
				}
				endSound = false;
			} else {
				// A null clip means fade out and stop.
				endSound = true;
			}
			
			if(stopedClip != null) {
				stopedClip = null;
			}
		} else {
			// While muted, the clip is assigned without playing and kept for Unmute.
			GetComponent<AudioSource>().clip = clip;
			stopedClip = clip;
		}
	}
	
	public void stopSound() {
		newClip = null;
		endSound = true;
		muteSounds = false;
	}
	
	public void setVolume(float volume) {
		maxVolume = volume;
		if (GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource>().volume = volume;
		}
	}
	
	public void Mute() {
		// Remembers the pending clip in preference to the current one, so Unmute resumes the
		// latest request.
		if(newClip != null) {
			stopedClip = newClip;
		} else if (GetComponent<AudioSource>() != null) {
			stopedClip = GetComponent<AudioSource>().clip;
		}
		
		muteManager = true;
		stopSound();
	}
	
	public void Unmute() {
		muteManager = false;
		startSound(stopedClip);
	}
	
	public bool isMuted() {
		return muteManager;
	}
}
