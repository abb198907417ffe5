/*
 * Runs a drag-and-flick puck game. The player drags from one of their own pieces, a dotted trace
 * previews the direction and strength, and on release the piece is thrown opposite the drag.
 * Pieces under the two named child containers get a GameHockey_Item component, whose callbacks
 * report touches, bumps, stops and exits from the field back to this class. When a player piece
 * hits an enemy piece, the enemy is pushed toward the tagged object, and enemies that leave are
 * removed and counted on the progress bar. currItemIndex marks the piece being dragged and
 * throwItemIndex the piece in flight, and the finish check waits while a piece is in flight.
 */
using System;
using UnityEngine;

public class GameHockey : Game
{
    /// <summary>
    /// Started whenever the first player piece's animation stops; Update_This scales its playback
    /// speed by that piece's speed divided by maxForce.
    /// </summary>
    public AnimationClip clipGlide;
    /// <summary>
    /// Played at normal speed when a player piece hits an enemy piece.
    /// </summary>
    public AnimationClip clipStrike;

    public string myItemsContainer = "ITEMS-MY";
    public string enemyItemsContainer = "ITEMS-ENEMY";

    /// <summary>
    /// Used both to find the target object with FindGameObjectWithTag and as the border tag handed
    /// to every item.
    /// </summary>
    public string borderTag = "OBSTACLE";

    public GameObject dotProto;
    public int dotsCount = 10;

    /// <summary>
    /// Largest velocity change a throw can give; an enemy that is hit gets half of it.
    /// </summary>
    public float maxForce = 10;
    /// <summary>
    /// Drag length in touch units at which the throw and the trace reach full strength; longer
    /// drags are capped.
    /// </summary>
    public float maxDragDist = 300;
    public float maxTraceLenght = 500;

    /// <summary>
    /// Seconds after a throw at which an item reports a stop even if it is still moving.
    /// </summary>
    public float maxMoveTime = 3;

    public AudioClip[] onBumpAudios;
    public AudioClip onMyOutAudio;
    public AudioClip onEnemyOutAudio;
    public string onEnemyOutMessage;

    public string progressBarName = "PROGRESS";

    /// <summary>
    /// Index in itemsMy of the piece being dragged, or -1 when there is no drag.
    /// </summary>
    private int currItemIndex = -1;
    /// <summary>
    /// Index of the thrown piece until its stop callback arrives, or -1; new touches are ignored
    /// while it is set.
    /// </summary>
    private int throwItemIndex = -1;

    private GameObject trace;
    private GameHockey_Item[] itemsMy;
    private GameHockey_Item[] itemsEnemy;

    /// <summary>
    /// NULL_VECTOR2 serves as "no touch recorded"; the drag begins on the first frame that replaces
    /// it.
    /// </summary>
    Vector2 startTouchPos = TouchObject.NULL_VECTOR2;
    Vector2 lastTouchPos = TouchObject.NULL_VECTOR2;

    private ProgressBar progressBar;

    private GameObject gates;

    private Animation player;

    /// <summary>
    /// Remembers the last started clip, so speed scaling applies only to the glide clip and not to
    /// the strike.
    /// </summary>
    private AnimationClip currPlayerClip;
    #region System

    protected override void Init()
    {        
        gates = GameObject.FindGameObjectWithTag(borderTag);

        itemsMy = getItemsList(myItemsContainer, onItemTouch, onItemStop, onItemOut);

        // The first player piece carries the animation and gets an Animation component if it lacks
        // one, so the container must hold at least one piece.
        player = itemsMy[0].GetComponent<Animation>();
        if (player == null)
            player = itemsMy[0].gameObject.AddComponent<Animation>();

        // Enemy pieces get no touch or stop handler and only report leaving the field, but they
        // still report bumps to onItemBump.
        itemsEnemy = getItemsList(enemyItemsContainer, null, null, onItemOut);

        // Dots shrink from scale 1 to 0.2 along the trace, which stays hidden until a drag begins.
        trace = initTrace(dotsCount, 1, 0.2f);
        trace.SetActive(false);

        progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
        // The bar counts removed enemies out of the starting number.
        progressBar.Init(itemsEnemy.Length, 0);
    }

    #endregion

