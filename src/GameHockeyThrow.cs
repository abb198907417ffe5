/*
 * Runs a shooting game with one puck. While a named slider is held, a dotted trace points from the
 * puck to the gates, and on release the puck is thrown at a fixed speed toward them. Goal, stop
 * and border callbacks from the puck's GameHockey_Item only set counters and the toUpdateProgress
 * flag. Update_This then applies them in updateProgress, which either ends the game or returns the
 * puck to its starting spot. shaibaIsGlide is true from a throw until its outcome and blocks new
 * aiming.
 */
using UnityEngine;

public class GameHockeyThrow : Game
{
    public string sliderName="slider";
    public string gatesName="gates";
    public string shaibaName="shaiba";

    public GameObject traceDotProto;
    public int traceDotsCount = 20;
    
    /// <summary>
    /// Velocity change given to the puck on each throw, along the unit direction to the gates.
    /// </summary>
    public float shaibeThrowForce = 100;

    public AudioClip onThrowAudio;
    public AudioClip[] onBumpAudios;
    public AudioClip[] onGoalAudio;
    public AudioClip onFailAudio;

    private GameHockey_Item shaiba;
	private Rigidbody shaibaRigid;

    /// <summary>
    /// Time.time of the last throw; the rethrow check in Update_This waits 0.5 s after it.
    /// </summary>
    private float throwShaibaTime = -1;

	private GameObject gates;
    private GameObject trace;
    private TouchObject slider;

    private Randomizer rndGoalAudio;

	public int maxCount=10;


    private ProgressBar progressBar;
    private ProgressBar progressFail;

    public int maxFailCount = 3;

    int count 	= 0;
	int failCount 	= 0;

    /// <summary>
    /// Set by the callbacks so that progress and end-of-game handling run in Update_This.
    /// </summary>
    bool toUpdateProgress = false;

    bool sliderTouched=false;

    /// <summary>
    /// Starting local position and parent of the puck, restored by RestartShaiba.
    /// </summary>
    Vector3 shaibaBasePosition =Vector3.zero;

	Transform shaibaParent;

    bool shaibaIsGlide = false;

    /// <summary>
    /// The trace is redrawn only after it moves by more than 0.1.
    /// </summary>
    Vector3 lastTracePos = Vector3.zero;
	#region System
    	/// <summary>
    	/// With maxFailCount 3: no fails gives 3 stars, 1 fail gives 2, 2 fails give 1 and 3 give
    	/// 0.
    	/// </summary>
    	protected override int currStars()
	{
		if(failCount==0)return 3;
		if(failCount==1)return 2;
		if(failCount<maxFailCount)return 1;
		
		return 0;
	}
	protected override void Init ()
    {
        gates = findWithNameDeep(gatesName);

        shaiba = findWithNameDeep(shaibaName).AddComponent<GameHockey_Item>();

        // The puck reports a stop after 5 s or below speed 1, and objects tagged BORDER count as
        // borders.
        shaiba.Init(onShaibaBump, onShaibaBorder, onShaibaStop, 5, 1, "BORDER");

        shaibaParent = shaiba.transform.parent;

        shaibaBasePosition = shaiba.transform.localPosition;

        shaibaRigid = shaiba.GetComponent<Rigidbody>();
        trace = createTrace(traceDotsCount);
        // The trace is a child of the puck at local z 1, so it follows the puck as the slider
        // moves it.
        trace.transform.parent = shaiba.transform;
        trace.transform.localPosition = Vector3.forward;

        slider=findWithNameDeep(sliderName).GetComponent<TouchObject>();
        slider.onTouchActionExtern=onSliderTouch;

		rndGoalAudio = new Randomizer (onGoalAudio.Length);

        progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
        progressBar.Init(maxCount);

        progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
        // The fail bar starts full and shows how many misses remain.
        progressFail.Init(maxFailCount,maxFailCount);

        interFace.InitStars(maxFailCount);
        interFace.SetProgressCircle(maxFailCount, maxFailCount);
    }
    private GameObject createTrace(int count)
    {
        GameObject container=new GameObject("TRACE");
        for (int i = 0; i < count; i++)
        {
            GameObject dot=Instantiate(traceDotProto) as GameObject;
            dot.transform.parent = container.transform;
            dot.transform.localPosition = Vector3.zero;
            // Dots shrink linearly: with count 20, dot 0 keeps its scale, dot 10 gets 0.55 and dot
            // 19 gets 0.145.
            dot.transform.localScale *= 1.0f - ((float)i / (float)count)*0.9f;
            dot.name = traceDotProto.name + (i + 1).ToString();
        }
        return container;
    }

