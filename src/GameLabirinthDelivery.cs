/*
 * Runs a delivery round on the maze. Each step draws an item and a target from two Randomizer
 * instances, shows the item's text in the target's cloud and plays the item's clip. The player
 * then fetches that item and walks it to that target. currItemIndex is the pending item (-1 once
 * carried) and currTargetIndex is the waiting target (-1 between steps). onGoComplete reads both
 * to decide whether an arrival means take or give.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLabirinthDelivery : GameLabirinth {

	public string targetContainer = "TARGETS";

	public AudioClip onGiveItemAudio;
	public AudioClip onGetWrongAudio;
	public AudioClip onGetNothingAudio;

	private GameObject[] targets;

	private Randomizer rndItem;
	private Randomizer rndTarget;

	private int currTargetIndex=-1;
	private int currItemIndex=-1;

	override protected void Init_This() {
		Menu.attachTapAction(gameObject, "button-take",onTake);

		targets = ObjBase.GetChilds(gameObject, targetContainer);

		rndTarget = new Randomizer(targets.Length);
		rndItem = new Randomizer(items.Length);

		foreach(GameObject o in targets) {
			activateTarget(o,null,false);
		}
		
		checkButtonsState();
	}

	override protected void StartGame() {
		base.StartGame();
		nextStep();
	}

	private void outTrace() {
		// The hint leads to the item while one is pending, then to the target once the item is
		// carried. It is cleared when neither is set.
		if (currItemIndex<0) {
			if (currTargetIndex<0) {
				outTrace(null, 0);
			} else {
				outTrace(targets[currTargetIndex], traceAlpha());
			}
		} else {
			outTrace(items[currItemIndex], traceAlpha());
		}
	}

	private void outTrace(GameObject target, float alpha) {
		if (target != null) {
			Node targetNode = currNode.GetNearestNode(target.transform.localPosition);
			
			List<Node> path = Node.GetPath(currNode, targetNode);
			Debug.Log(path.Count+" alpha="+alpha);
			outHelpPath(path, alpha);
		} else {
			outHelpPath(null,0);
		}
	}


	private IEnumerator nextStep(float delay) {
		yield return new WaitForSeconds(delay);
		nextStep();
	}

	private float traceAlpha() {
		// Worked example: with 8 items the hint reaches alpha 0 after 2 deliveries.
		return Mathf.Max(0,1f-4f*itemsCount/items.Length);
	}

	private void nextStep() {
		// The previous target's cloud and animation are switched off before the new picks.
		if (currTargetIndex >= 0) {
			activateTarget(targets[currTargetIndex],null,false);
		}
		currItemIndex = rndItem.GetRandom();
		currTargetIndex = rndTarget.GetRandom();
		ObjectInfo oi = items[currItemIndex].GetComponent<ObjectInfo>();
		string strText = oi.txt_rus;

		AudioClip audio = oi.audio_rus;
		activateTarget(targets[currTargetIndex],strText,true);
		playAudio(audio);

		outTrace();
	}

	private void activateTarget(GameObject target, string strText, bool active) {
		// An ObjectAnimator takes precedence over a legacy Animation component.
		ObjectAnimator anim = target.GetComponent<ObjectAnimator>();
		if (anim!=null) {
			if (active) {
				anim.StartPlay();
			} else {
				anim.stopPlay();
			}
		} else {
			Animation a = target.GetComponent<Animation>();
			if (a!=null) {
				if (active) {
					a.Play();
				} else {
					a.Stop();
				}

			}
		}

		GameObject cloudObj = ObjBase.findWithNameDeep(target, "cloud-text");
		if (cloudObj != null) {
			if (active) {
				cloudObj.SetActive(true);
				ObjectText ot = ObjBase.findWithNameDeep(cloudObj, "txt").GetComponent<ObjectText>();
				if (ot !=null) {
					ot.setTextAll(strText);
					ot.redraw();
				}
			} else {
				cloudObj.SetActive(false);
			}
		}
	}




	/// <summary>
	/// Items are taken only by onTake; the base maze's pick-up on the way would count an item
	/// as delivered and leave it unrequestable.
	/// </summary>
	override protected void Update_This() {
	}

	override protected void onGoComplete() {
		walker.Play(0);
		isWalking = false;

		// Reaching the requested item picks it up automatically, and arriving while carrying it
		// tries the handover.
		if (currItemIndex < 0) {
			onGive();
		} else {
			onTake();
		}

		checkButtonsState();

		outTrace();
	}

	private void onGive() {
		if (currTargetIndex >= 0) {

			Vector3 vt = targets[currTargetIndex].transform.position;
			Vector3 vw = walker.transform.position;
			float m = ((Vector2)vt-(Vector2)vw).magnitude;

			// Distance to the target is measured in the xy plane.
			if (m <= itemsRadius) {
				itemsCount++;
				itemsPorgress.SetCount(itemsCount);
				Debug.Log("give to "+targets[currTargetIndex].name);
				if (itemsCount >= items.Length) {
					started = false;
					GameWin();
				} else {
					playAudio(onGiveItemAudio);
					if (currTargetIndex >= 0) {
						activateTarget(targets[currTargetIndex],null,false);
					}
					currTargetIndex = -1;
					// The next request waits for the reward clip plus one second. With
					// currTargetIndex at -1 meanwhile, arrivals in that gap do nothing.
					StartCoroutine(nextStep(onGiveItemAudio.length+1f));
				}
			} else {

				bool result = false;
				foreach (GameObject g in targets) {
					m = ((Vector2)g.transform.position - (Vector2)vw).magnitude;
					if (m<=itemsRadius) {
						result = true;
					}
				}

				// Reaching a different target plays onIncompleteSound instead.
				if (result) {
					playAudio(onIncompleteSound);
				}
			}
		}
	}
	
	private void onTake() {
		if (!isWalking) {
			// The walker position is flattened to z = 0 before the reach test.
			int n = getNearestItemIndex((Vector3)(Vector2)walker.transform.position);
			Debug.Log("onTale n="+n);
			if (n>=0 && items[n] != null) {
				if (n == currItemIndex) {
					// take
					Debug.Log("take item "+items[n].name);
					playAudio(onGetItemSound);
					// The taken item rises 200 units and fades over half a second. Its null slot
					// hides it from later searches, and -1 marks the item as carried.
					iTween.MoveTo(items[n], items[n].transform.position+Vector3.up*200f,0.5f);
					iTween.FadeTo(items[n], 0f, 0.5f);
					items[n] = null;
					currItemIndex = -1;
				} else {
					playAudio(onGetWrongAudio);
				}
			}
		}
	}
}
