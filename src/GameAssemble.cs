/*
 * Runs a drag-and-drop assembly game: each item under the items container must be dragged onto the
 * target that has the same sorted index under the targets container. Init gathers and sorts both
 * lists, hides each target's first child, gives every item a TouchObject and a collider,
 * optionally swaps item positions, and disables the items until StartGame. Touching an item hides
 * it and spawns a draggable clone; on release, the clone's distance to the matching target either
 * reveals that target or counts a mistake. currDragObject and currDragIndex carry the drag state
 * across onTouchItem, onReleaseItem and onGoBackComplete. Stars come from mistakes unless the
 * level has a timer.
 */
using UnityEngine;
using System.Collections;

public class GameAssemble : Game {
	
	// the container of childs (objects to assemble)
	public string targetsContainerName = "ASSEMBLED";
	// the container of childs (items to assemble the involved objects)
	public string itemsContainerName = "ITEMS";
	// exchange the items location
	public bool remixItems = true;

	public AudioClip[] onOkAudios;
	public AudioClip[] onNoAudios;

	/// <summary>
	/// Method names sent through SendMessage to this object after a correct or a wrong release.
	/// </summary>
	public string onOkMessage;
	public string onNoMessage;


	// the count of assembled items
	private int currCount;
	// the max fail count (wrong drags)
	public int failCountMax = 5;
	/// <summary>
	/// Number of wrong releases so far; at failCountMax the game is lost.
	/// </summary>
	private int failCount;

	// when current item (dragging item) is near enough to correct position (precision)
	// it would assemble correctly
	public float precision = 50;

	// objects to assemble, sorted by index
	private GameObject[] targets;
	// items to drag, sorted by index
	private TouchObject[] items;

	// random audio stuff
	private Randomizer randomOkAudio;
	private Randomizer randomNoAudio;

	// the progress bar (if needed)
	public string progressBarName = "PROGRESS";
	// the fail progress bar
	public string progressFailName = "PROGRESS-FAIL";
	/// <summary>
	/// Stays null when no object named progressBarName exists, so every use checks it first.
	/// </summary>
	private ProgressBar progress;
	/// <summary>
	/// Unlike progress, this bar is looked up without a null check, so the object named
	/// progressFailName must exist.
	/// </summary>
	private ProgressBar progressFail;


	// the dragging object
	private ObjectDrag currDragObject;
	// the index of dragging object
	private int currDragIndex = -1;

	protected override void Init() {
		// create targets and items for assembly
		initTargets();
		initItems();

		// The success bar is optional and counts placed items up to targets.Length.
		GameObject g = findWithNameDeep ( progressBarName );
		if (g != null) {
			progress = g.GetComponent<ProgressBar> ();
			progress.Init (targets.Length, 0);
		}
		progressFail = findWithNameDeep ( progressFailName ).GetComponent<ProgressBar> ();
		progressFail.Init (failCountMax, failCountMax);
		randomOkAudio = new Randomizer ( onOkAudios.Length );
		randomNoAudio = new Randomizer ( onNoAudios.Length );

		if (Game.currLevel.timeCooper <= 0) { // no timer, use stars
			interFace.InitStars (failCountMax, 2f, 1f);
			interFace.SetProgressCircle (failCountMax, failCountMax);
		}

		// remix items so they are wrongly placed
		if (remixItems) {
			RemixItems ();
		}
		// disable item dragging until the game starts
		setItems(false);


	}

	/// <summary>
	/// Timed levels defer to the base star rule; all other levels rate by mistakes.
	/// </summary>
	protected override int currStars() {
		if (Game.currLevel.timeCooper > 0) {
			return base.currStars ();
		} else {
			return currStars (failCount);
		}
	}
	/// <summary>
	/// Zero mistakes give 3 stars and one gives 2. Fewer than failCountMax give 1, and any more
	/// give 0; for example, failCountMax 5 with 4 mistakes gives 1.
	/// </summary>
	protected int currStars(int failCount) {
		if (failCount == 0) {
			return 3;
		} else if (failCount == 1) {
			return 2;
		} else if (failCount < failCountMax) {
			return 1;
		} else {
			return 0;
		}
	}

	/* set the container from childs */
	private void initTargets() {
		// Sorting by index pairs targets[i] with items[i] from initItems.
		targets = PUBLIC.SortByIndex ( ObjBase.GetChilds (gameObject, targetsContainerName) );
		// all childs enabled!, but we need to disable childs
		foreach (GameObject obj in targets) {
			SetActiveChilds (obj, false);
		}
	}