    private Vector3 getThrowDir()
    {
        // The direction is left unnormalized because updateTrace uses its length to space the
        // dots.
        Vector3 errorVector = gates.transform.position - trace.transform.position;
        errorVector.z = 0;
        return errorVector;
    }
    private void updateTrace()
    {
        Vector3 dv = getThrowDir();
        // Dots run from the puck toward the gates, stopping one spacing short; a distance of 400
        // with 20 dots gives a spacing of 20 and a last dot at 380.
        float dl = dv.magnitude / trace.transform.childCount;
        for (int i = 0; i < trace.transform.childCount; i++)
        {
            GameObject dot=trace.transform.GetChild(i).gameObject;
            dot.transform.localPosition = i*dl*dv.normalized;
        }
    }


    #endregion

    #region HARD
    void onSliderTouch()
    {
        // Aiming starts only while the puck is at rest.
        if (!shaibaIsGlide)
        {
            sliderTouched = true;
            trace.SetActive(true);
        }
    }
    void onShaibaStop(int id)
    {
        Debug.Log("onShaibaStop");
        // A stop counts as a miss only during a glide; a goal clears the glide first, so the stop
        // that follows it adds no fail.
        if (shaibaIsGlide)
        {
            shaibaIsGlide = false;
            playAudio(onFailAudio);
            failCount++;

            toUpdateProgress = true;

            Debug.Log("Shaiba stopped");
        }
    }
    void onShaibaBorder(int id)
    {
        if (shaibaIsGlide)
        {
            playAudio(onBumpAudios[UnityEngine.Random.Range(0, onBumpAudios.Length)]);
        }
    }
    void onShaibaBump(int bullet_id, int target_id)
    {
        if (shaibaIsGlide)
        {
            // Hitting the gates object is a goal; any other hit is handled as a border bump.
            if (target_id == gates.gameObject.GetInstanceID())
            {
                shaibaIsGlide = false;
                playAudio(onGoalAudio[rndGoalAudio.GetRandom()]);
             
                count++;

                toUpdateProgress = true;
            }
            else
            {
                onShaibaBorder(bullet_id);
            }
        }
    }

    void ThrowShaiba()
    {
        // Reparenting to the game detaches the puck from the slider before it moves.
        shaiba.transform.parent = this.transform;

        Vector3 force = getThrowDir();
        shaiba.Throw(force.normalized * shaibeThrowForce);
        shaibaIsGlide = true;


        throwShaibaTime = Time.time;
        
        playAudio(onThrowAudio);
    }

    void RestartShaiba()
    {
        Debug.Log("Restart");
        shaibaIsGlide = false;
        // Clears the motion, restores the parent and position, and requires a new slider touch
        // before the next throw.
        shaiba.GetComponent<Rigidbody>().velocity=Vector3.zero;
        shaiba.transform.parent = shaibaParent;
        shaiba.transform.localPosition = shaibaBasePosition;
        sliderTouched = false;
    }

    void updateProgress()
    {
        toUpdateProgress = false;

        progressBar.SetCount(count);

        progressFail.SetCount(maxFailCount - failCount);

        interFace.SetProgressCircle(maxFailCount - failCount);

        // The fail limit is checked before the goal count, so reaching both in one update is a
        // loss.
        if (failCount >= maxFailCount)
        {
            GameFail();
            finished = true;
        }
        else
            if (count >= maxCount)
            {
                GameWin(currStars(),"mistakes",failCount);
                finished = true;
            }
            else
            {
				RestartShaiba();
            }
    }

    #endregion

    #region Update_This

    protected override void Update_This()
    {
        if (!finished && started)
        {
            if (toUpdateProgress)
                updateProgress();

            if(shaibaIsGlide)
            {
                if (shaibaRigid.velocity.magnitude > 0 && Time.time - throwShaibaTime > 0.5f)
                {
                    {
                        // Adds the saved local offset to the parent's world position to estimate
                        // the start spot; a gliding puck that returns within 50 units of it after
                        // 0.5 s is thrown at the gates again.
                        Vector3 target = shaibaParent.transform.position + shaibaBasePosition;
                        Vector3 dp = shaiba.transform.position - target;

                        if (dp.magnitude < 50)
                            ThrowShaiba();
                    }
                }
            }

            if (sliderTouched && !shaibaIsGlide)
            {
                if ((lastTracePos - trace.transform.position).magnitude > 0.1f)
                {
                    lastTracePos = trace.transform.position;
                    updateTrace();
                }

                // Releasing every touch ends the aim and throws at once.
                if (!TouchObject.isGlobalTouch())
                {
                    sliderTouched = false;
                    trace.SetActive(false);
                    ThrowShaiba();
                }
            }
        }
    }

}
#endregion
