/*
 * Runs a honey-harvest minigame in which the character stays put while a mountain of honey cells
 * slides vertically, and the player moves between cells and harvests their child pieces. The up,
 * down and harvest buttons, and the keyboard overrides, act only while the character is idle, and
 * each action puts it into a busy mode until an animation or tween calls back into onIdle. A
 * self-rescheduling coroutine chain launches one bee at a time toward the character, with shorter
 * delays and faster flights as more honey is taken. Update_This turns bee proximity into hits:
 * enough hits ends in failure, and taking every piece ends in a win.
 */
using UnityEngine;

public class GameHarvestHoney : Game
{
	/// <summary>
	/// IDLE is the only mode that accepts input; the other modes last until a delayed or tween
	/// callback calls onIdle.
	/// </summary>
	enum PersMode {
		IDLE,
		HARVEST,
		GO,
		UNDERATTACK
	};
	public string persName = "PERS";
	public string mountainName = "MOUNTAIN";

	public AnimationClip clipPersIdle;
	public AnimationClip clipPersGoUp;
	public AnimationClip clipPersHarvest;
	public AnimationClip clipPersUnderAttack;
	public string honeyContainer = "HONEY";
	public AudioClip onGoAudio;
	public AudioClip onHarvestAudio;
	public AudioClip onUnderAttackAudio;
	public string beesContainer = "BEES";
	public AudioClip beeAttackAudio;
	/// <summary>
	/// The attack time and delay pairs are the ends of a linear ramp driven by harvest progress
	/// count/maxCount; the Max values apply at the start and the Min values when all honey is
	/// taken.
	/// </summary>
	public float beeAttackTimeMax = 3;
	public float beeAttackTimeMin = 2;
	public float beeAttackDelayMax = 3;
	public float beeAttackDelayMin = 1;
	public int maxFailCount = 5;
	public float minAttackDist = 100;

	Animation pers;

	PersMode persMode;
	GameObject buttonUp;
	GameObject buttonDown;
	GameObject buttonHarvest;

	GameObject mountain;
	Vector3 mountainBasePos;
	/// <summary>
	/// Cells are sorted by index, so index 0 is the reference cell the mountain offset is measured
	/// from.
	/// </summary>
	GameObject[] honeyCells;
	int currCellIndex;
	GameObject[] bees;
	Randomizer rndBees;
	int maxCount;
	int count;
	int failCount;

	/// <summary>
	/// Stays -1 until the first bee launches, which keeps Update_This from indexing bees before any
	/// attack.
	/// </summary>
	int currBeeIndex = -1;
	/// <summary>
	/// Time of the last hit; a negative value means no hit yet, so the cooldown check passes at
	/// once.
	/// </summary>
	float lastAttackTime = -1;

	ProgressBar progress;
	ProgressBar progressFail;

	/// <summary>
	/// Maps mistakes to stars: 0 gives 3, 1 gives 2, 2 up to maxFailCount-1 gives 1, and
	/// maxFailCount or more gives 0.
	/// </summary>
	protected override int currStars(){
		if (failCount == 0) {
			return 3;
		} else if (failCount == 1){
			return 2;
		} else if (failCount < maxFailCount) {
			return 1;
		} else {
			return 0;
		}
	}
		
	protected override void Init(){
		mountain = findWithNameDeep (mountainName);
		mountainBasePos = mountain.transform.position;
		honeyCells = PUBLIC.SortByIndex (GetChilds (gameObject, honeyContainer));
		foreach (GameObject go in honeyCells) {
			// The total of honey pieces across all cells is the win target and the progress bar
			// range.
			maxCount += go.transform.childCount;
		}
		bees = GetChilds (gameObject, beesContainer);
		rndBees = new Randomizer (bees.Length);

		progress = findWithNameDeep ("PROGRESS").GetComponent<ProgressBar> ();
		progress.Init (maxCount);

		Debug.Log ("maxCount="+maxCount);

		GameObject persGo = findWithNameDeep (persName);
		pers = persGo.GetComponent<Animation> ();
		if(pers == null) pers = persGo.AddComponent<Animation> ();
		SetAnimation (pers, clipPersIdle);

		buttonUp = findWithNameDeep ("button-up");
		buttonDown = findWithNameDeep ("button-down");
		buttonHarvest = findWithNameDeep ("button-take");
		Menu.AttachTouchAction (buttonUp, onUp);
		Menu.AttachTouchAction (buttonDown, onDown);
		Menu.AttachTouchAction (buttonHarvest, onHarvest);

		progressFail = findWithNameDeep ("PROGRESS-FAIL").GetComponent<ProgressBar> ();
		progressFail.Init (maxFailCount, maxFailCount);

		interFace.InitStars (maxFailCount); interFace.SetProgressCircle (maxFailCount, maxFailCount);
	}
		
