/*
 * Runs a rounds-based picking game in which one sprite from spritesEat is hidden among
 * spritesNoEat sprites and the player must tap it. Each round, StartRound fills a centred window
 * of item slots and records which slot holds the edible sprite. A correct tap flies that item to a
 * random person, and OnFlyComplete plays the eat animation and queues the next round. A wrong tap
 * counts a mistake and restarts the round after a second. UpdateProgress ends the game on
 * maxFailCount mistakes or after rounds correct answers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEatNoeat : Game 
{
    public ProgressBar progress;
    public ProgressBar progressFail;    
    public Animator itemsContainer;
    public List<Sprite> spritesEat;
    public List<Sprite> spritesNoEat;
	public AudioClip eatFlyAudio;
	public List<AudioClip> eatAudio;
    public List<AudioClip> noEatAudio;
    public List<Animator> persons;
    public int rounds = 20;
    public int maxFailCount = 3;
    //-------------------------------------
    List<TouchObject> items;
    /// <summary>
    /// Number of slots shown each round: one edible sprite and four others.
    /// </summary>
    int show_count = 5;
    int count = 0;
    int failCount = 0;
    /// <summary>
    /// Slot index holding the edible sprite in the current round, or -1 before the slots are
    /// filled.
    /// </summary>
    int eat_index = -1;
    //-------------------------------------
    Randomizer rndEat;
    Randomizer rndNoEat;
    Randomizer rndEatAudio;
    Randomizer rndNoEatAudio;
    Animator currPerson = null;
    Sprite currEatSprite = null;
    //-------------------------------------
    override protected int currStars()
    {
        // 0 mistakes give 3 stars, 1 gives 2, any count below maxFailCount gives 1, and reaching
        // it gives 0.
        if (failCount == 0)
            return 3;
        else if (failCount == 1)
            return 2;
        else if (failCount < maxFailCount)
            return 1;
        return 0;
    }
    //-------------------------------------
    override protected void Init()
    {
        //-----progress
        progress.Init(rounds, 0);
        progressFail.Init(maxFailCount, maxFailCount);
        interFace.InitStars(maxFailCount, 2, 1);
        interFace.SetProgressCircle(maxFailCount, maxFailCount);


        // Slots come from the container's children in the order PUBLIC.SortByIndex returns, and
        // that order sets which slots fall inside the shown window.
        GameObject[] items_os = PUBLIC.SortByIndex(ObjBase.GetChilds(itemsContainer.gameObject));

        items = new List<TouchObject>();
        for (int i = 0; i < items_os.Length; ++i)
        {
            if (items_os[i].GetComponent<Collider>() == null)
                items_os[i].AddComponent<BoxCollider>();
            TouchObject t = items_os[i].GetComponent<TouchObject>();
            if (t == null)
                t = items_os[i].AddComponent<TouchObject>();
            t.onTapActionExternId = OnItemTap;
            items.Add(t);
        }
                
        rndEat = new Randomizer(spritesEat.Count);
        rndNoEat = new Randomizer(spritesNoEat.Count);
		rndEatAudio = new Randomizer(eatAudio.Count);
        rndNoEatAudio = new Randomizer(noEatAudio.Count);
        
    }
    //-------------------------------------
    void UpdateProgress()
    {
        progress.SetCount(count);
        this.progressFail.SetCount(this.maxFailCount - this.failCount);
        interFace.SetProgressCircle(this.maxFailCount - this.failCount);
        // Failure is checked first, so the game cannot be won on the same update that reaches
        // maxFailCount.
        if (failCount >= maxFailCount)
        {
            finished = true;
            GameFail();
        }
        else if (count >= rounds)
        {
            finished = true;
            GameWin(currStars(), "mistakes", failCount);
        }
    }
    //-------------------------------------
    void SetSprite(GameObject obj, Sprite spr)
    {
        // Sets the sprite on this object and, recursively, on every descendant that has a
        // SpriteRenderer.
        SpriteRenderer rend = obj.GetComponent<SpriteRenderer>();
        if (rend != null)
        {
            rend.sprite = spr;
        }
            
        if (obj.transform.childCount > 0)
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                SetSprite(obj.transform.GetChild(i).gameObject, spr);
            }
        }
    }
    //-------------------------------------
    override protected void StartGame()
    {
        base.StartGame();
        StartRound();
    }
    //-------------------------------------
    void StartRound()
    {
        Debug.Log("StartRound");
        eat_index = -1;
        List<Sprite> sprs = new List<Sprite>();
        currEatSprite = spritesEat[rndEat.GetRandom()];
        sprs.Add(currEatSprite);
        for (int i = 0; i < show_count - 1; i++)
        {
            Sprite spr = spritesNoEat[rndNoEat.GetRandom()];
            sprs.Add(spr);
            Debug.Log(spr.name);
        }
        {
            // Centres the window of shown slots: with 7 slots, start is floor(2 / 2) = 1 and end
            // is 5, so slots 1 to 5 are shown and slots 0 and 6 are hidden.
            int start = Mathf.FloorToInt((items.Count - show_count) / 2f);
            int end = start + show_count - 1;

            for (int i = 0; i < items.Count; ++i)
            {

                if ((i >= start) && (i <= end))
                {
                    // Each shown slot takes a random sprite that is then removed from the pool, so
                    // all five sprites are used exactly once.
                    int rndn = UnityEngine.Random.Range(0, sprs.Count);
                    Sprite spr = sprs[rndn];
                    sprs.RemoveAt(rndn);
                    SetSprite(items[i].gameObject, spr);
                    if (spr == currEatSprite)
                        eat_index = i;
                    items[i].gameObject.SetActive(true);
                }
                else
                {
                    items[i].GetComponent<Collider>().enabled = false;
                    items[i].gameObject.SetActive(false);
                }
            }
            Debug.Log(start + " to " + end + " eat_index=" + eat_index);

        }
        itemsContainer.SetTrigger("show");
    }
    //-------------------------------------
    int GetItemIndex(int id)
    {
        for (int i = 0; i < this.items.Count; i++)
            if (this.items[i].gameObject.GetInstanceID() == id)
                return i;
        return -1;
    }
    //-------------------------------------
    void OnItemTap(int id)
    {
        int index = GetItemIndex(id);
        Debug.Log(index);
        // Taps before the start or after the end are ignored.
        if (!started || finished)
            return;
        // For a correct tap, count goes up at once but the progress check waits for IEStartRound
        // after the flight and the eat animation.
        if (index == eat_index && started && !finished)
        {
            count++;
            currPerson = persons[UnityEngine.Random.Range(0, persons.Count)];
            // The flying item lands on the person's first descendant tagged ITEM, found depth
            // first.
            GameObject target = FindObject(currPerson.gameObject, "ITEM");
            FlyToTarget.GoTo(items[index].gameObject, target, 0.5f, OnFlyComplete, null, 0.75f, true);
            playAudio(eatFlyAudio);            
        }
        else
        {
            failCount++;
            UpdateProgress();
            if (!finished)
            {
				playAudio(noEatAudio[rndNoEatAudio.GetRandom()]);
                // A wrong tap starts a new round after one second, and UpdateProgress runs again
                // there before the round starts.
                StartCoroutine(IEStartRound(1));
            }
        }

        // The container hides after every tap, whether correct or wrong.
        itemsContainer.SetTrigger("hide");
    }
    //-------------------------------------
    GameObject FindObject(GameObject parent, string tag)
    {
        // Depth-first search that tests the object itself first, then each child subtree in order;
        // returns null when nothing has the tag.
        if (parent.tag == tag)          
            return parent;    		
        if (parent.transform.childCount > 0)
        {
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                GameObject go = parent.transform.GetChild(i).gameObject;
                GameObject res = FindObject(go, tag);
                if (res != null)
                    return res;
            }
        }        
        return null;
    }
    //-------------------------------------
    void OnFlyComplete(object param)
    {
        Debug.Log("FlyComplete");
        currPerson.SetTrigger("eat");
        GameObject item = FindObject(currPerson.gameObject, "ITEM");
        if (item != null)
        {
            // The person's ITEM object shows the sprite that was eaten.
            SetSprite(item, currEatSprite);
        }
		playAudio(eatAudio[rndEatAudio.GetRandom()]);
        StartCoroutine(IEStartRound(2));
    }
    //-------------------------------------
    IEnumerator IEStartRound(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Progress is checked only after the delay, so a correct answer that reaches rounds ends
        // the game here and no new round starts.
        this.UpdateProgress();
        if (!this.finished)
        {   
            StartRound();
        }
    }
}
