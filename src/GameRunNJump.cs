/*
 * Runs a timed runner round in which the player makes the runner jump or duck while tagged
 * obstacles, and optional bonuses, appear one at a time. Each obstacle or bonus lasts as long as
 * its own animation plays. GameRunNJump_Runner reports collisions through the onBump callback.
 * Those reports only change counters and set the doProgressFail and doGameFail flags, which
 * Update_This acts on later, along with spawning, refreshing the bars and ending the round.
 * Obstacles get shorter as elapsed time nears runTime. Hits cost one of maxFailCount lives,
 * bonuses restore one, and outlasting runTime wins.
 */
using System;
using UnityEngine;

public class GameRunNJump : Game{
        private Randomizer obstacleRnd;
        private Randomizer bonusRnd;
        /// <summary>
        /// Round length in seconds: reaching it wins, and it scales obstacle timing and the time
        /// bar.
        /// </summary>
        public float runTime = 15.0f;
        /// <summary>
        /// Lives: the hits needed to lose, and also the full value of the fail bar and the progress
        /// circle.
        /// </summary>
        public int maxFailCount = 3;
        /// <summary>
        /// Object that pops up on each hit; it is hidden at zero scale until then, and may be
        /// absent.
        /// </summary>
        public string damageName;

        public string runnerName = "RUNNER";
        /// <summary>
        /// Full length of the hit effect in seconds, used for the runner blink and the damage
        /// object's grow-then-shrink.
        /// </summary>
        public float damageTime = 2.0f;

        public AnimationClip clipRun;
        public AnimationClip clipJump;
        public AnimationClip clipDown;
        public float runClipSpeed = 1.0f;

        public string buttonJumpName = "button-jump";
        public string buttonDownName = "button-down";

        /// <summary>
        /// Random gap between one obstacle ending and the next starting; the first obstacle waits
        /// the full maxObstacleDelay.
        /// </summary>
        public float minObstacleDelay = 2.0f;
        public float maxObstacleDelay = 4.0f;

        /// <summary>
        /// Range for an obstacle's visible duration; Init may raise the minimum, and getRated picks
        /// within it by round progress.
        /// </summary>
        public float minObstacleTime = 3.0f;
        public float maxObstacleTime = 5.0f;

        /// <summary>
        /// Random gap from a bonus ending or being collected until the next may appear.
        /// </summary>
        public float minBonusDelay = 5.0f;
        public float maxBonusDelay = 10.0f;

        public string progressBarName = "PROGRESS";
        public string progressFailName = "PROGRESS-FAIL";

        public AudioClip audioJump;
        public AudioClip audioDown;
        public AudioClip[] audioRun;
        public AudioClip audioDamage;
		public AudioClip audioBonus;

        /// <summary>
        /// Method name sent with SendMessage to this GameObject on every hit.
        /// </summary>
        public string onDamageMessage;

	public string catchSetName;

	private GameRunNJump_Runner runner;
        /// <summary>
        /// Jump and duck are accepted only in RUN; Update_This_Always returns here when their clip
        /// stops.
        /// </summary>
        private RunState runState;

        /// <summary>
        /// -1 means not scheduled yet; updateObstacle then schedules the first obstacle.
        /// </summary>
        private float nextObstacleTime = -1.0f;
        /// <summary>
        /// Time the current obstacle appeared, or -1; availableBonus keeps bonuses away from an
        /// obstacle's start.
        /// </summary>
        private float startObstacleTime = -1.0f;

        private float nextBonusTime = -1.0f;

        private GameObject objDamage;
        /// <summary>
        /// Authored scale saved in Init before hiding objDamage, and restored by outDamage.
        /// </summary>
        private Vector3 objDamageScale;
        private GameObject[] obstacles;
        /// <summary>
        /// The single obstacle on screen, or null; a new one is taken only while this is null.
        /// </summary>
        private GameObject obstacle;

        private GameObject bonus;
        private GameObject[] bonuses;

        private ProgressBar progressBar;
        private ProgressBar progressFail;

        /// <summary>
        /// The bump handlers change failCount; lastFailCount is its value at the last bar refresh,
        /// so a rise between them means a hit to show.
        /// </summary>
        private int failCount;
        private int lastFailCount;

        /// <summary>
        /// Set inside collision callbacks and acted on in Update_This, so UI changes and GameFail
        /// happen in the update.
        /// </summary>
        private bool doProgressFail;
        private bool doGameFail;

        /// <summary>
        /// Time of the last counted bump; a second report within one frame's duration is ignored.
        /// </summary>
        private float lastBumpTime = -1.0f;

        private ObjectBlink runnerBlink;

        /// <summary>
        /// Earliest time for the next running sound; -1 lets one play at once.
        /// </summary>
        private float nextRunAudioTime = -1.0f;

        private enum RunState{RUN, JUMP, DOWN};

