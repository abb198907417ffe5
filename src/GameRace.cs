/*
 * Runs a timed race where obstacles and bonuses spawn at random horizontal offsets and travel
 * toward the racer as GameRace_Item objects. When an item reaches the racer's height it reports
 * back, and a sphere cast along the camera ray through the racer decides whether it hit. A bonus
 * hit restores a life and an obstacle hit costs one. The race is won when raceTime elapses and
 * lost when lives run out. correctParams adjusts time, speed, lives and the bonus threshold once
 * in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameRace : Game {

	public string racerName;

	public GameObject[] bonusesProto;
	public GameObject[] obstaclesProtos;
	public float bonusPeriod = 5;

	public float obstacleAlphaStart;
	public float obstacleAlphaRiseRate = 0.5f;
	public Vector3 obstacleScaleStart = Vector3.zero;
	public float obstacleStartShift = 100;

	public float raceSpeed = 50;
	public float obstaclePeriod = 2;
	public Vector3 obstacleStartPos = Vector3.zero;

	public AudioClip bonusAudio;
	public AudioClip crashAudio;

	public float raceTime = 30;
	public int lifeCountMax = 5;
	public string lifeProgressName = "PROGRESS-FAIL";
	public string timeProgressName = "PROGRES";


	private GameObject racer;
	private List<GameObject> obstacles;
	private ProgressBar lifeProgress;
	private ProgressBar timeProgress;

	private float lastObstTime = -1;
	private int minStarsForBonus = 1;
	private float nextBonusTime = -1;
	private int lifeCount;

	private void correctParams ()
	{
		// simpleRate(3) scales the difficulty: if it returns 1, raceTime 30 becomes 22.5 and
		// raceSpeed 50 becomes 25, while 0 leaves both unchanged.
		raceTime *= (1f - 0.25f * simpleRate (3));
		raceSpeed *= (1f - 0.5f * simpleRate (3));
		int fails = ACCOUNT.GetFailsInRow (Game.currLevel.id);
		if (fails >= 2) {
			lifeCountMax += 2;
		}
		// Failures in a row raise the star level at which bonuses still spawn: 0 fails gives 1, 1
		// gives 2, and 2 or more cap it at 3. Two or more fails also add two lives.
		minStarsForBonus = Mathf.Min (3, minStarsForBonus + fails);
		Debug.Log ("raceTime=" + raceTime + " raceSpeed=" + raceSpeed);
	}

	protected override void Init ()
	{
		correctParams ();
		lifeCount = lifeCountMax;
		lifeProgress = findWithNameDeep (lifeProgressName).GetComponent<ProgressBar> ();
		timeProgress = findWithNameDeep (timeProgressName).GetComponent<ProgressBar> ();
		
		lifeProgress.Init (lifeCount, lifeCount);
		timeProgress.Init ((int)raceTime, 0);
		
		interFace.InitStars (lifeCountMax, lifeCountMax - 1, 1);
		interFace.SetProgressCircle (lifeCountMax, lifeCount);
	}

	protected override void StartGame() {
		base.StartGame ();
		racer = findWithNameDeep (racerName);
		obstacles = new List<GameObject> ();
	}

	/// <summary>
	/// With lifeCountMax 5: 5 lives give 3 stars, 4 give 2, 1 to 3 give 1, and 0 gives none.
	/// </summary>
	protected override int currStars() {
		if (lifeCount >= lifeCountMax) {
			return 3;
		} else if (lifeCount == lifeCountMax - 1) {
			return 2;
		} else if (lifeCount > 0) {
			return 1;
		}
		return 0;
	}

	void generateObstacle() {
		GameObject proto = obstaclesProtos[UnityEngine.Random.Range (0, obstaclesProtos.Length)];
		GameObject obst = generateItem (proto, -obstacleStartShift, obstacleStartShift);
		obstacles.Add (obst);
	}

	void generateBonus() {
		if (bonusesProto != null && bonusesProto.Length > 0) {
			GameObject proto = bonusesProto [UnityEngine.Random.Range (0, bonusesProto.Length)];
			// Bonuses use a third of the obstacle spread: with a shift of 100 they land within
			// about 33 units of the start position.
			GameObject bonus = generateItem (proto, -obstacleStartShift / 3f, obstacleStartShift / 3f);
			obstacles.Add (bonus);
		}
	}

	GameObject generateItem(GameObject proto, float dxFrom, float dxTo) {
		GameObject item = (GameObject)Instantiate (proto);
		item.transform.parent = transform;
		// The offset multiplies Vector3.left, so a negative offset shifts the item right.
		item.transform.position = obstacleStartPos + Vector3.left * UnityEngine.Random.Range (dxFrom, dxTo);
		GameRace_Item rob = item.AddComponent<GameRace_Item> ();
		// Setting speed computes the item's travel time before its Start runs and begins the
		// movement.
		rob.speed = raceSpeed;
		rob.racer = racer.gameObject;
		rob.onCompleteAction = onObstacleCome;
		rob.scaleStart = obstacleScaleStart;
		rob.alphaStart = obstacleAlphaStart;
		rob.alphaRiseRate = obstacleAlphaRiseRate;
		return item;
	}

	int getBonusIndex(int id) {
		for (int i = 0; i < obstacles.Count; i++) {
			GameObject obst = obstacles [i];
			if (obst != null) {
				if (obst.GetInstanceID () == id) {
					return i;
				}
			}
		}
		return -1;
	}

	int getObstacleIndex(int id) {
		for (int i = 0; i < obstacles.Count; i++) {
			GameObject obst = obstacles [i];
			if (obst != null) {
				if (obst.GetInstanceID () == id) {
					return i;
				}
			}
		}
		return -1;
	}

	void stopObstacles() {
		for (int i = 0; i < obstacles.Count; i++) {
			GameObject obst = obstacles [i];
			iTween.Stop (obst);
		}
	}

	/// <summary>
	/// Each item calls this when it reaches the racer's height; every reported item is removed from
	/// the list, hit or not, but only hit items are deleted here.
	/// </summary>
	void onObstacleCome(int id) {
		if (started) {
			int i = getObstacleIndex (id);
			if (i >= 0) {
				GameObject obst = obstacles [i];
				Debug.DrawLine (obst.transform.position, racer.transform.position, Color.red, 1);
				Debug.DrawRay (obst.transform.position, Vector3.right, Color.green, 1);
				if (isCollided (obst)) {
					AudioClip clip = null;
					if (obst.tag == "BONUS") {
						lifeCount = Mathf.Min (lifeCount + 1, lifeCountMax);
						clip = bonusAudio;
					} else {
						lifeCount--;
						clip = crashAudio;
						SendMessage(onFailMessage);
					}
					playAudio (clip);
					interFace.SetProgressCircle (lifeCount);
					Debug.Log ("crash: life=" + lifeCount);
					if (lifeCount > 0) {
						lifeProgress.SetCount (lifeCount);
					} else {
						// The fail is delayed by the crash clip's length so the sound can play
						// out; clearing started stops the timer and any later reports.
						StartCoroutine (GameFail (crashAudio.length));
						started = false;
						stopObstacles ();
						SendMessage (onFinishMessage);
					}
					iTween.Stop (obst, true);
					ObjBase.Delete (obst);
				}
				obstacles.RemoveAt (i);
			}
		}
	}

	private IEnumerator GameFail(float delay) {
		yield return new WaitForSeconds (delay);
		GameFail ();
	}

	bool isCollided(GameObject obj) {
		if (Camera.main != null && obj != null) {
			SphereCollider c = racer.GetComponent<SphereCollider>();
			// The racer's sphere centre is projected to the screen and back into a camera ray, so
			// the sphere cast follows the line of sight through the racer.
			Vector3 racerpoint = racer.transform.position + c.center;
			Vector3 v = Camera.main.WorldToScreenPoint(racerpoint);
			Ray ray = Camera.main.ScreenPointToRay(v);
			
			// The racer's own collider is off during the cast so the cast cannot hit the racer
			// itself.
			c.enabled = false;
			RaycastHit hit;
			Physics.SphereCast(ray, c.radius, out hit);
			c.enabled = true;
			// A hit counts only when the first collider struck belongs to this exact item.
			if (hit.collider != null && hit.collider.gameObject.GetInstanceID () == obj.GetInstanceID ()) {
				return true;
			}
		}
		return false;
	}

	private float calcNextBonusTime ()
	{
		// With bonusPeriod 5, the next bonus check falls 4.5 to 5.5 seconds later.
		return Time.time + UnityEngine.Random.Range (0.9f, 1.1f) * bonusPeriod;
	}

	protected override void Update_This() {
		if (started) {
			float t = Time.time - startTime;
			timeProgress.SetCount (Mathf.RoundToInt (t));
			if (t >= raceTime) {
				started = false;
				// The mistakes value is the number of lives lost.
				GameWin (currStars(), "mistakes", lifeCountMax - lifeCount);
				stopObstacles ();
				SendMessage (onFinishMessage);
			}

			// lastObstTime starts at -1, so the first obstacle spawns on the first running frame;
			// bonuses are only considered on frames without an obstacle spawn.
			if (Time.time - lastObstTime > obstaclePeriod) {
				generateObstacle ();
				lastObstTime = Time.time;
			} else {
				if (Time.time >= nextBonusTime) {
					// The bonus timer resets even when no bonus spawns because the player holds
					// too many stars.
					if (currStars () <= minStarsForBonus) {
						generateBonus ();
					}
					nextBonusTime = calcNextBonusTime ();
				}
			}
		}
	}
}
