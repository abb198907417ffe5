/*
 * Runs a picture puzzle whose pieces are the children of the container named by itemsContainer:
 * each piece's starting local position is its solved slot, the layout is shuffled, and the player
 * drags one piece onto another to swap their slots. Init waits for an optional
 * GamePuzzle_Generator before InitPuzzle wires up the pieces, and StartGame then plays a helper
 * animation while the pieces are frozen. After each drop the layout is saved through ACCOUNT, and
 * checkFinish compares every piece's base position with its start slot. On completion the pieces
 * fade out, the result picture fades in, and the win is reported either at once or after a tap on
 * buttonFinish.
 */
using System;

using UnityEngine;

public class GamePuzzle : Game{

	public string itemsContainer = "PUZZLE";
	public AudioClip audioTap;
	public AudioClip audioRelease;
	public AudioClip audioPuzzleComplete;
	public GameObject puzzleBorder;
	public string resultPictureName;
	public string remixButtonName;
	public GameObject buttonFinish;
	public float fadeTime = 1;

	/// <summary>
	/// items and itemsStartPos share the sorted child order, so itemsStartPos[i] is the slot where
	/// items[i] belongs.
	/// </summary>
	ObjectDrag[] items;
	 Vector3[] itemsStartPos;
	/// <summary>
	/// Instance ID of the piece being held, with 0 meaning none; onItemTap sets it and
	/// onItemRelease clears it.
	/// </summary>
	int currentItemId;
	GameObject pic;
	bool finish;

	/// <summary>
	/// Stars and elapsed time captured when the puzzle is solved, so the wait for the finish button
	/// tap is not counted.
	/// </summary>
	int starsPuzzle = 0;
	float timePuzzle = -1;
	/// <summary>
	/// Hides each piece's "txt-number" child unless the player has failed this level at least once
	/// in a row, so the numbers only appear after a failure.
	/// </summary>
	void correctParams(){
		if (ACCOUNT.GetFailsInRow (Game.currLevel.id) < 1) {
			GameObject[] items = ObjBase.GetChilds(gameObject, itemsContainer);
			foreach (GameObject item in items) {
				GameObject txt = ObjBase.findWithNameDeep(item, "txt-number");
				if (txt != null) {
					txt.SetActive(false);
				}
			}
		}
	}

	protected override void Init(){


		// While the generator is still building the pieces, InitPuzzle is deferred to its
		// completion callback so the children exist before they are read.
		GamePuzzle_Generator gg = findWithNameDeep (itemsContainer).GetComponent<GamePuzzle_Generator> ();
		if (gg == null || gg.IsReady ()) {
			InitPuzzle ();
		} else {
			gg.onComplete = InitPuzzle;
		}

	}

	void InitPuzzle(){

		correctParams ();
				
		if (buttonFinish != null) {
			if (buttonFinish.GetComponent<Collider> () == null) {
				buttonFinish.AddComponent<BoxCollider> ();
			}
			TouchObject t = buttonFinish.GetComponent<TouchObject> ();
			if(t == null){
				t = buttonFinish.AddComponent<TouchObject> ();
			}
			t.onTapActionExternId = onTapFinish;
			buttonFinish.SetActive (false);
		}

		pic = findWithNameDeep(resultPictureName);
		if (pic != null) {
			ObjBase.SetAlpha(pic, 0);
		}

		GameObject container = findWithNameDeep(itemsContainer);

		var childs = new GameObject[container.transform.childCount];
		for (int i = 0; i < childs.Length; ++i)
			childs[i] = container.transform.GetChild(i).gameObject;

		// Sorting fixes the order that ties each piece to its start slot, and isFinish compares by
		// this index.
		childs = PUBLIC.SortByIndex (childs);


		items = new ObjectDrag[container.transform.childCount];
		itemsStartPos = new Vector3[items.Length];

		// Each piece gets drag handling, tap and release callbacks, and a collider for touch; its
		// local position is recorded as its solved slot before any shuffle.
		for (int ix=0; ix<items.Length; ix++){

			ObjectDrag item = childs[ix].AddComponent<ObjectDrag>();
			item.onTouchActionExternId = onItemTap;
			item.onReleaseAction = onItemRelease;
			items[ix] = item;
			items[ix].gameObject.AddComponent<BoxCollider>();

			itemsStartPos[ix] = item.transform.localPosition;
			if (puzzleBorder != null) {
				addPuzzleBorder(items[ix].gameObject, puzzleBorder);
			}
		}

		GameObject remixButton = findWithNameDeep(remixButtonName);
		if(remixButton != null){
			remixButton.GetComponent<TouchObject>().onTapActionExtern = restartGame;
		}

		// Shuffles once at start; checkFinish follows in case the random swaps leave every piece
		// in place.
		remixItems(null);
		checkFinish();
	
	}



