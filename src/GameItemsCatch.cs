/*
 * Runs a catching mini-game. Copies of hidden prototype items are launched one at a time along a
 * linear tween. Each copy either touches the catcher and counts as caught, or finishes its flight
 * and counts as lost. The collision and tween-completion callbacks only queue items in two lists;
 * Update_This empties those lists, updates the two progress bars and decides win or fail. Launch
 * gaps and flight times both come from getRated, which shifts toward the short end of each range
 * as the caught count grows.
 */
using UnityEngine;
using System.Collections;

public class GameItemsCatch: Game
{
	public string catcherName = "CATCHER";
	public string itemsContainerName = "ITEMS";

	/// <summary>
	/// Per-axis factor used by launchItem to mirror the start position: -1 reflects that coordinate
	/// through zero and 0 leaves it unchanged. flyDist is then added as an offset.
	/// </summary>
	public Vector2 flyAxis = new Vector2(-1, 0);
	public Vector2 flyDist = Vector2.zero;

	public float flyTimeMin = 1;
	public float flyTimeMax = 3;
	public float delayMin = 1;
	public float delayMax = 3;

	public string progressBarName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";
	public int countMax = 20;
	public int failCountMax = 3;

	public AudioClip[] onCatchAudios;
	public AudioClip[] onLostAudios;

	public string onCatchMessage;
	public string onLostMessage;

	GameObject[] itemProtos;
	Randomizer rndItem = null;
	Randomizer rndCatchAudio = null;
	Randomizer rndLostAudio = null;

	ProgressBar progressBar;
	ProgressBar progressFail;
	int count = 0;
	int failCount = 0;

	/// <summary>
	/// Stays -1 until StartGame sets it, which keeps Update_This from launching any item before the
	/// game starts.
	/// </summary>
	float nextLaunchTime = -1;

	ArrayList itemsCatched = new ArrayList();
	ArrayList itemsLost = new ArrayList();

	/// <summary>
	/// Narrows each min-to-max span from the min side, using the level from simpleRate(3). At level
	/// 1 the span halves, so default fly times of 1..3 become 2..3. It also adds the floored star
	/// rate to failCountMax, so it must run before the fail bar and the stars are initialised.
	/// </summary>
	void correctParams()
	{	
		float level = simpleRate(3);
		flyTimeMin = flyTimeMax - (flyTimeMax - flyTimeMin) * (1 - 0.5f * level);
		delayMin = delayMax - (delayMax - delayMin) * (1 - 0.5f * level);
		failCountMax += Mathf.FloorToInt(simpleRateStars());
	}

	protected override void Init ()
	{
		correctParams();

		GameObject catcher = findWithNameDeep(catcherName);
		// Catcher contacts are routed to onCollide.
		ObjectCollider catchCollider = catcher.AddComponent<ObjectCollider>();
		catchCollider.onCollision = onCollide;

		itemProtos= GetChilds(gameObject, itemsContainerName);
		// Prototypes stay inactive and serve only as templates that launchItem copies.
		foreach(GameObject go in itemProtos)
		{
			go.SetActive(false);
		}

		rndItem = new Randomizer(itemProtos.Length);

		progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
		progressBar.Init(countMax, 0);

		progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
		progressFail.Init(failCountMax, failCountMax);

		interFace.InitStars(failCountMax, 2, 1);
		interFace.SetProgressCircle(failCountMax, failCountMax);

		itemsCatched = new ArrayList();
		itemsLost = new ArrayList();

		rndCatchAudio = new Randomizer(onCatchAudios.Length);
		rndLostAudio = new Randomizer(onLostAudios.Length);
	}

	/// <summary>
	/// With failCountMax 3: no misses gives 3 stars, one miss 2, two misses 1, and three misses 0.
	/// </summary>
	protected override int currStars() 
	{
		if(failCount == 0)
			return 3;
		if(failCount == 1)
			return 2;
		if(failCount < failCountMax)
			return 1;

		return 0;
	}

	protected override void StartGame()
	{
		base.StartGame();
		nextLaunchTime = Time.time + getDelay();
	}

