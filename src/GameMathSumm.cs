/*
 * Runs an addition quiz. Each round shows two groups of pictures, n1 and n2 items, plus a third
 * group that either shows both groups combined or a deliberately wrong variant, and the player
 * answers with the yes and no buttons. currCorrectState holds whether the combined group is right.
 * roundStarted gates the buttons from the moment a round is built until it is answered. Each
 * answer advances progress and then schedules the next round after the feedback sound, until
 * maxCount rounds or maxFailCount mistakes end the game.
 */
using UnityEngine;
using System.Collections;

public class GameMathSumm:Game{
	public string messageToStartRound;
	public int maxValue = 5;
	public GameObject[] setProtos;
	public string placesContainer = "PLACES";
	public string[] itemPicNames;
	public int maxCount = 15;
	public int maxFailCount = 5;
	public AudioClip onCorrectAudio;
	public AudioClip onWrongAudio;
	public string onCorrectMessage;
	public string onWrongMessage;
	public string onNextRoundMessage;
	public float nextRoundDelay;

	private GameObject [] places;
	private ProgressBar progressBar;
	private int currCorrectState = -1;
	private int currCount = 0;
	private int failCount = 0;
	private bool roundStarted;

	/// <summary>
	/// Maps mistakes to stars: no mistakes gives 3, one gives 2, fewer than maxFailCount gives 1,
	/// and reaching the limit gives 0.
	/// </summary>
	protected override int currStars(){
		if (failCount == 0) {return 3;}
		if (failCount == 1) {return 2;}
		if (failCount < maxFailCount) {return 1;}
		return 0;
	}

	protected override void Init(){
		// Answer places are taken in index order. Index 0 and 1 hold the addends and index 2 holds
		// the sum set.
		places = PUBLIC.SortByIndex (ObjBase.GetChilds (gameObject, placesContainer));

		progressBar = findWithNameDeep ("PROGRESS").GetComponent<ProgressBar> ();
		progressBar.Init (maxCount, 0);

		interFace.InitStars (maxFailCount, 2f, 1f);
		interFace.SetProgressCircle (maxFailCount, maxFailCount);

		Menu.attachTapAction(gameObject, "button-yes", onYes);
		Menu.attachTapAction(gameObject, "button-no", onNo);
	}

	protected override void StartGame(){
		base.StartGame ();
		roundStarted = false;
		nextRound ();
	}

	/// <summary>
	/// Builds one group under a place from setProtos[n]. With correct of 1 or more, every child
	/// shows itemPicName. Otherwise some children take a random other picture from the list with
	/// itemPicName removed.
	/// </summary>
	private GameObject createSet(GameObject place, string itemPicName, int correct, int n){
		string[] itemPicNameX = null;
		GameObject proto = setProtos [n];
		GameObject obj = Instantiate (proto, place.transform.position, place.transform.rotation) as GameObject;
		obj.transform.parent = place.transform;
		if (correct < 1) {
			itemPicNameX = new string[itemPicNames.Length - 1];
			int ii = 0;
			for(int i=0;i<itemPicNames.Length;i++){
				if(itemPicNames[i]!=itemPicName){
					itemPicNameX[ii]=itemPicNames[i];
					ii++;
				}
			}
		}
		int nonCorrectNumber = Random.Range (n - 1, n);
		if (n < 1) {nonCorrectNumber = -1;}
		for (int i=0; i<obj.transform.childCount; i++) {
			SpriteTextureMap2D st = obj.transform.GetChild(i).gameObject.GetComponent<SpriteTextureMap2D>();
			string pic = itemPicName;
			if(correct < 1 && i > nonCorrectNumber){
				pic =itemPicNameX [Random.Range (0, itemPicNameX.Length)];
			}
			if (pic.Contains(".png") == false) {pic += ".png";}
			st.setPictureName(pic);
		}
		return obj;
	}

	private IEnumerator nextRoundPrepare(float delay){
		yield return new WaitForSeconds(delay);
		nextRound ();
	}

	/// <summary>
	/// Sends onNextRoundMessage first, then builds the round either at once or after nextRoundDelay
	/// through the coroutine overload.
	/// </summary>
	private void nextRound(){
		SendMessage (onNextRoundMessage);
		if (nextRoundDelay > 0) {
			StartCoroutine (nextRound (nextRoundDelay));
		} else {
			nextRoundGo ();
		}
	}

	private IEnumerator nextRound(float delay){
		yield return new WaitForSeconds(delay);
		nextRoundGo ();
	}

