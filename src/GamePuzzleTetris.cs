/*
 * Runs a sliding-piece puzzle: each child of the items container becomes a GamePuzzleTetris_Item
 * whose cells must return to their laid-out positions. Init derives a grid step and bounding range
 * from all cell positions, passes them to each item, and hides every item. Each round picks a
 * random remaining item and drops it at a random grid spot and rotation. After each move or
 * rotation, Check runs once the sound ends; when the item is in place, its Finish fades it and
 * calls startRound again. Once no items remain, gameComplete ends the game.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

public class GamePuzzleTetris : Game
{
	public string itemsContainer = "PUZZLE";
	public bool itemClear = true;
	Vector2 step = Vector2.zero;
	public string onCompleteMessage;

	public AudioClip moveAudio;
	public AudioClip rotateAudio;
	public AudioClip placeAudio;
	
	public AudioClip completeAudio;

	public GameObject itemBg;

	List<GamePuzzleTetris_Item> items;

	GamePuzzleTetris_Item currItem;

	Rect range;

	GameObject buttonOk;
	
	GameObject buttonLeft;
	GameObject buttonRight;
	GameObject buttonUp;
	GameObject buttonDown;
	GameObject buttonRotate;

	protected override void Init()
	{
		GameObject[] cItems = ObjBase.GetChilds(gameObject, itemsContainer);
		List<GameObject> pItems = new List<GameObject>();
		items = new List<GamePuzzleTetris_Item>();

		for (int i = 0; i < cItems.Length; ++i) {
			GameObject go = cItems[i];

			// Without itemClear, a new "-root" object is created at the child's place, and the
			// child's own children, then the child itself, move under it. The original child thus
			// becomes one more cell.
			if (!itemClear) {
				go = new GameObject(cItems[i].name);
				go.transform.parent = cItems[i].transform.parent;
				go.transform.localPosition = cItems[i].transform.localPosition;
				go.name = cItems[i].name + "-root";

				if (cItems[i].transform.childCount > 0) {
					GameObject[] chs = new GameObject[cItems[i].transform.childCount];
					for (int j = 0; j < cItems[i].transform.childCount; ++j) {
						chs[j] = cItems[i].transform.GetChild(j).gameObject;
					}
					foreach (var ch in chs) {
						ch.transform.parent = go.transform;
					}
				}

				cItems[i].transform.parent = go.transform;
			}

			// On an active object, AddComponent runs Awake immediately, filling the cell list that
			// GetItems returns next.
			GamePuzzleTetris_Item item = go.AddComponent<GamePuzzleTetris_Item>();
			pItems.AddRange(item.GetItems());
						
			items.Add(item);
		}

		range.xMin = range.xMax = pItems[0].transform.position.x;
		range.yMin = range.yMax = pItems[0].transform.position.y;


		// Step on each axis is the smallest nonzero distance from the first cell to any other
		// cell, and range is the bounding box of all cells. For example, cells at x 0, 1 and 2
		// give step.x 1 and range x 0..2.
		for (int i = 1; i < pItems.Count; ++i) {
			Vector3 v = pItems[0].transform.position - pItems[i].transform.position;
			float sX = Mathf.Abs(v.x);
			float sY = Mathf.Abs(v.y);
			if (sX > 0) {
				if (step.x <= 0 || step.x > sX) {
					step.x = sX;
				}
			}
			if (sY > 0) {
				if (step.y <= 0 || step.y > sY) {
					step.y = sY;
				}
			}
		
			v = pItems[i].transform.position;
			if (v.x < range.xMin) range.xMin = v.x;
			if (v.y < range.yMin) range.yMin = v.y;
			if (v.x > range.xMax) range.xMax = v.x;
			if (v.y > range.yMax) range.yMax = v.y;
		}

		Debug.Log("range=" + range + " step=" + step);

		for (int i = 0; i < items.Count; ++i) {
			items[i].range = range;
			items[i].step = step;
			items[i].itemBg = itemBg;
			// Items stay hidden until startRound activates them, which is also when their Start
			// adds the cell backgrounds.
			items[i].gameObject.SetActive(false);
		}

		buttonOk = findWithNameDeep("button-ok");
		Menu.attachTapAction(buttonOk, onGameWin);
		if (buttonOk != null) buttonOk.SetActive(false);

		buttonLeft = findWithNameDeep("button-left");
		Menu.attachTapAction(buttonLeft, onLeft);
		buttonRight = findWithNameDeep("button-right");
		Menu.attachTapAction(buttonRight, onRight);
		buttonUp = findWithNameDeep("button-up");
		Menu.attachTapAction(buttonUp, onUp);
		buttonDown = findWithNameDeep("button-down");
		Menu.attachTapAction(buttonDown, onDown);

		buttonRotate = findWithNameDeep("button-rotate");
		Menu.attachTapAction(buttonRotate, onRotate);
	}

	protected override void StartGame() {
		base.StartGame();
		startRound();
	}

	void startRound() {
		if (items.Count < 1) {
			gameComplete();
		}
		else {
			// Removing the drawn item is what lets the game end once the list is empty.
			int i = Random.Range(0, items.Count);
			currItem = items[i];
			items.RemoveAt(i);

			if (items.Count > 0) {
				for (int ii = 0; ii < items.Count; ++ii) {
					items[ii].gameObject.SetActive(false);
				}
			}

			Vector3 vItem = currItem.transform.position;
			// Snaps to the grid inside range: with width 2 and step 1, the float draw lies in
			// 0..2.5 and rounds to 0, 1 or 2 steps.
			vItem.x = range.xMin + Mathf.Round(Random.Range(0, range.width+step.x/2) / step.x) * step.x;
			vItem.y = range.yMin + Mathf.Round(Random.Range(0, range.height+step.y/2) / step.y) * step.y;

			currItem.gameObject.SetActive(true);
			currItem.transform.position = vItem;
						
			if (buttonRotate != null) {
				// The rotate button rides on the current item. A random multiple of 90 degrees is
				// applied only when this button exists.
				buttonRotate.transform.parent = currItem.transform;
				buttonRotate.transform.localScale = Vector3.one;
				buttonRotate.transform.localPosition = Vector3.back*1.5f;
				buttonRotate.SetActive(true);
				SetAlpha (buttonRotate, 1);

				currItem.Rotate(Mathf.Round(Random.Range(0, 4) * 90));
			}
			
			// A piece that lands already in place is shifted one step on each axis, inward at the
			// max edge, so the round does not start solved.
			if (currItem.OnPlace()) {
				if (vItem.x < range.xMax) vItem.x += step.x;
				else vItem.x -= step.x;
				
				if (vItem.y < range.yMax) vItem.y += step.y;
				else vItem.y -= step.y;
				
				currItem.transform.position = vItem;
			}

			itemAppear(currItem.gameObject);
		}
	}

	void itemAppear(GameObject obj) {
		Vector3 s = obj.transform.localScale;
		obj.transform.localScale = s*3;
		float dt = 0.2f;
		iTween.ScaleTo(obj, iTween.Hash("scale", s, "time", dt, "easetype", iTween.EaseType.easeOutExpo));
	}
	void gameComplete() {
		playAudio(completeAudio);
		SendMessage(onCompleteMessage);

		// With an OK button, the game pauses, marks itself finished and not started, and waits for
		// the tap; without one, it wins at once.
		if (buttonOk != null) {
			Pause();
			
			buttonOk.SetActive(true);
		
			if (buttonLeft != null) buttonLeft.SetActive(false);
			if (buttonRight != null) buttonRight.SetActive(false);
			if (buttonUp != null) buttonUp.SetActive(false);
			if (buttonDown != null) buttonDown.SetActive(false);
			if (buttonRotate != null) buttonRotate.SetActive(false);
			findWithNameDeep(itemsContainer).SetActive(false);

			finished = true;
			started = false;
		}
		else GameWin();
	}

	void onLeft() {
		onTransform(Vector2.left);
	}
	void onRight() {
		onTransform(Vector2.right);
	}
	void onUp() {
		onTransform(Vector2.up);
	}
	void onDown() {
		onTransform(Vector2.down);
	}
	void onRotate() {
		onTransform(Vector2.zero, 90);
	}
	
	void onTransform(Vector2 dir, float a) {
		currItem.Rotate(a);
		currItem.Move(dir);
		AudioClip clip = a != 0 ? rotateAudio : moveAudio;
		playAudio(clip);
		// The place check waits for the played clip's length, so both move and rotate clips must
		// be assigned.
		StartCoroutine(IECheck(clip.length));
	}
	void onTransform(Vector2 dir) {
		onTransform(dir, 0);
	}
	IEnumerator IECheck(float delay) {
		yield return new WaitForSeconds(delay);
		Check();
	}

	void Check() {
		if (currItem.OnPlace()) {
			playAudio(placeAudio);
			if (buttonRotate != null) {
				// Detached first because Finish treats every child of the item as a cell.
				buttonRotate.transform.parent = transform;
			}
			currItem.Finish(placeAudio.length, startRound);
		}
	}

	void onGameWin() {
		UnPause();
		GameWin();
	}

	protected override void onKeyboardLeft()
	{
		onLeft();
	}
	protected override void onKeyboardRight()
	{
		onRight();
	}
	protected override void onKeyboardUp()
	{
		onUp();
	}
	protected override void onKeyboardDown()
	{
		onDown();
	}
	protected override void onKeyboardEnter()
	{
		onRotate();
	}

}
