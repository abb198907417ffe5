/*
 * Drives one GameRunTeam runner, playing animation 0, 1 or 2 of its ObjectAnimationPlayer for RUN,
 * JUMP and BUMP. While running, it hit-tests the screen point under itself; an object with
 * obstacleTag there switches it to BUMP and reports its instance ID. Any other state returns to
 * RUN once its animation stops and 0.5 s have passed.
 */
using System;
using UnityEngine;

public class GameRunTeam_Runner : ObjBase{
        private ObjectAnimationPlayer player;

        public enum State{
                UNKNOWN = 0,
                RUN     = 1,
                JUMP    = 2,
                BUMP    = 3,
        }
        private State state;
        private Action<int> onObstacle;
        private string obstacleTag = "OBSTACLE";
        private float lastStateTime = -1.0f;

        //---------------------

        private void Awake (){
                player = GetComponent<ObjectAnimationPlayer>();
        }

        public void Init (string obstacleTag, Action<int> onObstacle){
                this.obstacleTag = obstacleTag;
                this.onObstacle = onObstacle;
        }

        public void Play (State state){
                // Requests are taken only from RUN or UNKNOWN, so a jump or bump plays out first;
                // repeating the current state does nothing.
                if(this.state == State.RUN || this.state == State.UNKNOWN){
                        if(this.state != state){
                                playState(state);
                        }
                }
        }

        public void Stop (){
                player.Stop();
                state = State.UNKNOWN;
        }

        private void playState (State state){
                Debug.Log(name+" playState "+state);
                // UNKNOWN only stops the player and leaves the state unchanged.
                if(state == State.UNKNOWN){
                        player.Stop();
                        return;
                }
                this.state = state;

                int index = 0;
                if(state == State.JUMP) index = 1;
                if(state == State.BUMP) index = 2;
                lastStateTime = Time.time;
                player.Play(index);
        }

        private void checkCollision (){
                // Called only in RUN, so a jumping runner is never hit, and a bumped one is not
                // counted again until it is back in RUN.
                if(state != State.UNKNOWN){
                        Vector2 pos = Camera.main.WorldToScreenPoint(transform.position);
                        GameObject obj = TouchObjectController.hitObject(pos);
                        if(obj != null && obj.tag == obstacleTag){
                                playState(State.BUMP);
                                if(onObstacle != null){
                                        onObstacle(gameObject.GetInstanceID());
                                }
                        }
                }
        }

        private void Update (){
                if(state == State.RUN){
                        checkCollision();
                }
                else{
                        if(state != State.UNKNOWN
                        && Time.time - lastStateTime > 0.5f
                        && !player.IsPlaying()){
                                playState(State.RUN);
                        }
                }
        }
}
