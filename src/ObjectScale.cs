using UnityEngine;
/// Scales an object and back for some time.
public class ObjectScale : TouchObject {

	float startTime = -1;
	Vector3 startScale = Vector3.zero;
	
	public string startMessage;
	public bool startOnAwake = false;
	public bool loop;
	
	/// Scale is on
	bool onScale;		
	/// Scale factor
	public float scaleTo = 1.5f;
	/// Scale time in seconds.	
	public float scaleTime = 1.0f;
	/// The number of further scaling.
	public int number = 1;
	
	// Use this for initialization
	void Start () {
		if (startOnAwake) activateOnTap();
	}
	
	/// <summary>	
	/// Invokes onTapAction. Needed for SendMessage call. 
	/// </summary>	
	public void Play() {
		onTapAction();
	}
	
	/// <summary>	
	/// Stops scaling immediately. Sets to starting values. 
	/// </summary>	
	public void Stop() {
		if (onScale) {
			transform.localScale = startScale; 
			onTapMessageOn = true;
		}
		onScale = false;
	}
	
	protected override void Update_This () {
		if (onScale) {
			// Tap messages stay off while pulsing and come back on when a non-looping pulse ends.
			onTapMessageOn = false;
			float curTime = (Time.time-startTime);
			if (curTime<scaleTime) {
				// The factor 0.5*(1-cos) goes 0 to 1 to 0 once per cycle. With scaleTo 1.5 the
				// midpoint is 1.25 times the start scale.
				float cos = Mathf.Cos(2 * Mathf.PI * curTime * number / scaleTime);
				transform.localScale = startScale * (1+0.5f*(1-cos)*(scaleTo-1));
			} else {
				if (!loop) {
					transform.localScale = startScale;
					onScale = false;
					onTapMessageOn = true;
				} else {
					startTime = Time.time;
				}
			}
		}
	}
	
	protected override void onTapAction() {
		if (!onScale) {
			// The scale is captured at each start, so the pulse is relative to the current size.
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
