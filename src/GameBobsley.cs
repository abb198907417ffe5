/*
 * Runs a side-scrolling sled ride in which the player alternates pushing and riding a
 * physics-driven runner over randomly chosen hill segments until a target distance is reached. The
 * runner is parented under a hills container, and each frame Update_This shifts that container
 * against the runner's x movement. This keeps the runner in place on screen while the distance
 * travelled grows. Obstacle hits and steep falls while pushing raise failCount and bonuses lower
 * it, and the doFail flag they set makes the next Update_This refresh the fail bar and check for a
 * loss. Hill segments get harder with distance and are appended ahead as the strip scrolls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameBobsley : Game
{
    enum State { RIDE, PUSH, FALL };

    public string runnerName = "RUNNER";
    public string runnerExplosionName = "explosion";
    public float runnerMaxSpeed = 1000;
    public string hillsContainer = "HILLS";
    public float hillsWidth = 1000;
    /// <summary>
    /// Seconds that must pass after the last impulse before a push impulse is applied again.
    /// </summary>
    public float minImpulseDelay = 0.2f;
    public int maxDist = 10000;
    public int maxFailCount = 30;
    public float failSpeed = 0.2f;
    public AnimationClip clipPush;
    public AnimationClip clipRide;
    public AnimationClip clipFall;
    public AudioClip[] audioPush;
    public AudioClip[] audioRide;
    public AudioClip[] audioFall;
    public AudioClip onBonusAudio;
    public AudioClip onObstacleAudio;

    private GameObject helper;
    private GameObject buttonPush;
    private GameObject buttonRide;
    private Vector3 runnerStartPos = Vector3.zero;
    private Rigidbody runner;
    private Animation runnerAnime;
    private GameObject runnerExplosion;
    private GameObject hills;
    private Vector3 hillsStartPos = Vector3.zero;
    private GameObject[] hillsProtos;
    private List<GameObject> hillsList;
    private Randomizer rndHills;
    private ProgressBar progress;
    private ProgressBar progressFail;
    /// <summary>
    /// Accumulated injuries; fractional because falls add to it continuously.
    /// </summary>
    private float failCount = 0;
    private float lastImpulseTime = 0;
    private float lastObstacleTime = 0;
    private bool runnerOnLand = true;
    private bool isPushing = false;
    private bool doFail = false;
    /// <summary>
    /// Instance ID of the last obstacle hit, used to give repeated hits on the same obstacle a
    /// longer cooldown.
    /// </summary>
    private int lastColliderId = 0;
    private AnimationClip currClip = null;
    private State currState = State.PUSH;
    private State helperState = State.PUSH;
    private Quaternion lastRunnerRotation;
    private Quaternion baseRunnerRotation;

    /// <summary>
    /// Rounds two thirds of failCount; Init calls it while failCount is still 0, so it passes 0
    /// there.
    /// </summary>
    int failCount2Stars()
    {
        return Mathf.RoundToInt(2f * failCount / 3f);
    }

    /// <summary>
    /// Rebuilds the injury count from the fail bar, which holds maxFailCount minus failCount. With
    /// a maximum of 30 and the bar at 28.6, the count rounds to 1 and gives 2 stars; reaching
    /// maxFailCount gives 0.
    /// </summary>
    protected override int currStars()
    {
        if (progressFail == null) return 3;
        int failCount = Mathf.RoundToInt(maxFailCount - progressFail.GetCount());
        if (failCount < 1)
            return 3;
        if (failCount < 2)
            return 2;
        if (failCount < maxFailCount)
            return 1;
        return 0;
    }
        
    /// <summary>
    /// Adjusts difficulty with the value from simpleRate(3). With rate 1, maxFailCount 30 becomes
    /// 32, failSpeed 0.2 becomes 0.1 and maxDist 10000 becomes 6000.
    /// </summary>
    void correctParams()
    {
        float rate = simpleRate(3);
        maxFailCount = Mathf.RoundToInt(maxFailCount + rate * 2);
        failSpeed *= 1f - rate * 0.5f;
        maxDist = Mathf.RoundToInt(maxDist * (1 - 0.4f * rate));
    }

    protected override void Init()
    {
        correctParams();

        runner = this.findWithNameDeep(runnerName).GetComponent<Rigidbody>();
        // The runner stays asleep without gravity until StartGame wakes it.
        runner.Sleep();
        runner.useGravity = false;
        runnerStartPos = runner.transform.position;
        GameBobsley_Runner runnerEvents = runner.gameObject.AddComponent<GameBobsley_Runner>();
        runnerEvents.onCollisionEnter = onRunnerCollisionEnter;
        runnerEvents.onCollisionExit = onRunnerCollisionExit;
        lastRunnerRotation = runner.transform.localRotation;
        baseRunnerRotation = lastRunnerRotation;

        runnerExplosion = findWithNameDeep(runner.gameObject, runnerExplosionName);
        runnerExplosion.SetActive(false);

        progress = this.findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
        progress.Init(maxDist);

        progressFail = this.findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
        // The fail bar starts full and is lowered as failCount grows.
        progressFail.Init(maxFailCount, maxFailCount);

        interFace.InitStars(maxFailCount, failCount2Stars(), 1);
        interFace.SetProgressCircle(maxFailCount, maxFailCount);

        buttonRide = this.findWithNameDeep("button-up");
        buttonPush = this.findWithNameDeep("button-down");

        // button-up triggers riding and button-down triggers pushing; the arrow-key overrides
        // below map the same way.
        Menu.attachTapAction(buttonRide, onRide);
        Menu.attachTapAction(buttonPush, onPush);

        helper = GameObject.FindGameObjectWithTag("HELPER");

        buildHills();
    }

    /// <summary>
    /// Picks a hill prototype with an index cap that rises with distance: rate = min(1,
    /// 2·dist/maxDist), and the cap is 2 + (count − 1)·rate, rounded and limited to the last index.
    /// With 6 prototypes and maxDist 10000, the cap is 2 at the start and 4 at 2000 units. Draws
    /// above the cap are redrawn recursively.
    /// </summary>
    int rndHillsGetRandom()
    {
        float dist = Mathf.Abs((hills.transform.position - hillsStartPos ).x);
        float rate = Mathf.Min(1, 2 * dist / maxDist);
        int maxIndex = Mathf.Min(hillsProtos.Length - 1, Mathf.RoundToInt(2f + (hillsProtos.Length - 1f) * rate));
        int index = rndHills.GetRandom();
        if (index > maxIndex) index = rndHillsGetRandom();
        return index;
    }

    void buildHills()
    {
        // Enough segments are laid out to cover the half screen width given by
        // TouchObject.screenToWorldX, plus one or two extra widths.
        int countLeft = Mathf.CeilToInt(1 + TouchObject.screenToWorldX(Screen.width / 2f) / hillsWidth);
        int countRight = Mathf.CeilToInt(2 + TouchObject.screenToWorldX(Screen.width / 2f) / hillsWidth);

        hillsProtos = GetChilds(gameObject, hillsContainer);
        foreach (GameObject obj in hillsProtos)
            obj.SetActive(false);
        hillsProtos = PUBLIC.SortByIndex(hillsProtos);

        hillsList = new List<GameObject>();
        rndHills = new Randomizer(hillsProtos.Length);
        hills = new GameObject(hillsContainer + "-CONTAINER");
        hills.transform.parent = transform;
        // The container starts at the first prototype's position and the runner becomes its child,
        // so moving the container carries the runner with it.
        hills.transform.position = hillsProtos[0].transform.position;
        runner.transform.parent = hills.transform;

        hillsStartPos = hills.transform.position;
        for (int i = 0; i < countLeft; i++)
        {
            // The first segment is always prototype 0 at the container origin; the others follow
            // one width apart toward positive x.
            int n = i > 0 ? rndHillsGetRandom() : 0;
            GameObject container = Instantiate(hillsProtos[n]);
            container.SetActive(true);
            container.transform.parent = hills.transform;
            container.transform.localPosition = i * hillsWidth * Vector3.right;
            hillsList.Add(container);
        }

        // These segments extend the strip toward negative x, starting one width from the origin.
        for (int i = 0; i < countRight; i++)
        {
            GameObject container = Instantiate(hillsProtos[rndHillsGetRandom()]);
            container.SetActive(true);
            container.transform.parent = hills.transform;
            container.transform.localPosition = (i + 1) * hillsWidth * Vector3.left;
            hillsList.Add(container);
        }
    }

    protected override void StartGame()
    {
        base.StartGame();
        runner.WakeUp();
        runner.useGravity = true;
    }

    void updateHills()
    {
        // maxX holds the smallest x found, that is, the leftmost segment.
        float maxX = hillsList[0].transform.position.x;
        int index = 0;
        for (int i = 1; i < hillsList.Count; i++)
        {
            float x = hillsList[i].transform.position.x;
            if (x < maxX)
            {
                maxX = x;
                index = i;
            }
        }
        // While the leftmost segment lies right of a point two widths beyond the left screen edge,
        // one new segment is added directly left of it, at most one per frame.
        if (maxX > TouchObject.screenToWorldX(-Screen.width / 2) - hillsWidth * 2)
        {
            GameObject container = Instantiate(hillsProtos[rndHillsGetRandom()]);
            container.SetActive(true);
            container.transform.parent = hills.transform;
            container.transform.localPosition = hillsList[index].transform.localPosition + Vector3.left * hillsWidth;
            hillsList.Add(container);
        }
    }

    void onRunnerCollisionEnter(Collision collision)
    {
        if (!finished)
        {
            // A bonus removes one injury without going below 0, hides the bonus object and sets
            // doFail so the bars are refreshed.
            if (collision.collider.tag == "BONUS")
            {
                failCount = Mathf.Max(0, failCount - 1);
                collision.collider.gameObject.SetActive(false);
                playAudio(onBonusAudio);
                doFail = true;
            }

            if (collision.collider.tag == "OBSTACLE")
            {
                // Obstacle hits are debounced by 0.5 s, or 2 s for the same collider as last time.
                // lastObstacleTime updates on every hit, counted or not, so a repeat hit on the
                // same obstacle at 4.5 s after one at 3.0 s is ignored.
                float smallDelay = 0.5f;
                int colliderId = collision.collider.gameObject.GetInstanceID();
                if (colliderId == lastColliderId)
                    smallDelay = 2f;
                lastColliderId = colliderId;
                if (Time.time - lastObstacleTime > smallDelay)
                {
                    failCount++;
                    doFail = true;
                    playAudio(onObstacleAudio);
                    StartCoroutine(outExplosion(1));
                }
                lastObstacleTime = Time.time;
            }

            // Any collision, including bonuses and obstacles, counts as touching ground.
            runnerOnLand = true;
        }
    }

    IEnumerator outExplosion(float delay)
    {
        if (runnerExplosion != null) runnerExplosion.SetActive(true);
        yield return new WaitForSeconds(delay);
        if (runnerExplosion != null) runnerExplosion.SetActive(false);
    }

    void onRunnerCollisionExit(Collision collision)
    {
        string tag = collision.collider.gameObject.tag;
        // Only leaving a surface that is neither an obstacle nor a bonus marks the runner as
        // airborne.
        if (tag != "OBSTACLE" && tag != "BONUS")
        {
            runnerOnLand = false;
        }
    }

    void runnerDown(bool down)
    {
        if (down)
        {
            // Riding applies an impulse of 0.4·|g| along down plus right, only while the runner
            // moves toward negative x. It has no cooldown of its own but stamps lastImpulseTime,
            // which delays the next push.
            if (runner.velocity.x < 0)
            {
                float f = Physics.gravity.magnitude * 0.4f;
                Vector3 forc = (Vector3.down + Vector3.right) * f;
                runner.AddForce(forc, ForceMode.Impulse);
                lastImpulseTime = Time.time;
            }
        }
        else if (runnerOnLand && Time.time - lastImpulseTime > minImpulseDelay)
        {
            // Pushing needs ground contact, minImpulseDelay elapsed since the last impulse, and
            // speed under runnerMaxSpeed; with g = 9.81 the impulse is about 1.96 along each of
            // left and up.
            if (runner.velocity.magnitude < runnerMaxSpeed)
            {
                float f = Physics.gravity.magnitude * 0.2f;
                Vector3 forc = (Vector3.left + Vector3.up) * f;
                runner.AddForce(forc, ForceMode.Impulse);
                lastImpulseTime = Time.time;
            }
        }
    }

    void onRide()
    {
        runnerDown(true);
        isPushing = false;
    }

    void onPush()
    {
        runnerDown(false);
        isPushing = true;
    }

    protected override void onKeyboardUp()
    {
        onRide();
    }

    protected override void onKeyboardDown()
    {
        onPush();
    }

    void startClip(AnimationClip clip)
    {
        // The clip restarts only when it changes, so calling this every frame keeps one animation
        // running.
        if (clip != currClip)
        {
            currClip = clip;
            Animation anime = runner.GetComponent<Animation>();
            if (anime == null)
                anime = runner.gameObject.AddComponent<Animation>();
            PlayAnimation(anime, clip);
        }
    }

    void startAudio(AudioClip[] clips, State state)
    {
        // A new random clip plays when the source is idle or the state has changed; currState
        // switches only when a clip is actually played.
        if (!GetAudioSource().isPlaying || currState != state)
        {
            if (clips != null && clips.Length > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, clips.Length);
                playAudio(clips[randomIndex]);
                currState = state;
            }
        }
    }

    void updateState()
    {
        Vector3 vel = runner.velocity;
        // Angle of the velocity from horizontal in degrees, between 0 and 90 because both
        // components are taken as absolute values.
        float angle = Mathf.Atan2(Mathf.Abs(vel.y), Mathf.Abs(vel.x)) * 180 / Mathf.PI;
        if (!isPushing)
        {
            startClip(clipRide);
            startAudio(audioRide, State.RIDE);
        }
        else
        {
            // A steep drop while pushing counts as a fall: moving down, more than 30° from
            // horizontal, with vertical speed above a fifth of runnerMaxSpeed. It adds failSpeed
            // injuries per second, so 0.2 means one injury per five seconds of such falling.
            if (vel.y < 0 && Mathf.Abs(angle) > 30 && Mathf.Abs(vel.y) > runnerMaxSpeed / 5)
            {
                startClip(clipFall);
                startAudio(audioFall, State.FALL);
                failCount += Time.deltaTime * failSpeed;
                doFail = true;
            }
            else
            {
                startClip(clipPush);
                startAudio(audioPush, State.PUSH);
            }
        }

        if (helper != null)
        {
            Vector3 pos = helper.transform.position;
            // The helper points at the push button while the runner is rising or level and at the
            // ride button while it descends. helperState stops it from being moved again every
            // frame, and the helper hides once the runner rides downhill.
            if (vel.y >= 0 && currState != State.PUSH && helperState != State.PUSH)
            {
                helper.SetActive(true);
                pos.x = buttonPush.transform.position.x;
                helper.transform.position = pos;
                helperState = State.PUSH;
            }
            if (vel.y < 0)
            {
                if (currState != State.RIDE && helperState != State.RIDE)
                {
                    helper.SetActive(true);
                    pos.x = buttonRide.transform.position.x;
                    helper.transform.position = pos;
                    helperState = State.RIDE;
                }
                else
                    if (currState == State.RIDE)
                {
                    helperState = State.RIDE;
                    helper.SetActive(false);
                }
            }
        }
    }

    void correctRunner()
    {
        // If the runner has turned more than 45° from its start rotation, it is set back to the
        // last rotation within that range and its spin is stopped.
        float angle = Quaternion.Angle(baseRunnerRotation, runner.transform.localRotation);
        if (Mathf.Abs(angle) > 45)
        {
            runner.transform.localRotation = lastRunnerRotation;
            runner.angularVelocity = Vector3.zero;
        }
        else lastRunnerRotation = runner.transform.localRotation;


    }

    protected override void Update_This()
    {
        // Shifting the container by the runner's x offset cancels the runner's motion on screen;
        // the distance travelled is how far the container has moved from its start.
        float runnerDeltaX = (runner.transform.position - runnerStartPos).x;
        Vector3 newPos = hills.transform.position + runnerDeltaX * Vector3.left;
        hills.transform.position = newPos;
        if (!finished)
        {
            float dist = Mathf.Abs((newPos - hillsStartPos).x);
            progress.SetCount(dist);
            if (dist >= maxDist)
            {
                // Reaching maxDist wins, reporting the rounded failCount as injuries.
                GameWin(currStars(), "injuries", Mathf.RoundToInt(failCount));
                finished = true;
            }
            else
            {
                updateHills();
                updateState();
                correctRunner();

                // Failure is checked only on frames after a bonus, obstacle or fall has set
                // doFail; then the bars update, and the game is lost once currStars drops below 1.
                if (doFail)
                {
                    doFail = false;
                    if (runnerExplosion != null) runnerExplosion.SetActive(true);
                    progressFail.SetCount(maxFailCount - failCount);
                    interFace.SetProgressCircle(Mathf.RoundToInt(maxFailCount - failCount));
                    if (currStars() < 1)
                    {
                        GameFail();
                        finished = true;
                    }
                }
                else if (runnerExplosion != null) runnerExplosion.SetActive(false);
            }
        }
    }
}
