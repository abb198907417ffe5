/*
 * Plays timed rounds in which one child block of the ITEMS container is shown with its children
 * rearranged, and the player steps a walker between those children to take the one tagged as the
 * item. Buttons or keys move the walker only while it is idle. A take checks the nearest child
 * halfway through the take animation and, on success, starts the next round once the animation
 * ends. Update_This starts a new round when time runs out, and StartRound then counts the
 * unfinished round as a failure. The game is won when count reaches maxCount and lost at
 * maxFailCount failures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameToySorting : Game
{
	/// <summary>
	/// GO and TAKE block new moves, and TAKE also postpones the round timeout.
	/// </summary>
	private enum StateType
	{
		IDLE,
		GO,
		TAKE
	}

	public AudioClip correctAudio;
	public AudioClip incorrectAudio;
	public AudioClip failAudio;

	public string walkerName = "WALKER";

	public float walkerMoveTime = 0.5f;
	
	public string itemsContainer = "ITEMS";
	public string itemTag = "ITEM";
	
	public float maxShowTime = 10f;
	public float minShowTime = 3f;
	public float inOutTime = 1f;
	public int maxCount = 10;
	
	public int maxFailCount = 3;
	
	ObjectAnimationPlayer walker;
	StateType walkerState;

	GameObject[] itemBlocks;
	
	/// <summary>
	/// True before the first round and once the current round's item is taken; StartRound counts a
	/// failure when it is false.
	/// </summary>
	bool roundComplete = true;
	
	int currIndex = -1;
	
	Randomizer rnd;
	Randomizer rndCountDown;
	int count = 0;
	int failCount = 0;
	
	/// <summary>
	/// Stays -1 until the first round starts, which keeps Update_This from timing anything before
	/// it.
	/// </summary>
	float startRoundTime = -1f;
	float nextRoundTime = -1f;
	
	int lastNItem = -1;
	
	List<GameObject> listCountdown;
	float nextCountDownTime = -1f;
	
	ProgressBar progressBar;
	ProgressBar progressFail;
	ProgressBar progressTime;

	Randomizer rndItem;

	/// <summary>
	/// Same mapping as elsewhere: 0 failures give 3 stars, 1 gives 2, fewer than maxFailCount give
	/// 1, and otherwise 0.
	/// </summary>
	protected override int currStars()
	{
		if (failCount == 0)
			return 3;
		if (failCount == 1)
			return 2;
		
		return failCount < maxFailCount ? 1 : 0;
	}

	protected override void Init()
	{
		walker = findWithNameDeep(walkerName).GetComponent<ObjectAnimationPlayer>();
		SetWalkerState(StateType.IDLE);
		// All item blocks start hidden; StartRound shows one at a time.
		itemBlocks = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject, itemsContainer));
		foreach (GameObject obj in itemBlocks)
		{
			obj.SetActive(false);
		}
		rnd = new Randomizer(itemBlocks.Length);
		
		Menu.AttachTouchAction(gameObject, "button-left", onLeft);
		Menu.AttachTouchAction(gameObject, "button-right", onRight);
		Menu.attachTapAction(gameObject, "button-take", onTake);
		
		progressTime = findWithNameDeep("PROGRESS-TIME").GetComponent<ProgressBar>();
		
		progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(maxCount, 0f);
		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		// The fail bar starts full, and StartRound lowers it by one for each failure.
		progressFail.Init(maxFailCount, maxFailCount);
		
		interFace.InitStars(maxFailCount, 2f, 1f);
		interFace.SetProgressCircle(maxFailCount, maxFailCount);
	}
	
	protected override void StartGame()
	{
		base.StartGame();
		StartRound();
	}
	
	/// <summary>
	/// Shrinks linearly from maxShowTime to minShowTime as count goes from 0 to maxCount-1, then
	/// adds the fade-in time. Example: 10, 3 and 1 with maxCount 10 and count 3 give k=1/3, so
	/// 10-7/3+1 = 8.67 seconds.
	/// </summary>
	float getShowTime()
	{
		float k = Mathf.Min(1f, count / (float)(maxCount-1));
		float showTime = maxShowTime + (minShowTime - maxShowTime) * k + inOutTime;
		return showTime;
	}
	
	/// <summary>
	/// Replaces any earlier list with the untagged children of the block.
	/// </summary>
	void SetCountDown(GameObject container)
	{
		if (listCountdown != null) listCountdown.Clear();
		else listCountdown = new List<GameObject>();
		for (int i=0; i<container.transform.childCount; i++)
		{
			GameObject obj = container.transform.GetChild(i).gameObject;
			if (obj.tag != itemTag)
			{
				listCountdown.Add(obj);
			}
			
		}
		nextCountDownTime = -1f;
	}
	
	void StartRound()
	{
		if ((!finished) && started)
		{
			if (!roundComplete)
			{
				//fail
				failCount++;
				progressFail.SetCount(maxFailCount - failCount);
				playAudio(failAudio);
			}

			if (failCount < maxFailCount)
			{
				// Shows only the chosen block, rearranges its children, then fades it in from
				// transparent over inOutTime.
				currIndex = rnd.GetRandom();
				for (int i=0; i<itemBlocks.Length; i++)
				{
					if (i != currIndex)
					{
						itemBlocks[i].SetActive(false);
					}
					else
					{
						itemBlocks[i].SetActive(true);
						mixChilds(itemBlocks[i]);
						ObjBase.SetAlpha(itemBlocks[i], 0);
						SetCountDown(itemBlocks[i]);
						iTween.FadeTo(itemBlocks[i],1,inOutTime);
					}
				}
				float showTime = getShowTime();
				startRoundTime = Time.time;
				nextRoundTime = startRoundTime + showTime;
				
				// The time bar works in whole seconds, so 8.67 seconds shows as 9.
				progressTime.Init(Mathf.RoundToInt(showTime), Mathf.RoundToInt(showTime));
			}
			else
			{
				GameFail();
				// Setting finished stops Update_This and any later StartRound calls.
				finished = true;
			}
			roundComplete = false;
		}
	}

	/// <summary>
	/// Exchange sort in place by local x, ascending; the same array is returned.
	/// </summary>
	GameObject[] SortByX(GameObject[] objs)
	{
		for (int i=0; i<objs.Length-1; i++)
		{
			for (int j=i+1; j<objs.Length; j++)
			{
				Vector3 pi = objs[i].transform.localPosition;
				Vector3 pj = objs[j].transform.localPosition;
				if (pi.x > pj.x)
				{
					GameObject tmp = objs[i];
					GameObject tmpj = objs[j];
					objs[i] = tmpj;
					objs[j] = tmp;
				}
			}
		}
		return objs;
	}

	
	/// <summary>
	/// Needs at least two children. Each tagged child is moved to the height of child 0, or of
	/// child 1 when it is leftmost, so it lines up with the others. Then the first tagged child
	/// trades places with the child at a random index.
	/// </summary>
	void mixChilds(GameObject parentObj)
	{
		//sort by x
		GameObject[] childs = SortByX(ObjBase.GetChildsList(parentObj).ToArray());

		for (int i=0; i<childs.Length; i++)
		{
			iTween.Stop(childs[i]);
			if (childs[i].tag == itemTag)
			{
				Vector3 p = childs[i].transform.localPosition;
				if (i == 0)
				{
					p.y = childs[1].transform.localPosition.y;
				}
				else
				{
					p.y = childs[0].transform.localPosition.y;
				}
				childs[i].transform.localPosition = p;
			}
		}
		
		if (rndItem == null)
		{
			rndItem = new Randomizer(childs.Length);
		}
		
		// Capping at the last index keeps a random value past this block's child count in range.
		int max = Mathf.Min(rndItem.GetRandom(), childs.Length-1);
		if (max == lastNItem)
		{
			max = Mathf.Min(rndItem.GetRandom(), childs.Length-1);
		}
		
		for (int i=0; i<childs.Length; i++)
		{
			if (childs[i].tag == itemTag)
			{
				
				int j = max;

				Debug.Log("move "+childs[i].name+" to "+childs[j].name);
				
				Vector3 p = childs[i].transform.localPosition;
				Vector3 pj = childs[j].transform.localPosition;
				childs[i].transform.localPosition = pj;
				childs[j].transform.localPosition = p;

				GameObject obj_i = childs[i];
				GameObject obj_j = childs[j];
				childs[i] = obj_j;
				childs[j] = obj_i;
				
				break;
			}
		}
		
	}

	
	/// <summary>
	/// Returns the horizontal offset from the walker to the nearest child strictly on the dir side,
	/// or zero when there is none. Example: a walker at x=0 with children at -150, 120 and 300 and
	/// dir 1 gives (120, 0).
	/// </summary>
	Vector2 getDV(float dir)
	{
		Vector2 result = Vector2.zero;
		if (currIndex >= 0)
		{
			GameObject obj = itemBlocks[currIndex];
			List<GameObject> childs = ObjBase.GetChildsList(obj);
			float maxDist = float.MaxValue;
			foreach (GameObject child in childs)
			{
				float dist = child.transform.position.x - walker.transform.position.x;
				if (dist != 0 && Mathf.Sign(dist) == Mathf.Sign(dir) && Mathf.Abs(dist) < Mathf.Abs(maxDist))
				{
					result = dist * Vector3.right;
					maxDist = dist;
				}
			}
			
		}

		return result;
	}
	
	GameObject getNearItem(Vector3 pos)
	{
		if (currIndex < 0)
			return null;

		GameObject result = null;
		GameObject obj = itemBlocks[currIndex];
		List<GameObject> childs = ObjBase.GetChildsList(obj);
		float maxDist = float.MaxValue;
		
		foreach (GameObject child in childs)
		{
			// Comparing 2D positions ignores z.
			float dist = ((Vector2)walker.transform.position - (Vector2)child.transform.position).magnitude;
			
			if (dist < maxDist)
			{
				result = child;
				maxDist = dist;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Clip indices 0, 1 and 2 play idle, walk and take.
	/// </summary>
	void SetWalkerState(StateType state)
	{
		walkerState = state;
		if (state == StateType.IDLE)
		{
			walker.Play(0);
		}
		if (state == StateType.GO)
		{
			walker.Play(1);
		}
		if (state == StateType.TAKE)
		{
			walker.Play(2);
		}
	}
	
	void onLeft()
	{
		walkerGoTo(-1f);
	}
	
	void onRight()
	{
		walkerGoTo(1f);
	}
	
	void walkerGoTo(float dir)
	{
		if (walkerState == StateType.IDLE)
		{
			SetWalkerState(StateType.GO);
			Vector2 p = getDV(dir);
			Vector3 pos = walker.transform.localPosition + (Vector3)p;
			
			// Move time scales with distance at walkerMoveTime per 500 units, so 0.5 * 120 / 500 =
			// 0.12 s. With no child on that side the offset is zero.
			float t = walkerMoveTime * p.magnitude / 500f;
			iTween.MoveTo(walker.gameObject, iTween.Hash(
				"position", pos, 
				"islocal", true, 
				"time", t,
				"oncompletetarget", gameObject,
				"oncomplete", "walkerGoToComplete"));
		}
	}
	
	void walkerGoToComplete()
	{
		SetWalkerState(StateType.IDLE);
	}
	
	void onTake()
	{
		// Ignored once the round's item is taken or while a take is running.
		if (!roundComplete && walkerState != StateType.TAKE)
		{
			SetWalkerState(StateType.TAKE);
			AnimationClip clip = walker.GetPlayingClip();
			
			// The item is checked halfway through the take clip, and the walker is released at the
			// clip's end.
			StartCoroutine(onTakeItem(clip.length/2));
			StartCoroutine(onTakeComplete(clip.length));
		}
	}
	
	IEnumerator onTakeItem(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The fade and lift last 90% of the half clip, so they end before the clip does.
		float dt = delay*0.9f;
		
		GameObject item = getNearItem(walker.transform.position);
		
		AudioClip resultAudio = incorrectAudio;
		
		if (item != null && item.tag == itemTag)
		{
			float dist = Mathf.Abs(walker.transform.position.x - item.transform.position.x);
			
			// Only a tagged child within 100 units horizontally counts; anything else plays the
			// incorrect sound and leaves the round open.
			if (dist < 100)
			{
				iTween.FadeTo(item, 0, dt);
				iTween.MoveTo(item, item.transform.position + Vector3.up*500, dt);
				count++;
				roundComplete = true;
				resultAudio = correctAudio;
				progressBar.SetCount(count);
			}
		}
		
		if (count >= maxCount)
		{
			// finished keeps the win from starting twice; the win waits for the longer of the fade
			// and the result sound.
			if (!finished)
			{
				finished = true;
				StartCoroutine(GameWin(Mathf.Max(dt, resultAudio.length)));
			}
		}
		
		playAudio(resultAudio);
	}
	
	IEnumerator GameWin(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		GameWin(currStars(), "mistakes", failCount);
	}
	
	IEnumerator onTakeComplete(float dt)
	{
		yield return new WaitForSeconds(dt);
		SetWalkerState(StateType.IDLE);
		// A failed take leaves the round open, so that round ends by timeout instead.
		if (roundComplete)
			StartRound();
	}
	
	protected override void onKeyboardLeft()
	{
		onLeft();
	}
	
	protected override void onKeyboardRight()
	{
		onRight();
	}
	
	protected override void onKeyboardDown()
	{
		onTake();
	}
	
	void CountDown()
	{
		// Remaining seconds until the round times out.
		float dt = nextRoundTime - Time.time;
		progressTime.SetCount(dt);
	}
	
	protected override void Update_This()
	{
		if (started && !finished && startRoundTime > 0)
		{
			// A timeout is deferred while a take runs, so a take in progress can still complete
			// the round.
			if (Time.time >= nextRoundTime && walkerState != StateType.TAKE)
			{
				StartRound();
			}
			else
			{
				CountDown();
			}
		}
	}
}
