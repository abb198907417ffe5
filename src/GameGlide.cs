/*
 * Runs an endless hill ride. A physics runner travels left over hill segments cloned from
 * prototypes. Each frame, the hill container, which also parents the runner, is shifted back by
 * the runner's drift, so the runner stays near its start x while the scenery scrolls. Distance is
 * the container's offset from its start, and reaching maxDist wins. Obstacle contacts add failures
 * and bonuses remove one; the UI is refreshed on the next frame through doFail, and reaching
 * maxFailCount fails the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameGlide : Game
{
	public string runnerName = "RUNNER";
	public string runnerExplosionName = "explosion";
	public float runnerMaxSpeed = 1000f;
	private Rigidbody runner;
	private GameObject runnerExplosion;

	public string hillsContainer = "HILLS";
	public float hillsWidth = 1000f;
	private Vector3 runnerStartPos = Vector3.zero;
	private Vector3 hillsStartPos = Vector3.zero;
	private GameObject hills;
	private GameObject[] hillsProtos;
	private List<GameObject> hillsList;
	private Randomizer rndHills;

	private ProgressBar progress;
	private ProgressBar progressFail;
	
	public AudioClip onBonusAudio;
	public AudioClip onObstacleAudio;
	private int failCount;
	
	private bool runnerOnLand = true;
	private float lastImpulseTime;
	public float minImpulseDelay = 0.2f;
	private float lastObstacleTime;

	public int maxDist = 10000;
	public int maxFailCount = 10;
	private bool doFail;
	private int lastColliderId;

	/// <summary>
	/// Rounds two thirds of the fail count: 1 gives 1, 2 gives 1, 3 gives 2.
	/// </summary>
	private int failCount2Stars() {
		return Mathf.RoundToInt(2f*failCount/3f);
	}
	
	/// <summary>
	/// The second test equals failCount only at one failure, so 0 fails give 3 stars, 1 gives 2, up
	/// to maxFailCount gives 1, and beyond that 0.
	/// </summary>
	protected override int currStars() {
		if (failCount == 0) {
			return 3;
		}
		if (failCount == failCount2Stars()) {
			return 2;
		}
		if (failCount <= maxFailCount) {
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Scales difficulty by simpleRate(3). A coefficient of 1 turns 10 allowed failures into 12 and
	/// a distance of 10000 into 7500.
	/// </summary>
	private void correctParams() {
		float coeff = simpleRate(3);
		maxFailCount = Mathf.RoundToInt(maxFailCount+2*coeff);
		maxDist = Mathf.RoundToInt(maxDist*(1-0.25f*coeff));
	}
	
	protected override void Init() {
		correctParams();
		
		runner = findWithNameDeep(runnerName).GetComponent<Rigidbody>();
		// The runner is kept asleep and without gravity until StartGame wakes it.
		runner.Sleep();
		runner.useGravity = false;
		runnerStartPos = runner.transform.position;
		runnerExplosion = findWithNameDeep(runner.gameObject,runnerExplosionName);
		runnerExplosion.SetActive(false);
		GameGlideRunner ggr = runner.gameObject.GetComponent<GameGlideRunner>();
		if (ggr == null) {
			ggr = runner.gameObject.AddComponent<GameGlideRunner>();
		}
		ggr.onCollisionEnter = onRunnerCollisionEnter;
		ggr.onCollisionExit = onRunnerCollisionExit;
		
		progress = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progress.Init(maxDist,0);
		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(maxFailCount,maxFailCount);
		interFace.InitStars(maxFailCount,failCount2Stars(),1);
		interFace.SetProgressCircle(maxFailCount,maxFailCount);
		
		Menu.attachTapAction(gameObject,"button-up",onUp);
		Menu.attachTapAction(gameObject,"button-down",onDown);
		
		buildHills();
	}

	private int rndHillsGetRandom() {
		// Unlocks more hill prototypes with progress. With 6 prototypes, the start allows indices
		// 0..2, and halfway allows 2 + ceil(2.5) = 5, which is all of them; larger draws are
		// redrawn recursively.
		float i = Mathf.Abs((hills.transform.position-hillsStartPos).x)/maxDist;
		int lastIndex = Mathf.Min(hillsProtos.Length-1,2+Mathf.CeilToInt((hillsProtos.Length-1)*i));
		int rnd = rndHills.GetRandom();
		if (rnd > lastIndex) {
			rnd = rndHillsGetRandom();
		}
		return rnd;
	}
	
	private void buildHills() {
		// Segment counts come from half the screen's world width. If that is 1500 and hillsWidth
		// is 1000, the first loop builds 3 segments and the second builds 4.
		int leftCount = Mathf.CeilToInt(1+TouchObject.screenToWorldX(Screen.width/2f)/hillsWidth),
			rightCount = Mathf.CeilToInt(2+TouchObject.screenToWorldX(Screen.width/2f)/hillsWidth);
		hillsProtos = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject,hillsContainer));
		foreach (GameObject obj in hillsProtos) {
			obj.SetActive(false);
		}
		hillsList = new List<GameObject>();
		rndHills = new Randomizer(hillsProtos.Length);
		hills = new GameObject(hillsContainer+"-CONTAINER");
		hills.transform.parent = transform;
		hills.transform.position = hillsProtos[0].transform.position;
		// The runner becomes a child of the container, so moving the container in Update_This
		// carries the runner with it.
		runner.transform.parent = hills.transform;
		hillsStartPos = hills.transform.position;
		for (int j=0; j<leftCount; j++) {
			// The first loop lays segments at 0, +w, +2w and so on, with the first always
			// prototype 0. The second loop lays them at -w, -2w and so on.
			int i = j>0 ? rndHillsGetRandom() : 0;
			GameObject obj = (GameObject) Instantiate(hillsProtos[i]);
			obj.SetActive(true);
			obj.transform.parent = hills.transform;
			obj.transform.localPosition = j*hillsWidth*Vector3.right;
			hillsList.Add(obj);
		}
		for (int j=0; j<rightCount; j++) {
			int i = rndHillsGetRandom();
			GameObject obj = (GameObject) Instantiate(hillsProtos[i]);
			obj.SetActive(true);
			obj.transform.parent = hills.transform;
			obj.transform.localPosition = (j+1)*hillsWidth*Vector3.left;
			hillsList.Add(obj);
		}
	}
	
	protected override void StartGame() {
		base.StartGame();
		runner.WakeUp();
		runner.useGravity = true;
	}

	private void updateHills() {
		// Finds the leftmost segment and adds one new segment a width further left while that
		// segment sits less than two widths beyond the screen's left edge. At most one segment is
		// added per frame.
		float min = hillsList[0].transform.position.x;
		int index = 0;
		for (int i=1;i<hillsList.Count;i++) {
			float val = hillsList[i].transform.position.x;
			if (min > val) {
				min = val;
				index = i;
			}
		}
		
		if (min > TouchObject.screenToWorldX(-Screen.width/2)-hillsWidth*2) {
			GameObject obj = (GameObject) Instantiate(hillsProtos[rndHillsGetRandom()]);
			obj.SetActive(true);
			obj.transform.parent = hills.transform;
			obj.transform.localPosition = hillsList[index].transform.localPosition + Vector3.left*hillsWidth;
			hillsList.Add(obj);
		}
	}

	private void onRunnerCollisionEnter(Collision collision) {
		if (!finished) {
			if (collision.collider.tag == "BONUS") {
				// A bonus removes one failure, never below zero, and hides the bonus object.
				// doFail makes the next frame refresh the fail displays.
				failCount = Mathf.Max(0,failCount-1);
				collision.collider.gameObject.SetActive(false);
				
				playAudio(onBonusAudio);
				
				doFail = true;
			}
			if (collision.collider.tag == "OBSTACLE") {
				float delay = 0.5f;
				int currId = collision.collider.gameObject.GetInstanceID();
				// Repeated contact with the same obstacle needs a 2 s gap to count again; a
				// different obstacle needs 0.5 s.
				if (currId == lastColliderId) {
					delay = 2f;
				}
				lastColliderId = currId;
				
				if (Time.time-lastObstacleTime > delay) {
					failCount++;
					doFail = true;
					
					playAudio(onObstacleAudio);
					StartCoroutine(outExplosion(1f));
				}
				// Every obstacle contact moves this time forward, and OnCollisionStay also lands
				// here. Unbroken contact therefore counts as one failure.
				lastObstacleTime = Time.time;
			}
			runnerOnLand = true;
		}
	}
	
	private IEnumerator outExplosion(float delay) {
		if (runnerExplosion != null) {
			runnerExplosion.SetActive(true);
		}
		yield return new WaitForSeconds(delay);
		if (runnerExplosion != null) {
			runnerExplosion.SetActive(false);
		}
	}

	private void onRunnerCollisionExit(Collision collision) {
		string tag = collision.collider.gameObject.tag;
		// Only leaving ordinary ground marks the runner airborne, which blocks the up impulse.
		if (tag != "OBSTACLE" && tag != "BONUS") {
			runnerOnLand = false;
		}
	}
	
	private void runnerDown(bool down) {
		if (down) {
			// The down impulse is applied only while moving left, pushing down and right at 0.4 g
			// per axis. It also restarts the delay that blocks the up impulse.
			if (runner.velocity.x < 0) {
				float scale = Physics.gravity.magnitude*0.4f;
				Vector3 f = (Vector3.down+Vector3.right)*scale;
				runner.AddForce(f,ForceMode.Impulse);
				lastImpulseTime = Time.time;
			}
		} else {
			// The up impulse needs ground contact, minImpulseDelay since the last impulse, and
			// speed under runnerMaxSpeed. It pushes left and up at 0.2 g per axis.
			if (runnerOnLand && Time.time-lastImpulseTime > minImpulseDelay) {
				if (runner.velocity.magnitude < runnerMaxSpeed) {
					float scale = Physics.gravity.magnitude*0.2f;
					Vector3 f = (Vector3.left+Vector3.up)*scale;
					runner.AddForce(f,ForceMode.Impulse);
					lastImpulseTime = Time.time;
				}
			}
		}
	}
	
	private void onUp() {
		runnerDown(false);
	}
	
	private void onDown() {
		runnerDown(true);
	}
	
	protected override void onKeyboardLeft() {
		onUp();
	}
	protected override void onKeyboardRight() {
		onDown();
	}

	protected override void Update_This() {
		// Shifting the container opposite to the runner's drift puts the runner, as its child,
		// back at its start x. If the runner moved 30 units left, the container moves 30 right.
		float dx = (runner.transform.position-runnerStartPos).x;
		Vector3 newPos = hills.transform.position+dx*Vector3.left;
		hills.transform.position = newPos;
		
		if (!finished) {
			// Scrolling continues after the game ends, but distance, win and fail checks stop once
			// finished is set.
			float s = Mathf.Abs((newPos-hillsStartPos).x);
			progress.SetCount(s);
			if (s >= maxDist) {
				GameWin(currStars(),"mistakes",failCount);
				finished = true;
			} else {
				updateHills();
				if (doFail) {
					doFail = false;
					progressFail.SetCount(maxFailCount-failCount);
					interFace.SetProgressCircle(maxFailCount-failCount);
					if (failCount >= maxFailCount) {
						GameFail();
						finished = true;
					}
				}
			}
		}
	}
}
