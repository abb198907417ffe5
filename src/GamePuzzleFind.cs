/*
 * Runs a memory game: each round, a few cards drawn at random from the unused pool are shown face
 * up and turned back over, and the player must then tap those same cards among all the others.
 * Cards report finished flips through onItemOpen and onItemClose, which count the flips to move
 * from the show phase to the guessing phase (roundStarted). A wrong tap counts a mistake and
 * replays the show phase. Finding every drawn card fades them out and starts the next round, or
 * wins once the pool is empty. Stars fall with the mistake count, and reaching failCountMax fails
 * the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GamePuzzleFind : Game{

	public string itemsContainer = "PUZZLE";
	public int itemsOpenNumber = 3;
	public float showTime = 1;
	public AudioClip audioTap;
	public AudioClip audioCorrect;
	public AudioClip audioWrong;
	public int failCountMax = 3;
	public float failDelay = 1;
	public string onWrongMessage;
	public float fadeTime = 1;

	public GameObject puzzleBorder;
	public GameObject puzzleBack;
	public string resultPictureName;
	public string remixButtonName;
	public GameObject buttonFinish;

	/// <summary>
	/// items is indexed in sorted child order; a slot becomes null once its card has been used in a
	/// round, and itemsIndexList holds the indices not yet drawn.
	/// </summary>
	GamePuzzleFind_Item[] items;
	int failCount = 0;
	/// <summary>
	/// Counts flip completions and is reset at each phase change, so it counts shown, closed or
	/// found cards in turn.
	/// </summary>
	int itemsOpenCount = 0;
	GameObject pic;
	ArrayList itemsIndexList;
	bool roundStarted;
	
	protected override void Init(){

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

		interFace.InitStars (failCountMax, 2, 1);
		interFace.SetProgressCircle (failCountMax, failCountMax);

		initItems ();

	}

	/// <summary>
	/// Example with failCountMax 3: no mistakes give 3 stars, one gives 2, two give 1, and three
	/// give 0.
	/// </summary>
	protected override int currStars(){
		if (failCount == 0) {
			return 3;
		} else if (failCount == 1) {
			return 2;
		} else if (failCount < failCountMax) {
			return 1;
		}
		return 0;
	}

	private void initItems(){

		GameObject[] childs = ObjBase.GetChilds (gameObject, itemsContainer);
		
		childs = PUBLIC.SortByIndex (childs);

		items = new GamePuzzleFind_Item[childs.Length];

		itemsIndexList = new ArrayList ();
		for (int ix=0; ix<items.Length; ix++) {
			items [ix] = childs[ix].AddComponent<GamePuzzleFind_Item>();

			items[ix].audioAction = audioTap;
			items[ix].Init(puzzleBorder, puzzleBack, onItemOpen, onItemClose);
			items[ix].SetActive(false);
			itemsIndexList.Add(ix);
		}
	}

	protected override void StartGame(){
		
		
		
		base.StartGame();
		
		StartRound ();
		
		
	}
	void StartRound(){
		// Cards shown in the previous round are deleted, so only unused cards remain on the board.
		for (int ix=0; ix<items.Length; ix++) {
			if(items[ix] != null && items[ix].IsActive()){
				ObjBase.Delete(items[ix].gameObject);
				items[ix] = null;
			}
		}
		// The last round shows only the unused cards that are left; each draw removes its index, so
		// a card is never picked twice.
		itemsOpenNumber = Mathf.Min(itemsOpenNumber, itemsIndexList.Count);
		for (int ix=0; ix<itemsOpenNumber; ix++) {
			int indIx = UnityEngine.Random.Range(0, itemsIndexList.Count);
			
			items[(int)itemsIndexList[indIx]].SetActive(true);
			
			itemsIndexList.RemoveAt(indIx);
		}

		RestartRound ();
	}

	IEnumerator RestartRound(float delay){
		yield return new WaitForSeconds (delay);

		RestartRound ();
	}

	/// <summary>
	/// Enters the show phase: the counter is cleared, taps are blocked, and the active cards flip
	/// open, each completed flip reaching onItemOpen.
	/// </summary>
	void RestartRound(){
		roundStarted = false;
		itemsOpenCount = 0;
		foreach(GamePuzzleFind_Item item in items){
			if(item != null){
				item.GetComponent<Collider>().enabled = false;
				if(item.IsActive()){
					item.OpenItem();
				}
			}
		}
	}

	/// <summary>
	/// After the delay, closes every active card with colliders off.
	/// </summary>
	IEnumerator GoRound(float delay){
		yield return new WaitForSeconds (delay);
		
		for (int ix=0; ix<items.Length; ix++) {
			items[ix].GetComponent<Collider>().enabled = false;
			if(items[ix].IsActive()){
				items [ix].CloseItem ();
			}
		}
	}

	/// <summary>
	/// Opens or closes every active card with colliders off.
	/// </summary>
	void openItems(bool open){
		
		for (int ix=0; ix<items.Length; ix++) {
			if (items != null) {
				items[ix].GetComponent<Collider>().enabled = false;
				if(items[ix].IsActive()){
					if(open){
						items[ix].OpenItem();
					}else{
						items[ix].CloseItem();
					}
				}
			}
		}

	}

	/// <summary>
	/// Maps an instance ID from a card callback back to its card; deleted cards give null.
	/// </summary>
	GamePuzzleFind_Item getItem(int id){
		foreach(GamePuzzleFind_Item item in items){
			if(item != null && item.gameObject.GetInstanceID() == id){
				return item;
			}
		}
		return null;
	}

	IEnumerator StartRound (float delay) {
		yield return new WaitForSeconds(delay);
		
		StartRound ();
		
	}

	void onItemOpen(int id){
		// Flips are ignored unless the game is running.
		if(started){
		if(roundStarted){
			GamePuzzleFind_Item item = getItem (id);
			if(item != null){
				item.gameObject.GetComponent<Collider>().enabled = false;
				// A card outside this round's draw is a mistake: any open cards are turned back
				// and, after failDelay, the show phase replays the same draw.
				if(!item.IsActive()){
					playAudio(audioWrong);
					

					SendMessage(onWrongMessage);
					failCount ++;
					
					
					interFace.SetProgressCircle(failCountMax-failCount);

					if(failCount >= failCountMax){
						GameFail();
					}else{
						foreach(GamePuzzleFind_Item item1 in items){
							if(item1 != null && item1.IsOpen()){
								item1.CloseItem();
							}
						}
						StartCoroutine(RestartRound(failDelay));
					}
				

				}else{

					itemsOpenCount ++;
					// Once all drawn cards are found, they fade out and the next round starts
					// after 2 seconds, or the game is won if no unused indices remain.
					if(itemsOpenCount >= itemsOpenNumber){
						itemsOpenCount = 0;

						for(int ix=0; ix<items.Length; ix++){
							if(items[ix] != null && items[ix].IsActive()){
								iTween.FadeTo(items[ix].gameObject, 0, 0.5f);
							}
						}
						
						
						playAudio(audioCorrect);

						
						if(itemsIndexList.Count < 1){
							GameWinPuzzle();
						}else{
							StartCoroutine(StartRound(2));
						}
						
					}
				}
			}
		}else{
			// Show phase: once every drawn card has opened, they all close again after showTime.
			itemsOpenCount ++;
			if(itemsOpenCount >= itemsOpenNumber){
				itemsOpenCount = 0;
				
				for(int ix=0; ix<items.Length; ix++){
					if(items[ix] != null && items[ix].IsActive()){
						items[ix].CloseItem(showTime);
					}
				}
			}
		}
		}
	}
	
	void onItemClose(int id){
		// When every shown card has closed, the guessing phase begins and all remaining cards
		// accept taps.
		if (!roundStarted) {
			itemsOpenCount ++;

			if (itemsOpenCount >= itemsOpenNumber) {
				roundStarted = true;
				itemsOpenCount = 0;

				for(int ix=0; ix<items.Length; ix++){
					if(items[ix] != null){
						items[ix].GetComponent<Collider>().enabled = true;
					}
				}


			}
		}
	}

	/// <summary>
	/// Without a finish button the win is reported with stars and the mistake count; otherwise play
	/// stops, the button fades in, onFinishMessage is sent, and onTapFinish reports the win.
	/// </summary>
	void GameWinPuzzle(){
		if (buttonFinish == null) {
			GameWin(currStars(), "mistakes", failCount);
		} else {

			started = false;
			buttonFinish.SetActive(true);
			iTween.FadeFrom(buttonFinish, 0, 0.5f);

			SendMessage(onFinishMessage);
		}
	}

	void onTapFinish(int id){
		buttonFinish.GetComponent<Collider> ().enabled = false;
		iTween.FadeTo(buttonFinish, 0, 0.5f);

		GameWin (currStars(), "mistakes", failCount);
		
		
	}
	
}
