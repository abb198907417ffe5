/*
 * Runs a drag-and-drop round in which each item must be dropped on the target whose item field
 * names it. Init shuffles the cells, makes each cell's first child draggable and wires the touch
 * and release callbacks. On release, a hit test at the item's screen position either activates the
 * matching target or sends the item back and counts a mistake. Progress is the number of activated
 * targets. The round fails at maxFailCount mistakes and is won when every target is active.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameDragTo : Game
{
    public ProgressBar progress;
    public ProgressBar progressFail;
    public List<GameObject> itemsCells;
    List<ObjectDrag> items;
    public List<GameDragTo_Target> targets;
    int failCount = 0;
    public int maxFailCount = 5;
    public AudioClip wrongAudio;
    //-------------------------------------------
    int Count
    {
        // Counted again on every access by asking each target whether it is active.
        get
        {
            int count = 0;
            foreach (GameDragTo_Target t in targets)
            {
                if (t.IsActivated())
                    count++;
            }
            return count;
        }
    }
	//-------------------------------------------
    override protected void Init()
    {
        //-----progress
        progress.Init(itemsCells.Count, 0);
        // The fail bar starts full and counts down as mistakes add up.
        progressFail.Init(maxFailCount, maxFailCount);
        interFace.InitStars(maxFailCount, 2, 1);
        interFace.SetProgressCircle(maxFailCount);


        //----change position for random
        for (int i = 0; i < itemsCells.Count; i++)
        {
            // Swaps each cell's local position with that of a random cell; j may equal i, in which
            // case the cell stays where it is.
            int j = UnityEngine.Random.Range(0, itemsCells.Count);
            Vector3 tmp = itemsCells[i].transform.localPosition;
            itemsCells[i].transform.localPosition = itemsCells[j].transform.localPosition;
            itemsCells[j].transform.localPosition = tmp;
        }



        //-----add objects
        items = new List<ObjectDrag>();
        foreach (GameObject go in itemsCells)
        {
            // Only the first child of each cell becomes draggable, so each cell is expected to
            // have one.
            GameObject item = go.transform.GetChild(0).gameObject;
            ObjectDrag d = item.AddComponent<ObjectDrag>();
            d.onTouchActionExternId = OnItemTouch;
            d.onReleaseAction = OnItemRelease;
            if (item.GetComponent<Collider>() == null)
                item.AddComponent<BoxCollider>();
            items.Add(d);
        }
    }
    //-------------------------------------------    
    void OnItemTouch(int id)
    {
        foreach (ObjectDrag d in items)
        {
            // A correctly dropped item is destroyed, and Unity's null check then skips it.
            // Enabling only the touched item's collider stops other items from being grabbed
            // during the drag.
            if (d != null)
                d.GetComponent<Collider>().enabled = (d.gameObject.GetInstanceID() == id);
        }
    }
    //-------------------------------------------
    void OnItemRelease(int id)
    {
        ObjectDrag od = null;
        foreach (ObjectDrag d in items)
        {
            if (d != null)
            {
                if (d.gameObject.GetInstanceID() == id)
                    od = d;
                // Every collider is disabled while the drop is judged; they are enabled again at
                // the end only if the round goes on.
                d.GetComponent<Collider>().enabled = false;
            }
        }

        if (od != null)
        {
            // The hit test uses the item's own screen position rather than the finger position, so
            // the item's centre must lie over the target.
            Vector2 touchPos = Camera.main.WorldToScreenPoint(od.transform.position);

            Debug.Log("touchPos=" + touchPos.ToString());

            GameObject target = TouchObjectController.hitObject(touchPos);
            if (target != null)
            {
                GameDragTo_Target trg = target.GetComponent<GameDragTo_Target>();
                // A drop counts only when the target's item field points at this exact object; a
                // drop on any other target counts as a mistake.
                if (trg != null && trg.item == od.gameObject)
                {
                    playAudio(trg.actionAudio);
                    trg.Activate();
                    GameObject cell = od.transform.parent.gameObject;
                    // The empty cell fades out and the item is destroyed, so it drops out of later
                    // loops through the null check.
                    iTween.FadeTo(cell, 0, 0.5f);
                    Destroy(od.gameObject);
                }
                else
                {
                    od.goToBasePosition();
                    playAudio(wrongAudio);
                    failCount++;
                }
            }
            else
            {
                od.goToBasePosition();
                playAudio(wrongAudio);
                failCount++;
            }
        }

        progress.SetCount(Count);
        progressFail.SetCount(maxFailCount - failCount);
        interFace.SetProgressCircle(maxFailCount - failCount);


        // Failure is checked before the win check, so a drop that reaches maxFailCount ends the
        // round as a fail.
        if (failCount >= maxFailCount)
        {
            finished = true;
            GameFail();
            return;
        }

        if (Count >= targets.Count)
        {
            finished = true;
            GameWin(currStars(), "mistakes", failCount);
            return;
        }

        if (!finished)
        {
            foreach (ObjectDrag d in items)
            {
                if (d != null)
                    d.GetComponent<Collider>().enabled = true;
            }
        }
    }
    //-------------------------------------------
    int CalcFails(int stars)
    {
        // Highest mistake count for each star level; with maxFailCount 5, 0 mistakes give 3 stars,
        // 1 gives 2, 2 to 4 give 1 and 5 gives 0.
        if (stars == 3)
            return 0;
        else if (stars == 2)
            return 1;
        else if (stars == 1)
            return (maxFailCount - 1);
        return maxFailCount;
    }
    //-------------------------------------------
    override protected int currStars()
    {
        if (failCount <= CalcFails(3))
            return 3;
        if (failCount <= CalcFails(2))
            return 2;
        if (failCount <= CalcFails(1))
            return 1;
        return 0;
    }
}