        //-----------------------------------------------------

        protected override void Init (){
                // If simpleRate(3) returns 0 the minimum is unchanged; each unit pulls it a
                // quarter of the range toward the maximum, so 3 and 5 with a result of 1 give 3.5.
                minObstacleTime = maxObstacleTime - (maxObstacleTime-minObstacleTime)*(1.0f - 0.25f*simpleRate(3));
                // Creates the time bar, which shows 0 while startTime is negative.
                updateProgressBar();
                progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
                // Fail bar starts full and is counted down by updateProgressFail.
                progressFail.Init(maxFailCount, maxFailCount);

                GameObject obj = findWithNameDeep(runnerName);
                runner = obj.GetComponent<GameRunNJump_Runner>();
                if(runner == null){
                        runner = obj.AddComponent<GameRunNJump_Runner>();
                }
                // Every collision report of the round arrives through this callback.
                runner.onBump = onBump;

                objDamage = findWithNameDeep(damageName);
                if(objDamage != null){
                        objDamageScale = objDamage.transform.localScale;
                        objDamage.transform.localScale = Vector3.zero;
                }

                // FindGameObjectsWithTag returns only active objects, so obstacles must be active
                // at Init; they are all hidden until updateObstacle shows one.
                obstacles = GameObject.FindGameObjectsWithTag("OBSTACLE");
                foreach(GameObject o in obstacles){
                        o.SetActive(false);
                }
                obstacleRnd = new Randomizer(0, obstacles.Length);

                bonuses = GameObject.FindGameObjectsWithTag("BONUS");
                // Bonuses are optional: when none are tagged, bonuses stays null and
                // availableBonus never lets one start.
                if(bonuses != null && bonuses.Length > 0){
                        foreach(GameObject o in bonuses){
                                o.SetActive(false);
                        }
                        bonusRnd = new Randomizer(0, bonuses.Length);
                }
                else{
                        bonuses = null;
                        Debug.Log("no bonuses found");
                }

		interFace.SetProgressCircle(maxFailCount, maxFailCount, maxFailCount.ToString());
		interFace.InitStars(maxFailCount, 2, 1);

                initButton();
        }

        protected override void StartGame (){
                base.StartGame();

                setRunnerClip(clipRun, runClipSpeed);
                runState = RunState.RUN;
        }

        /// <summary>
        /// Stars follow lives left: with maxFailCount 3, 0 hits give 3, 1 gives 2, 2 give 1 and 3
        /// give 0.
        /// </summary>
        protected override int currStars (){
                int f = maxFailCount - failCount;
                       if(f == maxFailCount)   return 3;
                       if(f == maxFailCount-1) return 2;
                       if(f > 0)               return 1;
                return 0;
        }

        //-----------------------------------------------------

        private void initButton (){
                // The buttons and the keyboard overrides at the end share onJump and onDown.
                Menu.attachTapAction(gameObject, buttonJumpName, ()=>{
                        onJump ();
                });
                Menu.attachTapAction(gameObject, buttonDownName, ()=>{
                        onDown ();
                });
        }

        //-----------------------------------------------------

        private void onJump (){
                // Taken only from RUN after the start, so a jump or duck cannot be restarted or
                // replaced midway.
                if(started && runState == RunState.RUN){
                        runState = RunState.JUMP;
                        setRunnerClip(clipJump, 1.0f);
                        playAudio(audioJump);
                }
        }
        private void onDown (){
                if(started && runState == RunState.RUN){
                        runState = RunState.DOWN;
                        setRunnerClip(clipDown, 1.0f);
                        playAudio(audioDown);
                }
        }

	/// <summary>
	/// Each branch also needs a current object, so a report about one already hidden is ignored.
	/// </summary>
	private void onBump (string bumperTag){
                Debug.Log("bump tag="+bumperTag);
                if(obstacle != null && bumperTag == "OBSTACLE"){
                        onBumpObstacle();
                }
                if(bonus != null && bumperTag == "BONUS"){
                        onBumpBonus();
                }
        }

        private void onBumpObstacle (){
                Debug.Log("bump obstacle");
                float dt = Time.time - lastBumpTime;
                // After the losing hit is counted, no more hits are taken.
                if(started && !doGameFail && dt > Time.deltaTime){
                        lastBumpTime = Time.time;

                        failCount ++;
                        // Colliders go off so the same obstacle cannot cost a second life while
                        // its animation finishes.
                        setCollider(obstacle, false);
                        doProgressFail = true;

                        if(failCount >= maxFailCount){
                                doGameFail = true;
                        }
                }
        }

