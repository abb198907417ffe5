/*
 * Runs a word-assembly game. For each entry in words, the letters are laid out as font glyphs
 * under a container, mixCount of them are covered by draggable patches, and the patches are
 * scrambled; the player drags them back into word order. Init moves the container offscreen and
 * sizes the progress bar and the items array. StartGame calls PrepareRound, which builds the word
 * and slides it in, and the tween's completion calls StartRound to make the patches draggable.
 * While one patch is held, Update_This swaps it with any patch whose base x it nears. When the
 * held patch returns, checkFinish compares the patch letters with requiredText and either slides
 * the word out toward the next PrepareRound or calls GameWin.
 */
using UnityEngine;

public class GameWordAssemble : Game 
{
	/// <summary>
	/// Number of letters covered per word; it also sizes items, and getIndexes rejects any word not
	/// longer than twice this value.
	/// </summary>
	public int mixCount = 3;
	public string wordsContainer = "WORD";

	public int fontSize = 60;
	public string[] words;
	public GameObject patchProto;
	public Material fontMaterial;
	public AudioClip onTouchItemAudio;
	public AudioClip onPlaceItemAudio;
	public AudioClip onSuccessAudio;
	public string onSuccessMessage = null;
	
	/// <summary>
	/// Index in items of the patch being dragged, or -1 when none is held; onItemTouch only accepts
	/// a touch while it is -1, so one patch moves at a time.
	/// </summary>
	private int currItemIndex = -1;
	private GameObject objectWord;

	/// <summary>
	/// Spacing between letter centres in local units, and the basis of the swap distance in
	/// Update_This (two thirds of it, 33.3 for 50).
	/// </summary>
	public int fontDist = 50;

	private Vector3 wordBasePos;
	private ObjectDrag[] items;
	private int countRound;
	private string requiredText;
	private ProgressBar progressBar;

	protected override void Init()
	{
		objectWord = findWithNameDeep(wordsContainer);
		wordBasePos = objectWord.transform.localPosition;
		// The word waits 1400 units to the left so PrepareRound's tween can slide it into
		// wordBasePos.
		objectWord.transform.localPosition = wordBasePos + Vector3.left*1400f;
		progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(words.Length, 0);
		items = new ObjectDrag[mixCount];
	}

	protected override void StartGame()
	{
		base.StartGame();
		PrepareRound();
	}

	/// <summary>
	/// Returns the patch prototype's width from whichever of the two size components it carries, or
	/// 0 if it has neither.
	/// </summary>
	private float getFontDist()
	{
		SpriteTextureMap2D patch_map = patchProto.GetComponent<SpriteTextureMap2D>();
		if(patch_map != null)
			return patch_map.getSize().x;
		
		Sprite2D patch_sprite = patchProto.GetComponent<Sprite2D>();
		if(patch_sprite != null)
			return patch_sprite.getSize().x;
		
		return 0;
	}

	/// <summary>
	/// Draws random positions, retrying recursively, until the pick is not a space and does not
	/// clash with a filled slot (-1 slots are ignored). For the first word.Length*50 attempts, a
	/// pick next to a chosen index or with the same letter counts as a clash; after that only an
	/// exact repeat does. Example: in "CAT" with 1 chosen, picks 0 and 2 are refused until count
	/// reaches 150.
	/// </summary>
	int getRandomIndex(string word, int[] hasIndexes, int count)
	{
		count++;
		int rand_n = Random.Range(0, word.Length);
		if(word[rand_n] == ' ')
			return getRandomIndex(word, hasIndexes, count);
		
		bool fuu = false;
		for(int i = 0; i < hasIndexes.Length; i++)
		{
			if(hasIndexes[i] >= 0)
			{
				if(count < word.Length * 50)
				{
					if(Mathf.Abs(rand_n - hasIndexes[i]) <= 1 ||
					   word[hasIndexes[i]] == word[rand_n])
						fuu = true;
				}
				else
				{
					if(rand_n == hasIndexes[i])
						fuu = true;
				}
			}
		}
		
		if(fuu)
			return getRandomIndex(word, hasIndexes, count);
		
		return rand_n;
	}

