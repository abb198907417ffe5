/*
 * Runs a timed team race in which the runners named in runnerNames run in place while copies of
 * obstacleProtos slide across the screen. Each button makes one runner jump. Obstacles come more
 * often and move faster as elapsed time nears raceTime. Runners report hits through onObstacle,
 * which only counts them; Update_This applies the count, fails at failCountMax, or wins at
 * raceTime, and StopGame then halts obstacles and runners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameRunTeam : Game{
        public string[] runnerNames;
        public GameObject[] obstacleProtos;

        public float maxObstacleDelay = 2.0f;
        public float minObstacleDelay = 1.0f;

        public float minObstacleSpeed = 300.0f;
        public float maxObstacleSpeed = 800.0f;

        /// <summary>
        /// With 1, obstacles start on the right and travel left; -1 mirrors that.
        /// </summary>
        public int dir = 1;

        public float raceTime = 90.0f;
        public string obstacleTag = "OBSTACLE";
        public float obstacleSize = 1000.0f;
        public int failCountMax = 5;
        private int failCount;

        private float nextStartTime = -1.0f;
        private List<GameObject> obstacles;
        private GameRunTeam_Runner[] runners;
        private Randomizer rnd;

        private ProgressBar progress;
        private ProgressBar progressFail;
        /// <summary>
        /// Hits reported since the last Update_This, added to failCount there.
        /// </summary>
        private int dFailCount;

        //-------------------------------

        protected override int currStars (){
                // 0 hits give 3 stars, 1 gives 2, fewer than failCountMax give 1, otherwise 0.
                if(failCount == 0)             return 3;
                if(failCount == 1)             return 2;
                if(failCount < failCountMax)   return 1;
                return 0;
        }

        protected override void Init (){
                rnd = new Randomizer(obstacleProtos.Length);
                obstacles = new List<GameObject>();

                // Buttons 1 and 2, and keyboard left and right, jump runners 0 and 1, so at least
                // two runner names are needed.
                Menu.AttachTouchAction(gameObject, "button-1", ()=>{
                        onJump1();
                });
                Menu.AttachTouchAction(gameObject, "button-2", ()=>{
                        onJump2();
                });

                runners = new GameRunTeam_Runner[runnerNames.Length];
                for(int i=0; i<runnerNames.Length; i++){
                        GameObject obj = findWithNameDeep(runnerNames[i]);
                        // Each named object gets a new runner component reporting hits to
                        // onObstacle.
                        runners[i] = obj.AddComponent<GameRunTeam_Runner>();
                        runners[i].Init(obstacleTag, onObstacle);
                }

                progress = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
                progress.Init(Mathf.RoundToInt(raceTime), 0.0f);

                progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
                progressFail.Init(failCountMax, failCountMax);

		interFace.SetProgressCircle(failCountMax, failCountMax);
		interFace.InitStars(failCountMax, 2, 1);
        }

        private GameObject getCore (GameObject obj){
                // Depth-first: returns the object itself or its first descendant that has a
                // Collider, else null.
                if(obj.GetComponent<Collider>() != null){
                        return obj;
                }
                if(obj.transform.childCount > 0){
                        for(int i=0; i<obj.transform.childCount; i++){
                                var o = getCore(obj.transform.GetChild(i).gameObject);
                                if(o != null){
                                        return o;
                                }
                        }
                }
                return null;
        }

        protected override void StartGame (){
                Debug.Log("START GAME");
                base.StartGame();
                foreach(var r in runners){
                        r.Play(GameRunTeam_Runner.State.RUN);
                }

                // No obstacle appears before this, since nextStartTime stays -1 until then.
                nextStartTime = getNextStartTime();
        }

        private float getNextStartTime (){
                // Delay goes linearly from maxObstacleDelay to minObstacleDelay over raceTime,
                // then holds; with 2 and 1, at 45 s of 90 it is 1.5 s.
                float tm = Time.time - startTime;
                float rate = Mathf.Min(1.0f, tm / raceTime);
                float offset = maxObstacleDelay + (minObstacleDelay - maxObstacleDelay) * rate;
                return Time.time + offset;
        }

        private void onJump1 (){
                runners[0].Play(GameRunTeam_Runner.State.JUMP);
        }
        private void onJump2 (){
                runners[1].Play(GameRunTeam_Runner.State.JUMP);
        }

        private float getSpeed (){
                float tm = Time.time - startTime;
                float rate = Mathf.Min(1.0f, tm / raceTime);
                // Same interpolation: 300 to 800 gives 550 halfway.
                float speed = minObstacleSpeed + (maxObstacleSpeed - minObstacleSpeed) * rate;
                return speed;
        }

        private void StartObstacle (){
                GameObject runner = runners[UnityEngine.Random.Range(0, runners.Length)].gameObject;
                int index = rnd.GetRandom();

                GameObject obj = (GameObject)Instantiate(obstacleProtos[index]);
                obj.SetActive(true);

                // Distance is the world X returned for the screen width plus obstacleSize; the
                // obstacle starts half of it to one side, travels all of it, and takes distance
                // over speed, e.g. 3000 at 600 gives 5 s.
                float startX = TouchObject.screenToWorldX(Screen.width) + obstacleSize;
                float time = startX / getSpeed();

                float x = dir*startX/2;
                float y = 0.0f;
                float z = 0.0f;
                obj.transform.position = new Vector3(x, y, z);
                obj.transform.parent = transform;

                Vector3 to = obj.transform.position + (Vector3.left * startX * dir);
                // On arrival iTween calls StopObstacle by name with the obstacle, which removes it
                // from the list and deletes it.
                iTween.MoveTo(obj, iTween.Hash(
                        "position", to, "time", time, "islocal", true,
                        "easetype", "linear",
                        "oncompletetarget", gameObject, "oncomplete", "StopObstacle", "oncompleteparams", obj
                ));

                obstacles.Add(obj);
        }

        private void StopObstacle (GameObject obj){
                obstacles.Remove(obj);
                ObjBase.Delete(obj);
        }

        protected override void onKeyboardLeft (){
		onJump1();
	}

        protected override void onKeyboardRight (){
		onJump2();
	}

        //-------------------------------

        private void onObstacle (int id){
                // The runner id is unused; the hit is applied in the next Update_This.
                dFailCount ++;
                Debug.Log("bump");
        }

        private void StopGame (){
                if(obstacles != null){
                        foreach(var o in obstacles){
                                iTween.Stop(o);
                        }
                }
                foreach(var r in runners){
                        r.Stop();
                }
                SendMessage(onFinishMessage);
        }

        protected override void Update_This (){
                if(started && !finished){
                        float dt = Time.time - startTime;

                        if(dFailCount > 0){
                                failCount += dFailCount;
                                progressFail.SetCount(failCountMax - failCount);
                                dFailCount = 0;
                        }

                        // Losing is checked first, so the win branch runs only below failCountMax,
                        // where currStars is above 0.
                        if(failCount >= failCountMax){
                                GameFail();
                                started = false;
                                StopGame();
                                return;
                        }

                        if(currStars() > 0 && dt >= raceTime){
                                GameWin(currStars(), "mistakes", failCount);
                                finished = true;
                                started = false;
                                StopGame();
                        }
                        else{
                                // Takes elapsed seconds, matching the raceTime maximum.
                                progress.SetCount(dt);
                        }

                        if(nextStartTime >= 0 && Time.time >= nextStartTime){
                                StartObstacle();
                                nextStartTime = getNextStartTime();
                        }
                }
        }
}
