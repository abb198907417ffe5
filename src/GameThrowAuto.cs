/*
 * Runs one throw for each item prototype in turn. A launcher animation plays, and when it finishes
 * the item is launched on a random ballistic arc toward a target. Init gathers the prototypes,
 * launchers and progress bars. StartGame or the start message calls Restart, which calls Prepare
 * to load the next item onto the current launcher. ObjectBallistic reports a hit or a floor
 * landing, and onThrowComplete then updates the shared ok/fail counters and the progress bars
 * before ending the game or calling Prepare again. With goBack set, a hit first sends the item
 * back toward a launcher.
 */
using System;
using UnityEngine;

public class GameThrowAuto : Game
{
    private const string catapultName = "CATAPULT";
    private const string itemPlaceName = "ITEM-PLACE";
    public AudioClip[] audioOnThrow;
    public AudioClip[] audioOnTarget;
    public AudioClip[] audioOnLost;
    public string onHitMessage;
    public string onMissMessage;
    public string targetName;
    public string[] launcherNames;
    /// <summary>
    /// When true, launchers are used in order and wrap around; otherwise each one is picked at
    /// random.
    /// </summary>
    public bool launchersQueue;
    public string itemProtoSetName;
    public float floorY;
    /// <summary>
    /// When true, a hit on the target returns the item to a launcher, and the point is scored by
    /// that return flight; the last item is thrown out instead and scored at once.
    /// </summary>
    public bool goBack;
    public string[] progressBarNames;
    /// <summary>
    /// Reaching this many misses fails the game; it also sizes the stars and the progress circle.
    /// </summary>
    public int maxFailCount = 3;
    public float catapultMinSpeed = 50f;
    public float catapultMaxSpeed = 100f;
    public float catapultMinAngle = 30f;
    public float catapultMaxAngle = 45f;
    public float targetRadius = 100f;
    public float g = 9.8f;
    private GameObject[] launchers;
    private GameObject catapult;
    private ObjectAnimator catapultAnimator;
    private GameObject[] trace;
    private GameObject[] itemProtos;
    private int okCount;
    private int failCount;
    /// <summary>
    /// The single item sitting on a launcher or in flight; onThrowComplete deletes it, and it is
    /// set to null when the last item is thrown out so that it can fly off.
    /// </summary>
    private GameObject throwItem;
    private ProgressBar[] progressBars;
    private Randomizer randomThrowAudio;
    private Randomizer randomTargetAudio;
    private Randomizer randomLostAudio;
    private float timeThrowStart = -1f;
    private float timeThrowEnd = -1f;
    /// <summary>
    /// Index into launchers of the one the next Prepare uses; it is -1 until Init picks one.
    /// </summary>
    private int currLauncherIndex = -1;

    protected override void Init()
    {
        Debug.Log("INIT");
        // Prototypes must be loaded first, because the progress bars below are sized by their
        // count.
        this.initItemsSet();
        this.launchers = new GameObject[this.launcherNames.Length];

        for (int index = 0; index < this.launchers.Length; ++index)
        {
            this.launchers[index] = this.findWithNameDeep(this.launcherNames[index]);
        }

        this.progressBars = new ProgressBar[this.progressBarNames.Length];

        for (int index = 0; index < this.progressBarNames.Length; ++index)
        {
            this.progressBars[index] = this.findWithNameDeep(this.progressBarNames[index]).GetComponent<ProgressBar>();
            // Each bar holds one slot per prototype and starts empty.
            this.progressBars[index].Init(this.itemProtos.Length, 0.0f);
        }

        this.catapult = this.findWithNameDeep("CATAPULT");
        this.randomThrowAudio = new Randomizer(this.audioOnThrow.Length);
        this.randomTargetAudio = new Randomizer(this.audioOnTarget.Length);
        this.randomLostAudio = new Randomizer(this.audioOnLost.Length);
        this.interFace.InitStars(this.maxFailCount, 2f, 1f);
        this.interFace.SetProgressCircle(this.maxFailCount, this.maxFailCount);
        // In queue mode currLauncherIndex is still -1 here, so the first launcher used is index 0.
        this.currLauncherIndex = this.getRandomLauncherIndex();
    }