	private void SetActiveChilds(GameObject objParent, bool isActive) {
		SetActiveChilds (objParent, isActive, 0);
	}
	/// <summary>
	/// Toggles only the first child of objParent. With dt &gt; 0 the alpha is first set to the
	/// opposite end, then iTween fades it toward the target value over dt seconds. With dt 0 the
	/// child is only switched on or off.
	/// </summary>
	private void SetActiveChilds(GameObject objParent, bool isActive, float dt) {
		GameObject obj = objParent.transform.GetChild (0).gameObject;
		obj.SetActive (isActive);

		if (dt > 0) {
			float a = 1;
			if (!isActive) {
				a = 0f; 
				ObjBase.SetAlpha (obj, 1);
			} else {
				ObjBase.SetAlpha (obj, 0);
			}
			iTween.FadeTo (obj, a, dt);
		}
	}

	/* set the container from items */
	private void initItems() {
		// Each draggable is the first child of a container child, kept in the same sorted order as
		// the targets.
		GameObject[] objs = PUBLIC.SortByIndex ( ObjBase.GetChilds (gameObject, itemsContainerName) );

		items = new TouchObject[ objs.Length ];

		for (int i = 0; i < items.Length; i++) {
			GameObject grObj = objs [i].transform.GetChild (0).gameObject;
			items [i] = grObj.GetComponent<TouchObject> ();

			// found a gameObject without touch-component
			// create it..
			if (items [i] == null) {
				items [i] = grObj.AddComponent<TouchObject> ();
			}
			// doesn't touch if it has no collider
			if (items [i].GetComponent<Collider> () == null) {
				items [i].gameObject.AddComponent<BoxCollider> ();
			}
			// set the on touch callback
			items [i].onTouchActionExternId = onTouchItem;
		}
	}

	protected override void StartGame() {
		base.StartGame ();
		// enables drag objects
		setItems(true);
	}

	/// <summary>
	/// Swaps the world position and parent of two items. Assigning Transform.parent keeps the world
	/// position just set. The items array is not reordered, so each item still belongs to its
	/// original target.
	/// </summary>
	private void RemixItems(int n1, int n2) {
		Vector3 pos = items [n1].transform.position;
		Transform t = items [n1].transform.parent;

		items [n1].transform.position = items [n2].transform.position;
		items [n1].transform.parent = items [n2].transform.parent;

		items [n2].transform.position = pos;
		items [n2].transform.parent = t;
	}

	// swap each item of the first half with a random item of the second half
	private void RemixItems() {
		// mid is half the item count, rounded down; each of the first mid items is swapped with an
		// item at mid plus a Randomizer value.
		int mid = items.Length / 2;
		Randomizer randomizer = new Randomizer (mid);

		for(int i=0; i<mid; i++){
			int other = mid + randomizer.GetRandom ();
			RemixItems (i, other);
		}
	}	


	/// <summary>
	/// Applies enabled to every item's collider, except that the item whose GameObject instance id
	/// equals enabledID is always switched on.
	/// </summary>
	private void setItems(bool enabled, int enabledID) {
		for (int i=0; i<items.Length; i++) {
			if (items [i].gameObject.GetInstanceID () != enabledID) {
				items [i].GetComponent<Collider> ().enabled = enabled;
			} else {
				items [i].GetComponent<Collider> ().enabled = true;
			}
		}
	}
	private void setItems(bool enabled) {
		setItems (enabled, 0);
	}