	/// <summary>
	/// Returns one distinct letter position per item, or null when the word has at most 2*mixCount
	/// characters (6 or fewer for mixCount 3). items must already be sized by Init.
	/// </summary>
	int[] getIndexes(string word)
	{
		if(mixCount*2 >= word.Length)
		{
			Debug.LogError("WORD TOO SHORT!");
			return null;
		}
		
		int[] result = new int[items.Length];
		for(int i = 0; i < result.Length; i++)
		{
			result[i] = -1;
		}
		
		for(int i = 0; i < result.Length; i++)
		{
			int rand_n = getRandomIndex(word, result, 0);
			result[i] = rand_n;
			Debug.Log(rand_n);
		}
		
		for(int i = 1; i < result.Length; i++)
		{
			if(result[i] < result[i-1])
			{
				int swap = result[i];
				result[i] = result[i-1];
				result[i-1] = swap;
			}
		}
		return result;
	}

	void clearObjectWord()
	{
		if(objectWord.transform.childCount > 0)
		{
			// Children are copied into an array first so the deleting loop does not walk the
			// transform's live child list.
			GameObject[] chars = new GameObject[objectWord.transform.childCount];
			for(int i = 0; i < objectWord.transform.childCount; i++)
			{
				chars[i] = objectWord.transform.GetChild(i).gameObject;
			}
			for(int i = 0; i < chars.Length; i++)
			{
				ObjBase.Delete(chars[i]);
			}
		}
	}

	void NextRound()
	{
		// Slides the finished word 1400 units right in 0.5s; iTween then calls PrepareRound on
		// this object, which snaps the container back to the left.
		Vector3 shiftPos = wordBasePos + Vector3.right*1400f;
		iTween.MoveTo( objectWord, iTween.Hash("position", shiftPos, "time", 0.5f, "oncompletetarget", this.gameObject, "islocal", true, "easetype", "linear", "oncomplete", "PrepareRound") );
	}

	void PrepareRound()
	{
		// Shows the 1-based number of the round being built.
		progressBar.SetCount(countRound + 1);
		clearObjectWord();
		objectWord.transform.localPosition = wordBasePos + Vector3.left*1400f;
		// Starting from null works because += on a null string simply yields the appended text.
		requiredText = null;

		string strWord = words[countRound];
		int[] indexes = getIndexes(strWord);
		GameObject[] itemsObj = new GameObject[items.Length];
		
		int j = 0;
		for(int i = 0; i < strWord.Length; i++)
		{
			if(strWord[i] != ' ')
			{
				GameObject addObj = getFontChar(strWord[i]);
				addObj.transform.parent = objectWord.transform;
				// Centres the word on the container: letter i sits at (i - (len-1)/2)*fontDist, so
				// a 5-letter word with fontDist 50 spans -100 to 100. Spaces keep their slot but
				// get no glyph.
				addObj.transform.localPosition = Vector3.right * ( i - (strWord.Length-1)/2.0f) * fontDist + Vector3.back;
				
				for(int k = 0; k < indexes.Length; k++)
				{
					if(indexes[k] == i)
					{
						// The glyph is reparented under a new patch so dragging the patch carries
						// the letter. ObjectInfo.txt_rus stores that letter for text comparisons.
						// Because i walks the word left to right, itemsObj and requiredText come
						// out in word order whatever order indexes holds.
						GameObject patch = (GameObject)Instantiate(patchProto);
						patch.transform.parent = objectWord.transform;
						patch.transform.localPosition = addObj.transform.localPosition;
						
						addObj.transform.parent = patch.transform;
						addObj.transform.localPosition = Vector3.back*0.5f;
						
						ObjectInfo oi = patch.AddComponent<ObjectInfo>();
						oi.txt_rus = strWord[i].ToString();
						requiredText += strWord[i].ToString();
						itemsObj[j] = patch;
						j++;
					}
				}
			}
		}

		Debug.Log("before mix -> " + getCurrText(itemsObj) + " vs " + requiredText);
		itemsObj = mixItems(itemsObj);
		Debug.Log("after mix -> " + getCurrText(itemsObj) + " vs " + requiredText);

		// The scrambled patches ride along as oncompleteparams, so they become draggable only once
		// the word has finished sliding in.
		iTween.MoveTo( objectWord, iTween.Hash("position", wordBasePos, "time", 0.5f, "oncompletetarget", this.gameObject, "islocal", true, "easetype", "linear", "oncompleteparams", itemsObj, "oncomplete", "StartRound") );
	}