    /// <summary>
    /// Collects every direct child of the object named itemProtoSetName as a throwable prototype;
    /// items are thrown in the order produced by PUBLIC.SortByIndex.
    /// </summary>
    private void initItemsSet()
    {
        GameObject childObject = this.findWithNameDeep(this.itemProtoSetName);
        this.itemProtos = new GameObject[childObject.transform.childCount];

        for (int index = 0; index < this.itemProtos.Length; ++index)
        {
            this.itemProtos[index] = childObject.transform.GetChild(index).gameObject;
        }

        this.itemProtos = PUBLIC.SortByIndex(this.itemProtos);
    }

    /// <summary>
    /// Maps misses to stars: 0 gives 3, 1 gives 2, any count below maxFailCount gives 1, and
    /// otherwise 0. With maxFailCount 3, two misses give 1 star and three give 0.
    /// </summary>
    protected override int currStars()
    {
        if (this.failCount == 0)
            return 3;
        if (this.failCount == 1)
            return 2;
        return this.failCount < this.maxFailCount ? 1 : 0;
    }

    protected override void StartGame()
    {
        Debug.Log("StartGame");
        base.StartGame();
        this.Restart();
    }

    /// <summary>
    /// Clears both counters and the progress bars, then loads the first item, so the whole game
    /// replays from prototype 0.
    /// </summary>
    private void Restart()
    {
        Debug.Log("--- GAME RESTART --");
        this.okCount = 0;
        this.failCount = 0;

        foreach (ProgressBar progressBar in this.progressBars)
        {
            progressBar.Reset();
        }

        this.Prepare();
    }

    private void Prepare()
    {
        Debug.Log("-- GAME PREPARE --");
        // The catapult is looked up again inside the chosen launcher, so the throw start point and
        // the left/right direction in throwVelocity follow that launcher.
        GameObject launcher = this.launchers[this.currLauncherIndex];
        this.catapult = ObjBase.findWithNameDeep(launcher, "CATAPULT");
        GameObject childObject = ObjBase.findWithNameDeep(launcher, "ITEM-PLACE");
        this.addThrowItem(childObject);
        this.catapultAnimator = launcher.GetComponent<ObjectAnimator>();

        if (null == this.catapultAnimator)
        {
            this.catapultAnimator = launcher.AddComponent<ObjectAnimator>();
        }

        // The throw happens only when this launcher animation finishes; ThrowItem clears the
        // callback again.
        this.catapultAnimator.onFinishAction = new Action(ThrowItem);
        this.catapultAnimator.startPlay();
        Debug.Log(launcher.name);
    }

    /// <summary>
    /// Random mode returns 0..Length-1, since the int Range excludes its upper bound. Queue mode
    /// steps forward; with 3 launchers, index 2 wraps to 0.
    /// </summary>
    private int getRandomLauncherIndex()
    {
        if (!this.launchersQueue)
            return UnityEngine.Random.Range(0, this.launchers.Length);
        int index = this.currLauncherIndex + 1;
        if (index >= this.launchers.Length)
            index = 0;
        return index;
    }

    private GameObject getRandomLauncher()
    {
        return this.launchers[this.getRandomLauncherIndex()];
    }

    /// <summary>
    /// Returns a fresh clone of prototype n, or null when n is outside the prototype array.
    /// </summary>
    private GameObject getThrowItem(int n)
    {
        GameObject go = null;
        if (n >= 0 && n < this.itemProtos.Length)
        {
            go = GameObject.Instantiate(this.itemProtos[n]);
            this.RedrawSprite(go);
        }
        return go;
    }

    private void addThrowItem(GameObject itemPlace)
    {
        if (null != this.throwItem)
        {
            ObjBase.Delete(this.throwItem);
        }

        // The number of items already scored picks the next prototype, so items go out in
        // prototype order.
        this.throwItem = this.getThrowItem(this.okCount + this.failCount);
        this.throwItem.transform.parent = itemPlace.transform;
        this.throwItem.transform.localPosition = Vector3.zero;
        ObjBase.SetAlpha(this.throwItem, 1f);
    }

    private bool checkFinish()
    {
        return this.okCount + this.failCount >= this.itemProtos.Length - 1;
    }

    private void clearTrace()
    {
        if (this.trace != null)
        {
            foreach (GameObject original in this.trace)
            {
                ObjBase.Delete(original);
            }

            Debug.Log("Trace Cleared");
        }

        this.trace = null;
    }

    private float calcY(Vector3 startPos, float x, Vector3 v)
    {
        return ObjectBallistic.calcY(startPos, x, v, this.g);
    }

