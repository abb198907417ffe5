/*
 * Makes an object fade as the player slides across it and reports through onCompleteAction once it
 * is clean. Start sizes the work from a newly added box collider. onSlideAction adds up slide
 * distance and lowers alpha, and onComplete can send the children upward while they fade.
 */
using UnityEngine;
using System;

public class GameCleaner_Item : TouchObject {

	public AudioClip[] audioActions;

	/// <summary>
	/// s is the slide distance so far; sMax, the larger collider side, is the distance needed to
	/// finish.
	/// </summary>
	float s;
	float sMax;

	public Action onCompleteAction;
	public float finishAlpha;

	public float releaseChildrenHeight;

	AudioClipSet audioClipSet;

	void Start () {
		audioClipSet = new AudioClipSet();
		audioClipSet.audioClips = audioActions;
		audioClipSet.objBase = this;


		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		sMax = Mathf.Max(collider.size.x, collider.size.y);
	}
	public void Reset() {
		s = 0;
		setAlphaThis(1);
	}

	/// <summary>
	/// With a release height, alpha goes on this renderer's material only, so the children keep
	/// their own look until they are released.
	/// </summary>
	public void setAlphaThis(float a) {
		if(this.releaseChildrenHeight != 0) {
			Color c = gameObject.GetComponent<Renderer>().material.color;
			c.a = a;
			gameObject.GetComponent<Renderer>().material.color = c;
		} else {
			this.SetAlpha(a);
		}
	}

	void onComplete() {
		if(this.releaseChildrenHeight != 0) {
			GameObject[] children = new GameObject[this.gameObject.transform.childCount];
			for(int i=0; i<children.Length; i++) {
				GameObject obj = this.gameObject.transform.GetChild(i).gameObject;
				// Adding back times z sets z to 0; the child then rises by releaseChildrenHeight
				// and fades out over 0.5 s.
				Vector3 vs = obj.transform.position + Vector3.back * obj.transform.position.z;
				obj.transform.position = vs;
				Vector3 vt = vs + Vector3.up * this.releaseChildrenHeight;
				iTween.MoveTo(obj, iTween.Hash(
					"position", vt,	
					"time", 0.5f,
					"easetype", "linear"
				));
				iTween.FadeTo(obj, iTween.Hash(
					"alpha", 0,	
					"time", 0.5f,
					"easetype", "linear"
				));
			}
		}
		this.setAlphaThis(0);
		onCompleteAction ();
	}

	protected override void onSlideAction(Vector2 ds) {

		if(s < sMax) {
			audioClipSet.Play();
			s+= ds.magnitude;
			// Alpha falls linearly from 1 to finishAlpha as s reaches sMax; e.g. finishAlpha 0.2,
			// sMax 100 and s 50 give 1 - 0.8*0.5 = 0.6.
			float alpha = Mathf.Max(0, 1f - (1f - finishAlpha)*s/sMax);
			this.setAlphaThis(alpha);

			if(s >= sMax || alpha <= finishAlpha) onComplete();
		}
	}
}
