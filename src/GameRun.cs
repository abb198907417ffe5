/*
 * Runs a lane-switching runner minigame. Four cloned segments scroll one slot at a time using
 * iTween, and each finished move deletes the front clone and appends a new one. The walker is
 * moved between the first and last entry of ways by vertical impulses, and its scale and z follow
 * its height. Every frame, distance checks against tagged items, bonuses and obstacles change the
 * item count and a clamped fail count. The fail count sets the stars and ends the game when it
 * reaches failCountMax. Init must run before StartGame, because it sets up lane spacing,
 * prototypes, segments and the progress UI that the later calls read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Prg = UnityEngine.Mathf;

public class GameRun: Game {

	/// <summary>
	/// Name of the method invoked through SendMessage on every counted obstacle collision.
	/// </summary>
	public string onObstacleMessage;

	/// <summary>
	/// Lane positions. The first and last y values bound the walker, their z values are
	/// interpolated for depth, and Init reads ways[1], so at least two entries are needed.
	/// </summary>
	public Vector3[] ways;	

	public AudioClip[] defaultAudios;
	public AudioClip[] onItemAudios;	
	public AudioClip[] onObstacleAudios;
	public AudioClip onBonusAudio;
	public AudioClip onItemMissAudio;
	public AudioClip onForwardAudio;
	public AudioClip onBackAudio;
	public bool countMissedItems;

	public string itemsTag = "ITEM";
	/// <summary>
	/// Base pickup distance, scaled by depth in getItemRadius; missObjs uses twice the unscaled
	/// value as its miss distance.
	/// </summary>
	public float itemRadius = 50;

	public string bonusTag = "BONUS";
	public int bonusValue = 1;

	public string obstaclesTag = "OBSTACLE";


	public string walkerName = "WALKER";
	Vector3 walkerScaleBase = Vector3.one;
	/// <summary>
	/// Multiplier reached at the last way. With 0.5, a walker at the last way is half size and gets
	/// half the impulse and pickup radius.
	/// </summary>
	public float walkerScaleFar = 0.5f;
	public float walkerMoveImpulse = 3;
	public float walkerSpeedRateMin = 1;
	public float walkerSpeedRateMax = 2;

	ObjectAnimationPlayer walker;
	Rigidbody walkerRigid;

	public string segsContainerName = "SEGMENTS";
	GameObject[] segs;
	GameObject[] segsProto;
	/// <summary>
	/// Slot spacing: segment i sits at segsDist * (i - 1), so with the default the slots are at
	/// -1000, 0, 1000 and 2000 on x.
	/// </summary>
	public Vector3 segsDist = new Vector3(1000, 0, 0);

	public float segsSpeedMin = 100;
	public float segsSpeedMax = 500;

	Vector3 moveDir = Vector3.right;
	/// <summary>
	/// Smallest 2D gap between consecutive ways; collideObjs only counts objects within half of
	/// this gap vertically.
	/// </summary>
	float waysDist;

	public float defaultAudiosDelayMin = 1;
	public float defaultAudiosDelayMax = 3;
	float nextDefaultAudioTime;

	GameObject[] items, obstacles, bonuses;

	public float runTime = -1;

	public int itemsCountMax = 20;
	int itemsCount;

	public int failCountMax = 5;
	/// <summary>
	/// Kept between 0 and failCountMax by addFailCount. Bonuses lower it.
	/// </summary>
	float failCount;
	/// <summary>
	/// Obstacle radius multiplier used only once stars drop to 1 or fewer (see getRadiusRate).
	/// </summary>
	float radiusRate = 1;

	Randomizer rndSegs;
	Randomizer rndItemAudios;
	Randomizer rndObstacleAudios;
	Randomizer rndDefaultAudios;

	public string progressBarName = "PROGRESS";
	ProgressBar progressBar;

	public string progressFailName = "PROGRESS-FAIL";
	ProgressBar progressFail;

	/// <summary>
	/// Prototype indices holding a bonus, or null when none does.
	/// </summary>
	List<int> bonusIdxs;
	float lastObstacleBumpTime = -1;

	int segsCount;
	/// <summary>
	/// When positive, a fail is added after this many seconds without any fail-count change. Any
	/// addFailCount call, bonuses included, restarts the wait.
	/// </summary>
	public float failAddTime = -1;
	float lastFailAddTime = -1;

	/// <summary>
	/// Last whole-second progress sent to the bar, so runTime mode updates the bar once per second.
	/// </summary>
	float lastProgressTime = -1;

	GameRun_AutoPilot autoPilot;

	/// <summary>
	/// When the level has no cooper time and fails are limited, stars come from the fail count. For
	/// failCountMax 5, that gives 3 stars at 0 fails, 2 at 1, 1 at up to 4 and 0 at 5.
	/// </summary>
	protected override int currStars() {
		if (Game.currLevel.timeCooper <= 0 && failCountMax > 0) {
			if (failCount <= getFailCount(3)) { return 3; }
			if (failCount <= getFailCount(2)) { return 2; }
			if (failCount <= getFailCount(1)) { return 1; }
			return 0;
        } else {
			return base.currStars();
        }
    }

	/// <summary>
	/// Highest fail count allowed for a star level. For failCountMax 12 the limits are 3, 6 and 11.
	/// Any other star value returns failCountMax.
	/// </summary>
	int getFailCount(int stars) {		
		if (failCountMax >= 10) {
			if (stars == 3) { return Prg.FloorToInt(failCountMax * 0.25f); }
			if (stars == 2) { return Prg.FloorToInt(failCountMax * 0.5f); }
			if (stars == 1) { return failCountMax - 1; }
        } else {
			if (stars == 3) { return 0; }
			if (stars == 2) { return 1; }
			if (stars == 1) { return failCountMax - 1; }
		}
		return failCountMax;
    }

	/// <summary>
	/// Eases the level after earlier failures in a row: a shorter run, a top speed pulled toward
	/// the minimum, up to 3 extra allowed fails and a smaller obstacle radius. The local failCount
	/// hides the field. It runs first in Init so that the progress maximum and star limits use the
	/// eased values.
	/// </summary>
	void correctParams() {
		int failCount = ACCOUNT.GetFailsInRow(Game.currLevel.id);

		if (failCount > 0) {
			runTime *= 0.75f;
			segsSpeedMax = segsSpeedMax + (segsSpeedMin - segsSpeedMax) * simpleRate(3);
			failCountMax += Prg.Min(failCount, 3);
			radiusRate = 1 - 0.5f * simpleRate(5);
		}
	}


	float getRadiusRate() {
		if (currStars() > 1) {
			return 1;
        } else {
			return radiusRate;
        }
    }


	protected override void Init() {
		correctParams();
		
		for (int i = 0; i < ways.Length; i++) {
			if (i == 0) {
				// Casting to Vector2 drops z, so depth offsets between ways don't affect the
				// spacing.
				waysDist = ((Vector2)(ways[1] - ways[0])).magnitude;
			} else {
				waysDist = Prg.Min(waysDist, ((Vector2)(ways[i] - ways[i - 1])).magnitude);
			}

			if (ways[i].x != 0) { moveDir = Vector3.right; }
			if (ways[i].y != 0) { moveDir = Vector3.up; }
        }

		walker = findWithNameDeep(walkerName).GetComponent<ObjectAnimationPlayer>();
		walkerScaleBase = walker.transform.localScale;
		walkerRigid = walker.GetComponent<Rigidbody>();

		// A generated body has frozen x and rotation and no gravity, so the impulses from
		// pushWalker only move it vertically.
		if (walkerRigid == null) {
			walkerRigid = walker.gameObject.AddComponent<Rigidbody>();
			walkerRigid.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotation;
			walkerRigid.useGravity = false;
		}

		segsProto = ObjBase.GetChilds(gameObject, segsContainerName);

		// Obstacle and bonus children of each prototype get their z matched to their height.
		// Prototypes are then deactivated, so only clones are seen and found by tag.
		foreach (var seg in segsProto) {
			for (int i = 0; i < seg.transform.childCount; i++) {
				GameObject child = seg.transform.GetChild(i).gameObject;
				if (child.tag == obstaclesTag || child.tag == bonusTag) {
					child.transform.position = correctPos(child.transform.position);
				}
			}
			seg.SetActive(false);
        }
		segsCount = Prg.RoundToInt(segsProto.Length - simpleRate(5) * segsProto.Length / 2);
		segsCount = Prg.Max(1, segsCount);
		
		rndSegs = new Randomizer(segsProto.Length);
		rndItemAudios = new Randomizer(onItemAudios.Length);
		rndObstacleAudios = new Randomizer(onObstacleAudios.Length);
		// Guarded because defaultAudios may be null; Update_This checks the array before using
		// this randomizer.
		if (defaultAudios != null) { rndDefaultAudios = new Randomizer(defaultAudios.Length); }

		// Order matters here: refreshSegs needs rndSegs, and correctWalkerPlace needs walkerRigid.
		refreshSegs();

		initProgress();

		Menu.attachTapAction(gameObject, "button-up", onUp);
		Menu.attachTapAction(gameObject, "button-down", onDown);

		correctWalkerPlace();

		nextDefaultAudioTime = getNextDefaultAudioTime();

		bonusIdxs = getBonusIdxs(segsProto);

		autoPilot = GetComponent<GameRun_AutoPilot>();
		if (autoPilot != null) { autoPilot.Init(walkerMoveImpulse, walkerRigid, onUp, onDown); }
	}

	/// <summary>
	/// Adds each prototype index once, since the inner loop stops at its first bonus-tagged direct
	/// child.
	/// </summary>
	List<int> getBonusIdxs(GameObject[] segsList) {
		List<int> res = null;
		for (int i = 0; i < segsList.Length; i++) {
			if (segsList[i].transform.childCount > 0) {
				bool isFinded = false;
				for (int j = 0; j < segsList[i].transform.childCount && !isFinded; j++) {
					GameObject obj = segsList[i].transform.GetChild(j).gameObject;

					if (obj.tag == bonusTag) {
						if (res == null) { res = new List<int>(); }
						res.Add(i);
						isFinded = true;
					}
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Sets z by where y lies between the first and last way. For way y values 0 and 200, z values
	/// 0 and 100, and pos.y 50, rate = -50 / -200 = 0.25, so z = 25.
	/// </summary>
	Vector3 correctPos(Vector3 pos) {
		float deltaWay = ways[0].y - ways[ways.Length - 1].y;
		float deltaWalker = ways[0].y - pos.y;
		float rate = deltaWalker / deltaWay;

		pos.z = ways[0].z + (ways[ways.Length - 1].z - ways[0].z) * rate;
		
		return pos;
	}

	void initProgress() {
		progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
		progressBar.Init(Prg.FloorToInt(getPrograssMax()), 0);
		if (Game.currLevel.timeCooper <= 0 && failCountMax > 0) {
			interFace.InitStars(getFailCount(1), getFailCount(2) + 1, getFailCount(3) + 1);
			interFace.SetProgressCircle(failCountMax, failCountMax);
		} else {
			interFace.InitStars(Game.currLevel.timeCooper, Game.currLevel.timeSilver, Game.currLevel.timeGold);
        }

		if (failCountMax > 0) {
			progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
			progressFail.Init(failCountMax, failCountMax);
		}
	}

	/// <summary>
	/// Progress source in order of priority: elapsed run time, collected items, then elapsed time
	/// against the cooper time. Each is capped at its maximum.
	/// </summary>
	float getProgress() {
		if (runTime > 0) {
			return Prg.Min(runTime, Time.time - startTime);
		}
		if (itemsCountMax > 0) {
			return Prg.Min(itemsCountMax, itemsCount);
		}
		return Prg.Min(Game.currLevel.timeCooper, Time.time - startTime);
	}


	float getPrograssMax() {
		if (runTime > 0) { return runTime; }
		if (itemsCountMax > 0) { return itemsCountMax; }
		return Game.currLevel.timeCooper;
	}


	protected override void StartGame() {
		base.StartGame();
		walker.Play(0);
		// Starts the failAddTime wait from the moment play begins.
		lastFailAddTime = Time.time;
		startSegs();

		if (autoPilot != null) { autoPilot.Play(); }
	}


	Vector3 getSegPos(int i) {
		return segsDist * (i - 1);
	}

	bool isInList(int val, List<int> list) {
		if (list != null) {
			foreach (int listVal in list) {
				if (listVal == val) { return true; }
			}
        }
		return false;
    }

	/// <summary>
	/// After this level has failed before and this run has more than one fail, a non-bonus pick is
	/// replaced by a random bonus segment with a 1-in-4 chance (Range(0, 4) returns 0 to 3).
	/// </summary>
	int getRndSegIndex() {
		int idx = rndSegs.GetRandom();
		if (ACCOUNT.GetFailsInRow(Game.currLevel.id) >= 1 && failCount > 1 && bonusIdxs != null && !isInList(idx, bonusIdxs) && UnityEngine.Random.Range(0, 4) < 1) {
			int a = UnityEngine.Random.Range(0, bonusIdxs.Count);
			idx = bonusIdxs[a];
			Debug.Log("bonus");
		}

		return idx;
    }

	/// <summary>
	/// On the first call, slots 0 and 1 get prototype 0 and the other slots are random. Later calls
	/// delete the front clone, shift the rest and add a new clone in the last slot. Tag lists are
	/// re-queried afterwards, so they only hold active objects still carrying their tags.
	/// </summary>
	void refreshSegs() {
		if (segs == null) {
			segs = new GameObject[4];
			for (int i = 0; i < segs.Length; i++) {
				int idx = 0;
				if (i > 1) { idx = rndSegs.GetRandom(); }
				segs[i] = Instantiate(segsProto[idx], transform.position, segsProto[0].transform.rotation) as GameObject;
				segs[i].SetActive(true);
				segs[i].transform.parent = segsProto[0].transform.parent;
				segs[i].transform.localPosition = getSegPos(i);
			}
		} else {
			// The tween is stopped before deletion so it does not keep driving a removed object.
			iTween.Stop(segs[0]);
			ObjBase.Delete(segs[0]);
			for (int i = 0; i < segs.Length - 1; i++) {				
				segs[i] = segs[i + 1];
            }
			int lastIdx = segs.Length - 1;
			segs[lastIdx] = Instantiate(segsProto[getRndSegIndex()], transform.position, segsProto[0].transform.rotation) as GameObject;
			segs[lastIdx].SetActive(true);
			segs[lastIdx].transform.parent = segs[0].transform.parent;
			segs[lastIdx].transform.localPosition = getSegPos(segs.Length - 1);
		}
		items = GameObject.FindGameObjectsWithTag(itemsTag);
		obstacles = GameObject.FindGameObjectsWithTag(obstaclesTag);
		bonuses = GameObject.FindGameObjectsWithTag(bonusTag);
	}

	/// <summary>
	/// Speed grows linearly with progress. With 100–500 and half the progress done, speed is 300
	/// and one slot of 1000 takes about 3.33 s. The walker animation speed scales the same way.
	/// </summary>
	void startSegs() {
		float rate = getProgress() / getPrograssMax();
		
		float segsSpeed = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * rate;
		startSegs(segsDist.magnitude / segsSpeed);

		walker.SetAnimationSpeed(walkerSpeedRateMin + (walkerSpeedRateMax - walkerSpeedRateMin) * rate);
	}

	/// <summary>
	/// Every clone moves back one slot in the same time, but only the last one calls updateSegs
	/// when it finishes, which keeps the cycle going.
	/// </summary>
	void startSegs(float time) {
		for (int i = 0; i < segs.Length; i++) {
			Vector3 endPos = getSegPos(i - 1);
			
			if (i == segs.Length - 1) {
				iTween.MoveTo(segs[i], iTween.Hash("position", endPos, "time", time, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "updateSegs"));
			} else {
				iTween.MoveTo(segs[i], iTween.Hash("position", endPos, "time", time, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject));
			}
		}
	}

	/// <summary>
	/// gameWinDelay clears started, so this stops the scroll cycle once the game ends.
	/// </summary>
	void updateSegs() {
		if (started && !finished) {
			refreshSegs();
			startSegs();
        }
	}

	/// <summary>
	/// Impulse shrinks with depth, and TransformVector converts the local up direction into world
	/// space using the segment container's transform. dir is +1 for up and -1 for down.
	/// </summary>
	void pushWalker(int dir) {
		float rate = 1 + (walkerScaleFar - 1) * getRate();
		Vector3 force = Vector3.up * dir * walkerMoveImpulse * rate;
		Transform parent = segsProto[0].transform.parent;
		force = parent.TransformVector(force);
		walkerRigid.AddForce(force, ForceMode.Impulse);
	}

	void onUp() {
		pushWalker(1);
	}

	void onDown() {
		pushWalker(-1);
	}

	int getFailCount() {
		return Prg.RoundToInt(failCount);
    }

	/// <summary>
	/// A win needs at least one star and a fail count below the limit (or no limit). Games scored
	/// by fails report the rounded mistake count.
	/// </summary>
	void gameOver() {
		walker.Stop();
		foreach (var item in segs) { iTween.Stop(item); }
		int stars = currStars();
		Debug.Log(stars);
		if (stars > 0) {
			if (failCountMax <= 0 || failCount < failCountMax) {
				if (Game.currLevel.timeCooper <= 0) {
					GameWin(stars, "mistakes", getFailCount());
				} else {
					GameWin();
                }
			} else {
				GameFail();
			}
		} else {
			GameFail();
		}

		if (autoPilot != null) { autoPilot.StopAll(); }
	}

	/// <summary>
	/// Counts only while the walker plays animation 0, and at most once per 0.3 s. Playing
	/// animation 1 then blocks repeat counts until Update_This restores 0.
	/// </summary>
	void onObstacleCollide(GameObject obj) {
		if (!finished && walker.GetPlayingIndex() == 0) {
			iTween.FadeTo(obj, iTween.Hash("alpha", 0, "time", 0.5f, "easetype", "linear"));
			if (Time.time - lastObstacleBumpTime > 0.3f) {
				addFailCount(onObstacleAudios[rndObstacleAudios.GetRandom()]);
				lastObstacleBumpTime = Time.time;
			}
			SendMessage(onObstacleMessage);
			walker.Play(1);
		}
	}

	void onBonusCollide(GameObject obj) {
		if (!finished) {
			iTween.MoveTo(obj, iTween.Hash("position", obj.transform.position + Vector3.up * 300, "time", 0.5f, "easetype", "linear"));
			iTween.FadeTo(obj, iTween.Hash("alpha", 0, "time", 0.5f, "easetype", "linear"));
			addFailCount(onBonusAudio, -bonusValue);
		}
	}

	/// <summary>
	/// The item is removed from the items list and reparented off its segment. Retagging keeps
	/// later tag queries from finding it again.
	/// </summary>
	void onItemCollide(GameObject obj) {

		if (!finished && started) {
			itemsCount++;

			if (items != null) {
				for (int j = 0; j < items.Length; j++) {
					if (items[j] != null && items[j].GetInstanceID() == obj.GetInstanceID()) {
						items[j].transform.parent = transform;
						items[j] = null;
					}
				}
			}

			iTween.MoveTo(obj, iTween.Hash("position", obj.transform.position + Vector3.up * 300, "time", 0.5f, "easetype", "linear"));
			iTween.FadeTo(obj, iTween.Hash("alpha", 0, "time", 0.5f, "easetype", "linear"));

			progressBar.SetCount(getProgress());
			playAudio(onItemAudios[rndItemAudios.GetRandom()]);
			obj.tag = "Untagged";
		}
	}

	void onItemMissed(GameObject obj) {
		if (started && !finished) {
			Debug.Log(obj.name + " missed id=" + obj.GetInstanceID());
			iTween.FadeTo(obj, 0, 0.5f);
			addFailCount(onItemMissAudio);
			obj.tag = "Untagged";
		}
	}

	float getItemRadius() {
		float rate = 1 + (walkerScaleFar - 1) * getRate();		
		return itemRadius * rate;
	}


	/// <summary>
	/// Handles at most one object per call. An object needs an enabled collider or no collider,
	/// must be within half the lane gap vertically, and must be within radius in 2D. Its entry is
	/// nulled so it is not checked again.
	/// </summary>
	bool collideObjs(GameObject[] items, Action<GameObject> onCollide, float radius) {
		Vector3 pos = walker.transform.position;
		if (items != null) {
			for (int i = 0; i < items.Length; i++) {
				if (items[i] != null) {
					Collider itemCollider = items[i].GetComponent<Collider>();
					if (itemCollider == null || itemCollider.enabled) {
						Vector3 v = items[i].transform.position;
						if (Prg.Abs(v.y - pos.y) < waysDist / 2) {
							if (((Vector2)(v - pos)).magnitude < radius) {
								onCollide(items[i]);
								items[i] = null;
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// walkDir is the scroll direction. An item is missed once it lies that way from the walker by
	/// more than 2 × itemRadius, for example more than 100 units behind with radius 50.
	/// </summary>
	bool missObjs(GameObject[] items, Action<GameObject> onMiss) {
		Vector3 pos = walker.transform.position;
		Vector3 walkDir = -segsDist.normalized;
		if (items != null) {
			for (int i = 0; i < items.Length; i++) {
				if (items[i] != null) {
					Vector3 v = items[i].transform.position;
					Vector3 d= v - pos;
					Vector3 dir = new Vector3(d.x, 0, 0).normalized;
					if (dir.x == walkDir.x && Prg.Abs(d.x) > itemRadius * 2) {
						onMiss(items[i]);
						items[i] = null;
						return true;
					}
				}
			}
		}
		return false;
	}

	void addFailCount(AudioClip onFailAudio) {
		addFailCount(onFailAudio, 1);
    }
	/// <summary>
	/// Does nothing when failCountMax ≤ 0. The miss sound plays only when the game continues.
	/// Reaching the limit calls gameOver instead.
	/// </summary>
	void addFailCount(AudioClip onFailAudio, int dcount) {
		if (failCountMax > 0) {
			failCount = Prg.Max(0, Prg.Min(failCountMax, failCount + dcount));

			if (progressFail != null) { progressFail.SetCount(failCountMax - failCount); }
			interFace.SetStars(currStars());
			interFace.SetProgressCircle(Prg.RoundToInt(failCountMax - failCount));

			if (failCount >= failCountMax) {
				gameOver();
			} else {
				playAudio(onFailAudio);
			}
			lastFailAddTime = Time.time;
		}
	}

	/// <summary>
	/// Right and Up map to onDown and onUp, and Left maps to onUp, so horizontal keys also steer
	/// vertically.
	/// </summary>
	protected override void onKeyboardRight() {
		onDown();
	}

	protected override void onKeyboardLeft() {
		onUp();
	}

	protected override void onKeyboardUp() {
		onUp();
	}

	protected override void onKeyboardDown() {
		onDown();
	}

	IEnumerator GameWin(float delay) {
		yield return new WaitForSeconds(delay);
		gameOver();
	}
	/// <summary>
	/// Clears started so Update_This stops, then waits for the current clip to finish, at least 0.5
	/// s. A 3 s clip at 1 s waits 2 s before gameOver decides win or fail.
	/// </summary>
	void gameWinDelay() {
		started = false;
		float delay = 0.5f;
		AudioSource a = GetComponent<AudioSource>();
		if (a != null && a.clip != null && a.isPlaying) {
			delay = Mathf.Max(0.5f, a.clip.length - a.time);
		}
		StartCoroutine(GameWin(delay));
    }


	/// <summary>
	/// Returns 0 at the first way's height and 1 at the last.
	/// </summary>
	float getRate(Vector3 pos) {
		float deltaWay = ways[0].y - ways[ways.Length - 1].y;
		float deltaWalker = ways[0].y - pos.y;
		float rate = deltaWalker / deltaWay;
		return rate;
	}

	float getRate() {
		return getRate(walker.transform.position);
	}

	/// <summary>
	/// With walkerScaleFar 0.5 and rate 0.5, the scale is 0.75 of base. At or past either end way,
	/// y is clamped and velocity zeroed so the walker stops at the edge.
	/// </summary>
	void correctWalkerPlace() {
		float rate = getRate();
		
		Vector3 scale = walkerScaleBase * (1 + (walkerScaleFar - 1) * rate);
		walker.transform.localScale = scale;
		
		Vector3 pos = walker.transform.position;
		pos.z = ways[0].z + (ways[ways.Length - 1].z - ways[0].z) * rate;		
		
		if (pos.y <= ways[0].y || pos.y >= ways[ways.Length - 1].y) {
			walkerRigid.velocity = Vector3.zero;
			pos.y = Prg.Max(ways[0].y, Prg.Min(ways[ways.Length - 1].y, pos.y));
        }
		
		walker.transform.position = pos;
	}

	float getNextDefaultAudioTime() {
		return Time.time + UnityEngine.Random.Range(defaultAudiosDelayMin, defaultAudiosDelayMax);
	}


	protected override void Update_This() {
		if (started) {
			correctWalkerPlace();

			if (!finished) {
				if (failAddTime > 0 && Time.time - lastFailAddTime >= failAddTime) {
					addFailCount(onObstacleAudios[rndObstacleAudios.GetRandom()]);
                }

				float itemRadius = getItemRadius();
				// An item hit skips bonus, obstacle, miss and ambient-sound checks that frame.
				// Bonuses use twice the item radius, and obstacles use the radius scaled by
				// getRadiusRate.
				if (!collideObjs(items, onItemCollide, itemRadius) && !collideObjs(bonuses, onBonusCollide, itemRadius * 2)) {
					collideObjs(obstacles, onObstacleCollide, itemRadius * getRadiusRate());

					if (countMissedItems) { missObjs(items, onItemMissed); }

					// Ambient clips play only when nothing is playing and the random delay has
					// passed.
					if (defaultAudios != null && defaultAudios.Length > 0 && !GetAudioSource().isPlaying && Time.time >= nextDefaultAudioTime) {
						nextDefaultAudioTime = getNextDefaultAudioTime();
						playAudio(defaultAudios[rndDefaultAudios.GetRandom()]);
					}
				}
			}

			// Returns the walker to the run animation once another animation has ended and more
			// than 0.5 s have passed since the last bump.
			if (walker.GetPlayingIndex() != 0 && !walker.IsPlaying()) {
				float delay = Time.time - lastObstacleBumpTime;
				if (delay > 0.5f) { walker.Play(0); }
			}

			if (runTime > 0) {
				float progres = Prg.Floor(getProgress());
				if (progres != lastProgressTime) {
					lastProgressTime = progres;
					progressBar.SetCount(progres);
				}				
			}

			if (getProgress() >= getPrograssMax()) {
				gameWinDelay();
			}
        }
	}
}