	protected override void StartGame(){
		
		
		
		base.StartGame();
		
		startHelper ();
		
		
	}
	
	/// <summary>
	/// The helper demonstrates on the first piece, and colliders stay disabled and pieces frozen
	/// until the helper calls endHelper.
	/// </summary>
	void startHelper(){
		GameObject helper = Instantiate (Resources.Load ("HELP-PUZZLE")) as  GameObject;
		helper.transform.parent = transform;
		GamePuzzle_Helper help = helper.GetComponent<GamePuzzle_Helper> ();
		help.Play (items[0].gameObject, endHelper);
		
		foreach (ObjectDrag item in items) {
			item.GetComponent<Collider> ().enabled = false;
			item.freeze ();
		}
	}
	
	void endHelper(){
		foreach (ObjectDrag item in items) {
			item.GetComponent<Collider> ().enabled = true;
			item.unfreeze();
		}
		
	}

	void addPuzzleBorder(GameObject item, GameObject border){

		GameObject b = Instantiate<GameObject>(border);
		RedrawSprite(b);
		b.transform.parent = item.transform;
		 
		// Vector3.back is one unit toward the camera, so the border draws in front of its piece.
		b.transform.localPosition = Vector3.back;

	}

	/// <summary>
	/// Reshuffles on the remix button; if the puzzle was already solved, the pieces fade back in,
	/// the picture fades out and finish is cleared so checkFinish can fire again.
	/// </summary>
	void restartGame(){

		remixItems (null);
		
		foreach (ObjectDrag item in items) {
			item.setBasePosition(item.transform.localPosition);
		}

		if (finish) {
			iTween.FadeTo(findWithNameDeep(itemsContainer), 1f, fadeTime);
			if (pic != null) {
				iTween.FadeTo(pic, 0f, fadeTime);
			}
			finish = false;
		}

	}
	
	/// <summary>
	/// With null, each piece in turn swaps position and base position with a randomly chosen piece
	/// (possibly itself), then the new layout is saved. With an index array, piece ix is placed at
	/// start slot sortIxs[ix], the same layout getSordIndexes produces.
	/// </summary>
	void remixItems(int[] sortIxs){

		if (sortIxs == null) {
			for (int ix=0; ix<items.Length; ix++){
				
				ObjectDrag item = items[ix];
				item.GetComponent<Collider>().enabled = true;
				
				int ix2 = UnityEngine.Random.Range(0, items.Length);
				ObjectDrag item2 = items[ix2];
				
				Vector3 item_localPosition = item.transform.localPosition;
				Vector3 item2_localPosition = item2.transform.localPosition;
				
				item.transform.localPosition = item2_localPosition;
				item2.transform.localPosition = item_localPosition;
				
				item.setBasePosition(item2_localPosition);
				item2.setBasePosition(item_localPosition);
				
			}

			ACCOUNT.SetPuzzle(getSordIndexes());
			ACCOUNT.Save();
		}else{
			for (int ix=0; ix<items.Length; ix++){
				Vector3 pos = itemsStartPos[sortIxs[ix]];
				items[ix].transform.localPosition = pos;
				items[ix].setBasePosition(pos);
			}
		}
	}

	/// <summary>
	/// For each piece, finds the start slot within 10 units of its base position in x and y, so
	/// ixs[i] = j means piece i sits in slot j. If two slots match, the later one wins, and with no
	/// match the entry stays 0.
	/// </summary>
	int[] getSordIndexes(){
		int[] ixs = new int[items.Length];

		for(int i=0; i<items.Length; i++){
			Vector2 itemPos = items[i].getBasePosition();

			for(int j=0; j<itemsStartPos.Length; j++){
				if(((Vector2)itemsStartPos[j]-itemPos).magnitude < 10){
					ixs[i] = j;

				}
			}
			
		}

		return ixs;
	}

	
	void onItemTap(int id){
		// Only one piece can be held, and later taps are ignored until release resets
		// currentItemId.
		if (currentItemId == 0) {
			
			foreach (ObjectDrag item in items) {
				if (item != null && item.gameObject.GetInstanceID() == id) {
					currentItemId = id;
				}
			}
			if (currentItemId != 0) {
				
				foreach (ObjectDrag item in items) {
					if (item != null) {
						GameObject obj = item.gameObject;
						if (obj.GetInstanceID () == id) {
							// Lifts the held piece 10 units toward the camera so it draws over the
							// others while dragged, while the other pieces lose their colliders
							// and cannot be picked up.
							obj.transform.position += Vector3.back * 10;
						} else {
							obj.GetComponent<Collider> ().enabled = false;
						}
					}
				}
			
				playAudio(audioTap);
			}
		}
		
	}
	
