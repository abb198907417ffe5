/*
 * Runs a falling-item sorting round in which one item at a time falls from the top of the screen
 * into a column the player chooses with left and right. A drop counts as correct when the chosen
 * column currN matches the item's own index. StartGame records each item's base position, which
 * every later placement uses. Update_This moves the falling item each frame and calls onBottom
 * when it lands. onBottom scores the drop, optionally shows the book and reader, and ends the game
 * or schedules nextRound. The fall time shrinks as more items are counted.
 */
using UnityEngine;
using System.Collections;

public class GameFallSorting : Game 
{
    public string itemsContainer;
    public AudioClip onCorrectAudio;
    public AudioClip onWrongAudio;
    public string onCorrectMessage;
    public string onWringMessage;
    public string onReaderMoveMessage;
    public string onReadMessage;
    public string onNextRoundMessage;
    public float topDY = 100;
    public float timeMin = 3;
    public float timeMax = 5;
    public int countMax = 30;
    public int failCountMax = 5;
    public float nextRoundDelay = 1f;
    public string bookName = "BOOK";
    public string readerName = "READER";
    public float readerMoveTime = 0.5f;
    //-------------------------------
    ProgressBar progressBar;
    GameObject[] items;
    Vector3[] itemsBasePoses;
    int itemsCount = 0;
    int failCount = 0;
    Randomizer rndItemIndex;
    /// <summary>
    /// Index of the item currently falling; -1 before the first round.
    /// </summary>
    int currItemIndex = -1;
    int prevItemIndex = -1;
    /// <summary>
    /// Column the falling item is in, used as an index into itemsBasePoses; it is correct when it
    /// equals currItemIndex.
    /// </summary>
    int currN = -1;
    float currTime = -1f;
    /// <summary>
    /// Set to -1 between rounds, which stops Update_This from moving anything.
    /// </summary>
    float startItemTime = -1f;
    Vector2 topPos = Vector2.zero;