	protected override void StartGame(){
		base.StartGame ();
		// Starts the bee chain; each launch schedules the next, so this single call drives every
		// attack.
		StartCoroutine (startBees (getBeesDelay ()));
	}
		
	/// <summary>
	/// Interpolates from beeAttackDelayMax down to beeAttackDelayMin as honey is taken, e.g. max 3,
	/// min 1, count 5 of 10 gives 3 - 2*5/10 = 2 seconds.
	/// </summary>
	float getBeesDelay() {
		return beeAttackDelayMax - (beeAttackDelayMax - beeAttackDelayMin) * count / maxCount;
	}

	System.Collections.IEnumerator startBees(float delay){
		yield return new WaitForSeconds (delay);
		startBees ();
	}

	/// <summary>
	/// Returns the bee whose vertical position is closest to the character, so attacks come from
	/// the character's current height.
	/// </summary>
	int getRndBeesIndex() {
		System.Collections.Generic.List<GameObject> l = new System.Collections.Generic.List<GameObject>();
		foreach (GameObject go in bees) {
			if (go.transform.position.y >= -384) {
				if (go.transform.position.y <= 384) {
					l.Add (go);
				}
			}
		}
		int ii = 0;
		float d1 = float.MaxValue;
		for (int i = 0; i < bees.Length; i++) {
			float d2 = Mathf.Abs (pers.transform.position.y - bees [i].transform.position.y);
			if (d2 < d1) {
				d1 = d2;
				ii = i;
			}
		}
		return ii;
	}

	void startBees() {
		// The chain ends here once the game stops or finishes, because no further coroutine is
		// scheduled.
		if (started && !finished) {
			currBeeIndex = getRndBeesIndex ();
			GameObject go = bees[currBeeIndex];
			Debug.Log ("start bees: "+go.name);
			float dx = pers.transform.position.x - go.transform.position.x;
			ObjectJump2D j = go.GetComponent<ObjectJump2D> ();
			if (j == null) {
				j = go.AddComponent<ObjectJump2D> ();
			}
			j.jumpTime = beeAttackTimeMax - (beeAttackTimeMax - beeAttackTimeMin) * count / maxCount;
			// The jump is purely horizontal, covering the x distance to the character.
			j.jumpVector = dx * Vector3.right;
			j.StartJump ();
			Animation a = go.GetComponent<Animation> ();
			if (a != null) {
				AnimationState s = a [a.clip.name];
				// Scales the bee's clip so one play spans the flight, e.g. a 1 s clip with a 2.5 s
				// jump plays at speed 0.4.
				s.speed = s.length / j.jumpTime;
				a.Play ();
			}
			float d = getBeesDelay ();
			// The next bee waits for this flight plus the current delay, so attacks never overlap.
			StartCoroutine (startBees(d + j.jumpTime));
		}
	}

