/*
 * Sits on the glide runner and switches its animation between riding and flying according to
 * ground contact. It plays a random flight sound when flight starts and passes collisions to the
 * callbacks that GameGlide assigns. OnCollisionStay is forwarded through onCollisionEnter too, so
 * the receiver sees every contact frame.
 */
using UnityEngine;
using System;

public class GameGlideRunner : ObjBase {
	public AnimationClip clipRide;
	public AnimationClip clipFly;
	public AudioClip[] onFlyAudios;
	public Action<Collision> onCollisionEnter;
	public Action<Collision> onCollisionExit;
	private Animation anime;
	private Randomizer rndFlyAudio;
	private AnimationClip currClip;
	private float flyStartTime = -1;
	
	void Awake() {
		if (onFlyAudios != null) {
			rndFlyAudio = new Randomizer(onFlyAudios.Length);
		}
		GameObject obj = findWithNameDeep("anime");
		anime = obj.GetComponent<Animation>();
		if (anime == null) {
			anime = obj.AddComponent<Animation>();
		}
	}
	
	/// <summary>
	/// The clip restarts only on a change, so repeated contact frames do not replay the ride clip
	/// or the flight sound.
	/// </summary>
	private void setClip(AnimationClip clip) {
		if (currClip != clip) {
			PlayAnimation(anime,clip);
			currClip = clip;
			if (clip == clipFly && onFlyAudios != null && onFlyAudios.Length > 0) {
				playAudio(onFlyAudios[rndFlyAudio.GetRandom()]);
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		setClip(clipRide);
		flyStartTime = -1;
		if (onCollisionEnter != null) {
			onCollisionEnter(collision);
		}
	}
	
	void OnCollisionStay(Collision collision) {
		setClip(clipRide);
		flyStartTime = -1;
		if (onCollisionEnter != null) {
			onCollisionEnter(collision);
		}
	}
	
	void OnCollisionExit(Collision collision) {
		if (onCollisionExit != null) {
			onCollisionExit(collision);
		}
		// A timestamp of -1 means touching. After an exit, Update waits over 0.5 s without new
		// contact before switching to the fly clip.
		flyStartTime = Time.time;
	}
	
	void Update() {
		if (flyStartTime >= 0 && Time.time-flyStartTime > 0.5f) {
			setClip(clipFly);
		}
	}
}
