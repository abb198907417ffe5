/*
 * Runs a balance-loading puzzle in which the player drags loads from a shuffled row of items onto
 * two scale targets and tries to make both sides weigh the same. Init finds the targets, items,
 * indicator and progress bars, sets star thresholds from the item count, then shuffles the items
 * and locks them until StartGame. Touching an item builds a draggable copy of its children.
 * Releasing that copy within precision of a target moves the load into the target, counts a step,
 * and updates the tilt indicator and the bar for each side. The items array and currDragIndex are
 * shared between these callbacks, and the game is won once no original item remains and both sides
 * are equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameBallanceLoad : Game
{
    public string[] targetsNames;
    public string itemsContainerName = "ITEMS";
    public string indicatorName;
    public AudioClip[] onOkAudios;
    public AudioClip[] onNoAudios;
    public string[] progressBarNames;
    /// <summary>
    /// Tilt in degrees that the indicator reaches when the whole load sits on one side; see
    /// indicateLoad.
    /// </summary>
    public float angleMax = 45;
    /// <summary>
    /// Largest 2D distance, in world units, between the dropped copy and a target's position that
    /// still counts as a drop on that target.
    /// </summary>
    public float precision = 50;
    /// <summary>
    /// Step limit for one star; any value below the item count plus four, including the default -1,
    /// is raised to that minimum in Init.
    /// </summary>
    public int stepsCountCooper = -1;
    private GameBallanceLoad_Target[] targets;
    private TouchObject[] items;
    /// <summary>
    /// Keeps the original item array after items is rebuilt, so getFreeItemsCells can tell original
    /// items from target cells appended later.
    /// </summary>
    private TouchObject[] itemsCells;
    private GameObject indicator;
    private Randomizer randomOkAudio;
    private Randomizer randomNoAudio;
    private ProgressBar[] progressList;
    /// <summary>
    /// Total number of descendants of all items at start; it is the full scale for both the
    /// progress bars and the indicator.
    /// </summary>
    private int maxLoadCount;
    
    private int stepsCount = 0;
    private int stepsCountGold = 0;
    private int stepsCountSilver = 0;
    
    private ObjectDrag currDragObject;
    /// <summary>
    /// Index into items of the load being dragged, or -1 when none; it is reset after a correct
    /// drop and when the copy returns.
    /// </summary>
    int currDragIndex = -1;

    protected override void Init()
    {
        initTargets();
        initItems();
        indicator = this.findWithNameDeep(indicatorName);
        maxLoadCount = getMaxLoadCount();
        progressList = new ProgressBar[progressBarNames.Length];
        for (int i = 0; i < progressBarNames.Length; i++)
        {
            progressList[i] = this.findWithNameDeep(progressBarNames[i]).GetComponent<ProgressBar>();
            progressList[i].Init(maxLoadCount);
        }
        
        randomOkAudio = new Randomizer(onOkAudios.Length);
        randomNoAudio = new Randomizer(onNoAudios.Length);

        // Gold allows one step per item, silver two more, and copper at least four more. With 5
        // items and the default copper of -1, gold is 5, silver 7 and copper 9, and InitStars gets
        // 9, 2 and 4.
        stepsCountGold = itemsCells.Length;
        stepsCountSilver = stepsCountGold + 2;
        if (stepsCountCooper < 0 || stepsCountCooper < stepsCountGold + 4)
        {
            stepsCountCooper = stepsCountGold + 4;
        }
        float s5 = stepsCountCooper;
        float s3 = stepsCountCooper - stepsCountSilver;
        float s1 = stepsCountCooper - stepsCountGold;
        interFace.InitStars(s5, s3, s1);
        interFace.SetProgressCircle(stepsCountCooper, 0);
        // Shuffles the item places and disables every item collider, so nothing can be picked
        // until StartGame enables them.
        remixItems();
        setItems(false);
    }

    /// <summary>
    /// Maps the step count to stars; with thresholds 5, 7 and 9, six steps give 2 stars and ten
    /// give 0.
    /// </summary>
    protected override int currStars()
    {
        if (stepsCount <= stepsCountGold)
            return 3;
        if (stepsCount <= stepsCountSilver)
            return 2;
        if (stepsCount <= stepsCountCooper)
            return 1;
        return 0;
    }

    void initTargets()
    {
        targets = new GameBallanceLoad_Target[targetsNames.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            GameObject obj = this.findWithNameDeep(targetsNames[i]);
            targets[i] = obj.GetComponent<GameBallanceLoad_Target>();
            // Targets without the component get one added, so every named object can take loads.
            if (targets[i] == null)
                targets[i] = obj.AddComponent<GameBallanceLoad_Target>();
        }
    }

    void SetActiveChilds(GameObject objParent, bool isActive)
    {
        SetActiveChilds(objParent, isActive, 0);
    }

    /// <summary>
    /// Shows or hides each direct child; shown children are also reset to full opacity, which
    /// undoes the fade applied when a load leaves.
    /// </summary>
    void SetActiveChilds(GameObject objParent, bool isActive, float dt)
    {
        for (int i = 0; i < objParent.transform.childCount; i++)
        {
            GameObject child = objParent.transform.GetChild(i).gameObject;
            child.SetActive(isActive);
            if (isActive)
                SetAlpha(child, 1);
        }
    }

    /// <summary>
    /// Makes obj pickable: it ensures a TouchObject and, when the object has no collider at all, a
    /// BoxCollider, then routes its touches to onTouchItem. Used both for the initial items and for
    /// filled target cells.
    /// </summary>
    TouchObject addItem(GameObject obj)
    {
        TouchObject items = obj.GetComponent<TouchObject>();
        if (items == null)
            items = obj.AddComponent<TouchObject>();

        if (items.GetComponent<Collider>() == null)
            items.gameObject.AddComponent<BoxCollider>();

        items.onTouchActionExternId = onTouchItem;

        return items;
    }

    void initItems()
    {
        // Items are the children of the container, ordered by PUBLIC.SortByIndex before being made
        // touchable.
        GameObject[] list = PUBLIC.SortByIndex(GetChilds(gameObject, itemsContainerName));
        items = new TouchObject[list.Length];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = addItem(list[i]);
        }

        itemsCells = items;
    }

    protected override void StartGame()
    {
        base.StartGame();
        setItems(true);
    }

    /// <summary>
    /// Swaps two items by exchanging both their world position and their parent, so each takes the
    /// other's slot in the hierarchy as well as on screen.
    /// </summary>
    void remixItems(int n1, int n2)
    {
        Vector3 pos = items[n1].transform.position;
        Transform tr = items[n1].transform.parent;
        items[n1].transform.position = items[n2].transform.position;
        items[n1].transform.parent = items[n2].transform.parent;
        items[n2].transform.position = pos;
        items[n2].transform.parent = tr;
    }

    void remixItems()
    {
        // Swaps each index in the first half with index count plus a value drawn from a Randomizer
        // built for count.
        int count = items.Length / 2;
        Randomizer r = new Randomizer(count);
        for (int i = 0; i < count; i++)
        {
            int n1 = i;
            int n2 = count + r.GetRandom();
            remixItems(n1, n2);
        }
    }

    /// <summary>
    /// Sets every item's collider to enabled, except the item whose instance ID equals enabledID,
    /// whose collider is always turned on.
    /// </summary>
    void setItems(bool enabled, int enabledID)
    {
        if (items != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].gameObject.GetInstanceID() != enabledID)
                    items[i].GetComponent<Collider>().enabled = enabled;
                else items[i].GetComponent<Collider>().enabled = true;
            }
        }
    }

    void setItems(bool enabled)
    {
        setItems(enabled, 0);
    }

    /// <summary>
    /// Linear search by GameObject instance ID; returns -1 when no current item matches.
    /// </summary>
    int getItemIndex(int id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].gameObject.GetInstanceID() == id)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Moves the item's children out of it rather than cloning them. All children are activated;
    /// the first goes under this game object and every later one under the first. The list is
    /// filled first because reparenting changes child indices while looping.
    /// </summary>
    GameObject ejectItemChildsCopy(GameObject item)
    {
        GameObject p = null;
        GameObject[] list = new GameObject[item.transform.childCount];
        for (int i = 0; i < item.transform.childCount; i++)
        {
            list[i] = item.transform.GetChild(i).gameObject;
        }

        for (int i = 0; i < list.Length; i++)
        {
            GameObject obj = list[i];
            obj.SetActive(true);
            if (i == 0)
            {
                p = obj;
                p.transform.parent = gameObject.transform;
            }
            else
            {
                obj.transform.parent = p.transform;
            }
        }

        return p;
    }

    /// <summary>
    /// Clones the item's children with the same layout: the first clone goes under this game object
    /// and each later clone under it, all at full opacity. Returns null when the item has no
    /// children.
    /// </summary>
    GameObject getItemChildsCopy(GameObject item)
    {
        GameObject p = null;
        for (int i = 0; i < item.transform.childCount; i++)
        {
            GameObject obj = item.transform.GetChild(i).gameObject;
            GameObject c = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
            SetAlpha(c, 1);
            if (i == 0)
            {
                p = c;
                p.transform.parent = gameObject.transform;
            }
            else
            {
                c.transform.parent = p.transform;
            }
        }

        return p;
    }

    /// <summary>
    /// Counts all descendants recursively; an object with two children, one of which has three
    /// children, gives 2 + 3 = 5.
    /// </summary>
    int getChildCount(GameObject obj)
    {
        int count = obj.transform.childCount;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            count += getChildCount(obj.transform.GetChild(i).gameObject);
        }
        return count;
    }

    int getMaxLoadCount()
    {
        int count = 0;
        for (int i = 0; i < items.Length; i++)
        {
            count += getChildCount(items[i].gameObject);
        }
        return count;
    }

    void onTouchItem(int id)
    {
        // Only one drag runs at a time; touches while a copy exists are ignored.
        if (currDragObject == null)
        {
            int index = getItemIndex(id);
            currDragIndex = index;
            
            GameObject childsCopy = getItemChildsCopy(items[index].gameObject);
            childsCopy.transform.parent = transform;
            // The copy's collider size is the item's BoxCollider size divided by the copy's local
            // scale, so after scaling it covers the same area. For example, item size (2, 2, 1)
            // with copy scale (0.5, 0.5, 1) gives a collider size of (4, 4, 1).
            BoxCollider boxCollider = childsCopy.AddComponent<BoxCollider>();
            Vector3 childsScale = boxCollider.transform.localScale;
            Vector3 childsSize = items[index].GetComponent<BoxCollider>().size;
            childsSize.x /= childsScale.x;
            childsSize.y /= childsScale.y;
            childsSize.z /= childsScale.z;
            boxCollider.size = childsSize;

            currDragObject = childsCopy.AddComponent<ObjectDrag>();
            currDragObject.onReleaseAction = onReleaseItem;
            currDragObject.onBackAction = onGoBackComplete;
            currDragObject.name = "currDragObject";

            // While dragging, all items are locked and the source item's children are hidden,
            // leaving the copy as the only visible load.
            setItems(false);
            SetActiveChilds(items[index].gameObject, false);

            Debug.Log("touch: " + index);
        }
    }

    void onReleaseItem(int id)
    {
        int index = currDragIndex;
        Debug.Log("release: currDragIndex=" + index);
        GameBallanceLoad_Target target = null;
        if (index >= 0)
            foreach (GameBallanceLoad_Target t in targets)
            {
                // Assigning to Vector2 drops z, so only the x and y distance is tested; targets
                // are checked in array order and the first one within precision wins.
                Vector2 dist = currDragObject.transform.position - t.transform.position;
                Debug.Log(t.name + " dist=" + dist.magnitude);
                if (dist.magnitude <= precision)
                {
                    target = t;
                    break;
                }
            }

        if (target != null)
            onReleaseCorrect(target, index);
        else
        {
            onReleaseWrong();
        }
    }

    void onGoBackComplete(int id)
    {
        Debug.Log("go back complete: currDragIndex=" + currDragIndex);
        if (currDragIndex >= 0)
        {
            // When currDragIndex is still set, as after a wrong drop, the source item is restored:
            // its tweens are stopped, its children shown and its alpha set back to 1.
            iTween.Stop(items[currDragIndex].gameObject, true);
            SetActiveChilds(items[currDragIndex].gameObject, true);
            SetAlpha(items[currDragIndex].gameObject, 1);
            setItems(true);
        }
        // The drag copy is deleted in every case, and the items are unlocked.
        currDragIndex = -1;
        ObjBase.Delete(currDragObject.gameObject);
        setItems(true);
    }

    /// <summary>
    /// Returns a new array one element longer, with obj made touchable and placed at the end; a
    /// null or empty input yields a one-element array.
    /// </summary>
    TouchObject[] addItem(TouchObject[] items, GameObject obj)
    {
        TouchObject item = addItem(obj);
        if (items == null || items.Length < 1)
        {
            items = new TouchObject[] { item };
        }
        else
        {
            TouchObject[] temp = new TouchObject[items.Length + 1];
            items.CopyTo(temp, 0);
            temp[temp.Length - 1] = item;
            items = temp;
        }
        
        return items;
    }

    /// <summary>
    /// Returns a copy without the element at index. An out-of-range index returns the input
    /// unchanged, and a null or single-element input returns null.
    /// </summary>
    TouchObject[] removeItem(TouchObject[] items, int index)
    {
        if (items != null && items.Length > 1)
        {
            if (index < 0 || index >= items.Length) return items;
            TouchObject[] temp = new TouchObject[items.Length - 1];
            int n = 0;
            for (int i = 0; i < items.Length; i++)
            {
                if (i != index)
                {
                    temp[n] = items[i];
                    n++;
                }
            }
            return temp;
        }
        return null;
    }

    /// <summary>
    /// Counts current items that are still original items; target cells appended by
    /// onReleaseCorrect are not counted, so zero means every original load has been placed.
    /// </summary>
    int getFreeItemsCells()
    {
        int n = 0;
        if (items != null)
            foreach (TouchObject item in items)
            {
                foreach (TouchObject itemCell in itemsCells)
                {
                    if (item.gameObject.GetInstanceID() == itemCell.gameObject.GetInstanceID())
                        n++;
                }
            }
        return n;
    }

    void indicateLoad(float weightLeft, float weightRight, float weightMax)
    {
        // Tilt is proportional to the right-minus-left difference. With angleMax 45, weightMax 10,
        // right 4 and left 2, the angle is 9 degrees, applied about Vector3.back and tweened over
        // half a second.
        float weight = weightRight - weightLeft;
        float angle = angleMax * (weight / weightMax);
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.back);
        iTween.RotateTo(indicator, q.eulerAngles, 0.5f);
    }
    
    void onReleaseCorrect(GameBallanceLoad_Target target, int index)
    {
        Debug.Log("CORRECT");

        // The item's own children are moved out and passed to the target, which instantiates its
        // own copy. The moved hierarchy is then deleted and the emptied item fades out.
        GameObject items_copy = ejectItemChildsCopy(items[index].gameObject);
        iTween.FadeTo(items[index].gameObject, 0, 0.5f);
        GameObject obj = target.Add(items_copy);
        Delete(items_copy);

        // The win is delayed by the length of the played success clip, or by one second when there
        // are no success clips.
        float duration = 1;
        if (onOkAudios != null && onOkAudios.Length > 0)
        {
            AudioClip clip = onOkAudios[randomOkAudio.GetRandom()];
            duration = clip.length;
            playAudio(clip);
        }

        stepsCount++;
        interFace.SetProgressCircle(stepsCount);
        // The dragged item is replaced in items by the filled target cell, which gets a
        // TouchObject and a collider through addItem.
        items = removeItem(items, currDragIndex);
        items = addItem(items, obj);
        SetAlpha(currDragObject.gameObject, 0);
        currDragIndex = -1;

        // Side weights come from targets[0] for the left and targets[1] for the right, and
        // progressList[0] and [1] show them in the same order, so both arrays need at least two
        // entries.
        float weightLeft = targets[0].GetCount();
        float weightRight = targets[1].GetCount();
        indicateLoad(weightLeft, weightRight, maxLoadCount);

        if (progressList != null)
        {
            progressList[0].SetCount(weightLeft);
            progressList[1].SetCount(weightRight);
        }

        // A win needs every original item placed and equal side weights; a balanced state with
        // items still left does not end the game.
        if (getFreeItemsCells() <= 0 && weightRight == weightLeft)
        {
            StartCoroutine(GameWin(duration));
        }
    }

    void onReleaseWrong()
    {
        if (onNoAudios != null && onNoAudios.Length > 0)
        {
            AudioClip clip = onNoAudios[randomNoAudio.GetRandom()];
            playAudio(clip);
        }
    }

    /// <summary>
    /// Waits delay seconds, then reports the win with the current stars and the step count.
    /// </summary>
    IEnumerator GameWin(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameWin(currStars(), "steps", stepsCount);
    }

    IEnumerator GameFail(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameFail();
    }
}
