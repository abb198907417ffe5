/*
 * Sets the scale from where the object now sits on the path from posFrom to posTo, blending
 * scaleFrom into scaleTo; by default both start values come from the object at Start.
 */
using UnityEngine;

public class ObjectScalePosition : ObjBase {
	
	public Vector3 posFrom = Vector3.zero;
	public Vector3 posTo = Vector3.one;
	
	public Vector3 scaleFrom = Vector3.zero;
	public Vector3 scaleTo = Vector3.one;
	
	public bool startFromCurrentPos = true;
	
	float maxDist = -1;
	// Use this for initialization
	void Start () {
		if (startFromCurrentPos) ResetFrom();
		Vector2 dist2 = posTo-posFrom;
		maxDist = dist2.magnitude;
	}
	
	public void ResetFrom() {
		posFrom = transform.position;
		scaleFrom = transform.localScale;
	}
	
	float getRate() {
		Vector3 pos = this.transform.position;
		// A path along one axis gives a signed ratio, e.g. y from 0 to 10 with y at 5 gives 0.5.
		if (posFrom.x==posTo.x) return (pos.y-posFrom.y)/(posTo.y-posFrom.y);
		if (posFrom.y==posTo.y) return (pos.x-posFrom.x)/(posTo.x-posFrom.x);
		return (pos-posFrom).magnitude/(posTo-posFrom).magnitude;
	}
	
	// Update is called once per frame
	void Update () {
		if (!frozen) {
			float rate = getRate();
			// Rates beyond either end clamp to 1 or −1.
			if (Mathf.Abs(rate)>1) rate = Mathf.Sign(rate);
			transform.localScale = scaleFrom + (scaleTo-scaleFrom)*rate;			
		}
	}
}
