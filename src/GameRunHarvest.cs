/*
 * A lane-switching runner minigame: the walker holds its position along the run while a chain of
 * four segments scrolls past it, and the player steps it between the parallel lanes in `ways`.
 * Init measures the lane spacing, snaps the walker to a lane, hides the segment prototypes and
 * builds the first chain. StartGame then launches linear tweens whose completion callback recycles
 * the chain and restarts it at a speed scaled by progress. Each frame, objects found by tag are
 * tested against the walker. Hits change itemsCount or failCount, which drive the progress bars,
 * the stars and the end of the game. `walkerMoving` lets only one lane tween run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameRunHarvest : Game {

	public string itemsTag = "ITEM";
	public float itemRadius = 50;
	public string bonusTag = "BONUS";
	public int bonusValue = 1;
	public string obstaclesTag = "OBSTACLE";
	public float obstacleRadius = 50;

	public string walkerName = "WALKER";
	public float walkerScaleFar = 0.5f;

	public float walkerMoveTime = 0.5f;
	public float walkerSpeedRateMin = 1.0f;
	public float walkerSpeedRateMax = 2.0f;

	public string segsContainerName = "SEGMENTS";
	public Vector3 segsDist = new Vector3(1000, 0);
	public float segsSpeedMin = 100;
	public float segsSpeedMax = 500;

	public Vector3[] ways;
	public float runTime = -1;

	public int itemsCountMax = 20;
	public int failCountMax = 5;
	public float failAddTime = -1;


	public string onObstacleMessage;

	public AudioClip[] onItemAudios;
	public AudioClip[] onObstacleAudios;
	public AudioClip onBonusAudio;
	public AudioClip onItemMissAudio;
	public AudioClip onForwardAudio;
	public AudioClip onBackAudio;

	public bool countMissedItems = false;

	public string progressBarName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";


	ObjectAnimationPlayer walker;
	Vector3 walkerScaleBase = Vector3.one;
	Vector3 moveDir = Vector3.right;

	int currNWay;

	GameObject[] segs;
	GameObject[] segsProto;
	float waysDist;

	GameObject[] items;
	GameObject[] obstacles;
	GameObject[] bonuses;

	int itemsCount = 0;
	float failCount;

	Randomizer rndSegs;
	Randomizer rndItemAudios;
	Randomizer rndObstacleAudios;

	ProgressBar progressBar;
	ProgressBar progressFail;

	bool walkerMoving = false;

	float lastObstacleBumpTime = -1;
	float lastProgressTime = -1;

	float lastFailAddTime = -1;

	protected override int currStars ()
	{
		// Mistake-based stars apply only when the level has no positive copper time and a fail
		// limit is set; otherwise the base rating is used.
		if (Game.currLevel.timeCooper <= 0 && failCountMax > 0) {
			if (failCount <= getFailCount (3))
				return 3;
			if (failCount <= getFailCount (2))
				return 2;
			if (failCount <= getFailCount (1))
				return 1;
			return 0;
		}
		return base.currStars ();
	}

	/// <summary>
	/// Returns the highest failCount that still earns `stars`. With failCountMax 12 the limits are
	/// 3, 6 and 11 for three, two and one star; with 5 they are 0, 1 and 4. Any other `stars` value
	/// returns failCountMax.
	/// </summary>
	int getFailCount (int stars)
	{
		if (failCountMax >= 10) {
			if (stars == 3)
				return Mathf.FloorToInt ((float)failCountMax * 0.25f);
			if (stars == 2)
				return Mathf.FloorToInt ((float)failCountMax * 0.5f);
			if (stars == 1)
				return failCountMax - 1;
		} else {
			if (stars == 3)
				return 0;
			if (stars == 2)
				return 1;
			if (stars == 1)
				return failCountMax - 1;			
		}
		return failCountMax;
	}

	protected override void Init ()
	{
		// Narrows the speed range toward the minimum. With min 100, max 500 and simpleRate(3)
		// equal to 1, max becomes 300.
		segsSpeedMax = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * (1-0.5f * simpleRate (3));

		if (failCountMax > 0) {
			failCountMax += Mathf.FloorToInt (simpleRateStars ());
		}
		// waysDist ends as the smallest 2D gap between consecutive lanes, and i == 0 reads
		// ways[1], so at least two lanes are required. moveDir ends as the axis of the last lane
		// with a nonzero coordinate, with y winning over x.
		for (int i = 0; i < ways.Length; i++) {
			if (i == 0) {
				waysDist = ((Vector2)(ways [1] - ways [0])).magnitude;
			} else {
				waysDist = Mathf.Min (waysDist, ((Vector2)(ways [i] - ways [i - 1])).magnitude);
			}
			if (ways [i].x != 0)
				moveDir = Vector3.right;
			if (ways [i].y != 0)
				moveDir = Vector3.up;
		}
	
		walker = this.findWithNameDeep (walkerName).GetComponent<ObjectAnimationPlayer> ();
		walkerScaleBase = walker.transform.localScale;
		// The lane is chosen from the walker's editor position, then the walker is snapped onto
		// it.
		currNWay = getNearestNWay ();
		setWalker (currNWay);


		segsProto = ObjBase.GetChilds (gameObject, segsContainerName);
		// Prototypes are deactivated so FindGameObjectsWithTag, which returns only active objects,
		// never picks up their tagged children.
		foreach (GameObject seg in segsProto) {
			seg.SetActive (false);
		}
		rndSegs = new Randomizer (segsProto.Length);
		rndItemAudios = new Randomizer (onItemAudios.Length);
		rndObstacleAudios = new Randomizer (onObstacleAudios.Length);

		refreshSegs ();

		initProgress ();

		Menu.AttachTouchAction (gameObject, "button-up", onUp);
		Menu.AttachTouchAction (gameObject, "button-down", onDown);
	}

	void initProgress ()
	{
		progressBar = this.findWithNameDeep (progressBarName).GetComponent<ProgressBar> ();
		 
		progressBar.Init (Mathf.FloorToInt (getPrograssMax ()), 0);
		if (Game.currLevel.timeCooper <= 0 && failCountMax > 0) {
			// Thresholds are passed as mistake counts. The two- and three-star values are offset
			// by one from getFailCount, and the circle starts full.
			interFace.InitStars (getFailCount (1), getFailCount (2) + 1, getFailCount (3) + 1);
			interFace.SetProgressCircle (failCountMax, failCountMax);
		} else
			interFace.InitStars (Game.currLevel.timeCooper, Game.currLevel.timeSilver, Game.currLevel.timeGold);

		if (failCountMax > 0) {
			progressFail = this.findWithNameDeep (progressFailName).GetComponent<ProgressBar> ();
			progressFail.Init (failCountMax, failCountMax);
		}
	}

	/// <summary>
	/// Three modes in priority order: timed run, item target, or elapsed time capped at the copper
	/// time. getPrograssMax uses the same order, so their ratio stays within 0 to 1.
	/// </summary>
	float getProgress ()
	{
		if (runTime > 0)
			return Mathf.Min (runTime, Time.time - startTime);

		if (itemsCountMax > 0)
			return Mathf.Min (itemsCountMax, itemsCount);

		return Mathf.Min (Game.currLevel.timeCooper, Time.time - startTime);
	}

	float getPrograssMax ()
	{
		if (runTime > 0)
			return runTime;
		if (itemsCountMax > 0)
			return itemsCountMax;
		return Game.currLevel.timeCooper;
	}


	protected override void StartGame ()
	{
		base.StartGame ();

		walker.Play (0);
		lastFailAddTime = Time.time;
		startSegs ();

	}

	/// <summary>
	/// With the default segsDist, slots 0 to 3 sit at x = -1000, 0, 1000 and 2000.
	/// </summary>
	Vector3 getSegPos (int i)
	{
		return segsDist * (i - 1);
	}


	void refreshSegs ()
	{
		// The first build makes four clones. Slots 0 and 1 always use prototype 0; later slots are
		// random.
		if (segs == null) {
			segs = new GameObject[4];
			for (int i = 0; i < segs.Length; i++) {
				int rnd = 0;
				if (i > 1)
					rnd = rndSegs.GetRandom ();
				segs [i] = (GameObject)Instantiate (segsProto [rnd], this.transform.position, segsProto [0].transform.rotation);
				segs [i].SetActive (true);
				segs [i].transform.parent = segsProto [0].transform.parent;

				segs [i].transform.localPosition = getSegPos (i);
			}
		} else {
			// The tween is stopped before its target is deleted. The remaining segments then shift
			// down one slot and a new random segment fills the last slot.
			iTween.Stop (segs [0]);
			ObjBase.Delete (segs [0]);

			for (int i = 0; i < segs.Length - 1; i++) {
				segs [i] = segs [i + 1];
			}
			int ind = segs.Length - 1;
			segs [ind] = (GameObject)Instantiate (segsProto [rndSegs.GetRandom ()], this.transform.position, segsProto [0].transform.rotation);
			segs [ind].SetActive (true);
			segs [ind].transform.parent = segs [0].transform.parent;
			segs [ind].transform.localPosition = getSegPos (segs.Length - 1);
		}

		// Lists are re-queried because the new clone brings new tagged objects. Collected or
		// missed items were untagged and are not found again.
		items = GameObject.FindGameObjectsWithTag (itemsTag);
		obstacles = GameObject.FindGameObjectsWithTag (obstaclesTag);
		bonuses = GameObject.FindGameObjectsWithTag (bonusTag);
	}

	void startSegs ()
	{
		// Speed rises with progress. At min 100, max 500 and half progress, speed is 300, so
		// moving one spacing of 1000 takes about 3.33 s. Walker animation speed scales by the same
		// ratio.
		float rateP = getProgress () / getPrograssMax ();
		float sSpeed = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * rateP;
		startSegs (segsDist.magnitude / sSpeed);

		walker.SetAnimationSpeed (walkerSpeedRateMin + (walkerSpeedRateMax-walkerSpeedRateMin)*rateP);
	}

	/// <summary>
	/// Every segment moves one slot back over the same time and with linear easing, so all tweens
	/// finish together. Only the last segment carries the updateSegs callback, so the chain is
	/// recycled once per step.
	/// </summary>
	void startSegs (float time)
	{
		for (int i = 0; i < segs.Length; i++) {
			Vector3 pos = getSegPos (i - 1);
			if (i == segs.Length - 1) {
				iTween.MoveTo (segs [i], iTween.Hash (  "position", pos, "time", time, "islocal", true, "easetype", "linear",
														"oncompletetarget", gameObject, "oncomplete", "updateSegs" ));
			} else {
				iTween.MoveTo (segs [i], iTween.Hash (  "position", pos, "time", time, "islocal", true, "easetype", "linear",
														"oncompletetarget", gameObject));;
			}
		}
	}

	void updateSegs ()
	{
		// This guard stops recycling after the game ends or after gameWinDelay clears `started`.
		if (started && !finished) {
			refreshSegs ();
			startSegs ();
		}
	}


	int getNearestNWay ()
	{
		return getNearestNWay (walker.transform.localPosition);
	}

	/// <summary>
	/// Compares only the moveDir coordinate. On a tie the lower lane index is kept.
	/// </summary>
	int getNearestNWay (Vector3 walkerPos)
	{
		float x = walkerPos.x;
		float y = walkerPos.y;
		int ret = 0;
		if (moveDir.y != 0) {			
			float min = Mathf.Abs (y - ways [0].y);
			for (int i = 1; i < ways.Length; i++) {
				if (Mathf.Abs (y - ways [i].y) < min) {
					min = Mathf.Abs (y - ways [i].y);
					ret = i;
				}
			}
		} else if (moveDir.x != 0) {
			float min = Mathf.Abs (x - ways [0].x);
			for (int i = 1; i < ways.Length; i++) {
				if (Mathf.Abs (x - ways [i].x) < min) {
					min = Mathf.Abs (x - ways [i].x);
					ret = i;
				}
			}
		}
		return ret;
	}

	void setWalker ()
	{
		setWalker (-1);
	}

	Vector3 getWalkerScale (int nWay)
	{
		if (walkerScaleFar == 1)
			return walkerScaleBase;
		// Scale shrinks linearly with lane index. With walkerScaleFar 0.5 and four lanes, lane 2
		// gives 1 - 0.5*2/4 = 0.75; the top lane (3) gives 0.625, never reaching 0.5.
		float sc = 1 - (1 - walkerScaleFar) * nWay / ways.Length;
		Vector3 ret = walkerScaleBase * sc;
		return ret;
	}

	void setWalker (int nWay)
	{
		// An out-of-range index falls back to the lane nearest the walker's world position.
		if (nWay < 0 || nWay >= ways.Length)
			nWay = getNearestNWay (walker.transform.position);

		Vector3 newPos = ways [nWay];
		// Only the lane axis is taken from `ways`; the other coordinate keeps the walker's current
		// value.
		if (moveDir.x == 0)
			newPos.x = walker.transform.localPosition.x;
		if (moveDir.y == 0)
			newPos.y = walker.transform.localPosition.y;
		
		walker.transform.localPosition = newPos;

		walker.transform.localScale = getWalkerScale (nWay);
	}

	void moveWalker (int nWay)
	{
		if (nWay >= 0 && nWay < ways.Length) {
			// Cleared by moveWalkerComplete through the tween callback, which unblocks onUp and
			// onDown.
			walkerMoving = true;
			Vector3 newPos = ways [nWay];
			if (moveDir.x == 0)
				newPos.x = walker.transform.localPosition.x;
			if (moveDir.y == 0)
				newPos.y = walker.transform.localPosition.y;

			iTween.MoveTo (walker.gameObject, iTween.Hash (	"position", newPos, "time", walkerMoveTime, "islocal", true, "easetype", "linear",
															"oncompletetarget", gameObject, "oncomplete", "moveWalkerComplete"));	

			iTween.ScaleTo (walker.gameObject, iTween.Hash (	"scale", getWalkerScale (nWay), "time", walkerMoveTime, "easetype", "linear"));
		}

	}

	void moveWalkerComplete ()
	{
		walkerMoving = false;
	}

	void onUp ()
	{
		if (!walkerMoving) {
			int prevNWay = currNWay;

			// Clamping at the top lane means no move and no sound at the edge.
			currNWay = Mathf.Min (currNWay + 1, ways.Length - 1);
			if (prevNWay != currNWay) {
				moveWalker (currNWay);
				playAudio (onForwardAudio);
			}
		}
	}

	void onDown ()
	{
		if (!walkerMoving) {
			int prevNWay = currNWay;

			currNWay = Mathf.Max (0, currNWay - 1);
			if (prevNWay != currNWay) {
				moveWalker (currNWay);	
				playAudio (onBackAudio);
			}
		}
	}

	int getFailCount ()
	{
		return Mathf.RoundToInt (failCount);
	}

	void gameOver ()
	{
		walker.Stop ();
		foreach (GameObject seg in segs) {
			iTween.Stop (seg);
		}
		int stars = currStars ();
		Debug.Log (stars);
		// Even with stars, reaching the fail limit counts as a fail. In mistake mode the win
		// reports the rounded mistake count.
		if (stars > 0 && (failCountMax <= 0 || failCount < failCountMax)) {
			if (Game.currLevel.timeCooper <= 0)
				GameWin (stars, "mistakes", getFailCount ());
			else
				GameWin ();
		} else {
			GameFail ();
		}
	}

	void onObstacleCollide (GameObject obj)
	{
		// Obstacles count only while animation 0 plays. Animation 1 started here is replaced by
		// animation 0 in Update_This once it finishes, so no bumps register meanwhile. At most one
		// mistake is counted per second.
		if (!finished && walker.GetPlayingIndex () == 0) {
			iTween.FadeTo (obj, iTween.Hash ("alpha", 0, "time", 0.5f, "easetype", "linear"));
			if (Time.time - lastObstacleBumpTime > 1) {
				addFailCount (onObstacleAudios [rndObstacleAudios.GetRandom ()]);
				lastObstacleBumpTime = Time.time;
			}
			SendMessage (onObstacleMessage);
			walker.Play (1);
		}
	}

	void onBonusCollide (GameObject obj)
	{
		if (!finished) {
			iTween.MoveTo (obj, iTween.Hash ("position", obj.transform.position + Vector3.up * 300, "time", 0.5f, "easetype", "linear"));
			iTween.FadeTo (obj, iTween.Hash ("alpha", 0, "time", 0.5f, "easetype", "linear"));
	 
			// A negative delta removes mistakes, and addFailCount clamps the result at zero.
			addFailCount (onBonusAudio, -bonusValue);
		}
	}


	void onItemCollide (GameObject obj)
	{
		if (!finished && started) {
			itemsCount++;
			if (items != null) {
				for (int i = 0; i < items.Length; i++) {
					if (items [i] != null && items [i].GetInstanceID () == obj.GetInstanceID ()) {
						// Reparenting detaches the item from its scrolling segment so the fly-up
						// tween is not carried along with it.
						items [i].transform.parent = transform;
						items [i] = null;
					}
				}
			}
			iTween.MoveTo (obj, iTween.Hash (  "position", obj.transform.position + Vector3.up * 300, "time", 0.5f,
												"easetype", "linear"
												));
			iTween.FadeTo (obj, iTween.Hash ("alpha", 0, "time", 0.5f, "easetype", "linear"));
					
			progressBar.SetCount (getProgress ());
	 
			playAudio (onItemAudios [rndItemAudios.GetRandom ()]);
			// Untagging keeps the next refreshSegs query from listing the item again.
			obj.tag = "Untagged";
		}
	}

	void onItemMissed (GameObject obj)
	{
		if (started && !finished) {
			Debug.Log (obj.name + " missed id=" + obj.GetInstanceID ());
			iTween.FadeTo (obj, 0, 0.5f);
			addFailCount (onItemMissAudio);
			obj.tag = "Untagged";
		}
	}

	bool collideObjs (GameObject[] items, Action<GameObject> onCollide)
	{
		Vector3 playerPos = walker.transform.position;
		if (items != null) {
			for (int i = 0; i < items.Length; i++) {
				if (items [i] != null) {
					Vector3 diff = items [i].transform.position;	
					
					// An object counts only if its y is within half a lane gap of the walker's and
					// its 2D distance is under itemRadius. The method returns after the first hit,
					// so each call handles at most one object.
					if (Mathf.Abs (diff.y - playerPos.y) < (waysDist / 2)) {
						if (((Vector2)(diff - playerPos)).magnitude < itemRadius) {
							onCollide (items [i]);
							items [i] = null;
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	bool missObjs (GameObject[] items, Action<GameObject> onMiss)
	{
		Vector3 playerPos = walker.transform.position;
		Vector3 backVect = -segsDist.normalized;
		if (items != null) {
			for (int i = 0; i < items.Length; i++) {
				if (items [i] != null) {
					Vector3 diff = items [i].transform.position;

					Vector3 vect = diff - playerPos;
					Vector3 vectX = new Vector3 (vect.x, 0, 0).normalized;
					// The object must lie on the side segments move toward and be more than two
					// radii away. With segsDist (1000,0) and radius 50, an item 120 units left of
					// the walker is missed.
					if (vectX.x == backVect.x && Mathf.Abs (vect.x) > itemRadius * 2) {						
						onMiss (items [i]);
						items [i] = null;
						return true;
					}
				}
			}
		 
		}
		return false;
	}

	void addFailCount (AudioClip onFailAudio)
	{
		addFailCount (onFailAudio, 1);
	}

	void addFailCount (AudioClip onFailAudio, int dcount)
	{
		if (failCountMax > 0) {
			// failCount stays within 0 and failCountMax. Nothing happens when failCountMax is 0 or
			// less.
			failCount = Mathf.Max (0, Mathf.Min (failCountMax, failCount + dcount));
			if (progressFail != null) {
				progressFail.SetCount (failCountMax - failCount);
			}
			interFace.SetStars (currStars ());
			interFace.SetProgressCircle (Mathf.RoundToInt (failCountMax - failCount));

			// Reaching the limit ends the game at once without the fail sound.
			if (failCount >= failCountMax) {
				gameOver ();
			} else {
				playAudio (onFailAudio);
			}	 

			// Any change restarts the timer used by the periodic failAddTime penalty.
			lastFailAddTime = Time.time;
		}
	}

	protected override void onKeyboardRight ()
	{
		onUp ();
	}

	protected override void onKeyboardLeft ()
	{
		onDown ();
	}

	protected override void onKeyboardUp ()
	{
		onUp ();
	}

	protected override void onKeyboardDown ()
	{
		onDown ();
	}

 


	/// <summary>
	/// Waits, then calls gameOver, which still decides between win and fail.
	/// </summary>
	IEnumerator GameWin (float delay)
	{
		yield return new WaitForSeconds (delay);
		gameOver ();
	}

	void gameWinDelay ()
	{
		// Clearing `started` stops Update_This from scheduling this again each frame. The delay
		// lets a playing clip finish, with a minimum of 0.5 s.
		started = false;
		float delay = 0.5f;
		AudioSource aSource = GetComponent<AudioSource> ();
		if (aSource != null && aSource.clip != null) {
			if (aSource.isPlaying) {
				delay = Mathf.Max (0.5f, aSource.clip.length - aSource.time);
			}
		}

		StartCoroutine (GameWin (delay));
	}

	protected override void Update_This ()
	{
		if (started) {
			if (!finished) {
				// Adds one mistake every failAddTime seconds without a change, when that interval
				// is positive.
				if (failAddTime > 0 && Time.time - lastFailAddTime >= failAddTime)
					addFailCount (onObstacleAudios [rndObstacleAudios.GetRandom ()]);
				// Items take priority. Bonuses are checked only if no item was hit this frame, and
				// obstacles and misses only if no bonus was hit either.
				if (!collideObjs (items, onItemCollide))
					if (!collideObjs (bonuses, onBonusCollide)) {
						collideObjs (obstacles, onObstacleCollide);
						if (countMissedItems)
							missObjs (items, onItemMissed);
					}
			}
			if (walker.GetPlayingIndex () != 0 && !walker.IsPlaying ())
				walker.Play (0);

			if (runTime > 0) {
				// In timed mode the bar is updated only when the whole-second value changes.
				float progress = Mathf.Floor (getProgress ());
				if (progress != lastProgressTime) {
					lastProgressTime = progress;
					progressBar.SetCount (progress);
				}
			}
			if (getProgress () >= getPrograssMax ()) {
				gameWinDelay ();
			}
		}
	}

}
