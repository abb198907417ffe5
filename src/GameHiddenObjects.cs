/*
 * Runs a collect-the-items game in which tapping an item sends the walker to it along a timed
 * linear path before the item is taken. Items are paired with progress dots by sorted index. A
 * taken item and its dot fade and their slots are set to null, so lookups skip them and the game
 * is won when no slots remain. Items carrying GameHiddenObjects_Item play their own take animation
 * on the walker; others fly to mid-screen instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameHiddenObjects : Game
{
	public string itemsContainerName = "ITEMS";
	public AnimationClip walkerIdleClip;
	public AnimationClip walkerGoClip;
	public AnimationClip walkerTakeDownClip;
	public AnimationClip walkerTakeUpClip;
	public AudioClip walkerGoAudio;
	public AudioClip[] takeAudio;

	GameObject[] items;
	GameObject[] dots;
	Animation walker;
	public string walkerName = "WALKER";
	public Vector2 walkerSpeed = new Vector2 (150, 100);
	Randomizer rndTake;

	protected override void Init(){
		// Dots are matched to items by index after both are sorted.
		dots = PUBLIC.SortByIndex (GetChilds (gameObject, "PROGRESS"));
		items = PUBLIC.SortByIndex (GetChilds (gameObject, itemsContainerName));
		if (takeAudio != null && takeAudio.Length > 0) {
			rndTake = new Randomizer (takeAudio.Length);
		}
		foreach (GameObject go in items) {
			if (go.GetComponent<Collider> () == null) {
				go.AddComponent<BoxCollider> ();
			}
			TouchObject t = go.GetComponent<TouchObject> ();
			if (t == null) {
				t = go.AddComponent<TouchObject> ();
			}
			t.onTapActionExternId = onTapItem;
		}
		GameObject go1 = findWithNameDeep (walkerName);
		if (go1 != null) {
			walker = go1.GetComponent<Animation> ();
			if (walker == null) {
				walker = go1.AddComponent<Animation> ();
			}
			PlayAnimation (walker, walkerIdleClip);
		}
	}

	protected override void StartGame(){
		base.StartGame ();
	}

	GameObject getItem(int id){
		foreach (GameObject go in items) {
			if (go != null && go.GetInstanceID () == id) {
				return go;
			}
		}
		return null;
	}

	int getItemIndex(int id){
		for (int i = 0; i < items.Length; i++) {
			if (items [i] != null && items [i].GetInstanceID () == id) {
				return i;
			}
		}
		return -1;
	}

	int getItemsCount(){
		int n = 0; 
		foreach (GameObject go in items) {
			if (go != null) {
				n++;
			}
		}
		return n;
	}


	void flipWalker(Vector3 posTo) {
		if (posTo.x < walker.transform.position.x) {
			// The sign of localScale.z is read as facing direction: the walker is flipped only
			// when it moves left while facing right, or the reverse.
			if (walker.transform.localScale.z > 0) {
				flip (walker.gameObject);
			}
		}
		if (posTo.x > walker.transform.position.x) {
			if (walker.transform.localScale.z < 0) {
				flip (walker.gameObject);
			}
		}
	}

	void onTapItem(int id){
		int i = getItemIndex (id);
		if (i >= 0) {
			if (walker != null) {
				Vector3 toPos = items [i].transform.position;
				toPos.z = walker.transform.position.z;
				Vector3 ds = toPos - walker.transform.position;
				Vector3 vs = walkerSpeed;
				if (ds.x < 0) {
					// Signs are matched to the walk direction so both speed components add in the
					// projection instead of cancelling.
					vs.x *= -1;
				}
				if (ds.y < 0) {
					vs.y *= -1;
				}
				// E.g. speed (150,100) and ds (300,-200): vs becomes (150,-100), projection ≈
				// 180.3, distance ≈ 360.6, so the walk takes 2 s.
				float tt = ds.magnitude / (Vector3.Project (vs, ds) ).magnitude;

				flipWalker (toPos);
				PlayAnimation (walker, walkerGoClip);
				playAudio (walkerGoAudio);

				// On arrival iTween calls takeItem with the item's index.
				iTween.MoveTo (walker.gameObject, iTween.Hash (
					"position", toPos, "time", tt, "easetype", "linear",
					"oncompletetarget", gameObject, "oncomplete", "takeItem", "oncompleteparams", i
				));
			} else {
				takeItem (i);
			}
		}
	}

	void takeItem(int index){
		GameHiddenObjects_Item it = items [index].GetComponent<GameHiddenObjects_Item> ();
		if (it != null) {
			AnimationClip a = it.takeAnimationClip;
			flipWalker (it.transform.position + it.GetComponent<BoxCollider> ().center);
			playAudio (it.takeAudioClip);
			if (walker != null) {
				PlayAnimation (walker, a);
			}
			iTween.FadeTo (dots [index], 0, a.length);
			iTween.FadeTo (items [index], 0, a.length);
			// Nulling the slots at once makes later taps on this item ignored and lets
			// getItemsCount reach zero.
			dots [index] = null;
			items [index] = null;
			StartCoroutine (takeItemComplete (a.length));
		} else {
			Vector3 toPos = items [index].transform.position;
			toPos.y = TouchObject.screenToWorldY (Screen.height / 2);
			// Duration scales with the distance to mid-screen, e.g. y 100 to mid 400 gives
			// 0.5*300/400 = 0.375 s.
			float dt = 0.5f * Mathf.Abs (items [index].transform.position.y - toPos.y) / toPos.y;
			iTween.MoveTo (items [index], iTween.Hash (
				"position", toPos,
				"time", dt, "easetype", "linear",
				"oncompletetarget", gameObject, "oncomplete", "onTakeItemComplete"
			));
			iTween.FadeTo (items [index], iTween.Hash ("alpha", 0, "time", dt, "easetype", "linear"));
			iTween.FadeTo (dots [index], 0, dt);
			dots [index] = null;
			items [index] = null;
			if (takeAudio != null && takeAudio.Length > 0) {
				playAudio (takeAudio [rndTake.GetRandom ()]);
			}
		}
	}

	IEnumerator takeItemComplete(float delay){
		yield return new WaitForSeconds (delay);
		onTakeItemComplete ();
	}

	void onTakeItemComplete(){
		if (walker != null) {
			PlayAnimation (walker, walkerIdleClip);
		}
		checkFinish ();
	}

	void checkFinish() {
		// The finished check keeps GameWin from being called again.
		if (!finished && getItemsCount () == 0) {
			GameWin ();
		}
	}
}