    #region INITS
    /// <summary>
    /// Builds a child holding n copies of dotProto, scaled linearly from scaleMax for the first dot
    /// to scaleMin for the last; it also assigns the trace field itself.
    /// </summary>
    private GameObject initTrace(int n, float scaleMax, float scaleMin)
    {
        trace = new GameObject("TRACE");
        trace.transform.parent = this.transform;
        for (int i = 0; i < n; i++)
        {
            GameObject dot = GameObject.Instantiate(dotProto) as GameObject;
            dot.transform.parent = trace.transform;

            // Example with n 10, scaleMax 1 and scaleMin 0.2: dot 0 gets 1, dot 3 gets 1 - 0.8*3/9
            // ≈ 0.73 and dot 9 gets 0.2.
            dot.transform.localScale = Vector3.one * (scaleMax + (scaleMin - scaleMax) * (float)i / ((float)n - 1));

            RedrawSprite(dot);
        }
        return trace;
    }

    /// <summary>
    /// Collects the container's children in the order given by PUBLIC.SortByIndex and attaches an
    /// item to each, with a minimum speed of 3; the array position becomes the index that
    /// getItemIndex returns.
    /// </summary>
    private GameHockey_Item[] getItemsList(string containerName, Action<int> onTouch, Action<int> onStop, Action<int> onOut)
    {
        GameObject[] src = PUBLIC.SortByIndex(ObjBase.GetChilds(this.gameObject, containerName));
        GameHockey_Item[] dst = new GameHockey_Item[src.Length];
        for (int i = 0; i < dst.Length; i++)
        {
            dst[i] = src[i].AddComponent<GameHockey_Item>();
            dst[i].Init(onItemBump, onOut, onStop, maxMoveTime, 3, borderTag);
            dst[i].onTouchActionExternId = onTouch;
        }
        return dst;
    }
    #endregion

    #region ITEMS
    /// <summary>
    /// Linear search by GameObject instance id that skips the null slots left by removed pieces;
    /// returns -1 when the id is not found.
    /// </summary>
    private int getItemIndex(GameHockey_Item[] items, int id)
    {
        for (int i = 0; i < items.Length; i++)
            if (items[i] != null && items[i].gameObject.GetInstanceID() == id)
                return i;
        return -1;
    }

    /// <summary>
    /// Counts the non-null slots, that is, the pieces still on the field.
    /// </summary>
    private int getItemsCount(GameHockey_Item[] items)
    {
        int count = 0;
        for (int i = 0; i < items.Length; i++)
            if (items[i] != null)
                count++;

        return count;
    }

    /// <summary>
    /// Destroys the matching piece and nulls its slot without shrinking the array, so the other
    /// indices and the progress total stay the same; the sound plays only when a match was found.
    /// </summary>
    private GameHockey_Item[] clearItem(GameHockey_Item[] items, int id, AudioClip onClearAudio)
    {
        int index = getItemIndex(items, id);
        if (index >= 0)
        {
            ObjBase.Delete(items[index].gameObject);
            items[index] = null;

            playAudio(onClearAudio);
        }
        return items;
    }
    #endregion

    #region Events 
    /// <summary>
    /// A touch is taken only when nothing is being dragged or in flight; an id not in itemsMy
    /// yields -1, so no drag begins.
    /// </summary>
    private void onItemTouch(int id)
    {
        if (currItemIndex < 0 && throwItemIndex < 0)
        {
            currItemIndex = getItemIndex(itemsMy, id);
            Debug.Log("Touch: " + currItemIndex);
        }
    }

    private void onItemStop(int id)
    {
        Debug.Log("stop");
        // Clears the in-flight marker before checking, because onItemOut skips the finish check
        // while a piece is in flight.
        throwItemIndex = -1;
        checkFinish();
    }

    private void checkFinish()
    {
        if (!finished && started)
        {

            // Loss is checked before win, so if both sides are empty the game fails; clearing
            // started stops further checks.
            if (getItemsCount(itemsMy) < 1)
            {
                GameFail();
                started = false;
            }
            else
            if (getItemsCount(itemsEnemy) < 1)
            {
                GameWin();
                started = false;
            }
        }
    }

    private void onItemBump(int bullet_id, int target_id)
    {
        // Every reported collision plays a random bump sound, including those reported by enemy
        // pieces, whose ids are not found in itemsMy.
        playAudio(onBumpAudios[UnityEngine.Random.Range(0, onBumpAudios.Length)]);

        int i = getItemIndex(itemsMy, bullet_id);
        if (i >= 0)
        {
            int o = getItemIndex(itemsEnemy, target_id);
            if (o >= 0)
            {
                // The push points from the enemy toward the tagged object in the XY plane,
                // whatever direction the hit came from; it replaces the enemy's velocity. With
                // maxForce 10 the enemy leaves at speed 5.
                Vector3 forceVector = gates.transform.position - itemsEnemy[o].transform.position;
                forceVector.z = 0;
                Rigidbody rigid = itemsEnemy[o].GetComponent<Rigidbody>();
                Vector3 impulse=forceVector.normalized * maxForce / 2;
                rigid.velocity = Vector3.zero;
                rigid.AddForce(impulse, ForceMode.VelocityChange);
                ObjBase.PlayAnimation(player, clipStrike);
                ObjBase.SetAnimationSpeed(player, 1);
                currPlayerClip = clipStrike;
            }
        }
        Debug.Log("bump myIndex=" + i);

    }