        private void onBumpBonus (){
                float dt = Time.time - lastBumpTime;
                if(started && !doGameFail && dt > Time.deltaTime){
                        lastBumpTime = Time.time;

                        // Restores one life, floored at zero hits; because failCount does not
                        // rise, updateProgressFail shows no damage effect.
                        failCount = Mathf.Max(0, failCount-1);
                        setCollider(bonus, false);
                        doProgressFail = true;

                        // A collected bonus is removed at once and the next is scheduled from now.
                        bonus.SetActive(false);
                        bonus = null;
                        nextBonusTime = getNextBonusTime();

                        playAudio(audioBonus);
                }
        }

        //-----------------------------------------------------

        private void setRunnerClip (AnimationClip clip, float speed){
                // Adds the clip to the runner's Animation on first use, keyed by name, then
                // restarts it at time 0 with the given speed; speed 0 holds the first frame.
                Animation anim = runner.GetAnimation();
                if(anim.GetClip(clip.name) == null){
                        anim.AddClip(clip, clip.name);
                }
                anim.clip = clip;
                AnimationState st = anim[clip.name];
                st.speed = speed;
                st.time = 0;
                anim.Play();
        }

        /// <summary>
        /// Recurses through all descendants, since colliders may sit on child objects.
        /// </summary>
        private void setCollider (GameObject obj, bool enabled){
                if(obj.GetComponent<Collider>() != null){
                        obj.GetComponent<Collider>().enabled = enabled;
                }
                if(obj.transform.childCount > 0){
                        for(int i=0; i<obj.transform.childCount; i++){
                                setCollider(obj.transform.GetChild(i).gameObject, enabled);
                        }
                }
        }

        private void blinkRunner (){
                // ObjectBlink is found or added and configured on the first hit only; later hits
                // just restart it.
                if(runnerBlink == null){
                        Debug.Log(damageTime);
                        runnerBlink = runner.gameObject.GetComponent<ObjectBlink>();
                        if(runnerBlink == null){
                                runnerBlink = runner.gameObject.AddComponent<ObjectBlink>();
                        }
                        runnerBlink.blinkTime = damageTime;
                        runnerBlink.blinkCount = 3;
                        runnerBlink.alphaMin = 0.5f;
                        runnerBlink.ignoreTap = true;
                }
                if(runnerBlink != null){
                        runnerBlink.StartBlink();
                }

        }

        private void outDamage (){
                blinkRunner();

                playAudio(audioDamage);
                if(objDamage != null){
                        // Grows the object to its saved scale in a quarter of damageTime, then
                        // iTween calls closeDamage by name to shrink it over the other three
                        // quarters; damageTime 2 gives 0.5 s up and 1.5 s down.
                        iTween.ScaleTo(objDamage, iTween.Hash(
                                "scale", objDamageScale, "time", damageTime / 4,
                                "easetype", "linear",
                                "oncompletetarget", gameObject, "oncomplete", "closeDamage"
                        ));
                }

                SendMessage(onDamageMessage);
        }

        private void closeDamage (){
                iTween.ScaleTo(objDamage, iTween.Hash(
                        "scale", Vector3.zero, "time", damageTime * 3 / 4,
                        "easetype", "linear"
                ));
        }

        //-----------------------------------------------------

        private float getRated (float tFrom, float tTo, float rate){
                // Returns a random value from a window a quarter of the range wide, sliding from
                // the top at rate 0 to the bottom at rate 1; for 3 to 5, rate 0 gives 4.5–5, rate
                // 0.5 gives 3.75–4.25 and rate 1 gives 3–3.5.
                float d = tTo - tFrom;
                float m = 0.25f * d;
                float minTo = tTo - m;
                float absDiff = tFrom - tTo + m;
                float min = absDiff * rate + minTo;
                float max = min + m;
                float val = UnityEngine.Random.Range(min, max);
                return val;
        }

        private float getObstacleTime (){
                float tm = Time.time - startTime;
                float rate = tm / runTime;
                return getRated(minObstacleTime, maxObstacleTime, rate);
        }

        private float getBonusTime (){
                // Each call draws a fresh random value, so availableBonus's two checks and the
                // bonus duration can differ.
                return getObstacleTime();
        }

        private void updateObstacle (){
                if(nextObstacleTime < 0){
                        nextObstacleTime = Time.time + maxObstacleDelay;
                }
                if(obstacle != null){
                        // An obstacle lives while its Animation plays; when it stops, the obstacle
                        // is hidden and the next is scheduled after a random delay.
                        if(!obstacle.GetComponent<Animation>().isPlaying){
                                nextObstacleTime = Time.time + UnityEngine.Random.Range(minObstacleDelay, maxObstacleDelay);
                                obstacle.SetActive(false);
                                obstacle = null;
                                startObstacleTime = -1.0f;
                        }
                }
                else{
                        if(Time.time >= nextObstacleTime){
                                startObstacleTime = Time.time;

                                obstacle = obstacles[obstacleRnd.GetRandom()];
                                obstacle.SetActive(true);
                                // Re-enabling colliders undoes the switch-off from an earlier hit
                                // on this object.
                                setCollider(obstacle, true);

                                float tm = getObstacleTime();
                                Animation anim = obstacle.GetComponent<Animation>();
                                // Speed factor is clip length over the wanted duration: a 2 s clip
                                // with tm 4 gives 0.5.
                                ObjBase.SetAnimationSpeed(anim, anim.clip.length/tm);
                                anim.Play();
                        }
                }
        }

