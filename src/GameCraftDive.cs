/*
 * Runs a diving minigame in which the player steps left and right between plant slots and grabs
 * plants while they are grown. Init must run before StartGame: it builds the slot array, the
 * progress bars and the button bindings. StartGame then starts a chain of plant spawns, and each
 * spawn schedules the next through a coroutine. Grabbed plants and lost plants both advance the
 * shared count. Lost plants and obstacle bumps raise failCount. The finished flag stops spawning,
 * scoring and obstacle checks once either limit is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCraftDive : Game {

	// Use this for initialization
	protected override void Init () {
		playerDir = startDir;
		var objPlayer = findWithNameDeep(playerName);
		// If the player object has no Animation component, one is added, so the later Stop and
		// PlayAnimation calls always have a component to act on.
		player = objPlayer.GetComponent<Animation>();
		if (player == null)
			player = objPlayer.AddComponent<Animation>();
		playerBumper = objPlayer.findWithNameDeep(playerBumperName);

		// sort by index
		var plantObjs = PUBLIC.SortByIndex(gameObject.GetChilds(plantsContainer));
		// The position in this array is the slot index that currPosIndex, moveToDir and catchPlant
		// use, so the sorted order decides which slot is left or right of another.
		plants = new GameCraftDive_Item[plantObjs.Length];
		for(int i=0; i<plants.Length; i++)
			plants[i] = plantObjs[i].AddComponent<GameCraftDive_Item>();

		rnd = new Randomizer(plants.Length);
		currPlantIndex = rnd.GetRandom();
		// The player starts at the middle slot: with 5 plants, 5 / 2 gives index 2, and with 4
		// plants it gives index 2, the right one of the two middle slots.
		currPosIndex = plants.Length / 2;

		obstacles = GameObject.FindGameObjectsWithTag(obstacleTag);

		Menu.AttachTouchAction(gameObject, "button-left", onLeft);
		Menu.AttachTouchAction(gameObject, "button-right", onRight);
		Menu.AttachTouchAction(gameObject, "button-take", onTake);

		progress = this.findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progress.Init(maxCount, 0);
		progressFail = this.findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		// The fail bar starts full and is counted down by onLostPlant and onObstacleBump.
		progressFail.Init(maxFailCount, maxFailCount);

		interFace.SetProgressCircle(maxFailCount, maxFailCount);
		interFace.InitStars(maxFailCount, 2, 1);

		if (obstacleBumpSFXProto != null) {
			var obj = GameObject.Instantiate(obstacleBumpSFXProto) as GameObject;
			obstacleBumpSfx = obj.GetComponent<SFX>();
			obstacleBumpSfx.transform.parent = transform;
            obstacleBumpSfx.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// With maxFailCount 5, no fails gives 3 stars, one fail gives 2, two to four fails give 1, and
	/// five fails give 0.
	/// </summary>
	protected override int currStars()
	{
		if (failCount == 0)
			return 3;
		if (failCount == 1)
			return 2;
		if (failCount < maxFailCount)
			return 1;
		return 0;
	}

	protected override void StartGame() {
		base.StartGame();

		startPlant();
	}

	/// <summary>
	/// Plant lifetime shrinks linearly from plantLifeTimeMax to plantLifeTimeMin as count rises
	/// toward maxCount. With the defaults 5, 2 and 20, a count of 10 gives t = 0.5 and a lifetime
	/// of 5 + (2 - 5) * 0.5 = 3.5 seconds.
	/// </summary>
	private float getPlantLifeTime()
	{
		float t = Mathf.Max(0, Mathf.Min(1f, (float)count / (float)maxCount));
		return plantLifeTimeMax + (plantLifeTimeMin - plantLifeTimeMax) * t;
	}

	private void preparePlant()
	{
		float lifeTime = getPlantLifeTime();
		// The next spawn waits for grow time plus lifetime. The item then spends another grow time
		// fading, so the new plant appears while the previous one is still fading out.
		StartCoroutine(startPlant(lifeTime + plantGrowTime));
	}

	private IEnumerator startPlant(float delay)
	{
		yield return new WaitForSeconds(delay);
		startPlant();
	}

	private void startPlant()
	{
		if (!finished)
		{
			// When the draw repeats the current plant, a second draw is taken and used without
			// being checked again.
			int newPlant = rnd.GetRandom();
			if (currPlantIndex != newPlant) 
				currPlantIndex = newPlant;
			else 
				currPlantIndex = rnd.GetRandom();
			var plant = plants[currPlantIndex];
			float lifeTime = getPlantLifeTime();
			plant.Activate(plantGrowTime, lifeTime, onLostPlant);
			// Every spawn schedules the next one, so plants keep cycling until finished is set.
			preparePlant();
		}
	}

	/// <summary>
	/// Runs as the item's die callback. A lost plant costs a fail and also advances count, marked
	/// with a cross on the main bar, so misses move the game toward maxCount as well. The fail
	/// limit is checked first, so a miss that reaches both limits ends in a loss.
	/// </summary>
	private void onLostPlant()
	{
		if (!finished)
		{
			failCount++;
			interFace.SetProgressCircle(maxFailCount - failCount);
			progressFail.SetCount(maxFailCount - failCount);
			progress.SetCross(count);
			count ++;

			if (failCount >= maxFailCount)
				GameOver(false);
			else
			if (count >= maxCount)
				GameOver(true);
			else
				playAudio(audioLost);
		}
	}

	private void startPlayer(Mode mode)
	{
		// A request for the current mode is ignored, which is why takeComplete and
		// moveToDirComplete can both ask for IDLE without restarting the idle clip.
		if (mode != playerMode && !finished)
		{
			if (playerMode == Mode.TAKE)
				player.Stop();
			playerMode = mode;
			AnimationClip clip = clipIdle;
			if (mode == Mode.MOVE)
				clip = clipMove;
			if (mode == Mode.TAKE)
				clip = clipTake;
			if (mode == Mode.TAKE)
			{
				PlayAnimation(player, clip);
				playAudio(audioTake);
				// The grab is checked halfway through the take clip and the player returns to idle
				// at its end. For a 1.2 second clip, the check happens at 0.6 seconds and idle
				// follows at 1.2 seconds.
				StartCoroutine(catchPlant(clip.length / 2));
				StartCoroutine(takeComplete(clip.length));
			}
			else
			{
				PlayAnimation(player, clip);
				if (mode == Mode.MOVE)
					playAudio(audioMove);
			}
			Debug.Log("startPlayer mode=" + mode);
		}
	}

	private IEnumerator catchPlant(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The grab uses the slot the player is in when the delay ends, and it scores only when
		// that plant is still active, meaning grown or growing and not yet dead.
		if (currPosIndex >= 0 && plants[currPosIndex].IsActive())
		{
			plants[currPosIndex].DeActivate();
			count ++;
			progress.SetCount(count);
			playAudio(audioCatch);
			if (count >= maxCount)
				GameOver(true);
		}
	}

	/// <summary>
	/// Setting finished after GameWin or GameFail stops further spawns, fail handling, grabs by
	/// mode change and obstacle checks.
	/// </summary>
	private void GameOver(bool win)
	{
		if (win)
		{
            GameWin(currStars(), "mistakes", failCount);
		}
		else
		{
			GameFail();
		}
		finished = true;
	}

	/// <summary>
	/// Movement only starts from IDLE, so presses made during a move or a take are dropped. The
	/// target index is clamped to the slot range, and the player is moved to that plant's x while
	/// keeping its own y and z.
	/// </summary>
	private void moveToDir(int dir)
	{
		if (playerMode == Mode.IDLE)
		{
			if (playerDir != dir)
			{
				flip(player.gameObject);
				playerDir = dir;
			}
			currPosIndex = Mathf.Max(0, Mathf.Min(currPosIndex + dir, plants.Length - 1));
			Vector3 pos = player.transform.position;
			pos.x = plants[currPosIndex].transform.position.x;
			// iTween calls moveToDirComplete by name on this object when the move ends, so
			// renaming that method silently breaks the return to IDLE.
			iTween.MoveTo(player.gameObject, iTween.Hash("position", pos, "time", playerMoveTime, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "moveToDirComplete"));
			startPlayer(Mode.MOVE);
		}
	}

	private IEnumerator takeComplete(float delay)
	{
		yield return new WaitForSeconds(delay);
		moveToDirComplete();
	}

	private void moveToDirComplete()
	{
		Debug.Log("moveToDirComplete: current mode = " + playerMode);
		startPlayer(Mode.IDLE);
	}

	private void onLeft()
	{
		if (currPosIndex > 0)
			moveToDir(-1);
	}

	private void onRight()
	{
		if (currPosIndex < plants.Length - 1)
			moveToDir(1);
	}
	
	private void onTake()
	{
		// The splash uses the player's position at the moment of the press and is spawned after
		// waterSplashDelay, independently of the take animation.
		if (playerMode == Mode.IDLE)
		{
            startPlayer(Mode.TAKE);
            StartCoroutine(outWaterSplash(player.transform.position, waterSplashDelay));
		}
	}

    private IEnumerator outWaterSplash(Vector3 pos, float delay)
    {
        yield return new WaitForSeconds(delay);

        var explosion = GameObject.Instantiate(waterSplashProto).GetComponent<ObjectExplosion>();
        explosion.transform.parent = transform;
        explosion.transform.position = pos;
        explosion.Explode();
    }

    protected override void onKeyboardLeft()
    {
        onLeft();
    }

    protected override void onKeyboardRight() {
        onRight();
    }

    protected override void onKeyboardDown()
    {
        onTake();
    }

	/// <summary>
	/// An obstacle bump costs a fail but does not advance count. It ends the game directly with
	/// GameFail when the limit is reached, and the effect is placed at the bumper's position.
	/// </summary>
	private void onObstacleBump()
	{
		if (!finished)
		{
			failCount++;
			interFace.SetProgressCircle(maxFailCount - failCount);
			progressFail.SetCount(maxFailCount - failCount);

			if (failCount >= maxFailCount)
			{
				GameFail();
				finished = true;
			}

			if (obstacleBumpSfx != null)
			{
				obstacleBumpSfx.transform.position = playerBumper.transform.position;
				obstacleBumpSfx.gameObject.SetActive(true);
				obstacleBumpSfx.Activate();
			}
		}
	}

	protected override void Update_This () {
		if (!finished)
		{
			// A bump starts a one-second cooldown; lastObstacleBump set to -1 means no bump has
			// happened yet. The cooldown is checked before the loop, so two obstacles in range on
			// the same frame each count as a fail.
			if (lastObstacleBump < 0 || Time.time - lastObstacleBump > 1f)
			{
				if (obstacles != null && obstacles.Length > 0)
				{
					foreach(var obstacle in obstacles)
					{
						// The distance is taken in x and y only, because converting to Vector2
						// drops z.
						Vector2 dif = playerBumper.transform.position - obstacle.transform.position;
						Debug.Log(obstacle.name + " dv=" + dif);
						if (dif.magnitude <= obstacleBumpDist)
						{
							lastObstacleBump = Time.time;
							onObstacleBump();
						}
					}
				}
			}
		}
	}

	private enum Mode
	{
		/// <summary>
		/// playerMode starts as IDLE because it is the enum's first value.
		/// </summary>
		IDLE,
		MOVE,
		TAKE,
	}

	public GameObject obstacleBumpSFXProto;

	public AnimationClip clipIdle;
	public AnimationClip clipMove;
	public AnimationClip clipTake;

	public AudioClip audioMove;
    public AudioClip audioTake;
    public AudioClip audioCatch;
    public AudioClip audioLost;

    public GameObject waterSplashProto;
    public float waterSplashDelay;

	public string plantsContainer = "PLANTS";
	public string playerName = "PLAYER";
	public string playerBumperName = "body";
    private Animation player;
	private GameObject playerBumper;
	private Mode playerMode;
	private int playerDir;

	private GameObject[] obstacles;
	public string obstacleTag = "OBSTACLE";
	public float obstacleBumpDist = 50f;

	public float playerMoveTime = 0.5f;

	public int startDir = -1;

	public float deepTime = 0.5f;

	private GameCraftDive_Item[] plants;
	private int currPlantIndex = -1;

	private int currPosIndex;

	/// <summary>
	/// maxCount is reached by grabbed plants and lost plants together.
	/// </summary>
	public int maxCount = 20;
	public int maxFailCount = 5;

	public float plantGrowTime = 0.5f;
	public float plantLifeTimeMax = 5f;
	public float plantLifeTimeMin = 2f;

	private Randomizer rnd;

	private SFX obstacleBumpSfx;

	public float lastObstacleBump = -1;

	private int count;

	private int failCount;

	private ProgressBar progress;

	private ProgressBar progressFail;
}
