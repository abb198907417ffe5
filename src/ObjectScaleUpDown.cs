/*
 * Moves the X and Y scale between scaleMin and scaleMax at a steady rate while dir is 1 or −1,
 * stopping at either end.
 */
using UnityEngine;

public class ObjectScaleUpDown : TouchObject {
	
	public Vector2 scaleMin = Vector2.zero;
	public Vector2 scaleMax = Vector2.one;
	
	public float scaleTime = 1.0f;
	
	public AudioClip audioScaleUp;
	public AudioClip audioScaleDown;
	
	public bool startFromMin;
	
	public string messageScaleUp;
	public string messageScaleDown;
	
	int dir;
	
	// Use this for initialization
	void Start () {	
		if (startFromMin) {
			// Z is set to 1 because scaleMin has no Z.
			transform.localScale = (Vector3)scaleMin + Vector3.forward;
		}
	}
	
	protected override void  Update_This ()
	{
		if (dir!=0) {
			// Each step covers the full span in scaleTime seconds; clamping lands exactly on an
			// end, which the equality check needs.
			Vector2 dScale = dir*(scaleMax-scaleMin)*Time.deltaTime/scaleTime;
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Min(Mathf.Max(scaleMin.x,scale.x+dScale.x), scaleMax.x);
			scale.y = Mathf.Min(Mathf.Max(scaleMin.y,scale.y+dScale.y), scaleMax.y);
			transform.localScale = scale;
			if ((scaleMax-(Vector2)scale).magnitude==0f || ((Vector2)scale-scaleMin).magnitude==0f) dir = 0;
		}
	}
	
	protected override void  onTapAction ()
	{	
		Vector2 scale = transform.localScale;
		// A tap heads for the farther end: min 0, max 1, scale 0.3 gives 0.99 > 0.42, so it grows.
		if ((scaleMax-scale).magnitude>(scale-scaleMin).magnitude) dir = 1;
		else dir = -1;
	}
	
	protected override void CatchMessage(string message) {
		if (message!=null && message.Length>0) {
			if (message == messageScaleUp) {
				dir = 1;
				playAudio(audioScaleUp);
			}
			if (message == messageScaleDown) {
				dir = -1;
				playAudio(audioScaleDown);
			}
		}
	}
}