	/// <summary>
	/// Picks a random value in a window a quarter of the range wide. The window slides from the top
	/// of the range at rate 0 to the bottom at rate 1. For the range 1..3 it is 2.5..3 at rate 0
	/// and 1..1.5 at rate 1.
	/// </summary>
	float getRated(float tFrom, float tTo, float rate)
	{
		float dt = tTo - tFrom;
		float dtmin = 0.25f * dt ;

		float tmin = tTo - dtmin;
		float ddt = - dt + dtmin;

		float d = ddt * rate + tmin;
		float fl = d + dtmin;
		float ret = Random.Range(d, fl);

		return ret;			
	}

	float getFlyTime()
	{
		// The rate rises with caught items and saturates before the goal: with countMax 20 it is
		// 0.6 at 10 caught and reaches 1 from 17 caught on.
		float rate = Mathf.Min(1,1.2f * count / countMax);
		float flyTime = getRated(flyTimeMin, flyTimeMax, rate);
		Debug.Log("flyTime=" + flyTime);

		return flyTime;
	}

	float getDelay()
	{
		float rate = Mathf.Min(1,1.2f * count / countMax);
		float delayTime = getRated(delayMin, delayMax, rate);
		Debug.Log("delay=" + delayTime);

		return delayTime;
	}

	void onCollide(GameObject collider)
	{
		Debug.Log(collider.name);
		// Catches after the game has ended are ignored. The item is only queued here and is
		// deleted in Update_This.
		if(!finished)
			itemsCatched.Add(collider);
	}

	void launchItem()
	{
		GameObject itemProto = itemProtos[rndItem.GetRandom()];

		GameObject item = (GameObject)Instantiate(itemProto);
		item.SetActive(true);
		item.transform.position = itemProto.transform.position;
		item.transform.parent = this.transform;

		float flyTime = getFlyTime();

		Vector3 pos = item.transform.position;
		// With the default flyAxis (-1, 0) and zero flyDist the target x is -x, so an item
		// starting at x = 400 flies to x = -400 at the same height.
		pos.x += 2 * flyAxis.x * pos.x + flyDist.x;
		pos.y += 2 * flyAxis.y * pos.y + flyDist.y;

		Hashtable args = iTween.Hash(
			"position", pos,
			"time", flyTime,
			"easetype", "linear",
			"oncompletetarget", this.gameObject,
			"oncomplete", "onFlyComplete",
			"oncompleteparams", item
		);		

		iTween.MoveTo(item, args);
	}

	/// <summary>
	/// Called by the tween when an item reaches its target without being caught; the item arrives
	/// as the oncompleteparams value.
	/// </summary>
	void onFlyComplete(GameObject item)
	{
		itemsLost.Add(item);
		iTween.Stop(item);
	}

	protected override void Update_This ()
	{
		if(itemsCatched.Count > 0)
		{
			// Counts and deletes queued items even after the game has ended, but the bar, the win
			// check and the feedback are only updated while the game is running.
			count += itemsCatched.Count;
			for(int i=0; i< itemsCatched.Count; i++)
				Delete((GameObject)itemsCatched[i]);
			itemsCatched.Clear();
			if(!finished)
			{
				progressBar.SetCount(count);
				if(count >= countMax)
				{
					finished = true;
					GameWin(currStars(), "missed", failCount);
				}
				else
				{
					playAudio(onCatchAudios[rndCatchAudio.GetRandom()]);
					SendMessage(onCatchMessage);
				}
			}
		}

		if(itemsLost.Count > 0)
		{
			failCount += itemsLost.Count;

			for(int i=0; i< itemsLost.Count; i++)
				Delete((GameObject)itemsLost[i]);
			itemsLost.Clear();
			if(!finished)
			{
				// Both fail indicators show the misses still allowed.
				progressFail.SetCount(failCountMax - failCount);
				interFace.SetProgressCircle(failCountMax - failCount);
				if(failCount >= failCountMax)
				{
					finished = true;
					GameFail();
				}
				else
				{
					playAudio(onLostAudios[rndLostAudio.GetRandom()]);
					SendMessage(onLostMessage);
				}
			}
		}

		// Each launch schedules the next one from the current time, so at most one item launches
		// per frame.
		if(!finished && nextLaunchTime >= 0 && Time.time >= nextLaunchTime)
		{
			launchItem();
			nextLaunchTime = Time.time + getDelay();
		}

	}	
}