        private float getNextBonusTime (){
                return Time.time + UnityEngine.Random.Range(minBonusDelay, maxBonusDelay);
        }

        private bool availableBonus (){
                if(bonus != null || bonuses == null) return false;
                if(Time.time < nextBonusTime)        return false;

                // если скоро препятствие то не запускать бонус
                if(obstacle == null && nextObstacleTime - Time.time < getBonusTime()/2){
                        return false;
                }
                // While an obstacle is showing, also wait half a bonus duration after it appeared.
                if(obstacle != null && Time.time - startObstacleTime < getBonusTime()/2){
                        return false;
                }
                return true;
        }

        private void updateBonus (){
                if(nextBonusTime < 0){
                        nextBonusTime = getNextBonusTime();
                }
                if(bonus != null){
                        // A bonus also ends when its animation stops, collected or not.
                        if(!bonus.GetComponent<Animation>().isPlaying){
                                nextBonusTime = getNextBonusTime();
                                bonus.SetActive(false);
                                bonus = null;
                        }
                }
                else{
                        if(availableBonus() && bonuses != null){
                                Debug.Log("start bonus");
                                bonus = bonuses[bonusRnd.GetRandom()];
                                bonus.SetActive(true);
                                setCollider(bonus, true);

                                float tm = getBonusTime();
                                Animation anim = bonus.GetComponent<Animation>();
                                ObjBase.SetAnimationSpeed(anim, anim.clip.length/tm);
                                anim.Play();
                        }
                }
        }

        /// <summary>
        /// Counts hundredths of a second: runTime 15 gives a maximum of 1500, and 7.5 s elapsed
        /// gives 750.
        /// </summary>
        private void updateProgressBar (){
                if(progressBar == null){
                        progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
                        progressBar.Init(Mathf.RoundToInt(runTime * 100.0f), 0.0f);
                }
                int p = 0;
                if(startTime >= 0.0f){
                        p = Mathf.RoundToInt((Time.time - startTime) * 100.0f);
                }
                progressBar.SetCount(p);
        }

        private void updateProgressFail (){
                doProgressFail = false;
                // The damage effect plays only when hits rose since the last refresh.
                if(lastFailCount < failCount){
                        outDamage();
                }
                int f = Mathf.Max(0, maxFailCount - failCount);
                progressFail.SetCount(f);
		interFace.SetProgressCircle(f);
                lastFailCount = failCount;
        }

	protected override void Update_This_Always (){
                // When a jump or duck clip has finished, the runner goes back to running and the
                // run sound may play again at once.
                if(runner != null
                && runState != RunState.RUN
                && !runner.GetAnimation().isPlaying){
                        runState = RunState.RUN;
                        setRunnerClip(clipRun, runClipSpeed);
                        nextRunAudioTime = -1.0f;
                }
        }

        protected override void Update_This (){
                // A random run sound plays only while running and with this object's AudioSource
                // idle; the next waits for the clip length plus 0.5–2 s.
                if(runState == RunState.RUN
                && audioRun != null && audioRun.Length > 0
                && Time.time >= nextRunAudioTime
                && gameObject.GetComponent<AudioSource>() != null
                && !gameObject.GetComponent<AudioSource>().isPlaying){
                        var audio = audioRun[UnityEngine.Random.Range(0, audioRun.Length)];
                        playAudio(audio);
                        nextRunAudioTime = Time.time + audio.length + UnityEngine.Random.Range(0.5f, 2.0f);
                }

        	if(doProgressFail){
                        updateProgressFail();
                }

                // The flag is cleared first so GameFail is called once; that frame skips the
                // normal update.
                if(doGameFail){
                        doGameFail = false;
                        GameFail();
                }
                else{
                        if(started){
                                updateObstacle();
                                updateBonus();
                                updateProgressBar();
                                // On a win the runner freezes on the duck clip's first frame, and
                                // its physics sleeps with no wake-up scheduled.
                                if(Time.time - startTime > runTime){
                                        setRunnerClip(clipDown, 0.0f);
                                        runner.Sleep();
                                        if(obstacle != null){
                                                obstacle.SetActive(false);
                                        }
                                        GameWin(currStars(), "mistakes", failCount);
                                }
                        }
                }
        }

        protected override void onKeyboardUp (){
		onJump();
	}

        protected override void onKeyboardDown (){
                onDown();
        }
}
