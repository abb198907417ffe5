/*
 * Launches items one at a time on their own animations while the player walks a catcher between
 * stops; catchable items score on touching the catcher, other items should be avoided. Init splits
 * the children of the item container into catchable targets, whose x positions also give the
 * walker's stops, and other items, and wires a radius collider on each to onCollision. startRound
 * launches a random item and reschedules itself with a delay that shrinks as count rises, so
 * several items can be in the air at once. A target finishing its animation uncaught costs a life
 * via onItemOut; maxCount catches win and maxFailCount lost lives fail, both clearing started to
 * stop the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameCatchSishki : Game
{
	 public string itemsContainer = "SHISHKI";
	 public string itemsTag = "ITEM";
	 public string walkerName = "SOVA";
	 public string catcherName = "BAG";

	 /// <summary>
	 /// Radius within which an item's collider reports touching the catcher object.
	 /// </summary>
	 public float catchDist = 100;

	 public float maxDelay = 3.0f;
	 public float minDelay = 1.0f;

	 public float moveTime = 0.5f;

	 public int maxCount = 15;

	 public int maxFailCount = 5;

	 public AudioClip onCatchAudio;
	 public AudioClip[] onFailAudio;
	 public AudioClip onOutAudio;

	 /// <summary>
	 /// Animators of catchable items, those whose first child carries itemsTag.
	 /// </summary>
	 private List<ObjectAnimator> itemsTarget;
	 private Randomizer rndTarget;

	 /// <summary>
	 /// Animators of items that should not be caught.
	 /// </summary>
	 private List<ObjectAnimator> items;
	 private Randomizer rnd;

	 private Randomizer rndFailAudio;

	 private ObjectAnimator walker;
	 /// <summary>
	 /// One stop per catchable item: the walker's starting position with that item's x.
	 /// </summary>
	 private List<Vector3> walkerPlaces;

	 private bool isMoving = false;
	 private int currPlaceIndex = -1;

	 /// <summary>
	 /// Index into either itemsTarget or items, whichever was drawn last; used to avoid repeating
	 /// the previous draw.
	 /// </summary>
	 private int currItemIndex = -1;

	 private int count = 0;
	 private int failCount = 0;

	 private ProgressBar progress;
	 private ProgressBar progressFail;

	 private GameObject cross;
	 private GameObject arrow;

	 /// <summary>
	 /// Seconds the help cross stays over a non-target item; zero or less never shows it.
	 /// </summary>
	 public float crossShowTime = -1;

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
		 cross = findWithNameDeep("cross");
		 arrow = findWithNameDeep("arrow");

		        walker = findWithNameDeep(walkerName).GetComponent<ObjectAnimator>();
		        walkerPlaces = new List<Vector3>();

		        GameObject[] iobj = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject, itemsContainer));
		        var animators = new ObjectAnimator[iobj.Length];

                items = new List<ObjectAnimator>();
		        itemsTarget = new List<ObjectAnimator>();

			// Each item gets an animator if it has none, with onItemOut as its finish callback.
			for (int i = 0; i < iobj.Length; i++) {
				animators [i] = iobj[i].GetComponent<ObjectAnimator>();
				if (animators [i] == null) {
				  animators [i] = iobj[i].AddComponent<ObjectAnimator>();
				}
				animators [i].onFinishActionId = onItemOut;

				// The first child decides the item's kind and carries its collider, so every item
				// needs at least one child.
				GameObject t = iobj [i].transform.GetChild (0).gameObject;
                if (t.tag == itemsTag)
                {
                    Vector3 v = walker.transform.position;
                    v.x = iobj [i].transform.position.x;
                    walkerPlaces.Add (v);
                    itemsTarget.Add(animators[i]);
                } else
                {
                    items.Add(animators[i]);
                }

				var col = t.GetComponent<ObjectColliderRadius>();
				if (col == null) {
					col = t.AddComponent<ObjectColliderRadius>();   
				}
				// Collisions are reported against the object named catcherName within catchDist,
				// in 2D.
				col.onCollision = onCollision;
				col.targetName = catcherName;
				col.radius = catchDist;
				col.is2D = true;

				// Items stay hidden until startRound launches them.
				iobj [i].SetActive (false);
			}

            rnd = new Randomizer(items.Count);
            rndTarget = new Randomizer(itemsTarget.Count);

            if (onFailAudio != null && onFailAudio.Length > 0)
            {
                rndFailAudio = new Randomizer(onFailAudio.Length);
            }

			// The walker is placed without animation at the middle stop, e.g. stop 2 of 5.
			currPlaceIndex = walkerPlaces.Count / 2;
			walkerGoTo (walkerPlaces[currPlaceIndex], 0);

			Menu.AttachTouchAction (gameObject, "button-left", onLeft);
			Menu.AttachTouchAction (gameObject, "button-right", onRight);

		        progress = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		        progress.Init(maxCount, 0.0f);

		        progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		        // The fail bar starts full and counts remaining lives down.
		        progressFail.Init(maxFailCount, maxFailCount);

                interFace.SetProgressCircle(maxFailCount, maxFailCount);
                interFace.InitStars(maxFailCount, 2.0f, 1.0f);
        }

		 protected override void StartGame ()
        {
            base.StartGame();
		    startRound();
        }

		 /// <summary>
		 /// Delay shrinks linearly from maxDelay to minDelay as count nears maxCount; e.g. with
		 /// count 6, maxCount 15 and 3 to 1 seconds, k is 0.4 and the delay is 2.2.
		 /// </summary>
		 private float getDelay()
		 {
		        var k = Mathf.Min(1.0f, (float)count / (float)maxCount);
		        var d = maxDelay - (maxDelay - minDelay) * k;
		        return d;
		 }

		 private void showCross(GameObject objItem)
		 {
		        if (crossShowTime > 0)
		        {
		            GameObject t = objItem.transform.GetChild(0).gameObject;
		            // The cross is placed on the item's first child, offset 5 along -z and by its
		            // box collider centre if it has one, and parented to it so it moves with the
		            // item.
		            Vector3 pos = t.transform.position + Vector3.back*5;

				  BoxCollider col = t.GetComponent<BoxCollider>();
				  if (col != null)
				  {
                    pos = pos + col.center;
				  }

		            cross.transform.position = pos;
		            cross.transform.parent = t.transform;
		            cross.SetActive(true);

		            StartCoroutine(hideCross(crossShowTime));
                }
		 }

		 IEnumerator hideCross(float dt)
		 {
		        yield return new WaitForSeconds(dt);
		        hideCross();
		 }

		 private void hideCross()
		 {
		        cross.SetActive(false);
		 }

		 /// <summary>
		 /// Help is shown during the first 5 catches and whenever more than 2 lives are lost.
		 /// </summary>
		 private bool helpRequired()
		 {
		        if ((count < 5) || (failCount > 2))
		        {
		            return true;
		        }
		        return false;
		 }

		 private ObjectAnimator getRandomItem()
		 {
				int index = -1;
				// Half of the draws give a target item, half a non-target one.
				if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f) {

				  index = rndTarget.GetRandom();
                if (currItemIndex == index)
                {
                    currItemIndex = rndTarget.GetRandom();
                }
                else
                {
                    currItemIndex = index;
                }

                // For a target any cross is hidden and the arrow appears if help is needed.
                hideCross();

                if (helpRequired() && (arrow != null))
                    {
                        arrow.SetActive(true);
                    }

                return itemsTarget [currItemIndex];
				}

                index = rnd.GetRandom();

                if (currItemIndex == index)
                {
                    currItemIndex = rnd.GetRandom();
                }
                else
                {
                    currItemIndex = index;
                }

		        // For a non-target the cross warns the player while help is needed, and the arrow
		        // is hidden.
		        if (helpRequired())
		        {
                    showCross(items[currItemIndex].gameObject);
		        }

		        if (arrow != null)
		        {
		            arrow.SetActive(false);
		        }

			return items[currItemIndex];
		 }

		 private void startRound()
		 {
				// The loop runs only while started; the next launch is scheduled without waiting
				// for this item to finish.
				if (started) {
					ObjectAnimator item = getRandomItem();

				  item.gameObject.SetActive(true);

				  // Rewinding the animator lets an item that already fell be launched again.
				  item.setTime(0);
				  item.startPlay();

				  StartCoroutine(startRound(getDelay()));
				}
		 }

		 IEnumerator startRound(float delay)
		 {
				yield return new WaitForSeconds(delay);

				startRound();
		 }

		 /// <summary>
		 /// Collisions report the child that carries the collider, so items are matched by their
		 /// first child's instance id; -1 means no match or a null child.
		 /// </summary>
		 private int getParentIndex(List<ObjectAnimator> items, GameObject child)
		 {
				if (child != null) {
				  return getParentIndex (items, child.GetInstanceID ());
				}

				return -1;
		 }

		 private int getParentIndex(List<ObjectAnimator> items, int id)
		 {
				for (int i = 0; i < items.Count; i++) {
				  GameObject obj = items [i].transform.GetChild(0).gameObject;
				  if (obj.GetInstanceID () == id) {
					return i;
				  }
				}
				return -1;
		 }

		 private void onFail()
		 {
				if (started) {
					failCount++;

				  // Both the fail bar and the circle show lives left.
				  progressFail.SetCount (maxFailCount - failCount);

                interFace.SetProgressCircle(maxFailCount - failCount);

                    if (failCount >= maxFailCount) {
						GameFail ();
						started = false;
					}
				}
		 }

		 /// <summary>
		 /// Only catchable items cost a life when they finish uncaught; the out sound plays for
		 /// every item.
		 /// </summary>
		 private void onItemOut(int id)
		 {
				var i = -1;
				for (int j = 0; j < itemsTarget.Count; j++) {
				  if (itemsTarget [j].gameObject.GetInstanceID () == id) {
					i = j;
				  }
				}

				if (i >= 0) {
					onFail ();
				}

				playAudio(onOutAudio);
		 }

		 private void onCollision(GameObject collider)
		 {
				if (started) {
				  var i = getParentIndex (itemsTarget, collider);
				  var j = getParentIndex (items, collider);
				  // A caught target raises count and is hidden; the winning catch skips the catch
				  // sound.
				  if (i >= 0) {
					count ++;

					progress.SetCount(count);

					if (count >= maxCount) {
					  GameWin (currStars(), "mistakes", failCount);
					  started = false;
					}
					else {
					  playAudio(onCatchAudio);
					}

					itemsTarget[i].gameObject.SetActive(false);
				  } else if (j >= 0) {
					  items[j].gameObject.SetActive(false);
                      if (rndFailAudio != null) {
                          playAudio(onFailAudio[rndFailAudio.GetRandom()]);
					  }
				  }
				}
		 }

		 private void walkerGoTo(Vector3 pos, float dt)
		 {
				// A positive time animates the walk and locks input until walkerGoToComplete; zero
				// places the walker at once.
				if (dt > 0) {
				  isMoving = true;
				  walker.startPlay ();
				  iTween.MoveTo(walker.gameObject, iTween.Hash ("position", pos, "time", dt, "oncompletetarget", gameObject,
					"easetype", "linear", "oncomplete", "walkerGoToComplete"));
				}
				else {
				  walker.transform.position = pos;
				}
		 }

		 private void walkerGoToComplete()
		 {
				isMoving = false;
                walker.stopPlay();
		 }

		 /// <summary>
		 /// Stops are clamped at both ends; there is no wrap around.
		 /// </summary>
		 private void onLeft()
		 {
				if (!isMoving) {
				  currPlaceIndex = Mathf.Max (0, currPlaceIndex - 1);
				  walkerGoTo (walkerPlaces [currPlaceIndex], moveTime);
				}
		 }

		 private void onRight()
		 {
				if (!isMoving) {
				  currPlaceIndex = Mathf.Min (walkerPlaces.Count - 1, currPlaceIndex + 1);
				  walkerGoTo (walkerPlaces [currPlaceIndex], moveTime);
				}
		 }

		 protected override void onKeyboardLeft ()
        {
            onLeft();
        }

        protected override void onKeyboardRight ()
        {
            onRight();
        }
}