    private void onItemOut(int id)
    {
        // Only enemy pieces are removed when they go out.
        int i = getItemIndex(itemsMy, id);
        if (i >= 0)
        {
        }
        else
        {
            itemsEnemy = clearItem(itemsEnemy, id, onEnemyOutAudio);
            SendMessage(onEnemyOutMessage);
        }
        // Shows removed enemies as length minus remaining; for example, 5 enemies with 2 left
        // shows 3.
        progressBar.SetCount(itemsEnemy.Length - getItemsCount(itemsEnemy));
        // While a piece is in flight, the finish check waits for onItemStop.
        if (throwItemIndex < 0)
            checkFinish();
    }
    #endregion

    #region HARD
    private void drawTrace(Vector2 dv)
    {
        // Trace length grows with the drag and is capped at maxDragDist. Example: maxTraceLenght
        // 500, maxDragDist 300 and a drag of 150 give 250; with 10 dots the spacing is 25 and the
        // last dot sits at 225.
        float g = maxTraceLenght * Mathf.Min(dv.magnitude, maxDragDist) / maxDragDist;

        for (int i = 0; i < trace.transform.childCount; i++)
        {
            Vector3 tempv3 = Vector3.right * g * (float)i / (float)trace.transform.childCount;
            GameObject child = trace.transform.GetChild(i).gameObject;
            child.transform.localPosition = tempv3;
        }

        // Vector3.Angle is unsigned, from 0 to 180; flipping the sign when dv.y > 0 turns local +x
        // to point along -dv, the direction the piece will be thrown. A drag to the right gives
        // 180, so the trace points left.
        float angle = Vector3.Angle(dv, Vector3.left);
        if (dv.y > 0) angle = -angle;

        trace.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    #endregion

    #region Update
    protected override void Update_This()
    {
        // Restarts the glide clip whenever no clip is playing, including after the strike
        // finishes.
        if (!player.isPlaying)
        {
            ObjBase.PlayAnimation(player.GetComponent<Animation>(), clipGlide);
            currPlayerClip = clipGlide;
        }

        if (currPlayerClip == clipGlide)
            ObjBase.SetAnimationSpeed(player,player.GetComponent<Rigidbody>().velocity.magnitude/maxForce);


        if (currItemIndex >= 0)
        {
            if (TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2)
            {
                Vector2 touchP=TouchObject.getTouchPoint();

                if (startTouchPos == TouchObject.NULL_VECTOR2)
                {
                    startTouchPos = touchP;

                    // The first touch frame records the start point and places the trace at the
                    // piece, offset 5 units along -z.
                    trace.transform.position = itemsMy[currItemIndex].transform.position + Vector3.back * 5;
                    trace.SetActive(true);
                }

                // Uses the previous frame's position, so the trace stays collapsed until the drag
                // has exceeded 40 units.
                Vector2 dp = lastTouchPos - startTouchPos;
                
                if (dp.magnitude > 40)
                {
                    drawTrace(touchP - startTouchPos);
                }
                else
                {
                    drawTrace(Vector2.zero);
                }


                lastTouchPos = touchP;
            }
            else
                if (startTouchPos != TouchObject.NULL_VECTOR2)
                {
                    Vector2 dp = lastTouchPos - startTouchPos;
                    // The drag is scaled so that maxDragDist gives maxForce and longer drags stay
                    // at maxForce. Example: maxForce 10 and maxDragDist 300 give 5 for a drag of
                    // 150 and 10 for a drag of 600; it is negated so the piece moves opposite the
                    // drag.
                    Vector3 impulse = maxForce * dp / Mathf.Max(maxDragDist, dp.magnitude);
                    if (dp.magnitude > 40)
                    {
                        itemsMy[currItemIndex].Throw(-impulse);
                        throwItemIndex = currItemIndex;
                    }
                    // The drag state resets whether or not the drag was long enough to throw.
                    currItemIndex = -1;
                    startTouchPos = TouchObject.NULL_VECTOR2;

                    trace.SetActive(false);
                }
        }
    }
    #endregion
}
