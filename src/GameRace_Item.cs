/*
 * Moves a spawned race item toward the bottom of the screen, growing from a fraction of its scale
 * and fading in, with iTween easing. When its local y reaches the racer's height, it reports its
 * instance ID once through onCompleteAction and fades out over the remaining time. When the scale
 * tween ends, it deletes itself, or restarts if autoLoop is set.
 */
using System;
using UnityEngine;

public class GameRace_Item : ObjBase {
	public System.Action<int> onCompleteAction;
	public GameObject racer;

	public Vector3 scaleStart = Vector3.zero;
	public float alphaStart;
	public float alphaRiseRate = 0.5f;

	public float goTime = 5f;
	public bool autoLoop;

	private bool yCheckDone;

	private Vector3 posTo;
	private Vector3 posFrom;
	private Vector3 scaleTo = Vector3.one;
	private iTween.EaseType easeType = iTween.EaseType.easeInExpo;
	private float startTime = -1;

	public float speed {
		set {
			// Travel time is distance over speed: if screenToWorldY gives -500 and speed is 50,
			// goTime is 10 seconds.
			goTime = Mathf.Abs (TouchObject.screenToWorldY (-Screen.height / 2f) / value);
		}
	}

	void Start () {
		posFrom = transform.localPosition;
		scaleTo = transform.localScale;
		Go ();
	}



	private void Go() {
		yCheckDone = false;


		SetAlpha (alphaStart);

		// scaleStart multiplies the target scale per axis; the default zero makes the item grow
		// from nothing.
		Vector3 scl = new Vector3 (scaleTo.x * scaleStart.x, scaleTo.y * scaleStart.y, scaleTo.z * scaleStart.z);
		transform.localScale = scl;

		transform.localPosition = posFrom;
		// With alphaRiseRate 0.5, the item reaches full opacity halfway through the trip.
		float tFadeIn = goTime * alphaRiseRate;
		iTween.FadeTo (gameObject, iTween.Hash ("alpha", 1f, "islocal", true, "easetype", "linear", "time", tFadeIn));
		
		Vector3 PosTo = transform.localPosition;
		// The x coordinate is multiplied by 10 so items spread outward as they approach: x 20 ends
		// at 200.
		posTo = new Vector3 (PosTo.x * 10, TouchObject.screenToWorldY (-Screen.height / 2f), PosTo.z);
		iTween.MoveTo (gameObject, iTween.Hash ("position", posTo, "islocal", true, "easetype", easeType, "time", goTime));
		// Only the scale tween carries the oncomplete callback, and it lasts as long as the move.
		iTween.ScaleTo (gameObject, iTween.Hash ("scale", scaleTo, "islocal", true, "easetype", easeType, "time", goTime, "oncomplete", "onComplete"));
		startTime = Time.time;
	}

	void onComplete() {
		yCheckDone = true;
		if (!autoLoop) {
			iTween.Stop (gameObject);
			Delete ();
		} else {
			Go();
		}
	}

	void Update() {
		if (!yCheckDone && racer != null) {			
			// Compares local y with the racer's world y; the report fires once because yCheckDone
			// is set afterwards, and onComplete also sets it when the trip ends.
			if (transform.localPosition.y <= racer.transform.position.y) {
				posTo.z = racer.transform.localPosition.z - 5;

				// The fade-out lasts the remaining travel time and is skipped when that time is
				// used up.
				float t = goTime - (Time.time - startTime);
				if (t > 0) {
					Vector3 v = transform.localPosition;
					v.z = posTo.z;
					transform.localPosition = v;
					iTween.FadeTo (gameObject, iTween.Hash ("alpha", 0, "easetype", "linear", "time", t));
				}

				if (onCompleteAction != null) {
					onCompleteAction (gameObject.GetInstanceID ());
				}
				yCheckDone = true;
			}
		}
	}
}