	/// <summary>
	/// Old sets are removed first. Each place is expected to hold at most one child.
	/// </summary>
	private void nextRoundGo(){
		foreach (GameObject place in places) {
			if(place.transform.childCount>0){
				ObjBase.Delete(place.transform.GetChild(0).gameObject);
			}
		}

		int n3max = Mathf.Min (maxValue, setProtos.Length);
		Debug.Log ("n3max=" + n3max);
		// n3 falls in 2..n3max and n1 in 1..n3-1, so n2 is always at least 1. For example, with
		// maxValue 5 and six prototypes, n3max is 5, and n3 = 4, n1 = 1 gives n2 = 3.
		int n3 = Random.Range (2, n3max + 1);
		int n1 = Random.Range (1, n3);
		int n2 = n3 - n1;
		string pic1 = itemPicNames [Random.Range (0, itemPicNames.Length)];
		string pic2 = itemPicNames [Random.Range (0, itemPicNames.Length)];
		// Rounding a random float in 0..1 gives 0 or 1. A value of 1 means the sum set is correct.
		currCorrectState = Mathf.RoundToInt(Random.Range (0f, 1f));
		createSet (places [0], pic1, 1, n1 - 1);
		createSet (places [1], pic2, 1, n2 - 1);
		// Wrong variants. rnd 1 and 2 drop one item of pic1 or pic2. If a larger prototype exists,
		// rnd 4 adds one pic1 and other values add one pic2. Otherwise, when the pictures differ,
		// one item moves from one picture to the other with the total kept. When the pictures
		// match, a smaller random total is used.
		if (currCorrectState < 1) {
			int rnd = Random.Range (0, 7);
			if (rnd == 1) {
				createSet (places [2], pic1, n1 - 1, pic2, n2, n3 - 1);
			} else if (rnd == 2) {
				createSet (places [2], pic1, n1, pic2, n2 - 1, n3 - 1);
			} else if (n3 < setProtos.Length) {
				if (rnd == 4) {
					createSet (places [2], pic1, n1 + 1, pic2, n2, n3 + 1);
				} else {
					createSet (places [2], pic1, n1, pic2, n2 + 1, n3 + 1);
				} 
			} else if (pic1 != pic2) {
					if (rnd == 6) {
						createSet (places [2], pic1, n1 + 1, pic2, n2 -1, n3);
					} else {
						createSet (places [2], pic1, n1 - 1, pic2, n2 + 1, n3);
					} 
			} else {
				createSet (places [2], pic1, n1, pic2, n2, Random.Range(1,n3));
			}
		} else {
			createSet (places [2], pic1, n1, pic2, n2, n3);
		}
		// Without a start message the round is answerable at once. Otherwise CatchMessage_This
		// opens it.
		if (messageToStartRound == null || messageToStartRound.Length < 1) {
			roundStarted = true;
		}
		Debug.Log ("nextRound n1=" + n1 + " n2=" + n2 + " n3=" + n3 + " correct=" + currCorrectState);
	}

	/// <summary>
	/// Returns strs minus every entry equal to one in strRemove, in the original order, or null if
	/// nothing is left. For example, {"a","b","c"} minus {"b"} gives {"a","c"}.
	/// </summary>
	public  string[] getStrs(string[] strs, string[] strRemove){
		ArrayList strX = new ArrayList();
		for(int i=0; i<strs.Length; i++){
			string str = strs[i];
			for(int j=0; j<strRemove.Length; j++){
				if(str == strRemove[j]){
					str = null;
				}
			}
			if(str!=null){
				strX.Add(str);
			}
		}
		if(strX.Count < 1){return null;}
		string[] strsX = new string[strX.Count];
		for(int i=0; i<strsX.Length; i++){
			strsX[i] = (string)strX[i];
		}
		return strsX;
	}
	
	/// <summary>
	/// Builds the sum set from setProtos[n-1]. The first count1 children show pic1, the next count2
	/// show pic2, and any remaining children show a random picture different from both.
	/// </summary>
	private GameObject createSet(GameObject place, string itemPicName1, int count1, string itemPicName2, int count2, int n){
		Debug.Log ("pic1=" + itemPicName1 + " count1=" + count1 + " pic2=" + itemPicName2 + " count2=" + count2 + " n=" + n);
		GameObject proto = setProtos [n-1];
		GameObject obj = Instantiate (proto, place.transform.position, place.transform.rotation) as GameObject;
		obj.transform.parent = place.transform;
		string[] itemPicNameX = getStrs (itemPicNames, new string[]{itemPicName1,itemPicName2});
		string picX = null;
		if (itemPicNameX != null) {
			picX = itemPicNameX [Random.Range (0, itemPicNameX.Length)];
		}
		for (int i=0; i<obj.transform.childCount; i++) {
			SpriteTextureMap2D st = obj.transform.GetChild(i).gameObject.GetComponent<SpriteTextureMap2D>();
			string pic = null;
			if(i < count1){
				pic = itemPicName1;
			}else if(i - count1 < count2){
				pic = itemPicName2;
			}else{
				pic = picX;
			}
			if (pic.Contains(".png") == false) {pic += ".png";}
			st.setPictureName(pic);
		}
		return obj;
	}

	/// <summary>
	/// Clearing roundStarted first ignores further taps until the next round is built.
	/// </summary>
	private void onCorrect(){
		roundStarted = false;
		playAudio (onCorrectAudio);
		SendMessage (onCorrectMessage);
		currCount++;
		progressBar.SetCount (currCount);
		if (currCount >= maxCount) {
			started = false;
			GameWin (currStars (), "mistakes", failCount);
		} else {
			// The next round waits for the feedback clip to finish.
			StartCoroutine (nextRoundPrepare (onCorrectAudio.length));
		}
	}

	/// <summary>
	/// A wrong answer still uses up a round. Its progress slot is marked with a cross at the index
	/// the round would have filled.
	/// </summary>
	private void onWrong(){
		roundStarted = false;
		playAudio (onWrongAudio);
		SendMessage (onWrongMessage);
		failCount++;
		currCount++;
		progressBar.SetCross (currCount-1);
		interFace.SetProgressCircle (maxFailCount - failCount);
		interFace.SetStars (currStars());
		// The fail limit is checked before the round limit, so a last-round mistake that reaches
		// maxFailCount is a fail.
		if (failCount >= maxFailCount) {
			GameFail ();
		} else if (currCount >= maxCount) {
			GameWin(currStars (), "mistakes", failCount);
		} else {
			StartCoroutine (nextRoundPrepare (onWrongAudio.length));
		}
	}

	private void onYes(){
		if (started && roundStarted) {
			if(currCorrectState>0){
				onCorrect();
			}else{
				onWrong();
			}
		}
	}

	private void onNo(){
		if (started && roundStarted) {
			if(currCorrectState<1){
				onCorrect();
			}else{
				onWrong();
			}
		}
	}

	protected override void CatchMessage_This(string message){
		if (message == messageToStartRound) {
			roundStarted = true;
		}
	}
}
