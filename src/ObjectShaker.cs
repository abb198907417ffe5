using UnityEngine;
/*
	Can by used for any object with 2D collider2D for doing
	kind of shaking effect.
*/
public class ObjectShaker : TouchObject {
	
	bool isON;
	/// <summary>
	/// Angle Max in grads.
	/// </summary>
	public float angleMax = 45;
	/// <summary>
	/// Time to Stop in seconds.
	/// </summary>
	public float shakeTime = 1f;
	/// <summary>
	/// Number of full cycles during Time to Stop.
	/// </summary>
	public float shakeNum = 1f;
	float startTime;
	float dirSign = 1.0f;
	Quaternion startRotation;
	
	public string messageToStart;
	public string messageToStop;
	
	/// <summary>
	///  positive - in a positive direction
    ///  negative - in a negativ direction
	///  zero - the direction is chosen at random on each start.
	/// </summary>
	public float dir = 0f;
		
	/// <summary>
	/// Shakes is started on awake.
	/// </summary>
	public bool startOnAwake = false;
	public bool loop = false;
	public bool linear = false;
	public bool half = false;
	
	// Use this for initialization
	void Start () {
		if (startOnAwake) activate();
	}
		
	float getAngle(float dtime) {
		float r = 0;
		float period = shakeTime/shakeNum;
		// Time within the current period: a period of 0.5 and dtime 1.2 give 0.2.
		float dperiod = dtime-Mathf.Floor(dtime/period)*period;
		
		if (linear) {
			// Maps the period onto 0 to 360 as a triangle wave: 0 to 90 rises, 90 to 270 falls,
			// 270 to 360 returns to 0, all scaled to ±angleMax.
			float angle = 360 * dperiod / (shakeTime/shakeNum);
			r = angle;
			if (angle>90) r = 180-angle;
			if (angle>270) r = angle-360;			
			r = r / 90 * angleMax * dirSign;
		} else {
			if (loop) r = dirSign * angleMax * Mathf.Sin(dperiod * 2 * Mathf.PI * shakeNum / shakeTime);
			else r = dirSign * angleMax * (shakeTime-dtime)/shakeTime * Mathf.Sin(shakeNum * 2 * Mathf.PI * dtime/ shakeTime);
			if (half) r = Mathf.Abs(r)*dirSign;
		}
		
		return r;
	}
	
	
	
	protected override void Update_This ()
	{
		if (isON) {
			float dtime = Time.time-startTime;						
			// Each frame resets to the start rotation and applies the absolute angle, so errors
			// never add up.
			transform.localRotation = startRotation;
			if (dtime>=shakeTime) {
				isON = false;				
				if (loop) {
					// isON is cleared first so that activate restarts the cycle.
					activate();
				}
			} else {
				transform.RotateAround(transform.position, Vector3.back, getAngle(dtime));
			}
		}
	}
	
	void activate() {
		if (!isON) {
			isON = true;
			startTime = Time.time;
			startRotation = transform.localRotation;
			// Gives +1 or -1 at random.
			if (dir==0) dirSign = 1-2*Mathf.Round(Random.Range(0f,1f));
			else dirSign = dir;
		}
	}
	
	protected override void onTapAction ()
	{
		activate();
	}
	
	void stopShake() {
		if (isON) transform.localRotation = startRotation;
		isON = false;
		startTime = 0;
	}
	
	protected override void CatchMessage(string message) {
		// A start message is ignored while shaking. The stop message is checked even for an empty
		// message.
		if (message!=null && message.Length>0 && message == messageToStart && !isON) {
			activateOnTap();
		}
		if (message == messageToStop) {
			stopShake();
		}
	}
}