    private Vector3 calcPos(Vector3 startPos, Vector3 v, float t)
    {
        return ObjectBallistic.calcPos(startPos, v, t, this.g);
    }

    private float calcMaxDist(Vector3 v)
    {
        return ObjectBallistic.calcMaxDist(v, this.floorY, this.g);
    }

    /// <summary>
    /// Picks a random angle within the configured range (degrees converted to radians) and a random
    /// speed, and aims away from x=0: a catapult at positive world x throws toward negative x.
    /// Example: 30 degrees, speed 60 and a catapult at x=-200 give (51.96, 30, 0).
    /// </summary>
    private Vector3 throwVelocity()
    {
        float num1 = UnityEngine.Random.Range(this.catapultMinAngle, this.catapultMaxAngle) * ((float)Math.PI / 180f);
        float num2 = UnityEngine.Random.Range(this.catapultMinSpeed, this.catapultMaxSpeed);
        float num3 = 1f;
        if (this.catapult.transform.position.x > 0f)
            num3 = -1f;
        float num4 = Mathf.Cos(num1);
        float num5 = Mathf.Sin(num1);
        return new Vector3(num4 * num3, num5, 0.0f) * num2;
    }

    private void ThrowItem()
    {
        this.timeThrowStart = Time.time;
        Debug.Log("--- GAME THROW --- " + this.timeThrowStart);
        // Detaching the item from its place before moving it keeps it from following the launcher
        // as the launcher animates back.
        this.throwItem.transform.parent = this.transform;
        this.throwItem.transform.position = this.catapult.transform.position;
        Rigidbody rigidbody = this.throwItem.GetComponent<Rigidbody>();

        if (null == rigidbody)
        {
            rigidbody = this.throwItem.AddComponent<Rigidbody>();
            // Constraints are set only on a Rigidbody added here; one already on the prototype
            // keeps its own settings. Freezing z and the x/y rotation keeps the item in the 2D
            // plane.
            rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        }

        ObjectBallistic objectBallistic = this.throwItem.AddComponent<ObjectBallistic>();
        objectBallistic.velocity = this.throwVelocity();
        // floorY is an offset from this game's own height.
        objectBallistic.floorY = this.transform.position.y + this.floorY;
        objectBallistic.targetName = this.targetName;
        objectBallistic.onTargetAction = onTarget;
        objectBallistic.onFloorAction = onFloor;
        objectBallistic.startOnAwake = true;
        objectBallistic.g = this.g;
        objectBallistic.targetRadius = this.targetRadius;
        ObjectRotate objectRotate = this.throwItem.AddComponent<ObjectRotate>();
        objectRotate.rotationTime = 4f;
        objectRotate.rotationNumber = 5f;
        objectRotate.loop = true;
        objectRotate.activateOnTap();
        this.playAudio(this.audioOnThrow[this.randomThrowAudio.GetRandom()]);
        // The callback is cleared before the launcher animation is played backward from its end,
        // so the return swing does not trigger another throw.
        this.catapultAnimator.onFinishAction = null;
        this.catapultAnimator.setSpeed(-1f);
        this.catapultAnimator.setPhase(1f);
        this.catapultAnimator.startPlay();
    }

    private void ThrowItemBack()
    {
        this.ThrowItemBack(false, onTargetBack, onFloor);
    }

    private void ThrowItemBack(bool throwOut, Action<int> onTarget, Action onFloor)
    {
        // The time elapsed since the outbound throw began is passed with the destination to
        // ObjectBallistic.Throw.
        float t = Time.time - this.timeThrowStart;
        ObjectBallistic component = this.throwItem.GetComponent<ObjectBallistic>();
        Debug.Log("--- GAME THROW BACK --- velocity=" + component.velocity + " time=" + Time.time + " dt=" + t);
        // Replacing the callbacks keeps the return flight from reaching onTarget again, which
        // would start yet another return.
        component.onTargetAction = onTarget;
        component.onFloorAction = onFloor;

        if (!throwOut)
        {
            // currLauncherIndex was already advanced in onTarget, so the item flies to the
            // launcher that throws next.
            component.Throw(this.launchers[this.currLauncherIndex], t);
        }
        else
        {
            Vector3 position = this.launchers[this.currLauncherIndex].transform.position;
            // The destination is 1000 units further out horizontally, on the launcher's side of
            // this game's x. For example, a launcher at x=300 with the game at x=0 gives a point
            // at x=1300.
            Vector3 vector3 = position + ((position.x - this.transform.position.x) * Vector3.right).normalized * 1000f;
            component.Throw(vector3, t);
        }

        Debug.Log("velocity=" + component.velocity);
    }

