/*
 * Makes the object blink with chained iTween fades between alphaMin and the alpha read at Start.
 * Each fade's completion calls onFadeComplete, which counts returns to full alpha and starts the
 * next fade until blinkCount is reached, or without end when loop is set. Taps and messageToStart
 * begin a blink only when none is running.
 */
using UnityEngine;

public class ObjectBlink : TouchObject {
	public string	messageToStart;
	public float	alphaMin;
	public float	blinkTime = 1.0f;
	public int		blinkCount = 3;
	public bool		loop;
	public bool		ignoreTap;

	private float	alphaMax = -1;
	private bool	started = false;
	private int		count = 0;

	void Start () {
		alphaMax = GetAlpha();
	}

	public void StartBlink() {
		started = true;
		startFade(alphaMin);
		}

	private void startFade(float alpha) {
		startFade(gameObject, alpha, "onFadeComplete");
	}

	private bool startFade(GameObject obj, float alpha, string onComplete) {
		bool found = false;
		if (obj.GetComponent<Renderer>()!=null) {
			// Each fade is half a blink: blinkTime 1 and blinkCount 3 give about 0.167 s per fade.
			float time = 0.5f * blinkTime / blinkCount;
			if (onComplete!=null) {
				iTween.FadeTo(obj,iTween.Hash("alpha", alpha, "time", time, "oncompletetarget", gameObject, "oncomplete", onComplete));
			} else {
				iTween.FadeTo(obj,iTween.Hash("alpha", alpha, "time", time));
			}
			found = true;
		} else if (obj.transform.childCount>0) {
			// Without its own renderer, the object fades its children. Only the first one that
			// starts a fade carries the callback, so onFadeComplete fires once per step.
			string oc = onComplete;
			for (int i = 0; i<obj.transform.childCount; i++) {
				GameObject ch = obj.transform.GetChild(i).gameObject;
				if (startFade(ch, alpha, oc)) {
					oc = null;
					found = true;
				}
			}
		}
		return found;
	}

	private void onFadeComplete() {
		float al = GetAlpha();
		// Reaching alphaMax completes one blink.
		if (al>=alphaMax) {
			count++;
		}
		if (count>=blinkCount) {
			count = 0;
			if (!loop) {
				started = false;
			}
		}
		if (started) {
			if (al>=alphaMax) {
				startFade(alphaMin);
			} else {
				startFade(alphaMax);
			}
		}
	}

	protected override void onTapAction() {
		if (!started && !ignoreTap) {
			StartBlink();
		}
	}

	protected override void CatchMessage(string message) {
		if (message==messageToStart) {
			if (!started) {
				StartBlink();
			}
		} 
	}
}