	/// <summary>
	/// Attaches the drag behaviour and callbacks. items is filled in left-to-right slot order,
	/// which is the order getCurrText reads.
	/// </summary>
	void StartRound(GameObject[] objItems)
	{
		for(int i = 0; i < items.Length; i++)
		{
			ObjectDrag od = objItems[i].AddComponent<ObjectDrag>();
			od.backForceOn = true;
			od.onTouchActionExternId = this.onItemTouch;
			od.onReleaseAction = this.onItemRelease;
			od.onBackAction = this.onItemBack;
			items[i] = od;
		}
		Debug.Log("items mix -> " + getCurrText() + " vs " + requiredText);
	}

	/// <summary>
	/// Reorders the patches to follow WordMixer.Mix's letter order. For each character of mixedStr
	/// it takes the first unused patch with the same letter (case-insensitive) and moves it to the
	/// world position slot i held. Used entries in the input array are nulled, so duplicate letters
	/// map to distinct patches. Example: patches "ABC" at x0,x1,x2 mixed to "CAB" put C at x0, A at
	/// x1 and B at x2.
	/// </summary>
	GameObject[] mixItems(GameObject[] items)
	{
		string str = getCurrText(items);
		string mixedStr = WordMixer.Mix(str);
		Debug.Log("mixedStr = " + mixedStr);
		GameObject[] itemsMixed = new GameObject[items.Length];
		Vector3[] posArr = new Vector3[items.Length];
		for(int i = 0; i < items.Length; i++)
		{
			posArr[i] = items[i].transform.position;
		}
		for(int i = 0; i < mixedStr.Length; i++)
		{
			for(int j = 0; j < items.Length; j++)
			{
				if(itemsMixed[i] == null)
				{
					if(items[j] != null)
					{
						ObjectInfo oi = items[j].GetComponent<ObjectInfo>();
						if(oi.txt_rus.ToUpper() == mixedStr[i].ToString().ToUpper())
						{
							itemsMixed[i] = items[j];
							itemsMixed[i].transform.position = posArr[i];
							items[j] = null;
						}
					}
				}
			}
		}
		return itemsMixed;
	}

	GameObject getFontChar(char c)
	{
		string str = c.ToString();
		string fontName = fontMaterial.name;
		string mapName = fontMaterial.mainTexture.name;
		
		return FONT.getText(fontSize, fontName, mapName, FONT.Align.CENTER, FONT.VAlign.MIDDLE, 90, str);
	}

	/// <summary>
	/// Records the touched patch's index and disables every other patch's collider so a second
	/// patch cannot be grabbed mid-drag.
	/// </summary>
	void onItemTouch(int id)
	{
		if(currItemIndex < 0)
		{
			for(int i = 0; i < items.Length; i++)
			{
				if(items[i] != null)
				{
					if(items[i].gameObject.GetInstanceID() == id)
						currItemIndex = i;
					else
						items[i].GetComponent<Collider>().enabled = false;
				}
			}
			playAudio(onTouchItemAudio);
			Debug.Log(currItemIndex + " touched");
		}
	}

