/*
 * Replays the object's animation from the start at full alpha and optionally fades alpha to zero
 * with iTween over the clip's length, or over 0.5 s when there is no Animation. It then plays the
 * activation sound.
 */
using UnityEngine;

public class SFX : ObjBase {
	public iTween.EaseType fadeEaseType = iTween.EaseType.easeInExpo;
	public bool fade = false;
	public AudioClip onActivateAudio;
	
	private Animation anime = null;
	private Animation getAnime() {
		if (anime==null) anime = gameObject.GetComponent<Animation>();
		return anime;
	}
	public void Activate() {
		float time = 0.5f;
		SetAlpha(1);
		Animation anim = getAnime();
		if (anim!=null) {
			time = anim.clip.length;
			AnimationState state = anim[anim.clip.name];
			state.time = 0;
			anim.Play();
		}
		if (fade) {
			iTween.FadeTo(gameObject, iTween.Hash("alpha",0, "time",time, "easetype",fadeEaseType ));
		}
		
		playAudio(onActivateAudio);
	}
}
