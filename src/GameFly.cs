/*
 * Runs a slingshot round. Dragging anywhere on screen sets a throw velocity opposite to the drag
 * and previews the arc with shrinking trace dots. On release the flyer is handed to an
 * ObjectBallistic component, whose callbacks decide the outcome. A target hit parents the flyer to
 * that target and tweens it into place, then slides the whole location so the flyer returns to its
 * starting screen spot; reaching the last target in sorted order wins. Hitting the floor directly,
 * or after an obstacle drops it there, costs a life, shows an explosion, and either fails the game
 * or restarts from the current target.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameFly : Game {
	public string flyerName = "FLYER";
	public string targetTag = "TARGET";
	public string obstacleTag = "OBSTACLE";
	/// <summary>
	/// Local position of the flyer on the target it was thrown from. It is saved in throwFlyer
	/// before reparenting, and flyerLocalPos and Restart rebuild the resting pose from it.
	/// </summary>
	private Vector3 lastFlyerPos = Vector3.zero;
	private Vector3 firstFlyerPos = Vector3.zero;
	public int failCountMax = 3;
	public int traceItemCount = 20;
	public float catapultRadius = 200f;
	public float catapultMaxSpeed = 100f;
	public float g = 9.8f;
	public AnimationClip clipIdle,clipPrepare,clipFly,clipLanding;
	public AudioClip audioOnPrepare,audioOnThrow;
	public AudioClip[] audioOnTarget;
	private GameObject flyer;
	public GameObject traceItem;
	public float floorY;
	private GameObject currTarget;
	private GameObject firstTarget;
	private GameObject objLocation;
	private GameObject[] trace;
	private Vector2 startTouchPos = Vector3.zero;
	private Vector3 throwVelocity = Vector3.zero;
	/// <summary>
	/// The flyer's world position at Init, cut to x and y. flyerLandingComplete measures the
	/// flyer's drift against it.
	/// </summary>
	private Vector2 flyerSideDV = Vector2.zero;
	private bool isTouched;
	private int targetCount,targetCountMax,failCount;
	public string progressBarName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";
	/// <summary>
	/// Gates input in Update_This. It is cleared while the flyer is in the air and set again on
	/// landing, restart or game start.
	/// </summary>
	private bool flyerReady;
	private ProgressBar progressBar,progressFail;
	private Randomizer audioOnTargetRandom;
	public string[] locationNames;
	private int currStep;
	public GameObject failExplosionProto;
	private GameObject[] targets;
	private GameObject lastTarget;
	private Quaternion flyerBaseRotation; 
	
	/// <summary>
	/// With failCountMax 3, fail counts 0, 1, 2 and 3 give 3, 2, 1 and 0 stars.
	/// </summary>
	protected override int currStars() {
		if (failCount == 0) {
			return 3;
		}
		if (failCount == 1) {
			return 2;
		}
		if (failCount < failCountMax) {
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// The location must be activated first, because the flyer is searched inside it. The flyer's
	/// parent becomes the first target, and the order from SortByIndex fixes each target's progress
	/// count.
	/// </summary>
	protected override void Init () {
		InitLocation ();
		
		flyer = findWithNameDeep (objLocation, flyerName);
		flyerBaseRotation = flyer.transform.rotation;
		setFlyerSideDV ();
		firstTarget = currTarget = flyer.transform.parent.gameObject;
		firstFlyerPos = flyer.transform.position;
		setAnimation (flyer, clipIdle, 1f);
		targets = PUBLIC.SortByIndex(GameObject.FindGameObjectsWithTag (targetTag));
		targetCountMax = targets.Length;
		
		progressBar = findWithNameDeep (progressBarName).GetComponent<ProgressBar> ();
		progressBar.Init (targetCountMax, 0);
		progressFail = findWithNameDeep (progressFailName).GetComponent<ProgressBar> ();
		// The fail bar starts full and counts remaining lives down in onFloor.
		progressFail.Init (failCountMax, failCountMax);
		
		interFace.SetProgressCircle (3, currStars (), currStars ().ToString ());
		interFace.InitStars (1, 2, 3);
	}
	
	private void setFlyerSideDV() {
		flyerSideDV = flyer.transform.position;
	}
	
	protected override void StartGame () {
		base.StartGame ();
		flyerReady = true;
	}
	
	private void InitLocation() {
		int step = 0;
		if (currLevel != null) {
			// The stars already earned on this level pick the location, clamped to 0..2. For
			// example, 3 stars gives step 2, the third location name.
			step = Mathf.Max(0,Mathf.Min(2,ACCOUNT.GetStars(currLevel.id)));
			Debug.Log(""+step+" vs "+ACCOUNT.GetStars(currLevel.id));
		}
		InitLocation (step);
	}
	
	private void InitLocation(int step) {
		// The step is capped again by the number of location names, so a short list reuses its
		// last entry.
		step = Mathf.Min (step,locationNames.Length-1);
		if (objLocation == null) {
			objLocation = findWithNameDeep(locationNames[0]);
		}
		objLocation.transform.position = Vector3.zero;
		// objLocation starts as the first location and currStep as 0. A first call with step 1
		// therefore hides the first location before showing the second.
		if (currStep != step) {
			objLocation.SetActive(false);
		}
		string s = locationNames [step];
		objLocation = findWithNameDeep (s);
		objLocation.transform.position = Vector3.zero;
		objLocation.SetActive (true);
		currStep = step;
	}
	
	/// <summary>
	/// Returns the first collider's center found in the order sphere, capsule, box, scaled per axis
	/// by localScale, or zero without one. For example, center (0,2,0) with scale (1,3,1) gives
	/// (0,6,0).
	/// </summary>
	private Vector3 getObjectCore(GameObject obj) {
		SphereCollider sc = obj.GetComponent<SphereCollider>();
		Vector3 ov = Vector3.zero, v = obj.transform.localScale;
		if (sc != null) {
			ov = sc.center;
		} else {
			CapsuleCollider cc = obj.GetComponent<CapsuleCollider>();
			if (cc != null) {
				ov = cc.center;
			} else {
				BoxCollider bc = obj.GetComponent<BoxCollider>();
				if (bc != null) {
					ov = bc.center;
				}
			}
		}
		ov.x *= v.x;
		ov.y *= v.y;
		ov.z *= v.z;
		return ov;
	}
	
	private Vector3 getFlyerCore() {
		// Vector3.forward only shifts z, so the trace starts at the flyer's core one unit deeper.
		return flyer.transform.position+(getObjectCore(flyer)+Vector3.forward);
	}
	
	#region BALLISTIC
	
	private void clearTrace() {
		if (trace != null) {
			foreach (GameObject obj in trace) {
				Delete(obj);
			}
		}
		trace = null;
	}
	
	/// <summary>
	/// Trace dots are created once and reused while the drag continues. clearTrace deletes them
	/// when the drag ends or falls back inside the dead zone.
	/// </summary>
	private void redrawTrace(Vector3 v) {
		Vector3 start = getFlyerCore();
		float maxDist = calcMaxDist(v);
		if (trace == null) { 
			trace = new GameObject[traceItemCount];
			for (int i=0;i<traceItemCount;i++) {
				trace[i] = (GameObject) Instantiate (traceItem);
			}
		}
		// Item 0 always gets factor 1 below, so reading its scale on every redraw keeps the base
		// size steady.
		Vector3 itemScale = trace[0].transform.localScale;
		
		for (int i=0;i<traceItemCount;i++) {
			// Dots are spaced evenly up to the landing distance. With 20 dots and maxDist 400, dot
			// 5 sits at x = 100.
			float x = i*maxDist/(traceItemCount);
			float y = calcY(Vector3.zero, x, v);
			Vector3 pos = start+Vector3.right*x+Vector3.up*y;
			trace[i].transform.position = pos;
			trace[i].transform.parent = this.transform;
			// Dots shrink linearly: with 20 dots, dot 0 keeps full size, dot 10 gets 0.6 and dot
			// 19 gets 0.24.
			trace[i].transform.localScale = (1-0.8f*i/traceItemCount)*itemScale;
			
			RedrawSprite(trace[i]);
		}
	}
	
	private float calcY(Vector3 startPos,float x,Vector3 v) {
		return ObjectBallistic.calcY (startPos, x, v, g);
	}
	
	private Vector3 calcPos(Vector3 startPos,Vector3 v,float t) {
		return ObjectBallistic.calcPos (startPos, v, t, g);
	}
	
	private float calcMaxDist(Vector3 v) {
		return ObjectBallistic.calcMaxDist (v, floorY, g);
	}
	
	#endregion
	
	/// <summary>
	/// Freezes the current clip at a fraction of its length, so the prepare pose follows the drag
	/// strength: a rate of 0.5 holds the middle frame.
	/// </summary>
	private void updateAnimation(float rate) {
		Animation a = flyer.GetComponent<Animation>();
		AnimationState clip = a[a.clip.name];
		clip.time = a.clip.length*rate;
		clip.speed = 0;
	}
	
	private void throwFlyer() {
		if (flyer != null) {
			flyerReady = false;
			bool hasBallistic = false;
			// These are saved before the flyer is reparented to this object, so they still
			// describe its pose on the target it leaves.
			lastFlyerPos = flyer.transform.localPosition;
			lastTarget = currTarget;
			GameObject obj = flyer;
			setAnimation (obj, clipFly, 1f);
			obj.transform.parent = this.transform;
			ObjectBallistic ob = obj.GetComponent<ObjectBallistic>();
			if (ob == null) {
				ob = obj.AddComponent<ObjectBallistic>();
			} else {
				hasBallistic = true;
			}
			ob.velocity = throwVelocity;
			// floorY is stored relative to this object, while the ballistic component gets a world
			// height.
			ob.floorY = transform.position.y+floorY;
			ob.targetTag = targetTag;
			ob.obstacleTag = obstacleTag;
			ob.onTargetAction = onTarget;
			ob.onFloorAction = onFloor;
			ob.onObstacleAction = onObstacle;
			ob.startOnAwake = true;
			// Only a component that already existed is told to Throw here; a freshly added one is
			// not called.
			if (hasBallistic) {
				ob.Throw();
			}
			throwVelocity = Vector3.zero;
			playAudio(audioOnThrow);
		}
	}
	
	private void onFinish() {
		GameWin (currStars(), "mistakes", failCount);
	}
	
	private void onTargetAudioPlay() {
		if (audioOnTarget != null && audioOnTarget.Length > 0) {
			if (audioOnTargetRandom == null) {
				audioOnTargetRandom = new Randomizer(0,audioOnTarget.Length);
			}
			playAudio(audioOnTarget[audioOnTargetRandom.GetRandom()]);
		}
	}
	
	/// <summary>
	/// Targets are counted 1-based in sorted order, and 0 means null or not found. The third sorted
	/// target gives 3, which the progress bar shows directly.
	/// </summary>
	private int getTargetCount() {
		return getTargetCount (currTarget);
	}
	
	private int getTargetCount(GameObject currTarget) {
		if (currTarget != null) {
			int i;
			for(i=0;i<targets.Length;i++) {
				if (targets[i] == currTarget) {
					return i+1;
				}
			}
		}
		return 0;
	}
	
	private void onTarget(int targetId) {
		Debug.Log ("target: "+targetId);
		
		currTarget = findObjectById(gameObject,targetId);
		targetCount = getTargetCount(currTarget);
		progressBar.SetCount (targetCount);
		
		onTargetAudioPlay();
		
		// Once reached, the target's collider is switched off, and the flyer rests on it as a
		// child with ballistics disabled until the next throw.
		if (currTarget.GetComponent<Collider>() != null) {
			currTarget.GetComponent<Collider>().enabled = false;
		}
		flyer.transform.parent = currTarget.transform;
		flyer.GetComponent<ObjectBallistic>().Disable();
		
		flyerLanding();
	}
	
	/// <summary>
	/// Keeps the flyer's offset from the old target's collider core and applies it to the new
	/// target's core. For example, a flyer at (0,5,0) on a target with core (0,2,0) lands at core +
	/// (0,3,0) on the next one.
	/// </summary>
	private Vector3 flyerLocalPos() {
		Vector3 lpos = lastFlyerPos - getObjectCore(lastTarget);
		Vector3 newPos = getObjectCore(currTarget)+lpos;
		Debug.Log (lpos);
		return newPos;
	}
	
	private void flyerLanding() {
		// The move tween runs in local space for exactly the landing clip's length, so the clip
		// and the movement finish together.
		setAnimation (flyer, clipLanding);
		float dt = flyer.GetComponent<Animation>().clip.length;
		Vector3 pos = flyerLocalPos();
		iTween.MoveTo(flyer,iTween.Hash("position",pos,"time",dt,"easetype","linear","islocal",true,"oncompletetarget",gameObject,"oncomplete","flyerLandingComplete"));
	}
	
	private void flyerLandingComplete() {
		flyerReady = true;
		setAnimation (flyer, clipIdle);
		// Scrolls the location back by the flyer's x,y drift from its start. A flyer at (300,50)
		// that started at (100,50) moves the location by (-200,0).
		Vector2 v = (Vector2)flyer.transform.position - flyerSideDV;
		Vector3 targetPos = objLocation.transform.position - (Vector3)v;
		// The win callback runs only after the scroll, once the last sorted target has been
		// reached.
		if (targetCount >= targetCountMax) {
			iTween.MoveTo(objLocation,iTween.Hash("position",targetPos,"time",1f,"easetype","linear","oncompletetarget",gameObject,"oncomplete","onFinish"));
		} else {
			iTween.MoveTo(objLocation,iTween.Hash("position",targetPos,"time",1f,"easetype","linear"));
		}
		Debug.Log("landing complete: "+targetCount+" vs "+targetCountMax);
	}
	
	private void onFloor() {
		Debug.Log ("floor");
		failCount++;
		// The fail bar shows lives left: with failCountMax 3, the first miss shows 2.
		int c = failCountMax - failCount;
		progressFail.SetCount(c);
		
		outExplosion(flyer.transform.position);
	}
	
	/// <summary>
	/// The flyer is hidden rather than destroyed. The coroutine waits for the explosion pieces'
	/// lifetime before deciding between GameFail and Restart.
	/// </summary>
	private void outExplosion(Vector3 pos) {
		GameObject obj = (GameObject)Instantiate(failExplosionProto);
		ObjectExplosion oe = obj.GetComponent<ObjectExplosion>();
		oe.transform.parent = transform;
		oe.transform.position = pos;
		oe.Explode();
		
		flyer.SetActive(false);
		StartCoroutine(onExplosionComplete(oe.pieceLifeTime));
	}
	
	private IEnumerator onExplosionComplete(float dt) {
		yield return new WaitForSeconds(dt);
		
		if (failCount >= failCountMax) {
			GameFail();
		} else {
			Restart();
		}
	}
	
	private void onObstacle(int obstacleId) {
		Vector3 pos = flyer.transform.position;
		// The fall time grows with height: a flyer 500 units above floorY, with this object at y
		// 0, drops in 0.5 s, and onFloor runs when the tween ends.
		float dt = Mathf.Abs(pos.y - floorY)/1000f;
		pos.y = transform.position.y+floorY;
		flyer.GetComponent<ObjectBallistic>().Disable();
		iTween.MoveTo(flyer,iTween.Hash("position",pos,"time",dt,"easetype","linear","oncompletetarget",gameObject,"oncomplete","onFloor"));
		Debug.Log ("obstacle: "+obstacleId+" y="+flyer.transform.position.y+" vs "+pos.y+" dt="+dt);
	}
	
	private void Restart() {
		flyerReady = true;
		flyer.SetActive(true);
		flyer.transform.parent = currTarget.transform;
		flyer.transform.rotation = flyerBaseRotation;
		// Reached targets keep their disabled collider component, so this branch recomputes the
		// pose from collider cores. A target without any collider reuses the saved local position.
		if (currTarget.GetComponent<Collider>() != null) {
			flyer.transform.localPosition = flyerLocalPos();
		} else {
			flyer.transform.localPosition = lastFlyerPos;
		}
		flyer.GetComponent<ObjectBallistic>().Enable();
		setAnimation (flyer, clipIdle, 1f);
	}
	
	private MenuReplay menuReplay;
	
	/// <summary>
	/// The replay menu is loaded from Resources once, kept as a child, and reactivated on later
	/// calls.
	/// </summary>
	private void outMenuReplay(Action onReplayAction,Action onNextAction) {
		if (menuReplay == null) {
			GameObject menu = Instantiate(Resources.Load ("MENU-REPLAY")) as GameObject;
			menuReplay = menu.GetComponent<MenuReplay>();
			menuReplay.transform.parent = transform;
		}
		
		menuReplay.Activate();
		
		menuReplay.Init (currStars(),onReplayAction,onNextAction);
	}
	
	protected override void Update_This () {
		if (!frozen && started && flyerReady) {
			if (TouchObject.isGlobalTouch() && TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2) {
				if (!isTouched) {
					startTouchPos = TouchObject.getTouchPoint();
					setAnimation (flyer, clipPrepare, 0);
					playAudio (audioOnPrepare);
				}
				isTouched = true;
				Vector2 newTouchPos = TouchObject.getTouchPoint();
				Vector2 v = newTouchPos - startTouchPos;
				// Drags of 50 units or less are a dead zone. With catapultRadius 200 and
				// catapultMaxSpeed 100, a 100-unit drag gives scale 0.5 and speed 50.
				if (v.magnitude > 50) {
					float scale = Mathf.Min(1,v.magnitude/catapultRadius);
					throwVelocity = -v.normalized*scale*catapultMaxSpeed;
					redrawTrace(throwVelocity);
					updateAnimation(scale);
				} else {
					clearTrace();
					throwVelocity = Vector3.zero;
					setAnimation (flyer, clipIdle, 1f);
				}
			} else {
				if (isTouched) {
					isTouched = false;
					clearTrace();
					// A release with zero velocity, after ending inside the dead zone, just
					// cancels the aim.
					if (throwVelocity.magnitude > 0) {
						throwFlyer();
					}
				}
			}
		}
	}
}
