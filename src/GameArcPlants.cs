/*
 * Runs a timed minigame in which copies of prototype items travel in a straight line from posFrom
 * to posTo over moveTime seconds, growing from scaleFrom to scaleTo and fading out during the
 * second half of the trip. Init hides the prototypes, and InitItems spreads itemsCount copies
 * evenly along the path. StartGame shifts their spawn times so each item resumes from where it
 * stood. Each frame Update_This calls MoveItems, which advances items, recycles finished ones
 * (sometimes spawning one with a tappable obstacle) and counts an untapped obstacle as a miss. The
 * game is won after gameTime seconds and failed once misses reach maxFailCount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameArcPlants : Game {
	/// <summary>
	/// Seconds a tapped obstacle lingers before it is destroyed, so the characters' attack
	/// animation can play.
	/// </summary>
	public float attackTime = 0.5f;
	public int gameTime = 90;
	public float moveTime = 5f;
	public int itemsCount = 10;

	/// <summary>
	/// Seconds an obstacle takes to grow from zero to full scale, measured from its item's spawn
	/// time.
	/// </summary>
	public float obstacleGrowTime = 2f;
	/// <summary>
	/// Once an item is older than this, any obstacle still tagged on it counts as missed.
	/// </summary>
	public float obstacleCatchTime = 3f;
	/// <summary>
	/// The required gap between obstacle spawns shrinks linearly from obstacleDelayMax to
	/// obstacleDelayMin over gameTime.
	/// </summary>
	public float obstacleDelayMax = 5f;
	public float obstacleDelayMin = 2f;

	public int maxFailCount = 5;

	public List<Animator> persons;
	public ProgressBar progress;
	public ProgressBar progressFail;

	public List<GameObject> protos;

	public Vector3 posFrom;
	public Vector3 posTo;

	public Vector3 scaleFrom;
	public Vector3 scaleTo;

	public List<AudioClip> catchAudio;
	public List<AudioClip> failAudio;

	/// <summary>
	/// Maps each live item to its spawn time. Its age (Time.time minus this value) drives position,
	/// scale, alpha and obstacle growth.
	/// </summary>
	private Dictionary<GameObject, float> items;
	/// <summary>
	/// Index of the next prototype to clone, cycling round-robin through protos.
	/// </summary>
	private int protoN;
	private int failCount;

	/// <summary>
	/// Time at which InitItems ran; StartGame uses it to shift the spawn times.
	/// </summary>
	private float initTime = -1;
	private float lastObstTime = -1;

	/// <summary>
	/// Zero misses give 3 stars and one miss gives 2. Fewer than maxFailCount misses give 1, and
	/// any more give 0; for example, maxFailCount 5 with 3 misses gives 1.
	/// </summary>
	protected override int currStars() {
		if (failCount == 0) {
			return 3;
		} else if (failCount == 1) {
			return 2;
		} else if (failCount < maxFailCount) {
			return 1;
		} else {
			return 0;
		}
	}
	private void SetTrigger(string trigger) {
		foreach (Animator animator in persons) {
			animator.SetTrigger (trigger);
		}
	}

	/// <summary>
	/// Depth-first search that returns obj, if it carries the tag, followed by every tagged
	/// descendant.
	/// </summary>
	List<GameObject> GetChilds(GameObject obj, string tag) {
		List<GameObject> childs = new List<GameObject> ();
		if (obj.tag == tag) {
			childs.Add (obj);
		}
		if (obj.transform.childCount > 0) {
			for (int i = 0; i < obj.transform.childCount; i++) {
				List<GameObject> gObjs = GetChilds (obj.transform.GetChild (i).gameObject, tag);
				childs.AddRange (gObjs);
			}
		}
		return childs;
	}
	/// <summary>
	/// Clones the next prototype under the prototype's own parent, at the start position and scale.
	/// Every OBSTACLE-tagged descendant is destroyed except, when hasObstacle is true, one chosen
	/// at random, which becomes tappable.
	/// </summary>
	private GameObject CreateItem(bool hasObstacle = false) {
		if (protoN >= protos.Count) {
			protoN = 0;
		}
		GameObject item = Instantiate (protos [protoN]) as GameObject;
		item.transform.SetParent (protos [protoN].transform.parent);
		item.transform.localScale = scaleFrom;
		item.transform.localPosition = posFrom;
		item.SetActive (true);

		List<GameObject> obstacles = GetChilds (item, "OBSTACLE");
		if (obstacles.Count > 0) {
			int oi = UnityEngine.Random.Range (0, obstacles.Count);
			for (int i=0; i<obstacles.Count; i++) {
				if (i == oi && hasObstacle) {
					
					TouchObject obstacleTouch = obstacles [i].AddComponent<TouchObject> ();
					obstacleTouch.onTapActionExternId = OnObstacleTap;

					// doesn't touch if has no collider
					if (obstacleTouch.GetComponent<Collider> () == null) {
						obstacleTouch.gameObject.AddComponent<BoxCollider> ();
					}

					// The kept obstacle starts at zero scale so that MoveItems can grow it in.
					obstacleTouch.transform.localScale = Vector3.zero;

				} else {
					Destroy (obstacles [i]);
				}
			}
		}

		protoN++;

		return item;
	}
	/// <summary>
	/// Plays the catch reaction for the tapped obstacle; destruction waits attackTime so the attack
	/// animation can play first, and the tag goes at once so that MoveItems no longer counts it as missed.
	/// </summary>
	private void OnObstacleTap(int id) {
		foreach (GameObject obsObj in items.Keys) {
			List<GameObject> obstacles = GetChilds (obsObj, "OBSTACLE");
			if (obstacles.Count > 0) {
				foreach (GameObject obstacle in obstacles) {
					if (obstacle.GetInstanceID () == id) {
						playAudio (catchAudio [UnityEngine.Random.Range (0, catchAudio.Count)]);
						// The sign of the offset from the first character to the obstacle picks
						// the trigger; for example, d = (-3, 2) gives "up-left".
						Vector2 d = (Vector2)obstacle.transform.position - (Vector2)persons [0].transform.position;
						string horiz = (d.x > 0) ? "right" : "left";
						string vert = (d.y > 0) ? "up" : "down";
						string v = vert + "-" + horiz;
						Debug.Log (v);
						SetTrigger (v);
						Destroy (obstacle, attackTime); 
						obstacle.tag = "Untagged";
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear interpolation with p = dt / moveTime, unclamped; with moveTime 5 and dt 2.5 the item
	/// sits halfway between posFrom and posTo.
	/// </summary>
	private Vector3 GetPos(float dt) {
		float p = dt / moveTime;
		return posFrom + (posTo - posFrom) * p;
	}
	private Vector3 GetScale(float dt) {
		float p = dt / moveTime;
		return scaleFrom + (scaleTo - scaleFrom) * p;
	}
	/// <summary>
	/// Fully opaque for the first half of the trip, then a linear fade to 0 at moveTime; for
	/// example, p = 0.75 gives alpha 0.5.
	/// </summary>
	private float GetAlpha(float dt) {
		float a = 1;
		float p = dt / moveTime;

		if (p >= 0.5f) {
			a = 2 - p * 2;
		}

		return a;
	}
	/// <summary>
	/// Recursively sets the alpha of every SpriteRenderer in the hierarchy while keeping each RGB
	/// value.
	/// </summary>
	private void SetAlpha(GameObject obj, float a) {
		if (obj == null)
			return;
		SpriteRenderer sprite = obj.GetComponent<SpriteRenderer> ();
		if (sprite != null) {
			Color c = sprite.color;
			c.a = a;
			sprite.color = c;
		}

		if (obj.transform.childCount > 0) {
			for (int i = 0; i < obj.transform.childCount; i++) {
				SetAlpha (obj.transform.GetChild (i).gameObject, a);
			}
		}
	}

	protected override void Init() {

		foreach (GameObject proto in protos) {
			proto.SetActive (false);
		}

		// The star display and the fail bar both start full at maxFailCount and count down as
		// misses occur.
		interFace.InitStars (maxFailCount, 2f, 1f);
		interFace.SetProgressCircle (maxFailCount, maxFailCount);

		progressFail.Init (maxFailCount, maxFailCount);

		progress.Init (gameTime, 0);

		SetTrigger ("idle");
		InitItems ();
	}

	/// <summary>
	/// Item i is placed as if it had already travelled (moveTime * i) / itemsCount seconds; for
	/// example, with moveTime 5, itemsCount 10 and i = 3, it is 1.5 s along its path. None of these
	/// items carries an obstacle.
	/// </summary>
	private void InitItems() {
		items = new Dictionary<GameObject, float> ();

		for (int i=0; i<itemsCount; i++) {
			GameObject item = CreateItem (false);
			float dt = (moveTime * i) / itemsCount;
			item.transform.localPosition = GetPos (dt);
			item.transform.localScale = GetScale (dt);
			items.Add (item, Time.time - dt);
			SetAlpha (item, GetAlpha (dt));
		}

		initTime = Time.time;
	}

	/// <summary>
	/// Items stand still between Init and StartGame, because MoveItems runs only once the game has
	/// started. Adding that waiting time to every spawn time keeps each item's age unchanged, so
	/// nothing jumps. A new dictionary is built because the one being enumerated cannot be edited.
	/// </summary>
	protected override void StartGame() {
		Dictionary<GameObject, float> aux = new Dictionary<GameObject, float> ();
		foreach (GameObject g in items.Keys) {
			aux.Add (g, items [g] + Time.time - initTime);
		}
		items.Clear ();
		items = aux;

		SetTrigger ("walk");
		base.StartGame ();

	}

	private void MoveItems() {
		List<GameObject> remove = new List<GameObject> ();
		foreach (GameObject itemTute in items.Keys) {

			float dt = Time.time - items [itemTute];
			// Finished items are still updated this frame. They are removed after the loop, since
			// the dictionary cannot change while it is being enumerated.
			if (dt >= moveTime) {
				remove.Add (itemTute);
			}

			itemTute.transform.localPosition = GetPos (dt);
			itemTute.transform.localScale = GetScale (dt);
			SetAlpha (itemTute, GetAlpha (dt));

			List<GameObject> obstacles = GetChilds (itemTute, "OBSTACLE");
			if (obstacles.Count > 0) {
				foreach (GameObject obstacle in obstacles) {
					// Obstacle scale is min(1, age / obstacleGrowTime); with a grow time of 2, an
					// item aged 1 s shows its obstacle at half size.
					obstacle.transform.localScale = Vector3.one * Mathf.Min (1, dt / obstacleGrowTime);

					// Tapped obstacles lose their tag, so only untapped ones reach this miss
					// branch.
					if (dt > obstacleCatchTime) {
						Destroy (obstacle);
						failCount ++;
						interFace.SetProgressCircle (maxFailCount-failCount );
						progressFail.SetCount (maxFailCount-failCount );
						playAudio (failAudio [UnityEngine.Random.Range (0, failAudio.Count)]);
						SetTrigger ("fail");

						// Setting finished stops Update_This, so no further items move and no more
						// misses are counted.
						if (failCount >= maxFailCount  ) {
							GameFail ();
							SetTrigger ("idle");

							finished = true;
						}
					}

				}
			}
		}

		if (remove.Count > 0) {
			foreach (GameObject itemTute in remove) {
				items.Remove (itemTute);
				Destroy (itemTute);
			}

			// An obstacle item is spawned only if at least ObstacleDelay(elapsed game time)
			// seconds have passed since the last one.
			bool hasObstacle = (Time.time - lastObstTime >= ObstacleDelay (Time.time - startTime));
			if (hasObstacle) {
				lastObstTime = Time.time;
			}

			// One new item is added, with spawn time now, in any frame where items were removed.
			items.Add (CreateItem (hasObstacle), Time.time);
		}
	}

	/// <summary>
	/// p is the elapsed fraction of gameTime, clamped to 0..1; for example, max 5, min 2, gameTime
	/// 90 and dt 45 give p 0.5 and a delay of 3.5 s.
	/// </summary>
	private float ObstacleDelay(float dt) {
		float p = Mathf.Min (1, Mathf.Max (0, dt / gameTime));

		float d = obstacleDelayMax + (obstacleDelayMin - obstacleDelayMax) * p;
		return d;
	}

	protected override void Update_This() {

		if (started && !finished ) {
			MoveItems ();
			float dt = Time.time - startTime;
			// The progress bar shows elapsed seconds out of gameTime.
			progress.SetCount (dt);

			if (dt >= gameTime && !finished) {
				GameWin (currStars (), "missed", failCount);
				SetTrigger ("idle");
				finished = true;
			}

		}
	}

}
