/*
 * Runs a lane-based race in which the walker stays at a fixed x and only moves up or down between
 * the positions in ways, while background segments scroll past and enemies drift along x relative
 * to it. Init prepares the lanes, segments, enemies and progress bar; StartGame starts the
 * scrolling chain, where each finished segment tween calls updateSegs, which recycles one segment
 * and starts the next tween at a re-sampled speed. Update_This clamps the walker, steers the
 * enemies, checks obstacle and bonus hits and ends the game. There are two modes: with catchRadius
 * > 0 the walker wins by reaching enemies[0]; otherwise the race lasts runTime seconds and stars
 * depend on the walker's lead in x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameRunCompetition : Game
{
	public string onObstacleMessage;
	public string itemsTag = "ITEM";
	public float itemRadius = 50;
	public string bonusTag = "BONUS";
	public float bonusSpeedRate = 20f;
	public string obstaclesTag = "OBSTACLE";
	public Vector3[] ways;
	public string walkerName = "WALKER";
	public string[] enemieNames;
	public float enemieMoveSpeed = 100;
	public float enemyFora = 300;
	public float walkerScaleFar = 0.5f;
	public float walkerMoveImpulse = 3f;
	public float walkerSpeedRateMin = 1;
	public float walkerSpeedRateMax = 2f;
	private Vector3 walkerScaleBase = Vector3.one;
	public string segsContainerName = "SEGMENTS";
	public Vector3 segsDist = new Vector3(1000, 0, 0);
	public float segsSpeedMin = 100f;
	public float segsSpeedMax = 500f;
	public AudioClip[] defaultAudios;
	public float defaultAudiosDelayMin = 1;
	public float defaultAudiosDelayMax = 3;
	public AudioClip[] onItemAudios;
	public AudioClip[] onObstacleAudios;
	public AudioClip onBonusAudio;
	public AudioClip onItemMissAudio;
	public AudioClip onForwardAudio;
	public AudioClip onBackAudio;
	private ObjectAnimationPlayer walker;
	private Rigidbody walkerRigid;
	private Vector3 moveDir = Vector3.right;
	private GameObject[] segs;
	private GameObject[] segsProto;
	private float waysDist;
	private float nextDefaultAudioTime;
	private GameRunCompetition_Enemy[] enemies;
	private float raceDist = -1;
	private GameObject[] items;
	private GameObject[] obstacles;
	private GameObject[] bonuses;
	private int itemsCount;
	private float failCount;
	private float lastObstacleBumpTime = -1;
	private float lastAnimationSwitchTime = -1;
	private Randomizer rndSegs;
	private Randomizer rndItemAudios;
	private Randomizer rndObstacleAudios;
	private Randomizer rndDefaultAudios;
	public float runTime = -1;
	public float catchRadius = -1;
	public string progressBarName = "PROGRESS";
	private ProgressFishki progressBar;
	public string progressFailName = "PROGRESS-FAIL";
	private float lastProgressTime = -1;
	private float lastFailAddTime = -1;
	private float loseSpeed = 0;
	private float loseSpeedRateMin = 0.75f;
	private float loseSpeedRateMax = 1.25f;

	/// <summary>
	/// Before StartGame runs, startTime is negative and no stars are given. Catch mode uses the
	/// base rule. The timed race compares the walker's x lead over the enemy returned by
	/// getNextEnemyIndex with the thresholds from getStarDist.
	/// </summary>
	protected override int currStars()
	{
		if (startTime < 0)
			return 0;

		if (catchRadius > 0)
			return base.currStars ();

		float dt = Time.time - startTime;
		float l = calcRaceDist (dt);

		int enemyIndex = getNextEnemyIndex ();
		float d = walker.transform.position.x - enemies[enemyIndex].transform.position.x;
		if (d >= getStarDist (3))
			return 3;
		if (d >= getStarDist (2))
			return 2;
		if (d >= getStarDist (1))
			return 1;
		return 0;
	}

	/// <summary>
	/// Returns the index of the enemy with the smallest x. Because d is walker x minus enemy x,
	/// that enemy gives the walker its largest lead. enemies must hold at least one entry.
	/// </summary>
	int getNextEnemyIndex()
	{
		int res = 0;
		float min = enemies [0].transform.position.x;
		for (int i = 1; i < enemies.Length; i ++)
		{
			if (enemies [i].transform.position.x < min)
			{
				res = i;
				min = enemies [i].transform.position.x;
			}
		}
		return res;
	}

	/// <summary>
	/// Three stars need a lead of enemyFora and two stars need half of it. One star needs any lead
	/// above a tiny positive value, so a tie still gives zero stars.
	/// </summary>
	float getStarDist(int stars)
	{
		if (stars == 3)
			return enemyFora;
		if (stars == 2)
			return enemyFora / 2;
		if (stars == 1)
			return 0.0000000001f;
		return 0f;
	}

	/// <summary>
	/// Race distance under a speed that rises linearly from segsSpeedMin at dt = 0 to segsSpeedMax
	/// at dt = runTime. For example, with 100, 500 and runTime 60, k is about 6.67 and the full
	/// distance is 6000 + 12000 = 18000, which is the average speed 300 times 60.
	/// </summary>
	private float calcRaceDist(float dt)
	{
		float k = (segsSpeedMax - segsSpeedMin) / runTime;
		return segsSpeedMin * dt + k * Mathf.Pow (dt, 2) / 2;
	}

	private float calcRaceDist()
	{
		return calcRaceDist (runTime);
	}

	/// <summary>
	/// Runs before the other Init steps, so every later use of segsSpeedMax sees the reduced value.
	/// If simpleRate returned 1, a 100..500 speed range would become 100..300. After two or more
	/// fails in a row, the turbo factor range 0.75..1.25 becomes 0.75..1.0, and bonusSpeedRate
	/// grows by half.
	/// </summary>
	void correctParams()
	{
		int failInRow = ACCOUNT.GetFailsInRow (Game.currLevel.id);
		
		float rate = simpleRate ();
		segsSpeedMax = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * (1 - rate / 2);

		if (failInRow >= 2) {
			loseSpeedRateMax = (loseSpeedRateMin + loseSpeedRateMax) / 2;
			bonusSpeedRate *= 1.5f;
		}
	}

	protected override void Init()
	{
		correctParams ();

		// waysDist ends up as the smallest 2D gap between neighbouring ways, and collideObjs uses
		// half of it as the lane tolerance. The i == 0 branch reads ways[1], so at least two ways
		// are needed.
		for (int i = 0; i < ways.Length; i ++)
		{
			if (i == 0)
			{
				waysDist = ((Vector2)(ways[1] - ways[0])).magnitude;
			}
			else
			{
				waysDist = Mathf.Min(waysDist, ((Vector2)(ways[i] - ways[i - 1])).magnitude);
			}

			if (ways[i].x != 0)
			{
				moveDir = Vector3.right;
			}

			if (ways[i].y != 0)
			{
				moveDir = Vector3.up;
			}
		}

		walker = findWithNameDeep (walkerName).GetComponent <ObjectAnimationPlayer> ();
		walkerScaleBase = walker.transform.localScale;

		walkerRigid = walker.GetComponent<Rigidbody> ();
		// A Rigidbody created here has no gravity, its z position is frozen, and its x and y
		// rotations are frozen, so impulses from pushWalker move the walker only within the plane.
		if (walkerRigid == null)
		{
			walkerRigid = walker.gameObject.AddComponent <Rigidbody> ();
			walkerRigid.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			walkerRigid.useGravity = false;
		}

		segsProto = ObjBase.GetChilds (gameObject, segsContainerName);
		// Obstacles and bonuses in each prototype get a depth that matches their height. Each
		// prototype is then deactivated, so only the clones made by refreshSegs take part in play.
		foreach (GameObject seg in segsProto)
		{
			for (int i = 0; i < seg.transform.childCount; i ++)
			{
				GameObject part = seg.transform.GetChild (i).gameObject;
				if (part.tag == obstaclesTag || part.tag == bonusTag)
				{
					part.transform.position = correctPos (part.transform.position);
				}
			}

			seg.SetActive (false);
		}

		this.rndSegs = new Randomizer ((int)segsProto.Length);

		this.rndItemAudios = new Randomizer ((int)onItemAudios.Length);
		this.rndObstacleAudios = new Randomizer ((int)onObstacleAudios.Length);
		if (defaultAudios != null)
		{
			this.rndDefaultAudios = new Randomizer ((int)defaultAudios.Length);
		}

		// refreshSegs runs before initEnemies, and initEnemies runs before initProgress, because
		// updateProgress reads enemies.Length.
		refreshSegs ();
		initEnemies ();
		initProgress ();

		Menu.attachTapAction (gameObject, "button-up", onUp);
		Menu.attachTapAction (gameObject, "button-down", onDown);

		correctWalkerPlace ();
		nextDefaultAudioTime = getNextDefaultAudioTime ();
	}

	/// <summary>
	/// Enemies start enemyFora ahead of the walker in x. loseSpeed = 2 * enemyFora / runTime makes
	/// an enemy that only drifts end the race enemyFora behind the walker. For example, 300 over 60
	/// s gives 10 units/s and 600 units of drift, which is exactly the three-star lead.
	/// </summary>
	void initEnemies()
	{
		float x0 = walker.transform.position.x + enemyFora;
		loseSpeed = 2 * enemyFora / runTime;
		if (enemieNames != null && enemieNames.Length > 0)
		{
			enemies = new GameRunCompetition_Enemy[enemieNames.Length];

			for (int i = 0; i < enemieNames.Length; i ++)
			{
				GameObject enemy = findWithNameDeep (enemieNames[i]);
				enemies[i] = enemy.AddComponent <GameRunCompetition_Enemy > ();
				enemies[i].wayMax = ways [ways.Length - 1];
				enemies[i].wayMin = ways [0];
				enemies[i].Init (this);

				Vector3 pos = enemies [i].transform.position;
				pos.x = x0;
				enemies[i].transform.position = pos;

				enemies[i].loseSpeed = loseSpeed;
				enemies[i].moveSpeed = enemieMoveSpeed;
			}
		}
	}

	/// <summary>
	/// Sets z by interpolating between the depths of the first and last way, by how far pos.y lies
	/// between their heights. For example, with ways at y -200 and 200, a y of 0 gives the midpoint
	/// depth.
	/// </summary>
	Vector3 correctPos(Vector3 pos)
	{
		float h = ways [0].y - ways [ways.Length - 1].y;
		float h0 = ways [0].y - pos.y;
		float i = h0 / h;
		pos.z = ways [0].z + (ways [ways.Length - 1].z - ways [0].z) * i;
		return pos;
	}

	void initProgress()
	{
		progressBar = findWithNameDeep (this.progressBarName).GetComponent <ProgressFishki>();
		
		// In catch mode the bar spans the starting gap. In the timed race it spans the full race
		// distance, and the star marks are placed at the getStarDist thresholds.
		if(catchRadius > 0)
		{
			progressBar.maxValue = enemyFora;			
		}
		else
		{
			progressBar.maxValue = calcRaceDist ();

			interFace.InitStars (getStarDist (3), getStarDist (2), getStarDist (1));
			interFace.SetProgressCircle (Mathf.RoundToInt (getStarDist (3)), 0);
		}

		updateProgress ();
	}

	protected override void StartGame()
	{
		base.StartGame ();

		walker.Play (0);
		lastFailAddTime = Time.time;
		startSegs ();

		if (enemies != null)
		{
			foreach (GameRunCompetition_Enemy enemy in enemies)
			{
				enemy.StartRace (this);
			}
		}
	}

	/// <summary>
	/// Slot i sits at (i - 1) times segsDist, so four segments cover -1, 0, 1 and 2 segment
	/// lengths.
	/// </summary>
	Vector3 getSegPos(int i)
	{
		return segsDist * (i - 1);
	}

	private void refreshSegs()
	{
		// On the first call, slots 0 and 1 always clone prototype 0 and the rest are random. On
		// later calls the oldest segment is deleted, the others move down one slot, and a random
		// clone is added at the far end.
		if (segs == null)
		{
			segs = new GameObject[4];
			for (int i = 0; i < segs.Length; i ++)
			{
				int protoInd = 0;
				if (i > 1)
				{
					protoInd = rndSegs.GetRandom();
				}

				segs[i] = UnityEngine.Object.Instantiate (segsProto[protoInd], transform.position, segsProto[0].transform.rotation) as GameObject;
				segs[i].SetActive (true);
				segs[i].transform.parent = segsProto[0].transform.parent;

				segs[i].transform.localPosition = getSegPos (i);
			}
		}
		else
		{
			iTween.Stop (segs[0]);
			ObjBase.Delete (segs[0]);

			for (int i = 0; i < segs.Length - 1; i ++)
			{
				segs[i] = segs[i + 1];
			}

			int last = segs.Length - 1;
			segs[last] = UnityEngine.Object.Instantiate (segsProto[rndSegs.GetRandom()], transform.position, segsProto[0].transform.rotation) as GameObject;
			segs[last].SetActive (true);
			segs[last].transform.parent = segs[0].transform.parent;
			
			segs[last].transform.localPosition = getSegPos (segs.Length - 1);
		}

		// The tag lists are rebuilt from the active objects, which leaves out the inactive
		// prototypes and picks up the new segment.
		items = GameObject.FindGameObjectsWithTag (itemsTag);
		obstacles = GameObject.FindGameObjectsWithTag (obstaclesTag);
		bonuses = GameObject.FindGameObjectsWithTag (bonusTag);
	}

	/// <summary>
	/// In catch mode speed grows as the walker nears enemies[0]: with enemyFora 300 and a gap of
	/// 150, rate is 0.5. In the timed race rate is the fraction of race distance covered, not of
	/// time: at 30 s of the 100..500, 60 s example it is 6000 / 18000, which gives about 233.
	/// </summary>
	public float getSegSpeed()
	{
		float rate = 1;
		if (catchRadius > 0)
		{
			Vector2 d = walker.transform.position - enemies[0].transform.position;
			rate = 1 - Mathf.Min (1, Mathf.Abs (d.x) / enemyFora);
		}
		else
		{
			rate = calcRaceDist (Time.time - startTime) / calcRaceDist ();
		}
		float segsSpeed = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * rate;
		return segsSpeed;
	}

	private void startSegs()
	{
		// The walker's animation speed follows the same race-distance fraction as the segment
		// speed.
		float rate = calcRaceDist (Time.time - startTime) / calcRaceDist ();
		walker.SetAnimationSpeed (walkerSpeedRateMin + (walkerSpeedRateMax - walkerSpeedRateMin) * rate);

		startSegs (segsDist.magnitude / getSegSpeed ());
	}

	/// <summary>
	/// Every segment moves one segsDist toward the lower slot in the same time. Only the last
	/// segment's tween calls updateSegs, so the chain continues once per segment length and its
	/// speed is sampled again each time.
	/// </summary>
	private void startSegs(float time)
	{
		for (int i = 0; i < segs.Length; i ++)
		{
			Vector3 pos = getSegPos (i - 1);
			if (i == segs.Length - 1)
			{
				iTween.MoveTo (segs[i], iTween.Hash ("position", pos, "time", time, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "updateSegs"));
			}
			else
			{
				iTween.MoveTo (segs[i], iTween.Hash ("position", pos, "time", time, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject));
			}
		}
	}

	void updateSegs()
	{
		// Once the game has finished, the scrolling chain stops here.
		if (started && !finished)
		{
			refreshSegs ();
			startSegs ();
		}
	}

	/// <summary>
	/// The impulse shrinks with depth in the same way the walker's scale does: full strength at the
	/// first way and walkerScaleFar times it at the last way.
	/// </summary>
	void pushWalker(int dir)
	{
		float rate2 = 1 + (walkerScaleFar - 1) * getRate ();
		Vector3 impulse = Vector3.up * dir * walkerMoveImpulse * rate2;
		walkerRigid.AddForce (impulse, ForceMode.Impulse);
	}

	void onUp()
	{
		pushWalker (1);
	}

	void onDown()
	{
		pushWalker (-1);
	}

	private int getFailCount()
	{
		return Mathf.RoundToInt (failCount);
	}

	float getOvertake()
	{
		int enemyIndex = getNextEnemyIndex ();
		float d = walker.transform.position.x - enemies[enemyIndex].transform.position.x;
		return d;
	}

	private void gameOver()
	{
		walker.Stop ();
		foreach (GameObject seg in segs)
		{
			iTween.Stop (seg);
		}

		int star = currStars ();
		Debug.Log (star);
		if (star > 0)
		{
			int overtake = Mathf.RoundToInt (getOvertake ());
			GameWin (star, "overtake", overtake);
		}
		else
		{
			GameFail ();
		}
	}

	/// <summary>
	/// Hits only count while animation 0 is playing, so the walker ignores obstacles until the hit
	/// or bonus animation returns to 0. A negative lose speed moves enemies to the right, which
	/// widens their lead.
	/// </summary>
	void onObstacleCollide(GameObject obj)
	{
		if (!finished && walker.GetPlayingIndex () == 0)
		{
			iTween.FadeTo (obj, iTween.Hash ("alpha", 0, "time", 0.5f, "easetype", "linear"));

			playAudio (onObstacleAudios [rndObstacleAudios.GetRandom ()]);
			SendMessage (onObstacleMessage);
			Debug.Log ("walker obstacle");

			walker.Play (1);
			lastAnimationSwitchTime = Time.time;

			if (enemies != null)
			{
				foreach (GameRunCompetition_Enemy enemy in enemies)
				{
					enemy.SetLoseSpeed (-loseSpeed * bonusSpeedRate);
				}
			}
		}
	}

	/// <summary>
	/// A positive lose speed scaled by bonusSpeedRate makes enemies drift left faster, toward and
	/// past the walker.
	/// </summary>
	void onBonusCollide(GameObject obj)
	{
		if (!finished)
		{
			iTween.MoveTo (obj, iTween.Hash ("position", obj.transform.position + Vector3.up * 300,
			                                 "time", 0.5f, "easetype", "linear"));
			iTween.FadeTo (obj, iTween.Hash ("alpha", 0, "time", 0.5f, "easetype", "linear"));
			
			playAudio (onBonusAudio);
			Debug.Log ("walker bonus");
			walker.Play (2);

			lastAnimationSwitchTime = Time.time;

			if (enemies != null)
			{
				foreach (GameRunCompetition_Enemy enemy in enemies)
				{
					enemy.SetLoseSpeed (loseSpeed * bonusSpeedRate);
				}
			}
		}
	}

	private float getItemRadius()
	{
		float rate2 = 1 + (walkerScaleFar - 1) * getRate ();
		return itemRadius * rate2;
	}

	/// <summary>
	/// An object counts as hit when it lies within half the lane spacing in y and within radius in
	/// 2D. At most one object is reported per call, and its entry is set to null so it cannot fire
	/// again until refreshSegs rebuilds the array.
	/// </summary>
	private bool collideObjs(GameObject[] items, Action <GameObject> onCollide, float radius)
	{
		Vector3 pos = walker.transform.position;

		if (items != null)
		{
			for (int i = 0; i < items.Length; i ++)
			{
				if (items[i] != null)
				{
					Vector3 itemPos = items [i].transform.position;
					if (Mathf.Abs (itemPos.y - pos.y) < waysDist / 2)
					{
						if (((Vector2)(itemPos - pos)).magnitude < radius)
						{
							onCollide (items[i]);
							items[i] = null;
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Reports the first object lying more than two item radii from the walker in x, on the side
	/// opposite to segsDist, and clears its entry.
	/// </summary>
	private bool missObjs(GameObject[] items, Action <GameObject> onMiss)
	{
		Vector3 pos = walker.transform.position;
		Vector3 reverseDir = -segsDist.normalized;

		if (items != null)
		{
			for (int i = 0; i < items.Length; i ++)
			{
				if (items[i] != null)
				{
					Vector3 itemPos = items [i].transform.position;
					Vector3 d = itemPos - pos;
					Vector3 litteD = new Vector3 (d.x, 0, 0).normalized;
					if (litteD.x == reverseDir.x && Mathf.Abs (d.x) > itemRadius * 2)
					{
						onMiss (items[i]);
						items[i] = null;
						return true;
					}
				}
			}
		}

		return false;
	}

	protected override void onKeyboardRight()
	{
		onUp ();
	}

	protected override void onKeyboardLeft()
	{
		onDown ();
	}

	protected override void onKeyboardUp()
	{
		onUp ();
	}

	protected override void onKeyboardDown()
	{
		onDown ();
	}

	IEnumerator GameWin(float delay)
	{
		yield return new WaitForSeconds (delay);
		gameOver ();
	}

	/// <summary>
	/// Clearing started stops Update_This from processing further frames.
	/// </summary>
	void gameWinDelay()
	{
		started = false;
		float delay = 0.5f;
		AudioSource source = GetComponent <AudioSource> ();
		if (source != null && source.clip != null && source.isPlaying)
		{
			delay = Mathf.Max (0.5f, source.clip.length - source.time);
		}
		gameOver ();
	}

	/// <summary>
	/// 0 at the height of ways[0] and 1 at the height of the last way. Values outside that range
	/// are not clamped here.
	/// </summary>
	float getRate(Vector3 pos)
	{
		float h = ways [0].y - ways [ways.Length - 1].y;
		float h0 = ways [0].y - pos.y;
		float i = h0 / h;
		return i;
	}

	float getRate()
	{
		return getRate (walker.transform.position);
	}

	void correctWalkerPlace()
	{
		float rate = getRate ();
		Vector3 scale = walkerScaleBase * (1 + (walkerScaleFar - 1) * rate);
		walker.transform.localScale = scale;

		Vector3 pos = walker.transform.position;
		pos.z = ways [0].z + (ways [ways.Length - 1].z - ways [0].z) * rate;

		// At or beyond either end height, vertical velocity is cancelled and y is clamped. The
		// clamp assumes ways[0].y is below the last way's y.
		if (pos.y <= ways [0].y || pos.y >= ways [ways.Length - 1].y)
		{
			walkerRigid.velocity = Vector3.zero;
			pos.y = Mathf.Max (ways [0].y, Mathf.Min (ways [ways.Length - 1].y, pos.y));
		}
		walker.transform.position = pos;
	}

	private float getNextDefaultAudioTime()
	{
		return Time.time + UnityEngine.Random.Range (defaultAudiosDelayMin, defaultAudiosDelayMax);
	}

	/// <summary>
	/// Entry 0 is the walker and entry i + 1 is enemy i. In catch mode the walker sits at 0 and
	/// each enemy at its x gap. In the timed race the walker sits at the race distance covered and
	/// each enemy is offset from it by its x gap.
	/// </summary>
	void updateProgress()
	{
		float[] values = new float[enemies.Length + 1];

		if (catchRadius > 0)
		{
			values[0] = 0f;
			for (int i = 0; i < enemies.Length; i ++)
			{
				float d = enemies [i].transform.position.x - walker.transform.position.x;
				values [i + 1] = d;
			}
		}
		else
		{
			float dt = Time.time - startTime;
			float d = calcRaceDist (dt);

			values [0] = d;
			for (int i = 0; i < enemies.Length; i ++)
			{
				float d2 = enemies [i].transform.position.x - walker.transform.position.x;
				values [i + 1] = d + d2;
			}

			interFace.SetProgressCircle (Mathf.Max (0, Mathf.RoundToInt (getOvertake ())));
		}

		progressBar.SetValues (values);
	}

	private float getEnemyCorrectionDelay()
	{
		return UnityEngine.Random.Range (2f, 5f);
	}

	private float nextEnemyCorrectionTime;
	private float nextEnemyBumpTime;
	/// <summary>
	/// The due flags are read once before the loop, so several enemies can react in the same frame.
	/// When the walker leads, a nearby enemy is pushed back at most once every 2 s, and a far one
	/// gets a turbo of lead / delay: for example, 120 / 3 = 40 units/s, times 0.75..1.25. When the
	/// walker trails by more than enemyFora, enemies slow down so they drift back toward it.
	/// </summary>
	private void correctEnemies()
	{
		float d = getOvertake ();
		float delay = getEnemyCorrectionDelay ();
		bool bumpDue = Time.time >= nextEnemyBumpTime;
		bool correctionDue = Time.time > nextEnemyCorrectionTime;
		
		foreach (GameRunCompetition_Enemy enemy in enemies)
		{
			if (d > 0)
			{
				Vector3 enemyD = walker.transform.position - enemy.transform.position;
				enemyD.z = 0;
				if (enemyD.magnitude <= getItemRadius () * 2)
				{
					if (bumpDue)
					{
						Debug.Log ("---- push enemy!! " + Time.time);
						enemy.SetLoseSpeed (loseSpeed * bonusSpeedRate);
						nextEnemyBumpTime = Time.time + 2f;
						nextEnemyCorrectionTime = Time.time + delay;
					}
				}
				else if (correctionDue)
				{
					float loseSpeed = d / delay;
					Debug.Log ("turbo enemy!! " + Time.time);
					enemy.SetLoseSpeed (-loseSpeed * UnityEngine.Random.Range (loseSpeedRateMin, loseSpeedRateMax));
					nextEnemyCorrectionTime = Time.time + delay;
				}
			}
			else if (correctionDue && Mathf.Abs (d) > enemyFora)
			{
				enemy.SetLoseSpeed (loseSpeed * UnityEngine.Random.Range (1f, 1.5f));
				nextEnemyCorrectionTime = Time.time + delay;
			}
		}
	}

	protected override void Update_This()
	{
		if (started)
		{
			correctWalkerPlace ();

			if (!finished)
			{
				correctEnemies ();

				float r = getItemRadius ();
				// Bonuses are checked only if no obstacle was hit in this frame, and with 1.5
				// times the radius. Ambient audio plays only when neither was hit.
				if (!collideObjs (obstacles, onObstacleCollide, r) && !collideObjs (bonuses, onBonusCollide, r * 1.5f))
				{
					if (defaultAudios != null && defaultAudios.Length > 0 && !GetAudioSource().isPlaying && Time.time >= nextDefaultAudioTime)
					{
						nextDefaultAudioTime = getNextDefaultAudioTime ();
						playAudio (defaultAudios  [rndDefaultAudios.GetRandom ()]);
					}
				}
			}

			// The half-second gap after a switch keeps a just-started hit or bonus animation from
			// being replaced before IsPlaying reports it.
			if (walker.GetPlayingIndex () > 0 && !walker.IsPlaying () && Time.time - lastAnimationSwitchTime > 0.5f)
			{
				walker.Play (0);
			}

			updateProgress ();
			
			if (catchRadius > 0)
			{
				if (!finished)
				{
					// On catching, enemies[0] is parented to the walker and stops racing, and the
					// walker's velocity is zeroed.
					if (((Vector2)walker.transform.position - (Vector2)enemies[0].transform.position).magnitude < catchRadius)
					{
						finished = true;
						enemies[0].transform.parent = walker.transform;
						enemies[0].StopRace ();
						walker.Stop ();
						walker.GetComponent<Rigidbody> ().velocity = Vector3.zero;
						GameWin ();
					}
				}
			}
			else
			{
				// Race distance keeps rising while speeds are positive, so this check is
				// effectively elapsed time >= runTime.
				if (calcRaceDist (Time.time - startTime) >= calcRaceDist ())
				{
					gameOver ();
				}
			}
		}
	}
}
