/*
 * Runs a sliding-tile puzzle: the children of a named container become draggable tiles, a
 * MatrixObjs grid tracks each tile's cell, and the last child is destroyed to leave the empty
 * cell. A tile can only be dragged toward the free neighbour the grid reports, and a release past
 * half the step commits the move in both the grid and the tile's base position. After each tile
 * settles, the puzzle checks whether every tile sits within 10 units of its recorded start slot.
 * When it does, the tiles fade out, the result picture fades in and the win is reported either at
 * once or after the finish button is tapped.
 */
using UnityEngine;

public class GamePyatnashki : Game {
	public string itemsContainer = "PUZZLE";

	public float fadeTime = 1.0f;
	public AudioClip audioTap;
	public AudioClip audioRelease;
	public AudioClip audioPuzzleComplete;
	public GameObject puzzleBorder;

	public string resultPictureName;
	public string remixButtonName;
	public string buttonFinishName;


	/// <summary>
	/// Tiles in container order after sorting; itemsStartPos keeps each tile's solved local
	/// position at the same index, which isFinish relies on.
	/// </summary>
	private ObjectDragAxis[] items;
	private Vector3[] itemsStartPos;
	/// <summary>
	/// Instance ID of the tile being dragged, 0 while none is held; a new tap is ignored until
	/// onItemBack resets it to 0.
	/// </summary>
	private int currentItemId;
	private GameObject pic;
	private bool finish;

	private GameObject buttonFinish;

	private MatrixObjs matrix;

	private int starsPuzzle;
	private float timePuzzle = -1;

	protected override void Init()	
	{
		buttonFinish = findWithNameDeep (buttonFinishName);
		// The finish button gets a collider and a TouchObject if they are missing so it can
		// receive taps, and it stays hidden until the puzzle is solved.
		if (buttonFinish != null) {
			if (buttonFinish.GetComponent<Collider>() == null) {
				buttonFinish.AddComponent<BoxCollider> ();
			}
			TouchObject to = buttonFinish.GetComponent<TouchObject> ();
			if (to == null) {
				to = buttonFinish.AddComponent<TouchObject> ();
			}
			to.onTapActionExternId = onTapFinish;
			buttonFinish.SetActive (false);
		}



		pic = findWithNameDeep (resultPictureName);
		if (pic != null) {
			ObjBase.SetAlpha (pic, 0);
		}

		GameObject pol = findWithNameDeep (itemsContainer);
		GameObject[] objs = new GameObject[pol.transform.childCount];
		for (int i = 0; i < objs.Length; i++) {
			objs [i] = pol.transform.GetChild (i).gameObject;
		}
		objs = PUBLIC.SortByIndex (objs);

		this.items = new ObjectDragAxis[pol.transform.childCount];
		this.itemsStartPos = new Vector3[items.Length];
		for (int i = 0; i < items.Length; i++) {
			var item = objs[i].AddComponent<ObjectDragAxis> ();
			item.onTouchActionExternId = onItemTap;
			item.onReleaseAction = onItemRelease;
			item.backTime = 0.3f;
			this.items[i] = item;
			this.items[i].gameObject.AddComponent<BoxCollider> ();
			// Positions are recorded before initMatrix runs Remix, so isFinish treats them as the
			// solved slots.
			itemsStartPos[i] = item.transform.localPosition;

			if (puzzleBorder != null) {
				addPuzzleBorder (items [i].gameObject, puzzleBorder);
			}
		}
	
		initMatrix ();

		checkFinish ();

		// The last tile is destroyed to open the empty cell and is dropped from items; the
		// remaining tiles get resetBasePosition.
		ObjBase.Delete (items [items.Length - 1].gameObject);
		ObjectDragAxis[] items1 = new ObjectDragAxis[items.Length - 1];
		for (int i = 0; i < items1.Length; i++) {
			items1 [i] = items [i];
			items [i].resetBasePosition ();
		}
		items = items1;
	}

	private void initMatrix() {
		// The grid is given every tile except the last, which becomes the gap.
		GameObject[] objs = new GameObject[items.Length-1];
		for (int i = 0; i < objs.Length; i++) {
			objs [i] = items [i].gameObject;
		}
		matrix = new MatrixObjs (objs);
		matrix.Remix ();	
		checkMatrix ();

	}

	private void checkMatrix() {
		foreach (ObjectDragAxis item in items) {
			if (item != null) {
				// dir is the step toward the free neighbouring cell, or zero when the tile cannot
				// move; only tiles with a nonzero step keep an enabled collider, so only they can
				// be grabbed.
				Vector2 dir = matrix.GetFreeDir (item.gameObject);
				item.dragTo = (Vector3)dir;
				item.dragToSet = new Vector3[] { (Vector3)dir };
				if (dir != Vector2.zero) {
					item.GetComponent<Collider> ().enabled = true;
				} else {
					item.GetComponent<Collider> ().enabled = false;
				}
			}
		}
	}

	protected override void StartGame() {		
		base.StartGame ();
		startHelper ();
	}