    GameObject book;
    GameObject bookReader;
    //----------------------------------------
    override protected int currStars()
    {
        if (failCount == 0)
            return 3;
        if (failCount == 1)
            return 2;
        if (failCount < failCountMax)
            return 1;
        return 0;
    }
    //----------------------------------------
    override protected void Init()
    {
        items = PUBLIC.SortByIndex(ObjBase.GetChilds(this.gameObject, itemsContainer));
        // Filled only in StartGame, so nothing may place items before the game starts.
        itemsBasePoses = new Vector3[items.Length];
        rndItemIndex = new Randomizer(items.Length);

        this.topPos = getTopPos();

        book = this.findWithNameDeep(bookName);
        if (book != null)
            book.SetActive(false);
        bookReader = this.findWithNameDeep(readerName);

        Menu.attachTapAction(this.gameObject, "button-left", this.onLeft);
        Menu.attachTapAction(this.gameObject, "button-right", this.onRight);

        //progress bar
        progressBar = this.findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
        progressBar.Init(countMax, 0f);
        interFace.SetProgressCircle(this.failCountMax, this.failCountMax);
        interFace.InitStars(this.failCountMax, 2, 1);
    }
    //----------------------------------------
    Vector2 getTopPos()
    {
        // World Y of the screen's vertical middle plus topDY, as a vector along y.
        return (Vector2)((TouchObject.screenToWorldY(Screen.height / 2f) + this.topDY) * Vector3.up);
    }
    //----------------------------------------
    float getCurrTime()
    {
        // Fall time shrinks linearly with counted items: with timeMax 5, timeMin 3 and countMax
        // 30, after 15 items it is 5 - 2 * 15 / 30 = 4 s.
        return (this.timeMax - (this.timeMax - this.timeMin) * this.itemsCount / this.countMax);
    }
    //----------------------------------------
    override protected void StartGame()
    {
        base.StartGame();
        for (int i = 0; i < this.items.Length; i++)
        {
            // Stores each base position before the item is lifted to the top; rounds fall back
            // toward these stored heights.
            Vector3 pos = this.itemsBasePoses[i] = this.items[i].transform.position;
            this.items[i].transform.position = new Vector3(pos.x, this.topPos.y, pos.z);
        }
        nextRound();
    }
    //----------------------------------------
    int getRandomN(int indexExclude)
    {
        // Picks a column other than indexExclude: Range returns 0 to Length - 2, and values at or
        // above the excluded index move up by one. With 4 items and 2 excluded, the results are 0,
        // 1 or 3, so an item never starts in its correct column.
        int n = UnityEngine.Random.Range(0, this.items.Length - 1);
        if (n < indexExclude)
        {
            return n;
        }
        else
        {
            return n + 1;
        }
    }
    //----------------------------------------
    void placeToTop(int index)
    {
        Vector3 pos = this.itemsBasePoses[index];
        this.items[index].transform.position = new Vector3(pos.x, this.topPos.y, pos.z);
    }
    //----------------------------------------
    IEnumerator nextRound(float delay)
    {
        yield return new WaitForSeconds(delay);
        nextRound();
    }
    //----------------------------------------
    void nextRound()
    {
        // topPos is computed again each round, so a change of screen height between rounds is
        // picked up.
        this.topPos = getTopPos();
        if (currItemIndex >= 0)
            placeToTop(this.currItemIndex);
        this.currItemIndex = rndItemIndex.GetRandom();

        // One reroll lowers the chance of the same item twice in a row but does not rule it out.
        if (this.currItemIndex == this.prevItemIndex)
            this.currItemIndex = rndItemIndex.GetRandom();

        this.currN = getRandomN(currItemIndex);
        this.currTime = getCurrTime();
        Vector3 pos = this.itemsBasePoses[this.currN];
        pos.y = this.topPos.y;
        this.items[this.currItemIndex].SetActive(true);
        this.items[this.currItemIndex].transform.position = pos;
        // Setting the start time is what lets Update_This begin the fall.
        this.startItemTime = Time.time;
        SendMessage(this.onNextRoundMessage);
        this.prevItemIndex = this.currItemIndex;
    }
    //----------------------------------------
    void moveReaderTo(float x, float dt)
    {
        SendMessage(this.onReaderMoveMessage);
        Vector3 pos1 = this.bookReader.transform.position;
        pos1.x = x;
        iTween.MoveTo(this.bookReader, iTween.Hash("position", pos1, "time", dt, "easetype", "linear",
                "oncompletetarget", this.gameObject, "oncomplete", "onMoveReaderComplete"));
    }
    //----------------------------------------
    void onMoveReaderComplete()
    {
        SendMessage(this.onReadMessage);
    }
    //----------------------------------------
    void onBottom()
    {
        Debug.Log("onBottom");
        placeToTop(this.currItemIndex);
        // Clearing the start time stops Update_This from calling onBottom again before the next
        // round.
        this.startItemTime = -1;
        this.itemsCount++;

        if (this.currN == this.currItemIndex)
        {
            playAudio(this.onCorrectAudio);
            SendMessage(this.onCorrectMessage);
            this.progressBar.SetCount(this.itemsCount);
            if (this.book != null)
            {
                Vector3 pos = this.book.transform.position;                
                // The book moves to the landing column, and the reader walks there over
                // readerMoveTime; without a book, the read message is sent at once.
                pos.x = itemsBasePoses[currN].x;
                this.book.transform.position = pos;
                this.book.SetActive(true);
                moveReaderTo(pos.x, this.readerMoveTime);
            }
            else
                onMoveReaderComplete();
        }
        else
        {
            this.failCount++;
            playAudio(this.onWrongAudio);
            // Marks a cross at the zero-based slot of this item.
            this.progressBar.SetCross(this.itemsCount - 1);
        }

        // Failure is checked before the win, and no new round is scheduled once either is reached.
        if (failCount >= this.failCountMax)
            GameFail();
        else if (this.itemsCount >= this.countMax)
            GameWin(currStars(), "mistakes", failCount);
        else
            StartCoroutine(nextRound(this.nextRoundDelay));
    }
    //----------------------------------------
    override protected void Update_This()
    {
        if (!this.finished && this.currItemIndex >= 0 && this.startItemTime >= 0)
        {
            float dt = Time.time - this.startItemTime;
            Vector3 basepos = itemsBasePoses[currN];
            Vector3 pos = itemsBasePoses[currItemIndex];
            pos.x = itemsBasePoses[currN].x;
            // y moves from topPos toward the item's own base height as elapsed time approaches
            // currTime, while x follows the currently chosen column, so left and right take effect
            // at once.
            pos.y += (this.topPos.y - pos.y) * (1f - dt / this.currTime);
            this.items[this.currItemIndex].transform.position = pos;
            // Landing happens when the time runs out or the item reaches its base height.
            if (dt >= this.currTime ||
                pos.y <= itemsBasePoses[currItemIndex].y)
                onBottom();
        }
    }
    //----------------------------------------
    void onLeft()
    {
        // The column is clamped to the range 0 to items.Length - 1.
        currN = Mathf.Max(0, currN - 1);
    }
    //----------------------------------------
    void onRight()
    {
        currN = Mathf.Min(currN + 1, items.Length - 1);
    }
    //----------------------------------------
    protected override void onKeyboardLeft()
    {
        onLeft();
    }
    //----------------------------------------
    protected override void onKeyboardRight()
    {
        onRight();
    }
}