    /// <summary>
    /// Handles an outbound hit. Outside goBack mode the hit is scored at once. In goBack mode every
    /// item but the last is sent back, and the last is thrown out and scored right away.
    /// </summary>
    private void onTarget(int id)
    {
        this.timeThrowEnd = Time.time;
        this.currLauncherIndex = this.getRandomLauncherIndex();
        this.playAudio(this.audioOnTarget[this.randomTargetAudio.GetRandom()]);

        if (!this.goBack)
        {
            this.onThrowComplete(1, 0);
            this.SendMessage(this.onHitMessage);
        }
        else
        {
            // okCount + failCount is the index of the item in flight, so this is false only for
            // the last prototype.
            if (this.okCount + this.failCount < this.itemProtos.Length - 1)
            {
                this.ThrowItemBack();
            }
            else
            {
                this.ThrowItemBack(true, null, null);
                // Clearing the reference keeps onThrowComplete from deleting the item while it
                // flies off.
                this.throwItem = null;
                this.onThrowComplete(1, 0);
                this.SendMessage(this.onHitMessage);
            }
        }
    }

    /// <summary>
    /// Handles a hit on the return flight: it scores without advancing the launcher again or
    /// sending the item back.
    /// </summary>
    private void onTargetBack(int id)
    {
        this.timeThrowEnd = Time.time;
        this.playAudio(this.audioOnTarget[this.randomTargetAudio.GetRandom()]);
        this.onThrowComplete(1, 0);
        this.SendMessage(this.onHitMessage);
    }

    /// <summary>
    /// Used by both outbound and return flights, so a drop on either path counts as a miss.
    /// </summary>
    private void onFloor()
    {
        this.playAudio(this.audioOnLost[this.randomLostAudio.GetRandom()]);
        this.onThrowComplete(0, 1);
        this.SendMessage(this.onMissMessage);
    }

    /// <summary>
    /// n is the index of the item just finished. A miss marks a cross at slot n and sets the count
    /// to n+1; a hit adds that item's prototype to the bars. Example with 5 prototypes and
    /// maxFailCount 3: after 2 hits and 1 miss, n is 3, and a hit here makes 3 ok and 1 fail, so
    /// Prepare loads prototype 4.
    /// </summary>
    private void onThrowComplete(int dOk, int dFail)
    {
        int n = this.okCount + this.failCount;

        if (dFail > 0)
        {
            this.setProgressCross(n);
        }

        if (dOk > 0)
        {
            this.addProgress(this.itemProtos[n]);
        }
        else
        {
            this.setProgressCount(n + dOk + dFail);
        }

        this.okCount += dOk;
        this.failCount += dFail;
        this.interFace.SetProgressCircle(this.maxFailCount - this.failCount);

        if (null != this.throwItem)
        {
            ObjBase.Delete(this.throwItem);
        }

        // Failure is checked before completion, so a miss on the last item that reaches
        // maxFailCount fails the game instead of winning it.
        if (this.failCount >= this.maxFailCount)
        {
            this.GameFail();
        }
        else
        {
            if (this.okCount + this.failCount >= this.itemProtos.Length)
                this.GameWin(this.currStars(), "missed", this.failCount);
            else
                this.Prepare();
        }
    }

    private void addProgress(GameObject obj)
    {
        foreach (ProgressBar progressBar in this.progressBars)
        {
            progressBar.AddCount(obj);
        }
    }

    private void setProgressCount(int count)
    {
        foreach (ProgressBar progressBar in this.progressBars)
        {
            progressBar.SetCount(count);
        }
    }

    private void setProgressCross(int n)
    {
        foreach (ProgressBar progressBar in this.progressBars)
        {
            progressBar.SetCross(n);
        }
    }
    /// <summary>
    /// Restarts from the first item whenever the start message arrives, whatever the current
    /// progress.
    /// </summary>
    protected override void CatchMessage_This(string message)
    {
        if (message == this.messageToStart)
        {
            this.Restart();
        }
    }
}