	private void startHelper ()
	{
		GameObject helper = Instantiate (Resources.Load ("HELP-PUZZLE")) as GameObject;
		helper.transform.parent = transform;
		GamePuzzle_Helper hp = helper.GetComponent<GamePuzzle_Helper> ();
		// The helper plays on the first tile while every tile is frozen and untouchable; endHelper
		// undoes this when the helper finishes.
		hp.Play (items [0].gameObject, endHelper);

		foreach(ObjectDragAxis item in items) {
			if (item != null) {
				item.GetComponent<Collider> ().enabled = false;
				item.freeze ();
			}
		}
	}

	private void endHelper() {
		foreach (ObjectDragAxis item in items) {
			if (item != null) {
				item.GetComponent<Collider> ().enabled = true;
				item.unfreeze ();
			}
		}
	}

	private void addPuzzleBorder(GameObject item, GameObject border) {
		GameObject pb = (GameObject)Instantiate (border);
		RedrawSprite (pb);
		pb.transform.parent = item.transform;
		pb.transform.localPosition = Vector3.back;
	}

	private int[] getSordIndexes() {
		int[] indexes = new int[items.Length];
		for (int i = 0; i < items.Length; i++) {
			Vector2 pos = (Vector2)items [i].getBasePosition ();
			for (int j = 0; j < itemsStartPos.Length; j++) {
				// The match uses only x and y within 10 units; a later slot overrides an earlier
				// one, and an unmatched tile keeps index 0.
				if (((Vector2)itemsStartPos [j] - pos).magnitude < 10) {
					indexes [i] = j;
				}
			}
		}
		return indexes;
	}

	private void onItemTap(int id) {
		if (currentItemId == 0) {
			currentItemId = id;
			playAudio (audioTap);
		}
	}

	private void onItemRelease(int id) {
		for (int i = 0; i < items.Length; i++) {
			if (items [i] != null) {
				ObjectDragAxis item_ = items [i];
				item_.GetComponent<Collider> ().enabled = false;
				if (item_.gameObject.GetInstanceID() == currentItemId) {
					float deltax = (item_.transform.localPosition - item_.getBasePosition ()).magnitude;
					// The move commits only when the tile travelled more than half its step: with
					// a 100-unit dragTo, 60 units commits and 40 snaps back.
					if (deltax > item_.dragTo.magnitude / 2) {
						Vector2 pos = matrix.GetPos (item_.gameObject);
						matrix.SetObject ((int)pos.x, (int)pos.y, null);

						Vector2 move = (Vector2)item_.dragTo.normalized;
						pos.x += move.x;
						// The grid y is subtracted, so a positive local y step lowers the row
						// index: dragTo (0,100) moves cell (2,3) to (2,2).
						pos.y -= move.y;
						matrix.SetObject ((int)pos.x, (int)pos.y, item_.gameObject);
						item_.setBasePosition (item_.getBasePosition () + item_.dragTo);
					}
					item_.goToBasePosition ();
					// Once the tile has returned to its base position, onItemBack clears the held
					// tile and re-evaluates which tiles can move.
					item_.onBackAction = onItemBack;
					playAudio (audioRelease);
					break;
				}
			}
		}
	}

	private void onItemBack(int id) {
		currentItemId = 0;
		if (!checkFinish ()) {
			checkMatrix ();
		}
	}

	private bool checkFinish() {
		// The finish flag makes the win sequence run once; later calls just return true.
		if (isFinish () && !finish) {
			Debug.Log ("-- finish --");
			foreach (ObjectDragAxis item in items) {
				item.GetComponent<Collider> ().enabled = false;
			}
			iTween.FadeTo (findWithNameDeep (itemsContainer), 0, fadeTime);
			if (pic != null) {
				iTween.FadeTo (pic, 1, fadeTime);
			}
			finish = true;
			SendMessage (onFinishMessage);
			GameWinPuzzle ();
		}
		return finish;
	}

	private bool isFinish() {
		bool result = true;
		for (int i = 0; i < items.Length; i++) {
			Vector3 v = items [i].getBasePosition ();
			Vector3 v1 = itemsStartPos [i];
			float dist = ((Vector2)v - (Vector2)v1).magnitude;
			if (dist > 10) {
				result = false;
			}
		}
		return result;
	}

	private void GameWinPuzzle() {
		if (buttonFinish == null) {
			GameWin ();
		} else {
			started = false;
			// With a finish button, time and stars are frozen at the moment the puzzle is solved
			// and are only reported by onTapFinish.
			timePuzzle = Time.time - startTime;
			starsPuzzle = currStars ();
			buttonFinish.SetActive (true);
			iTween.FadeFrom (buttonFinish, 0, 0.5f);
			playAudio (audioPuzzleComplete);
		}
	}

	private void onTapFinish(int id) {		
		buttonFinish.GetComponent<Collider> ().enabled = false;
		iTween.FadeTo (buttonFinish, 0, 0.5f);
		// Reports the stored results, not values at the time of the tap.
		GameWin (starsPuzzle, timePuzzle);
	}
}