	void onDN(int dn){
		if (persMode == PersMode.IDLE) {
			// Moves only within 0..honeyCells.Length-1; onUp passes -1 and onDown passes +1.
			if (dn < 0 && currCellIndex > 0 || dn > 0 && currCellIndex < honeyCells.Length - 1) {
				persMode = PersMode.GO;
				currCellIndex += dn;
				float yf = honeyCells [0].transform.localPosition.y;
				float yt = honeyCells [currCellIndex].transform.localPosition.y;
				float dy = yt - yf;
				// Moving the mountain by the selected cell's offset from cell 0, in the opposite
				// direction, brings that cell level with the character.
				Vector3 pos = mountainBasePos + Vector3.down*dy;
				// iTween sends onIdle to this object when the move ends, which returns the mode
				// from GO to IDLE.
				iTween.MoveTo (mountain, iTween.Hash ("position", pos, "time", clipPersGoUp.length, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onIdle"));
				playAudio (onGoAudio);
				PlayAnimation (pers, clipPersGoUp);
				if (dy > 0) {
					// A positive offset reuses the go-up clip in reverse to show moving the other
					// way.
					SetAnimationSpeed (pers, -1);
				}
			}
		}
	}

	System.Collections.IEnumerator onIdleDelay(float delay) {
		yield return new WaitForSeconds (delay);
		onIdle ();
	}

	void onIdle() {
		persMode = PersMode.IDLE;
		PlayAnimation (pers, clipPersIdle);
	}

	void onUp() {
		onDN (-1);
	}

	void onDown() {
		onDN (+1);
	}

	void onHarvest() {
		if (persMode == PersMode.IDLE) {
			if (honeyCells [currCellIndex].transform.childCount > 0) {
				persMode = PersMode.HARVEST;
				PlayAnimation (pers, clipPersHarvest);
				playAudio (onHarvestAudio);
				// Honey is removed halfway through the harvest clip, and the mode returns to idle
				// when the clip ends.
				StartCoroutine (onHarvestComplete (clipPersHarvest.length / 2));
				StartCoroutine (onIdleDelay (clipPersHarvest.length));
			}
		}
	}

	System.Collections.IEnumerator onHarvestComplete(float delay){
		yield return new WaitForSeconds (delay);
		// Reads currCellIndex when the delay ends; input is locked in HARVEST mode, so it is still
		// the cell that was harvested.
		GameObject go = honeyCells [currCellIndex];
		int cc = go.transform.childCount;
		if (cc > 0) {
			// Removes the last child, so the pieces in a cell disappear from last to first.
			Delete (go.transform.GetChild(cc-1).gameObject);
			count++;
			progress.SetCount (count);
		}
		if (count >= maxCount) {
			GameWin (currStars(), "mistakes", failCount);
			// Clearing started stops the bee chain at its next step.
			started = false;
		}
	}

	void onUnderAttack(){
		lastAttackTime = Time.time;
		persMode = PersMode.UNDERATTACK;
		PlayAnimation (pers, clipPersUnderAttack);
		playAudio (onUnderAttackAudio);
		failCount++;
		progressFail.SetCount (maxFailCount - failCount);
		interFace.SetProgressCircle (maxFailCount - failCount);
		if (failCount >= maxFailCount) {
			// Setting started to false at once stops further bee launches while the failure waits
			// for the hit animation.
			started = false;
			StartCoroutine (GameFail (clipPersUnderAttack.length));
		} else {
			StartCoroutine (onIdleDelay (clipPersUnderAttack.length));
		}
	}

	System.Collections.IEnumerator GameFail(float delay){
		yield return new WaitForSeconds (delay);
		GameFail ();
	}

	protected override void onKeyboardUp(){
		onUp ();
	}

	protected override void onKeyboardDown(){
		onDown ();
	}
		
	protected override void Update_This(){
		if(currBeeIndex >= 0){
			if (persMode != PersMode.UNDERATTACK) {
				// After a hit, new hits are ignored for beeAttackTimeMin + beeAttackDelayMin
				// seconds (3 with the defaults).
				if (lastAttackTime < 0 || Time.time - lastAttackTime > (beeAttackTimeMin + beeAttackDelayMin)) {
					// Hit detection compares only x and y, ignoring depth.
					if (((Vector2)pers.transform.position - (Vector2)bees[currBeeIndex].transform.position).magnitude < minAttackDist) {
						onUnderAttack ();
					}
				}
			}
		}
	}
}
