/*
 * Runs a balance game: a running angle, currAngle, is pushed by occasional random forces plus
 * device tilt and the mouse's horizontal offset, and the player must keep its size within
 * maxShakeAngle. The angle rotates the shake objects and slides the move objects by a proportional
 * offset. Stars depend on time survived against the timeCooper, timeSilver and timeGold
 * thresholds. Tipping over ends the game as a win if at least one star is earned and as a fail
 * otherwise, while reaching timeGold is a win. Once finished, Update_This_Always eases the angle
 * back toward zero.
 */
using UnityEngine;

public class GameBallance : Game {

	public float forceMax = 20;
	public float delayTimeMin = 1f; 
	public float delayTimeMax = 2f; 
	public float maxShakeAngle = 45; 
	public float maxMoveWidth = 300; 
	public float timeCooper = 45;
	public float timeSilver = 60;
	public float timeGold = 90;

	public string[] shakeNames;
	public string[] moveNames;

	private float nextForceTime = -1;
	/// <summary>
	/// The active random push; 0 means none is active and nextForceTime is waited for.
	/// </summary>
	private float force;

	private GameObject[] shakeObjs;
	private GameObject[] moveObjs;
	private Vector3[] moveObjsBasePos;

	private ProgressBar progressBar;

	private Vector2 mouseForceCore = Vector2.zero;
	private float lastForceTime = -1;
	private float stopForceTime = -1;
	/// <summary>
	/// After the first push, later random pushes keep this sign.
	/// </summary>
	private float lastForce = 0;

	private float currAngle = 0;


	protected override void Init() {
		shakeObjs = getObjs (shakeNames);
		moveObjs = getObjs (moveNames);

		progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(Mathf.RoundToInt(timeGold), 0);

		interFace.InitStars ( timeGold,  timeSilver,  timeCooper );
		interFace.SetProgressCircle (Mathf.RoundToInt (timeGold), Mathf.RoundToInt (timeGold));
	}
	/// <summary>
	/// Stars come from seconds elapsed; with the default thresholds, 70 s gives 2 stars.
	/// </summary>
	protected override int currStars() {
		float dt = Time.time - startTime;
		if (dt >= timeGold) {
			return 3;
		}

		if (dt >= timeSilver) {
			return 2;
		}
		if (dt >= timeCooper) {
			return 1;
		}
		return 0;
	}

	private GameObject[] getObjs(string[] names) {
		GameObject[] objs = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++) {
			objs[i] = findWithNameDeep ( names[i] );
		}
		return objs;
	}

	/// <summary>
	/// The screen centre is computed on first use and cached.
	/// </summary>
	private Vector2 MouseForceCore() {
		if (mouseForceCore == Vector2.zero) {
			mouseForceCore = new Vector2 (Screen.width / 2f, Screen.height / 2f);
		}
		return mouseForceCore;
	}

	/// <summary>
	/// Adds the accelerometer's x to the mouse's horizontal offset from centre, scaled to ±1 at the
	/// screen edges. For example, with the mouse at the right edge, a flat device and forceMax 20,
	/// the force is 30.
	/// </summary>
	private float getAcceleratorForce() {
		Vector2 acc = (Vector2) Input.acceleration;
		float mCoef = (Input.mousePosition.x - MouseForceCore ().x) / (Screen.width / 2f);
		float force = (acc.x + mCoef) * forceMax * 1.5f;
		return force;
	}

	private float getRandomForce() {
		// The upper bound rises with stars: forceMax * 0.5 at 0 stars and forceMax at 3; with 2
		// stars and forceMax 20 the range is 4 to about 16.7.
		float force = Random.Range (forceMax/5, forceMax * (0.5f + 0.5f * currStars() / 3) );
		if (lastForce != 0) {
			force = Mathf.Sign (lastForce) * Mathf.Abs ( force );
		}
		lastForce = force;
		return force;
	}
	private float getNextForceTime() {
		return Time.time + Random.Range (delayTimeMin, delayTimeMax); 
	}

	protected override void StartGame() {
		base.StartGame ();
		nextForceTime = getNextForceTime ();

		// Base positions are captured at start, so the move objects are offset from where they
		// began.
		moveObjsBasePos = new Vector3[ moveObjs.Length ];
		for (int i = 0; i < moveObjs.Length; i++) {
			moveObjsBasePos [i] = moveObjs [i].transform.localPosition;
		}
	}

	/// <summary>
	/// Shake objects are rotated by the step dangle each call, while move objects are placed
	/// absolutely. For example, an angle of 22.5 with maxShakeAngle 45 and width 300 puts them 150
	/// units right of base.
	/// </summary>
	private void setShakersMovers(float dangle, float currAngle) {
		foreach (GameObject shakeObj in shakeObjs) {
			shakeObj.transform.Rotate (Vector3.back, dangle);
		}

		for (int i = 0; i < moveObjs.Length; i++) {
			moveObjs[i].transform.localPosition = moveObjsBasePos [i] + maxMoveWidth * (currAngle / maxShakeAngle) * Vector3.right;
		}

	}

	protected override void Update_This() {
		if (!finished ) {
			if (force == 0 && Time.time > nextForceTime) {
				force = getRandomForce ();
				lastForceTime = Time.time;
				// Each push lasts a random 3 to 10 seconds.
				stopForceTime = Time.time + Random.Range (3f, 10f);
			}

			if (force != 0) {
				// A push also ends early if, after 3 seconds, the angle is below 5.
				if (Time.time > stopForceTime || (currAngle < 5 && Time.time - lastForceTime > 3) ) {
					nextForceTime = getNextForceTime ();
					force = 0;
				}
			}


			float accForce = getAcceleratorForce (); // acceleration on mobile

			// The random push is scaled by 0.5 at angle 0 and by 1.5 at maxShakeAngle, so it pulls
			// harder the further the board tilts.
			float acceleration = (force * (0.5f + currAngle / maxShakeAngle) + accForce);

			float dangle = acceleration * Time.deltaTime;

			currAngle += dangle;

			setShakersMovers (dangle, currAngle);

			// Tipping over is a win if at least timeCooper seconds have passed, and a fail
			// otherwise.
			if (Mathf.Abs (currAngle) > maxShakeAngle) {

				int stars = currStars();
				if (stars > 0) {
					GameWin (currStars (), Time.time - startTime);
				} else {
					GameFail ();
				}
				finished = true;
			} else {
				float dt = Time.time - startTime;
				progressBar.SetCount (dt);
				interFace.SetStars ( currStars() );
				interFace.SetProgressCircle ( Mathf.RoundToInt(timeGold - dt) );
				if (dt >= timeGold) {
					GameWin (currStars (), dt);
					finished = true;
				}
			}
		}
	}

	protected override void Update_This_Always() {
		// After the game ends, each frame removes a deltaTime fraction of the angle until it is
		// within 1 degree of zero.
		if (finished && Mathf.Abs (currAngle) > 1) {
			float dangle = -currAngle * Time.deltaTime;
			currAngle += dangle;
			setShakersMovers (dangle, currAngle);
		}
	}


}
