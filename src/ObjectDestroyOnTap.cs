/*
 * Deletes the object after a tap, or after a touch when destroyOnTouch is set. Before that it can
 * fly by outFly and fade over delayKill seconds. PrepareToKill only schedules ToKill; Update_This
 * deletes the object once toKill is set and any AudioSource has finished.
 */
using UnityEngine;
using System.Collections;

public class ObjectDestroyOnTap : TouchObject {

	public float delayKill = 0.0f;
	public Vector3 outFly = Vector3.zero;
	public float fadeTo = 1.0f;
	public bool destroyOnTouch = false;
	private bool toKill;

	protected override void Update_This () {
		if (toKill) {
			if (GetComponent <AudioSource>() == null || ! GetComponent <AudioSource>().isPlaying) {
				Delete ();
			}
		}
	}

	protected override void onTouchAction() {
		if (destroyOnTouch)
			PrepareToKill();
	}
	
	protected override void onTapAction() {
		PrepareToKill();
	}
	
	/// <summary>
	/// The first matching case wins: movement, then fade, then a plain delay, then immediate.
	/// iTween calls ToKill by name when the tween completes.
	/// </summary>
	private void PrepareToKill() {
		if (outFly.magnitude > 0) {
			Vector3 endpos = transform.localPosition + outFly; 
			iTween.MoveTo(gameObject, iTween.Hash ("position", endpos, "time", delayKill, "islocal", true, "easetype", "linear", "oncomplete", "ToKill"));
			if (fadeTo < 1.0f) {
				iTween.FadeTo (gameObject, iTween.Hash ("alpha", fadeTo, "time", delayKill, "islocal", true, "easetype", "linear" ));
			}
		} else if (fadeTo < 1.0f) {
			iTween.FadeTo (gameObject, iTween.Hash ("alpha", fadeTo, "time", delayKill, "islocal", true, "easetype", "linear", "oncomplete", "ToKill"));
		} else if (delayKill > 0.0f) {
			StartCoroutine(IEToKill(delayKill));
		} else {
			ToKill();
		}
	}
	
	IEnumerator IEToKill(float delay) {
		yield return new WaitForSeconds(delay);
		ToKill();
	}
	
	private void ToKill() {
		toKill = true;
	}
	
}
