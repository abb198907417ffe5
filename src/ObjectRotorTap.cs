/*
 * Turns the object by angleStep degrees on each tap with an iTween rotation and acts once when its
 * tracked angle comes back to zero. thisRotation holds that angle in the 0–360 range; activate
 * advances it, and Update_This compares it with startRotation, which keeps its default of 0 here.
 */
using UnityEngine;

public class ObjectRotorTap : TouchObject {
	
	float startTime = -1;
	
	float startRotation;
	float thisRotation;
	float lastRotation;
	
	public float angleStep = 90;
	public float delayTap = 1;
	
	public bool randomStartRotation = true;
	public string onZeroMessage;
	public bool linear;
	public bool blockOnZero;
	
	
	// Use this for initialization
	void Start () {
		if (randomStartRotation) {
			// The integer Range gives 1 or 2, so the start angle is 90 or 180.
			float randAngle = UnityEngine.Random.Range(1,3)*90;			
			thisRotation = randAngle;
			transform.Rotate(Vector3.forward, randAngle);
		}
	}
	
	public bool isRotated() {
		bool r = true;
		if (Time.time>startTime+delayTap && (startRotation-thisRotation)==0) {
			r = false;
		}
		return r;
	}
	
	void activate() {
		// Taps within delayTap of the last accepted one are ignored, and the tween takes 0.9 of
		// that time.
		if (startTime<0 || Time.time>startTime+delayTap) {
			startTime = Time.time;
			string loopType = "none";
			string easeType = "easeInOutSine";
			if (linear) easeType = "linear";
			
			Debug.Log(thisRotation.ToString()+" vs "+startRotation);
			
			lastRotation = thisRotation;
			thisRotation = thisRotation+angleStep;
			// Wraps into 0–360: 270 + 90 = 360 becomes 0.
			thisRotation = thisRotation - Mathf.Floor(thisRotation/360)*360;
			
			iTween.RotateBy(this.gameObject, iTween.Hash("amount",new Vector3(0,0,angleStep/360), "time",delayTap*0.9f, "looptype",loopType, "easetype",easeType));
		}
	}
	
	// Update is called once per frame
	protected override void Update_This () {
		
		if (!isRotated() && lastRotation!=thisRotation) {
			Debug.Log("thisRotation="+thisRotation.ToString()+", startRotation="+startRotation);
			// Copying thisRotation makes the zero action fire once per arrival.
			lastRotation = thisRotation;
			if (onZeroMessage!=null && onZeroMessage.Length>0) SendMessage(onZeroMessage);
			if (blockOnZero && this.GetComponent<Collider>()!=null) this.GetComponent<Collider>().enabled = false;
		}
	}
	
	protected override void onTapAction() {
		activate();
	}
}