	/// <summary>
	/// Returns the size from SpriteTextureMap2D if present, otherwise the sprite's pixel rect,
	/// otherwise zero.
	/// </summary>
	Vector2 GetSize(GameObject obj){
		
		SpriteTextureMap2D sp = obj.GetComponent<SpriteTextureMap2D> ();
		if (sp != null) {
			return sp.getSize();
		}
		
		SpriteRenderer spRend = obj.GetComponent<SpriteRenderer> ();
		if (spRend != null) {
			Rect r = spRend.sprite.rect;
			Debug.Log(r.ToString());
			return new Vector2(r.width, r.height);
		}
		
		Debug.Log ("--- NO TEXTURE! ----");
		return Vector3.zero;
		
	}
	
	void onItemRelease(int id){
		currentItemId = 0;
		
		// The first piece's size stands for every cell, so the pieces are taken to be equal in
		// size.
		Vector2 drag_sizes = GetSize (items [0].gameObject);
		bool isSlide = false;
		
		// Checks every pair and swaps only the first whose current positions are closer than half
		// a cell on both axes. Example: with a 100 by 80 cell, pieces at (130, 30) and (100, 0)
		// differ by 30 < 50 and 30 < 40, so each slides to the other's base position.
		for (int ix1 = 0; ix1<items.Length-1 && !isSlide; ix1++) {
			ObjectDrag item1 = items [ix1];
			
			for(int ix2 = ix1+1; ix2<items.Length && !isSlide; ix2++){
				ObjectDrag item2 = items [ix2];
				
				Vector3 item1_localPosition = item1.transform.localPosition;
				Vector3 item2_localPosition = item2.transform.localPosition;
				
				if(
					Mathf.Abs(item1_localPosition.x - item2_localPosition.x) < drag_sizes.x/2f && 
					Mathf.Abs(item1_localPosition.y - item2_localPosition.y) < drag_sizes.y/2f
					){
					
					Vector3 item1_basePosition = item1.getBasePosition();
					Vector3 item2_basePosition = item2.getBasePosition();
					
					item1.goToBasePosition(item2_basePosition);
					item2.goToBasePosition(item1_basePosition);
					
					isSlide = true;
					
				}
				
			}
		}
		
		playAudio(audioRelease);
		// Colliders disabled by onItemTap are restored unless the puzzle is now solved, in which
		// case checkFinish has turned them off.
		if(!checkFinish()){
			foreach (ObjectDrag item in items) {
				item.GetComponent<Collider> ().enabled = true;
			}
		}

		ACCOUNT.SetPuzzle(getSordIndexes());
		ACCOUNT.Save();
	}
	
	/// <summary>
	/// The completion runs once per solve, guarded by finish, and the method still returns true
	/// when the puzzle was solved earlier.
	/// </summary>
	bool checkFinish(){
		
		if (isFinish () && !finish) {
			foreach (ObjectDrag item in items) {
				item.GetComponent<Collider> ().enabled = false;
			}
			
			iTween.FadeTo(findWithNameDeep(itemsContainer), 0, fadeTime);
			if(pic != null){
				iTween.FadeTo(pic, 1, fadeTime);
			}
			
			finish = true;
			SendMessage(onFinishMessage);
			GameWinPuzzle();
		}
		return finish;
	}
	
	/// <summary>
	/// Solved when each piece's base position lies within 10 units, in x and y, of its own start
	/// slot.
	/// </summary>
	bool isFinish(){
		
		bool res = true;
		for (int ix=0; ix<items.Length; ix++) {
			Vector3 v1 = items [ix].getBasePosition ();
			Vector3 v2 = itemsStartPos[ix];
			float diff = ((Vector2)v1 - (Vector2)v2).magnitude;
			if (diff > 10) {
				res = false;
			}
		}
		return res;
	}
	/// <summary>
	/// Without a finish button the win is reported at once; otherwise play stops, stars and time
	/// are captured now, and the win waits for onTapFinish.
	/// </summary>
	void GameWinPuzzle(){
		if (buttonFinish == null) {
			GameWin();
		} else {
			started = false;
			timePuzzle = Time.time - startTime;
			starsPuzzle = currStars();

			buttonFinish.SetActive(true);
			iTween.FadeFrom(buttonFinish, 0, 0.5f);
			playAudio(audioPuzzleComplete);
		}
	}

	/// <summary>
	/// Disables the button's collider before reporting the stars and time stored at completion.
	/// </summary>
	void onTapFinish(int id){
		buttonFinish.GetComponent<Collider> ().enabled = false;
		iTween.FadeTo(buttonFinish, 0, 0.5f);

		GameWin (starsPuzzle, timePuzzle);


	}
	
}
