/*
 * Pulses X and Y from the scale at start by a cosine curve, number cycles in scaleTime, leaving Z;
 * a tap, startMessage or startFromAwake begins it.
 */
using UnityEngine;
/// Scales an object and back for some time.	
public class ObjectScaleXY : TouchObject {
	
	float startTime = -1;
	Vector3 startScale = Vector3.zero;
	
	public string startMessage;
	public bool startFromAwake = false;
	public bool loop;
		
	public bool half;
	bool onScale;
	
	public float scaleX = 1.5f;
	public float scaleY = 1.5f;
	public float scaleTime = 1.0f;
	public int number = 1;
	
	// Use this for initialization
	void Start () {
		if (startFromAwake) {
			activateOnTap();
		}
	}
	
	protected override void Update_This () {
		if (onScale) {
			// onTapMessageOn stays false while scaling and is set again when a non-looping run
			// ends.
			onTapMessageOn = false;
			float curTime = Time.time-startTime;
			if (curTime<scaleTime) {
				float n = 2;
				if (half) n = 1;
				// Example: scaleX 1.5, number 1, at half of scaleTime cos is −1 and X is 1.5 times
				// the start; with half the curve only runs from 1 to −1, so the grown scale is
				// kept.
				float cos = Mathf.Cos(n * Mathf.PI * curTime*number / scaleTime);
				Vector3 scale = Vector3.zero;
				scale.x = startScale.x * (1+0.5f*(1-cos)*(scaleX-1));
				scale.y = startScale.y * (1+0.5f*(1-cos)*(scaleY-1));
				scale.z = startScale.z;
				transform.localScale = scale;
			} else {
				if (!loop) {
					if (!half) transform.localScale = startScale;
					onScale = false;
					onTapMessageOn = true;
				} else {
					// Looping restarts the clock but keeps startScale.
					startTime = Time.time;
				}
			}
		}
	}
	
	protected override void onTapAction() {
		if (!onScale) {
			startScale = transform.localScale;
			startTime = Time.time;
			onScale = true;
		}
	}
	
	protected override void CatchMessage(string message) {
		if (message!=null && message.Length>0 && message==startMessage) {
			activateOnTap();
		}
	}
}
