using UnityEngine;

/// <summary>
/// Gives off clouds cloned from sample every generateTime seconds, each drifting and fading on its
/// own ObjectSmokeSample.
/// </summary>
public class ObjectSmoke : ObjBase {
	
	public string messageToStart;
	public string messageToPause;
	public string stateSwitchMessage;
	
	public GameObject sample; // prefab of spriteTextureMap2D with texture of smoke
	/// <summary>
	/// The direction of smoke moving
	/// </summary>
	public float windDirection = 90;
	/// <summary>
	/// The force (distance) of smoke moving; It is equal to a distance, smoke move 
	/// in lifeTime seconds from appearance to disappearing if there is no gravitation field
	/// </summary>
	public float windForce = 50;
	/// <summary>
	/// Interval between appearance of each smoke.
	/// </summary>
	public float generateTime = 0.5f;
	/// <summary>
	/// Smoke should be start after awaking.
	/// </summary>
	public bool playOnStart = true;
	public bool useGravitation;

	/// <summary>
	/// Initial smoke alpha
	/// </summary>
	public float sampleAlfaFrom = 1;
	/// <summary>
	/// initial smoke scale
	/// </summary>
	public float sampleScaleFrom = 0.5f;
	/// <summary>
	/// end scale for melt smoke
	/// </summary>
	public float sampleScale = 1;
	/// <summary>
	/// scale speed per second
	/// </summary>
	public float scaleSpeed = 0.1f;
	/// <summary>
	/// life time in seconds
	/// </summary>
	public float cloudLifeTime = 5;
	/// <summary>
	/// time is needed to rotate one smoke at the angle 360; not used now
	/// </summary>
	public float rotationTime = -1;
	/// <summary>
	/// Rotation direction, 0 - random
	/// </summary>
	public int rotationDir = 0;
	/// <summary>
	/// Total smoking time. If not setted, smoke will stream continuously.
	/// </summary>
	public float duration = -1;
	
	float startTime = -1;
	
	float lastTime;
	bool pause;
	
	// Use this for initialization
	void Start () {
		if (!playOnStart) pause=true;
			else Go ();
	}
	
	void startClouds() {
		lastTime = Time.time;
		// This seeds ten clouds at ages 0 to 9.
		for (int i=0; i<10; i++) {
			generateCloud(i);
		}
	}
	
	GameObject generateCloud(float time) {
		GameObject newObj = (GameObject)Instantiate(sample,transform.position,transform.rotation);
		// Clouds sit under the scene root, so they do not move or scale with the emitter.
		newObj.transform.parent = transform.root;
		newObj.AddComponent<ObjectSmokeSample>();

		ObjectSmokeSample scs = newObj.GetComponent<ObjectSmokeSample>();
		scs.sampleName = sample.name;
		scs.windForce = windForce;
		scs.windDirection = windDirection;
		// A small random shrink, up to 10%, keeps clouds from looking identical.
		scs.sampleScale = sampleScale * UnityEngine.Random.Range(0.9f,1f);
		scs.sampleScaleFrom = sampleScaleFrom;
		scs.sampleAlfaFrom = sampleAlfaFrom;
		scs.useGravitation = useGravitation;
		scs.lifeTime = cloudLifeTime;
		scs.scaleSpeed = scaleSpeed;
		scs.rotationTime = rotationTime;
		// Picks 1 or -1 at random; the int Range excludes 2.
		if (rotationDir==0) scs.rotationDir = 1 - 2*UnityEngine.Random.Range(0,2);
			else scs.rotationDir = rotationDir;
		
		scs.setTime(time);
		return newObj;
	}
	
	// Update is called once per frame
	void Update () {
		if (!frozen && !pause) {
			if (Time.time-lastTime>=generateTime) {
				lastTime = Time.time;
				generateCloud(0);
			}
			// A duration of zero or less streams without end. Otherwise emission pauses duration
			// seconds after the last Go.
			if (duration>0) {
				if (Time.time-startTime>=duration) {
					pause = true;
				}
			}
		}
	}
	
	void Go() {
		pause = false;
		startTime = Time.time;
	}
	
	protected override void CatchMessage(string message) {
		// A start message only starts the emitter when it is paused, so it does not reset the
		// timer.
		if (message==messageToStart && pause) Go();
		if (message==messageToPause) pause = true;
		if (message==stateSwitchMessage) {
			pause = !pause;
			// Resuming through the switch restarts the duration timer.
			if (!pause) Go();
		}
	}
}