	/// <summary>
	/// Returns -1 when no item has that instance id.
	/// </summary>
	private int getItemIndex(int id) {
		for (int i = 0; i < items.Length; i++) {
			if (items [i].gameObject.GetInstanceID () == id) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Touches are ignored while a clone is being dragged. The clone is created at the item's spot,
	/// with ObjectDrag callbacks for release and return. Its ObjectScalePosition is given the
	/// paired target's position and unit scale as destination.
	/// </summary>
	private void onTouchItem (int id) {
		if (currDragObject == null) {
			int i = getItemIndex (id);

			currDragIndex = i;
			GameObject newItem = GameObject.Instantiate (items[i].gameObject, items[i].transform.position, items[i].transform.rotation)  as GameObject;
			currDragObject = newItem.AddComponent<ObjectDrag> ();
			currDragObject.onReleaseAction = onReleaseItem;
			currDragObject.onBackAction = onGoBackComplete;

			ObjectScalePosition scalePos = currDragObject.gameObject.GetComponent<ObjectScalePosition> ();
			if (scalePos == null) {
				scalePos = currDragObject.gameObject.AddComponent<ObjectScalePosition> ();
			}
			scalePos.startFromCurrentPos = false;
			scalePos.scaleTo = Vector3.one;
			scalePos.posTo = targets[i].transform.position;
			scalePos.ResetFrom ();

			// Disabling every collider and hiding the original leaves only the clone interactive.
			setItems(false, 0);

			items [i].gameObject.SetActive (false);

		}
	}

	/// <summary>
	/// The distance is measured in 2D against precision; for example, with precision 50, an offset
	/// of (30, 40) has magnitude 50 and counts as correct. A negative currDragIndex means there is
	/// no pending drag to judge.
	/// </summary>
	private void onReleaseItem(int id) {
		Debug.Log ("release: currDragIndex="+currDragIndex);

		if (currDragIndex >= 0) {
			Vector2 d = currDragObject.transform.position - targets [currDragIndex].transform.position;
			Debug.Log (d);
			if (d.magnitude <= precision) {
				onReleaseCorrect (currDragIndex);
			} else {
				onReleaseWrong ();
			}
		}
	}
	/// <summary>
	/// After a wrong release currDragIndex is still set, so the hidden original is shown again and
	/// the items are re-enabled. After a correct release the index is already -1, so only the clone
	/// is deleted.
	/// </summary>
	private void onGoBackComplete(int id) {
		Debug.Log ("go back complete: currDragIndex="+currDragIndex);
		if (currDragIndex >= 0) {
			items [currDragIndex].gameObject.SetActive (true);
			ObjBase.SetAlpha (items [currDragIndex].gameObject, 1);
			setItems (true);
		}

		currDragIndex = -1;

		ObjBase.Delete (currDragObject.gameObject);
	}

	/// <summary>
	/// Returns a copy without the element at index. It returns null when the array is null or holds
	/// at most one element, and returns the same array when index is out of range.
	/// </summary>
	private TouchObject[] removeItem(TouchObject[] items, int index) {
		if (items == null || items.Length <= 1) {
			return null;
		} else {
			if (index < 0 || index >= items.Length) {
				return items;  
			}

			TouchObject[] tbReturn = new TouchObject[items.Length - 1];
			int i = 0;
			int j = 0;
			for (  ; i < items.Length; i++) {
				if (i != index) {
					tbReturn[j] = items[i] ;
					j++;
				}
			}

			return tbReturn;
		}  
	}

	/// <summary>
	/// Clearing currDragIndex here stops onGoBackComplete from re-showing the original. The
	/// target's hidden child fades in over 0.5 s, while the clone and the original item are made
	/// transparent.
	/// </summary>
	private void onReleaseCorrect(int index) {
		Debug.Log ("CORRECT");
		ObjBase.SetAlpha (currDragObject.gameObject, 0);
		currDragIndex = -1;
		SetActiveChilds (targets [index], true, 0.5f);
		ObjBase.SetAlpha (items [index].gameObject, 0);

		// The win is delayed by the clip's length, or 1 s when there are no clips, so the success
		// sound can finish.
		float dt = 1;
		if (onOkAudios != null && onOkAudios.Length > 0) {
			AudioClip onOkAudio = onOkAudios [ randomOkAudio.GetRandom() ];
			dt = onOkAudio.length;
			playAudio (onOkAudio);
		}

		currCount++;

		if (progress != null) {
			progress.SetCount ( currCount );
		}

		// Every item placed means a win; otherwise the items are re-enabled for the next drag.
		if (currCount >= items.Length) {
			StartCoroutine (GameWin (dt));
		} else {
			setItems(true);
		}

		SendMessage (onOkMessage);

	}
	private void onReleaseWrong() {
		// started is cleared on the final mistake, so any later release cannot count again or
		// re-enable the items.
		if (started) {
			float dt = -1;
			if (onNoAudios != null && onNoAudios.Length > 0) {
				AudioClip onNoAudio = onNoAudios [ randomNoAudio.GetRandom() ];
				dt = onNoAudio.length;
				playAudio (onNoAudio);
			}

			failCount++;

			// The fail bar is clamped at 0, while the circle receives the raw remaining count.
			progressFail.SetCount ( Mathf.Max(0, failCountMax-failCount) );
			interFace.SetProgressCircle (failCountMax - failCount);
			interFace.SetStars ( currStars() );

			if (failCount >= failCountMax) {
				started = false;
				StartCoroutine ( GameFail (dt) );
			}
			else {
				setItems (true);
			}

			SendMessage (onNoMessage);
		}
	}

	/// <summary>
	/// Waits out the sound first. Timed levels then call the plain GameWin, and others pass the
	/// stars and the mistake count.
	/// </summary>
	private IEnumerator GameWin(float delay) {
		yield return new WaitForSeconds (delay);
		if (Game.currLevel.timeCooper > 0) {
		 	GameWin ();
		} else {
		 	GameWin (currStars (), "mistakes", failCount);
		}
	}
	private IEnumerator GameFail(float delay) {
		yield return new WaitForSeconds (delay);
		GameFail ();
	}

}
