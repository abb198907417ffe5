/*
 * Gives the GameRunNJump runner a Rigidbody and an Animation, created when missing. It reports the
 * tag of anything it collides with through onBump, and pauses its physics for one second after
 * every collision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameRunNJump_Runner : ObjBase{
        private Rigidbody rigidBody;
        private Animation anime;

        public Action<string> onBump;

        //-----------------------------

        private void Start (){
                rigidBody = getRigidBody();
                anime = GetAnimation();
        }

        public Animation GetAnimation (){
                if(anime == null){
                        anime = gameObject.GetComponent<Animation>();
                        if(anime == null){
                                anime = gameObject.AddComponent<Animation>();
                        }
                }
                return anime;
        }

        /// <summary>
        /// A Rigidbody added here has no gravity, frozen Z position and no X or Y rotation;
        /// sleepThreshold 0 keeps physics from sleeping it on its own, leaving that to Sleep and
        /// WakeUp.
        /// </summary>
        private Rigidbody getRigidBody (){
                if(rigidBody == null){
                        rigidBody = GetComponent<Rigidbody>();
                        if(rigidBody == null){
                                rigidBody = gameObject.AddComponent<Rigidbody>();
                                rigidBody.useGravity = false;
                                rigidBody.constraints
                                        = RigidbodyConstraints.FreezePositionZ
                                        | RigidbodyConstraints.FreezeRotationX
                                        | RigidbodyConstraints.FreezeRotationY
                                        ;
                        }
                        rigidBody.sleepThreshold = 0.0f;
                }
                return rigidBody;
        }

        private void OnCollisionEnter (Collision collision){
                Debug.Log("onBump");
                GameObject obj = collision.collider.gameObject;
                string t = obj.tag;
                // Colliders on an untagged child use their parent's tag; a report is sent only
                // when a tag other than Untagged results.
                if(t == "Untagged" || t == null){
                        if(obj.transform.parent != null){
                                t = obj.transform.parent.gameObject.tag;
                        }
                }
                if(onBump != null && t != "Untagged"){
                        onBump(t);
                }
                // Every collision, reported or not, puts the body to sleep and wakes it one second
                // later.
                Sleep(1.0f);
        }

        private IEnumerator restartRigidBody (float delay){
                yield return new WaitForSeconds(delay);
            rigidBody.WakeUp();
        }

        public void WakeUp (){
                getRigidBody().WakeUp();
        }

        /// <summary>
        /// Without a delay the body stays asleep until WakeUp is called.
        /// </summary>
        public void Sleep (){
                Sleep(0.0f);
        }

        public void Sleep (float delay){
                getRigidBody().Sleep();
                if(delay > 0.0f){
                        StartCoroutine(restartRigidBody(delay));
                }
        }
}
