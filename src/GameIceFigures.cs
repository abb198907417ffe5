/*
 * Runs a matching game. A walker carrying one randomly chosen item moves left and right between
 * target spots, and OK checks whether the current target has a child with the item's name. A
 * correct match reveals that child, floats the item away, and either starts the next round two
 * seconds later or wins once every item is placed. A wrong match adds a fail and ends the game at
 * maxFailCount. isMoving blocks movement while walking, and roundPending blocks OK during the
 * pause between rounds.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GameIceFigures : Game
{
    public string walkerName="WALKER";
    public string[] targetNames;
    public float walkerMoveTime = 1;
    public string itemContainerName = "ITEM";
    public int maxFailCount = 3;

    private GameObject walker;

	public AudioClip[] walkerGoAudio;
	public AudioClip onCorrectAudio;
	public AudioClip onWrongAudio;

	Randomizer rndWalkerAudio;

    GameObject[] targets;

    List<GameObject> items;

    /// <summary>
    /// Index of the target where the walker stands; Init sets it to the last target.
    /// </summary>
    int currIndex = -1;

    bool isMoving = false;

    bool roundPending = false;

    int currItemIndex = -1;

    Randomizer rndItems;

    private ProgressBar progress;
    private ProgressBar progressFail;

    private int currCount;
    private int failCount;

	/// <summary>
	/// Current facing, so flip is called only when the direction changes.
	/// </summary>
	bool walkerFlipped=false;
	
	#region System
	private Animation walkerAnimation;
    	/// <summary>
    	/// With maxFailCount 3: no fails gives 3 stars, 1 fail gives 2, 2 fails give 1, otherwise
    	/// 0.
    	/// </summary>
    	protected override int currStars()
	{
		if(failCount==0)return 3;
		if(failCount==1)return 2;
		if(failCount<maxFailCount)return 1;
		
		return 0;
	}
	protected override void Init()
    {
        Menu.attachTapAction(this.gameObject, "button-left", onLeft);
        Menu.attachTapAction(this.gameObject, "button-right", onRight);
        Menu.attachTapAction(this.gameObject, "button-ok", onOk);

		walkerAnimation=findWithNameDeep(walkerName).GetComponent<Animation>();

        walker = walkerAnimation.gameObject;

        // Items under the walker start hidden, and their count is the number of matches needed to
        // win.
        items = ObjBase.GetChildsList(walker, itemContainerName);

        for (int i = 0; i < items.Count; i++)
            items[i].SetActive(false);

        rndItems=new Randomizer(items.Count);

		if(walkerGoAudio!=null)
        	rndWalkerAudio=new Randomizer(walkerGoAudio.Length);

        progress=findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
        progress.Init(items.Count);

        progressFail=findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
        progressFail.Init(maxFailCount,maxFailCount);

        interFace.InitStars(maxFailCount);
        interFace.SetProgressCircle(maxFailCount, maxFailCount);

        targets = new GameObject[targetNames.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i] = findWithNameDeep(targetNames[i]);
            // Every target child starts hidden and is shown when its item is matched.
            for (int k = 0; k < targets[i].transform.childCount; k++)
            {
                targets[i].transform.GetChild(k).gameObject.SetActive(false);
            }
        }

        currIndex = targets.Length - 1;
    }

	protected override void StartGame()
	{
		base.StartGame();

        StartRound();
	}

    /// <summary>
    /// Coroutine version that waits delay seconds and then starts a round; onOk runs it through
    /// StartCoroutine.
    /// </summary>
    IEnumerator StartRound(int delay)
    {
        yield return new WaitForSeconds(delay);
        StartRound();
    }

    /// <summary>
    /// Clears roundPending, hides the previous item and shows a newly drawn one.
    /// </summary>
    void StartRound()
    {
        roundPending = false;
        if (currItemIndex >= 0)
            items[currItemIndex].SetActive(false);

        currItemIndex = rndItems.GetRandom();

        items[currItemIndex].SetActive(true);
    }

    private void moveToIndex(int index)
    {
        // Out-of-range or unchanged indices are ignored, so the walker stops at either end.
        if (index != currIndex && index >= 0 && index < targets.Length)
        {
            currIndex = index;
            // Only x changes; the walker keeps its height and depth.
            Vector3 targetPos = walker.transform.position;
            targetPos.x = targets[index].transform.position.x;

            // Moving right gives -1, which leaves the walker flipped; moving left unflips it.
            float lookDir = (walker.transform.position.x < targetPos.x) ? -1 : 1;

			if(lookDir>0 && walkerFlipped)
			{
				walkerFlipped=false;
				flip(walker);
			}

			if(lookDir<0 && !walkerFlipped)
			{
				walkerFlipped=true;
				flip(walker);
			}	
			
			walkerAnimation.Play();
			if(rndWalkerAudio!=null)
				playAudio(walkerGoAudio[rndWalkerAudio.GetRandom()]);

            isMoving=true;    
            // Linear move over walkerMoveTime that calls onMoveComplete on this object when it
            // ends.
            iTween.MoveTo(walker,
                iTween.Hash("position", targetPos, "time", walkerMoveTime,
                "easetype", "linear", "oncompletetarget", this.gameObject, "oncomplete", "onMoveComplete"
                ));
        }
    }

    void onMoveComplete()
    {
        isMoving = false;
		
		walkerAnimation.Stop();
		 	
    }

    void onLeft()
    {
        if (!isMoving)
        {
            moveToIndex(currIndex - 1);
        }
    }
    void onRight()
    {
        if (!isMoving)
        {
            moveToIndex(currIndex + 1);
        }
    }

    void onOk()
    {
        if (finished || roundPending)
            return;
        bool correct=false;
        for (int i = 0; i < targets[currIndex].transform.childCount;i++ )
        {
            GameObject child = targets[currIndex].transform.GetChild(i).gameObject;
            // Matching is by name: a match fades the target child in over 1 s while the item rises
            // 200 units and fades out.
            if (child.name == items[currItemIndex].name)
			{
                correct = true;
				
				child.SetActive(true);
				ObjBase.SetAlpha(child,0);
				iTween.FadeTo(child,1,1);
				
				iTween.MoveTo(items[currItemIndex],items[currItemIndex].transform.position+Vector3.up*200,1);
				iTween.FadeTo(items[currItemIndex],0,1);
			}
        }
        Debug.Log(correct);

        if (correct)
        {
            // Blocks further OK presses until the next round starts.
            roundPending = true;
            currCount++;
            progress.SetCount(currCount);

            
            playAudio(onCorrectAudio);

            if (currCount >= items.Count)
            {
				// The win is reported 2 s later, but finished is set at once so input stops
				// immediately.
				StartCoroutine(GameWin(2));
                finished = true;
            }
            else
            {
                StartCoroutine(StartRound(2));
            }
        }
        else
        {
            playAudio(onWrongAudio);

            failCount++;
            progressFail.SetCount(maxFailCount-failCount);

            if (failCount >= maxFailCount)
            {
                GameFail();
                finished = true;
            }
        }
    }
	 	
	/// <summary>
	/// Reports the win with the star rating and the fail count under "mistakes".
	/// </summary>
	private IEnumerator GameWin(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		GameWin(currStars(),"mistakes",failCount);
	}
	#endregion

	protected override void onKeyboardLeft(){onLeft();}
	protected override void onKeyboardRight(){onRight();}
	/// <summary>
	/// Keyboard keys map to the button handlers, with up acting as OK.
	/// </summary>
	protected override void onKeyboardUp(){onOk();}
}
