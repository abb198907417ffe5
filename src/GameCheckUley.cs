/*
 * Runs a round-based game in which the player moves left and right along a row of tagged items and
 * climbs to open the item in front of them. Opening fails and costs a life if a patrolling bee
 * sits on that item. StartRound builds the row from a segment instance, shuffles and sorts it left
 * to right, and spawns bees. Later rounds slide a fresh segment down over the old one, and GoRound
 * swaps them when the slide ends. A climb sets the addCount or addFail flag halfway through the
 * climb clip, and Update_This consumes those flags to update progress, sounds and stars and to
 * move to the next round, a win or a fail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCheckUley : Game {

	/// <summary>
	/// Pairs a tagged item object with whether it is shown open; items is rebuilt from these each
	/// round.
	/// </summary>
	class ItemCell {
		public GameObject cell;
		public bool open;
	}

	public AudioClip onCorrectAudio;
	public AudioClip onWrongAudio;

	public GameObject playerObj;
	public GameObject segProto;
	public GameObject beesProto;

	public float playerMoveTime = 0.3f;
	public float segHeight = 1000;

	public string itemTag = "ITEM";

	public float minItemScale = 0.75f;

	public float beeMoveTime = 1f;
	public float beeDelayMin = 1f;
	public float beeDelayMax = 3f;

	public int minBeesCount = 1;
	public int maxBeesCount = 3;

	public int maxRoundCount = 10;
	public int maxFailCount = 3;

	/// <summary>
	/// progress counts opened items over all rounds; progressFail counts the lives left.
	/// </summary>
	ProgressBar progress;
	ProgressBar progressFail;

	ObjectAnimationPlayer player;

	GameObject currSeg;
	GameObject nextSeg;

	List<ItemCell> items;
	/// <summary>
	/// Index into items of the cell the player stands under; items is sorted by x, so neighbours in
	/// the list are neighbours on screen.
	/// </summary>
	int currItemIndex;

	/// <summary>
	/// Set while the player moves or climbs; the input handlers ignore presses while it is true.
	/// </summary>
	bool playerBusy = false;

	List<ObjectPatrol> bees;

	int roundCount = 0;
	int beesCount = 0;

	int failCount = 0;

	/// <summary>
	/// One-shot flags set by checkUley and cleared by Update_This after they are scored.
	/// </summary>
	int addCount;
	int addFail;


	/// <summary>
	/// Maps mistakes to stars: no fails gives 3, one gives 2, fewer than maxFailCount gives 1, and
	/// otherwise 0. With maxFailCount 3, two fails give 1 star.
	/// </summary>
	protected override int currStars() {

		if(failCount == 0) return 3;
		if(failCount == 1) return 2;
		if(failCount < maxFailCount) return 1;
		return 0;
	}

	protected override void Init() {

		// StartRound must run first because the bar total below uses items.Count from the first
		// segment; e.g. 10 rounds of 5 items gives a bar of 50.
		StartRound();

		progress = this.findWithNameDeep("PROGRESS").GetComponent<ProgressBar>() as ProgressBar;
		progress.Init(maxRoundCount * items.Count, 0);

		progressFail = this.findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>() as ProgressBar;
		// The fail bar starts full and is counted down as lives are lost.
		progressFail.Init(maxFailCount, maxFailCount);

		interFace.SetProgressCircle (maxFailCount, maxFailCount);
		interFace.InitStars (maxFailCount, 2, 1);
	}

	void playerGoToIndex(int index) {

		// Only x follows the item; y and z stay the player's own.
		currItemIndex = index;
		Vector3 potition = player.transform.position;
		potition.x = items [index].cell.transform.position.x;

		playerGoToPosition (potition);
	}

	void playerGoToPosition(Vector3 pos) {


		// playerBusy stays set until the tween's oncomplete calls playerStop, which also returns
		// the player to animation 0.
		playerBusy = true;
		player.Play (1);
		iTween.MoveTo (player.gameObject, iTween.Hash (
			"position", pos,	
			"time", playerMoveTime,
			"easetype", "linear",
			"oncompletetarget", gameObject,
			"oncomplete", "playerStop"
		));

	}

	void playerStop() {

		playerBusy = false;
		player.Play (0);
	}

	protected override void StartGame() {
		base.StartGame();
		// player must be fetched before GoRound, which plays an animation on it; the start cell is
		// the middle one, e.g. index 2 of 5.
		player = playerObj.GetComponent<ObjectAnimationPlayer>();
		playerGoToIndex(items.Count/2);
		Menu.AttachTouchAction(gameObject, "button-left", onLeft);
		Menu.AttachTouchAction(gameObject, "button-right", onRight);

		Menu.AttachTouchAction(gameObject, "button-up", onClimb);

		GoRound();
	}

	/// <summary>
	/// Searches all descendants depth-first and returns matches in child order. It returns null
	/// instead of an empty list when nothing matches, so each recursive result is null-checked.
	/// </summary>
	List<GameObject> findChildsWithTag(GameObject objParent, string tag) {
		List<GameObject> items = new List<GameObject>();

		if(objParent.transform.childCount > 0) {
			for(int i=0; i<objParent.transform.childCount; i++) {
				GameObject obj = objParent.transform.GetChild(i).gameObject;
				if(obj.tag == tag) items.Add(obj);
				List<GameObject> childItems = findChildsWithTag(obj, tag);
				if(childItems != null) items.AddRange(childItems);
			}
		}
		if(items.Count > 0) return items;
		return null;
	}

	/// <summary>
	/// First swaps world positions between random pairs, so the layout changes while the list order
	/// stays. Then it exchange-sorts the list by x, so index 0 is the leftmost item, which onLeft
	/// and onRight rely on.
	/// </summary>
	List<GameObject> mixItems(List<GameObject> objs) {
		for(int i=0; i<objs.Count - 1; i++) {
			int n = Random.Range(i, objs.Count);
			if(i != n) {
				Vector3 v = objs[i].transform.position;
				objs[i].transform.position = objs[n].transform.position;
				objs[n].transform.position = v;
			}
		}

		for(int i=0; i<objs.Count - 1; i++) {
			for(int n=i+1; n<objs.Count; n++) {
				Vector3 v1 = objs[i].transform.position;
				Vector3 v2 = objs[n].transform.position;
				if(v1.x > v2.x) {
					GameObject o = objs[i];
					objs[i] = objs[n];
					objs[n] = o;
				}
			}
		}
		return objs;
	}

	/// <summary>
	/// Shows the child named open or closed under the cell and records the state; both children
	/// must exist because they are dereferenced without a check.
	/// </summary>
	void openItem(ItemCell item, bool open) {
		GameObject oOpen = ObjBase.findWithNameDeep(item.cell, "open");
		GameObject oClosed = ObjBase.findWithNameDeep(item.cell, "closed");
		oOpen.SetActive(open);
		oClosed.SetActive(!open);
		item.open = open;
	}

	void openItems(bool open) {
		for(int i=0; i<items.Count; i++) {
			openItem(items[i], open);
		}
	}

	void scaleItems() {
		foreach (ItemCell item in items) {
			Vector3 vs = item.cell.transform.localScale;
			// Each item shrinks by a random factor between minItemScale and 1, e.g. 0.75 to 1 with
			// the defaults.
			vs *= Random.Range(minItemScale, 1);
			item.cell.transform.localScale = vs;
		}
	}

	/// <summary>
	/// Grows linearly from minBeesCount to maxBeesCount as rounds pass and is rounded up. With
	/// defaults 1, 3 and 10, round 0 gives 1, round 4 gives ceil(1.8)=2 and round 9 gives
	/// ceil(2.8)=3.
	/// </summary>
	int calcBeesCount(int roundCount) {
		float k = Mathf.Min(1, (float)roundCount/(float)maxRoundCount);
		int res = Mathf.CeilToInt(
			minBeesCount + (maxBeesCount - minBeesCount) * k
		);
		return res;
	}

	void StartBees() {

		int beesCount = this.calcBeesCount(roundCount);

		// Bees of the previous round are destroyed before new ones patrol the new cells.
		if(bees != null && bees.Count > 0) {
			foreach(ObjectPatrol patrol in bees) {
				ObjBase.Delete(patrol.gameObject);
			}
			bees.Clear();
		}

		if(bees == null) bees = new List<ObjectPatrol>();

		// Every bee patrols the same cells in the sorted item order, so a bee's place index is
		// comparable to currItemIndex.
		GameObject[] places = new GameObject[items.Count];
		for(int i=0; i<places.Length; i++) {
			places[i] = items[i].cell;
		}

		for(int i=0; i<beesCount; i++) {
			GameObject newBees = (GameObject)Instantiate(beesProto);
			ObjectPatrol patrol = newBees.AddComponent<ObjectPatrol>();
			patrol.places = places;
			patrol.moveTime = this.beeMoveTime;
			patrol.delayTime = Random.Range(beeDelayMin, beeDelayMax);

			Vector3 vs = patrol.transform.localScale;
			// A random horizontal flip and a 0.9 to 1.1 size jitter vary the bees' look.
			if(Random.Range(-1f, 1f) > 0) vs.x *= -1;

			patrol.transform.parent = transform;
			patrol.transform.localScale = Random.Range(0.9f, 1.1f)*vs;
			bees.Add(patrol);
		}
	}
		
	/// <summary>
	/// Delayed round start, used after the success sound so that the next segment arrives once the
	/// clip ends.
	/// </summary>
	IEnumerator StartRound(float delay) {
		yield return new WaitForSeconds(delay);
		StartRound();
	}

	void StartRound() {
		List<GameObject> childItems = null;
		// In later rounds a new segment is placed segHeight above the current one, and both slide
		// down by segHeight over one second. GoRound runs when the old segment's slide finishes
		// and replaces it.
		if(currSeg != null) {
			nextSeg = Instantiate(segProto, currSeg.transform.position + segHeight*Vector3.up, currSeg.transform.rotation) as GameObject;
			nextSeg.transform.parent = transform;
			nextSeg.SetActive(true);
			childItems = this.findChildsWithTag(nextSeg, this.itemTag);

			player.Play(1);
			iTween.MoveTo(nextSeg, iTween.Hash(
				"position", nextSeg.transform.position + Vector3.down*segHeight,	
				"time", 1f,
				"easetype", "linear"
			));
			iTween.MoveTo(currSeg, iTween.Hash(
				"position", currSeg.transform.position + Vector3.down*segHeight,	
				"time", 1f,
				"easetype", "linear",
				"oncompletetarget", gameObject,
				"oncomplete", "GoRound"
			));

		} else {
			// In the first round the segment is copied from the prototype at its own spot, and the
			// prototype is hidden so that only the copy shows.
			currSeg = Instantiate(segProto, segProto.transform.position, segProto.transform.rotation) as GameObject;
			currSeg.transform.parent = transform;
			currSeg.SetActive(true);
			childItems = this.findChildsWithTag(currSeg, this.itemTag);
			segProto.SetActive(false);
		}
		// items is refilled from the new segment at once, while it is still sliding; player moves
		// use only x.
		childItems = mixItems(childItems);
		if(items != null) {
			items.Clear();
		} else {
			items = new List<ItemCell>();
		}
		for(int i=0; i<childItems.Count; i++) {
			items.Add(
				new ItemCell { 
					cell = childItems[i],
					open = false
				}
			);
		}
		scaleItems();
		openItems(false);
		// roundCount is raised after StartBees, so the bee count uses the number of rounds already
		// started before this one.
		StartBees();
		roundCount++;
	}

	void GoRound() {
		// nextSeg is set only after the first round, so the first call only resets the animation.
		if(nextSeg != null) {
			if(currSeg != null) ObjBase.Delete(currSeg);
			currSeg = nextSeg;
		}
		player.Play(0);

	}

	void onLeft() {
		if(playerBusy) return;
		if(currItemIndex > 0) playerGoToIndex(currItemIndex - 1);
	}
	void onRight() {
		if(playerBusy) return;
		if(currItemIndex < items.Count - 1) playerGoToIndex(currItemIndex + 1);
	}
	/// <summary>
	/// The check runs at half the climb clip's length, and the player is freed after the full
	/// length; e.g. a 1 s clip checks at 0.5 s.
	/// </summary>
	void onClimb() {
		if(playerBusy) return;
		player.Play(2);
		playerBusy = true;
		float delay = player.GetPlayingClip().length;
		StartCoroutine(onClimpComplete(delay));

		StartCoroutine(IECheckUley(currItemIndex, delay/2));


	}

	IEnumerator onClimpComplete(float delay) {
		
		yield return new WaitForSeconds(delay);
		playerStop();
		playerBusy = false;

	}

	IEnumerator IECheckUley(int index, float delay) {
		yield return new WaitForSeconds(delay);
		checkUley(index);
	}

	/// <summary>
	/// Any bee on the same place index marks a fail and keeps the item closed. Otherwise the item
	/// opens, and only an item that was closed counts, so climbing to an open one scores nothing.
	/// </summary>
	void checkUley(int index) {
		if(index < items.Count) {
			if(bees != null) {
				foreach(ObjectPatrol bee in bees) {
					int beeIndex = bee.GetCurrentPlaceIndex();
					if(beeIndex == index) addFail = 1;
				}
			}
			if(addFail <= 0) {
				if(!items[index].open) addCount = 1;
				openItem(items [index], true);
			}
		}
	}

	protected override void onKeyboardLeft() {
		onLeft();
	}

	protected override void onKeyboardRight() {
		onRight();
	}

	protected override void onKeyboardUp() {
		onClimb();
	}

	/// <summary>
	/// finished and started are set at once, before the final sound's wait.
	/// </summary>
	IEnumerator GameWin(float delay) {
		finished = true;
		started = false;
		yield return new WaitForSeconds(delay);
		this.GameWin(currStars (), "mistakes", failCount);
	}

	IEnumerator GameFail(float delay) {
		finished = true;
		started = false;
		yield return new WaitForSeconds(delay);
		GameFail();
	}

	int getOpenItemsCount() {
		int count = 0;
		foreach(ItemCell item in items) {
			if(item.open) count++;
		}
		return count;
	}

	/// <summary>
	/// Consumes the flags from checkUley once per frame. A fail lowers both life displays and picks
	/// the wrong sound, and then the sound plays. After the sound's length the game fails on
	/// reaching maxFailCount. Otherwise, if this success opened the last closed item, the game wins
	/// once roundCount reaches maxRoundCount, or else the next round starts.
	/// </summary>
	protected override void Update_This() {
		if(addCount > 0 || addFail > 0) {
			AudioClip ac = onCorrectAudio;

			if(addCount > 0) {
				progress.AddCount();
			}
			if(addFail > 0) {
				failCount+=addFail;
				progressFail.SetCount(maxFailCount - failCount);
				interFace.SetProgressCircle(maxFailCount - failCount);
				ac = onWrongAudio;
			}
			// Read before the flags are cleared; it lets only a new opening end a round.
			bool opened = addCount > 0;
			addFail = 0;
			addCount = 0;
			this.playAudio(ac);
			if(failCount >= maxFailCount) {
				StartCoroutine(GameFail(ac.length));
			} else {
				if(opened && this.getOpenItemsCount() >= items.Count) {
					if(roundCount >= maxRoundCount) {
						StartCoroutine(GameWin(ac.length));
					} else {
						StartCoroutine(StartRound(ac.length));
					}
				}
			}
		}
	}

}
