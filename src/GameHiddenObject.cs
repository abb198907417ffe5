/*
 * Runs a find-the-items game over tappable children, where items tagged OBSTACLE cost a mistake
 * and all others count toward the goal. Each tapped item flies off, fades and loses its collider,
 * so it can be tapped only once. The win follows the last find's sound. Players with repeated
 * fails on the level get a pulsing hint on a remaining item after gold time passes without finds.
 */
using UnityEngine;
using System.Collections;

public class GameHiddenObject : Game
{
	public string itemsContainer = "ITEMS";
	public AudioClip[] onFoundAudios;
	public AudioClip onObstacleAudio;
	public string onFoundMessage;
	public int maxFailCount = 3;

	ProgressBar progress;
	ProgressBar progressFail;
	GameObject[] items;
	int count;
	int maxCount;
	int failCount;
	Randomizer rnd;

	float helpDelay = -1;
	float lastFoundTime = -1;
	bool helpOn = false;

	protected override void Init(){
		items = GetChilds (gameObject, itemsContainer);
		foreach (GameObject go in items) {
			TouchObject t = go.GetComponent<TouchObject> ();
			if (t == null) {
				t = go.AddComponent<TouchObject> ();
			}
			t.onTapActionExternId = onTapItem;
			if (go.GetComponent<Collider> () == null) {
				go.AddComponent<BoxCollider> ();
			}
			if (go.tag != "OBSTACLE") {
				// Only non-obstacle items count toward the win target.
				maxCount ++;
			}
		}
		progress = findWithNameDeep ("PROGRESS").GetComponent<ProgressBar> ();
		progress.Init (maxCount);

		GameObject goProg = findWithNameDeep ("PROGRESS-FAIL");
		if(goProg != null) {
			progressFail = goProg.GetComponent<ProgressBar> ();
			progressFail.Init (maxFailCount, maxFailCount);
		}
		rnd = new Randomizer (onFoundAudios.Length);
	}

	float getHelpDelay(){
		if (helpDelay < 0) {
			int rc = Mathf.Max (1, items.Length - count);
			// Computed once and cached; e.g. copper 60, silver 40 gives max(2, 17) = 17, and with
			// 10 items and 2 found that is 17/8 ≈ 2.1 s.
			helpDelay = Mathf.Max (2, currLevel.timeCooper - currLevel.timeSilver - 3);
			helpDelay = helpDelay / rc;
		}
		return helpDelay;
	}

	int getItemIndex(int id){
		for (int i = 0; i < items.Length; i++) {
			if (items [i].GetInstanceID () == id) {
				return i;
			}
		}
		return -1;
	}

	void onTapItem(int id){
		int i = getItemIndex (id);
		if (i >= 0) {
			AudioClip ac = null;
			Vector3 v = Vector3.up;
			if (items [i].tag == "OBSTACLE") {
				failCount ++;
				progressFail.SetCount (maxFailCount - failCount);
				ac = onObstacleAudio;
				v = Vector3.down;
				if (failCount >= maxFailCount) {
					GameFail ();
					started = false;
				}
			} else {
				count++;
				progress.SetCount (count);
				ac = onFoundAudios [rnd.GetRandom ()];
				SendMessage (onFoundMessage);
				lastFoundTime = Time.time;
				// A find clears the hint flag, so a new hint can appear after the delay.
				helpOn = false;
			}
			playAudio (ac);
			// Found items fly up and obstacles fly down by 300 units while fading over half a
			// second.
			iTween.MoveTo (items [i], items [i].transform.position+v*300, 0.5F);
			iTween.FadeTo (items [i], 0, 0.5F);
			// A disabled collider marks the item as handled and stops repeat taps.
			items[i].GetComponent<Collider>().enabled = false;
			if (count >= maxCount && !finished) {
				finished = true;
				// The win waits until the last sound finishes playing.
				StartCoroutine (onFinish (ac.length));
			}
		}
	}

	IEnumerator onFinish(float delay){
		yield return new WaitForSeconds (delay);
		GameWin ();
	}

	void checkHelp(){
		if (Time.time - startTime > currLevel.timeGold && !helpOn) {
			// lastFoundTime starts at -1, so the first hint appears as soon as gold time has
			// passed.
			if (Time.time > lastFoundTime + getHelpDelay ()) {
				helpOn = true;
				foreach (GameObject go in items) {
					if(go.GetComponent<Collider>().enabled && go.tag != "OBSTACLE"){
						ObjectScale t = go.AddComponent<ObjectScale> ();
						t.scaleTime = 0.5f;
						t.loop = true;
						t.startOnAwake = true;
						t.scaleTo = 1.4F;
						// Only the first remaining non-obstacle item gets the looping pulse.
						break;
					}
				}
			}
		}
	}

	protected override void Update_This(){
		// Hints are shown only after more than one consecutive fail on this level.
		if (ACCOUNT.GetFailsInRow (Game.currLevel.id) > 1) {
			checkHelp ();
		}
	}
}