	/// <summary>
	/// Only plays a sound; drag state is cleared when the patch returns in onItemBack.
	/// </summary>
	void onItemRelease(int id)
	{
		playAudio(onPlaceItemAudio);
	}

	/// <summary>
	/// When the held patch has returned, clears the hold, re-enables all colliders and checks the
	/// word unless the game has already finished.
	/// </summary>
	void onItemBack(int id)
	{
		int i = getItemIndex(id);
		if(currItemIndex >= 0 && i == currItemIndex)
		{
			currItemIndex = -1;
			for(int j = 0; j < items.Length; j++)
			{
				if(items[j] != null)
					items[j].GetComponent<Collider>().enabled = true;
			}
			if(!finished)
				checkFinish();
		}
	}

	private int getItemIndex(int id)
	{
		for(int i = 0; i < items.Length; i++)
		{
			if(items != null && items[i].gameObject.GetInstanceID() == id)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Concatenates the letters in array order; starting from null yields just the letters, or null
	/// for an empty array.
	/// </summary>
	string getCurrText(GameObject[] items)
	{
		string currText = null;
		for(int i = 0; i < items.Length; i++)
		{
			currText += items[i].GetComponent<ObjectInfo>().txt_rus;
		}
		return currText;
	}

	string getCurrText()
	{
		string currText = null;
		for(int i = 0; i < items.Length; i++)
		{
			currText += items[i].gameObject.GetComponent<ObjectInfo>().txt_rus;
		}
		return currText;
	}

	void checkFinish()
	{
		string currText = getCurrText();
		// On a match every collider is disabled, the round counter advances and onSuccessMessage
		// is sent before choosing between the next round and the win.
		if(currText == requiredText)
		{
			foreach(ObjectDrag i in items)
			{
				i.GetComponent<Collider>().enabled = false;
			}

			countRound++;
			SendMessage(onSuccessMessage);
			if(countRound < words.Length) {
				NextRound();
				playAudio(onSuccessAudio);
			} else {
				GameWin();
				finished = true;
			}
		}
	}

	private ObjectDrag[] switchItems(int n1, int n2)
	{
		return switchItems(n1, n2, false);
	}
	
	/// <summary>
	/// Swaps the two patches' base positions. fast teleports both; otherwise only a patch not being
	/// dragged tweens to its new base, so the held one stays under the finger. The array slots are
	/// then swapped to keep items in slot order.
	/// </summary>
	private ObjectDrag[] switchItems(int n1, int n2, bool fast)
	{
		ObjectDrag od1 = items[n1].GetComponent<ObjectDrag>();
		ObjectDrag od2 = items[n2].GetComponent<ObjectDrag>();
		Vector3 pos1 = od1.getBasePosition();
		Vector3 pos2 = od2.getBasePosition();
		od1.setBasePosition(pos2);
		od2.setBasePosition(pos1);
		if(fast)
		{
			od1.transform.position = pos2;
			od2.transform.position = pos1;
		}
		else
		{
			if(!od1.IsDrag())
				od1.goToBasePosition();
			if(!od2.IsDrag())
				od2.goToBasePosition();
		}
		items[n1] = od2;
		items[n2] = od1;
		
		return items;
	}

	/// <summary>
	/// Each frame while a patch is held, compares its current x with every other patch's base x.
	/// Within two thirds of fontDist they swap, and currItemIndex follows the held patch into its
	/// new slot.
	/// </summary>
	protected override void Update_This()
	{
		if(currItemIndex >= 0)
		{
			for(int i = 0; i < items.Length; i++)
			{
				if(i != currItemIndex)
				{
					float dist = Mathf.Abs( (items[currItemIndex]).transform.position.x - items[i].getBasePosition().x);
					if(dist < fontDist*2.0f/3)
					{
						switchItems(currItemIndex, i);
						currItemIndex = i;
						Debug.Log("switch -> " + getCurrText() + " vs " + requiredText);
					}
				}
			}
		}
	}
}
