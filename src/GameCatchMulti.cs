/*
 * Drops a toy from its start height onto one of several fixed points while the player shifts a row
 * of catchers left or right together. A catch counts when the toy lands within 50 units of the
 * catcher that shares its index. Init reads points, toys, catchers and progress bars from the
 * scene, StartGame runs the first round, and each round ends in toyFallComplete, which schedules
 * either NextRound or GameEnd. Rounds speed up as count grows, misses add to failCount, reaching
 * maxFailCount fails the game and reaching maxCount wins it. Input moves all catchers at once and
 * is ignored until the previous move's tweens finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCatchMulti : Game
{
	 /// <summary>
	 /// Scene object names of the catchers; catcher i is paired with toy i and progress bar i and
	 /// starts at point i, so there must be at least as many points as names.
	 /// </summary>
	 public string[] catchersNames;
        public string[] catchersProgress;

		 public float catcherMoveTime = 0.5f;

		 public string toysContainer = "TOYS";
		 public float toyMaxDelay = 3.0f;
		 public float toyMinDelay = 1.0f;
		 public float toyMaxFallTime = 5.0f;
		 public float toyMinFallTime = 3.0f;

		 public string pointContainer = "POINTS";

		 public AudioClip onCatchAudio;
		 public AudioClip onLostAudio;
		 public AudioClip onMoveAudio;

		 public GameObject catcherPointerProto;
        public GameObject pointerProto;

        /// <summary>
        /// Misses allowed; reaching this count ends the game as a fail, and it also bounds the
        /// 1-star range in currStars.
        /// </summary>
        public int maxFailCount = 5;
			 
		 /// <summary>
		 /// World positions of the POINTS children in index order; catchers stand on them and toys
		 /// fall onto them.
		 /// </summary>
		 private Vector3[] points;

       private ObjectAnimationPlayer[] catchers;
        private ProgressBar[] progresses;
        private ProgressBar progressBar;

		 private GameObject[] toys;
		 /// <summary>
		 /// Start position of each toy, used as the drop height and to reset a toy after a miss.
		 /// </summary>
		 private Vector3[] toysBasePos;

		 private Randomizer rndToy;
		 private Randomizer rndPoint;

		 private GameObject catcherPointer;
		 private GameObject pointer;

		 /// <summary>
		 /// Rounds played so far, caught or missed; drives difficulty and is compared with maxCount
		 /// to end the game.
		 /// </summary>
		 private int count = 0;
		 private int failCount = 0;
		 /// <summary>
		 /// Sum of child counts of all catcher progress bars, set in Init; that many rounds are
		 /// played.
		 /// </summary>
		 private int maxCount = -1;

		 /// <summary>
		 /// Index of the toy in flight, which is also the index of the catcher that must catch it.
		 /// </summary>
		 private int currToyIndex = 0;


		 /// <summary>
		 /// Zero misses give 3 stars, one gives 2, up to maxFailCount give 1, anything more gives
		 /// 0.
		 /// </summary>
		 protected override int currStars ()
        {
            if (failCount == 0)
            {
                return 3;
            }

            if (failCount == 1)
            {
                return 2;
            }

            if (failCount <= maxFailCount)
            {
                return 1;
            }

            return 0;
        }

        protected override void Init()
        {
		        GameObject[] parr = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject, pointContainer));
		        points = new Vector3[parr.Length];
		        for (int i = 0; i < points.Length; i++) {
				  points [i] = parr [i].transform.position;
		        }

		        toys = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject, toysContainer));
		        toysBasePos = new Vector3[toys.Length];
		        for (int i = 0; i < toys.Length; i++) {
				  toysBasePos [i] = toys [i].transform.position;
		        }

		        rndToy = new Randomizer(toys.Length);

            // Each catcher starts at the point with its own index playing animation 0, which
            // onGoComplete also restores after a move.
            catchers = new ObjectAnimationPlayer[catchersNames.Length];
            for (int i = 0; i < catchersNames.Length; i++)
            {
                var catObj = findWithNameDeep(catchersNames[i]);
                catchers[i] = catObj.GetComponent<ObjectAnimationPlayer>();
                catchers[i].transform.position = points[i];
                catchers[i].Play(0);
            }

            // Point draws use a Randomizer built on the catcher count, not the point count.
            rndPoint = new Randomizer(catchers.Length);

            progresses = new ProgressBar[catchersProgress.Length];
            maxCount = 0;
            for (int i = 0; i < progresses.Length; i++)
            {
                var obj = findWithNameDeep(catchersProgress[i]);
                progresses[i] = obj.GetComponent<ProgressBar>();
                progresses[i].SetCount(0);
                // Each child of a progress bar counts as one catch slot, so maxCount is the total
                // number of slots over all catchers.
                maxCount += ObjBase.GetChildCount(progresses[i].gameObject);
                Debug.Log(progresses[i].name + " " + progresses[i].maxCount);
            }

            Debug.Log(maxCount);

            progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
            progressBar.Init(maxCount, 0.0f);

            // The fail circle starts full at maxFailCount.
            interFace.SetProgressCircle(maxFailCount, maxFailCount);
                interFace.InitStars(maxFailCount, 2.0f, 1.0f);

			// Touch buttons and the keyboard overrides both end in goTo.
			Menu.AttachTouchAction(gameObject, "button-left", onLeft);
			Menu.AttachTouchAction(gameObject, "button-right", onRight);
		}

		 protected override void StartGame ()
        {
            base.StartGame();
            StartRound();
        }

		 /// <summary>
		 /// Interpolates from valFrom to valTo by count/(maxCount - 1), capped at 1; e.g. with
		 /// maxCount 11 and count 5, k is 0.5, so a fall time going from 5 to 3 gives 4.
		 /// </summary>
		 private float getValue(float valFrom, float valTo)
        {
            float k = Mathf.Min(1.0f, count / (maxCount - 1.0f));
            return valFrom + ((valTo - valFrom) * k);
        }

        private float getFallTime()
        {
            return getValue(toyMaxFallTime, toyMinFallTime);
        }

        private float getDelayTime()
        {
            return getValue(toyMaxDelay, toyMinDelay);
        }

        /// <summary>
        /// Picks a random point whose nearest catcher is not the toy's own catcher, so the player
        /// has to move; a draw that lands on that catcher triggers another draw.
        /// </summary>
        private int getRandomPointIndex(int toyIndex)
		 {
		        int i = rndPoint.GetRandom();

		        int catcherIndex = getNearCatcherIndex(points[i]);
		        if (catcherIndex == toyIndex)
		        {
				  i = getRandomPointIndex(toyIndex);
		        }
		        return i;
		 }

		 private void StartRound()
        {
            float t = getFallTime();

            // A repeat of the previous toy gets a single redraw, which can still return the same
            // toy.
            int toyIndex = rndToy.GetRandom();
            if (toyIndex == currToyIndex)
            {
                currToyIndex = rndToy.GetRandom();
            } else
            {
                currToyIndex = toyIndex;
            }

            int pointIndex = getRandomPointIndex(currToyIndex);

				Vector3 toPos = points[pointIndex];

				var toy = toys[currToyIndex];
				Vector3 toyStartPos = toysBasePos[currToyIndex];
            // The toy starts at its base height but directly above the target point, so the linear
            // tween drops it vertically.
            toyStartPos.x = toPos.x;
            toy.transform.position = toyStartPos;

				ObjBase.SetAlpha(toy, 1.0f);

            // toyFallComplete is called on this object when the fall tween ends.
            iTween.MoveTo(toy, iTween.Hash("position", toPos, "time", t, "easetype", "linear",
						  "oncompletetarget", gameObject, "oncomplete", "toyFallComplete"));

            if (pointer == null)
            {
                pointer = (GameObject)Instantiate(pointerProto);
                pointer.transform.parent = transform;
            }

            // The pointer marks where the toy will land; it is created once and reused.
            pointer.transform.position = toPos;

            // указатель возле ловящего объекта
            if (catcherPointerProto != null)
            {
                if (catcherPointer == null)
                {
                    catcherPointer = (GameObject)Instantiate(catcherPointerProto);
                }

                Debug.Log(catcherPointer + " index=" + currToyIndex);
                // The catcher pointer is reparented to the catcher that must catch this toy, so it
                // follows that catcher as it moves.
                catcherPointer.transform.parent = catchers[currToyIndex].transform;
                catcherPointer.transform.localPosition = Vector3.zero;

                // The hint is fully shown for the first catchers.Length rounds, then fades; e.g.
                // with 3 catchers, count 3 gives alpha 1, 4 gives 0.67, 5 gives 0.33 and 6 hides
                // it.
                if (count >= catchers.Length)
                {
                    float alpha = (((float)catchers.Length) * 2 - ((float)count)) / ((float)catchers.Length);

                    if (alpha > 0)
                    {
                        ObjBase.SetAlpha(catcherPointer, alpha);
                    }
                    else
                    {
                        catcherPointer.SetActive(false);
                    }
                }
                else
                {
                    catcherPointer.SetActive(true);
                    ObjBase.SetAlpha(catcherPointer, 1.0f);
                }
            }
        }

        private void toyFallComplete()
		 {
            Debug.Log("toy fall complete: " + currToyIndex);

		        // Both positions are cut to Vector2, so the z difference is ignored in the 50-unit
		        // catch test.
		        Vector2 toyPos = toys[currToyIndex].transform.position;
		        Vector2 catcherPos = catchers[currToyIndex].transform.position;
				  
            float d = (toyPos - catcherPos).magnitude;

            bool isCatch = (d < 50.0f);

            if (isCatch)
            {
                count++;
                // The toy's own catcher bar gets a mark and the overall bar follows count.
                progresses[currToyIndex].AddCount();
                progressBar.SetCount(count);

                playAudio(onCatchAudio);

                Vector3 tPos = progresses[currToyIndex].transform.position;
                // The caught toy fades and flies to its catcher's progress bar; StartRound
                // restores alpha 1 and repositions it when it is picked again.
                iTween.FadeTo(toys[currToyIndex], 0.0f, 0.5f);
                iTween.MoveTo(toys[currToyIndex], tPos, 0.5f);
            }
            else
            {
                failCount++;
                // The cross is set at the slot index before count advances, so a missed round
                // still uses up a slot.
                progressBar.SetCross(count);
                playAudio(onLostAudio);

                count++;

                toys[currToyIndex].transform.position = toysBasePos[currToyIndex];
            }

		        // Failing takes precedence over finishing; the end waits for the length of the
		        // sound just played, while finished is set at once.
		        if (failCount >= maxFailCount)
		        {
                StartCoroutine(GameEnd(onLostAudio.length));
                finished = true;
            }
            else
            if (count < maxCount)
		        {
				  StartCoroutine(NextRound(getDelayTime()));
		        }
		        else
		        {
					StartCoroutine(GameEnd(onCatchAudio.length));
					finished = true;
				}
		 }

		 /// <summary>
		 /// Waits, then decides win or fail from failCount again; stars come from currStars and the
		 /// miss count is passed as "mistakes".
		 /// </summary>
		 IEnumerator GameEnd(float delay)
		 {
				yield return new WaitForSeconds(delay);

            if (failCount >= maxFailCount)
            {
                GameFail();
            }
            else
            {
                GameWin(currStars(), "mistakes", failCount);
            }
		 }

		 IEnumerator NextRound(float delay)
		 {
				yield return new WaitForSeconds(delay);

				StartRound();
		 }

		private void onRight()
		{
                goTo(true);
		}

		private void onLeft()
		{
                goTo(false);
		}

		/// <summary>
		/// Returns the index of the catcher closest to pos, or -1 when there are no catchers.
		/// </summary>
		private int getNearCatcherIndex(Vector3 pos)
		{
		    int k = -1;
		    float maxD = float.MaxValue;
		    for (int i = 0; i < catchers.Length; i++)
		    {
		        var d = (pos - catchers[i].transform.position).magnitude;
		        if (d < maxD)
		        {
                    k = i;
		            maxD = d;
		        }
		    }

	        return k;
		}

	  /// <summary>
	  /// Same search over points; used to find which point a catcher currently stands on.
	  /// </summary>
	  private int getNearPointIndex(Vector3 pos)
	  {
	        int k = -1;
	        float maxD = float.MaxValue;
	        for (int i = 0; i < points.Length; i++)
	        {
	            var d = (pos - points[i]).magnitude;
	            if (d < maxD)
	            {
	                k = i;
	                maxD = d;
	            }
	        }

	        return k;
	  }

       private bool leftToRight = true;

		/// <summary>
		/// A move while catchers are still tweening is ignored; each catcher goes to the neighbour
		/// of its nearest point, wrapping around, e.g. with 4 points a catcher at point 3 moving
		/// right goes to point 0.
		/// </summary>
		private void goTo(bool toRight)
        {
            if (!isMoving)
            {
		      for (int i = 0; i < catchers.Length; i++)
		      {
			      var obj = catchers[i].gameObject;

                // Catchers are flipped only when the direction differs from the previous move.
                if (toRight != leftToRight)
                {
                    flip(obj);
                }

			      var ind = getNearPointIndex(obj.transform.position);

			      var nextInd = toRight ? ind + 1 : ind - 1;
			      if (nextInd < 0)
			      {
				        nextInd = points.Length - 1;
			      }
			      if (nextInd > points.Length - 1)
			      {
				        nextInd = 0;
			      }

                catchers[i].Play(1);

                // Only the last catcher's tween reports completion; all tweens share the same time
                // and linear easing, so they finish together and one callback suffices.
                if (i == catchers.Length - 1)
                {
                    iTween.MoveTo(obj, iTween.Hash("position", points[nextInd], "time", catcherMoveTime, "easetype", "linear",
                        "oncompletetarget", gameObject, "oncomplete", "onGoComplete"));
                }
                else
                {
                    iTween.MoveTo(obj, iTween.Hash("position", points[nextInd], "time", catcherMoveTime, "easetype", "linear"));
			    }
            }

		        leftToRight = toRight;

		        isMoving = true;

                playAudio(onMoveAudio);
            }
		}

        private bool isMoving = false;

        /// <summary>
        /// Unlocks input and returns every catcher to animation 0 once the move ends.
        /// </summary>
        private void onGoComplete()
        {
            isMoving = false;

            for (int i = 0; i < catchers.Length; i++)
            {
                catchers[i].Play(0);
            }
        }

        protected override void onKeyboardLeft()
        {
	   	  onLeft();
        }

        protected override void onKeyboardRight()
        {
			onRight();
        }
}
