/*
 * Runs a lane-switching runner: four road segments scroll past a walker in a repeating iTween
 * move, the player steps the walker between fixed lane positions, and each frame obstacles and
 * bonuses that overlap the walker shift the speed ramp. Init must run first, since it measures the
 * lanes, places the walker, hides the segment prototypes and builds the first segments. StartGame
 * starts the scroll, and each finished move calls updateSegs to recycle the oldest segment and
 * start the next move. Reaching the top speed ends the game through gameWinDelay and gameOver.
 */
using UnityEngine;
using System.Collections;

public class GameRunTime : Game
{
	
	public string itemsTag = "ITEM";
	public float itemRadius = 50;
	
	public string bonusTag = "BONUS";
	public int   bonusValue = 1;
	
	public string obstaclesTag = "OBSTACLE";
	public float obstacleRadius = 50;
	
	public Vector3[] ways;
	
	public string walkerName = "WALKER";
	/// <summary>
	/// Smallest 2D gap between neighbouring lanes, set in Init. collideObjs treats an object as
	/// being in the walker's lane when its vertical offset is under half this gap.
	/// </summary>
	private float waysDist;
	public float walkerScaleFar = 0.5f;
	
	
	public float walkerMoveTime = 0.5f;
	public float walkerSpeedRateMin = 1f;
	public float walkerSpeedRateMax = 2f;
	
	public float bonusTimeAdd = 1f;
	public float obstacleTimeLost = 1f;
	
	public string segsContainerName = "SEGMENTS";
	public Vector3 segsDist = new Vector3(1000, 0, 0);
	public float segsSpeedMin = 100;
	public float segsSpeedMax = 500;
	
	public GameObject bonusMessageProto;
	public GameObject obstacleMessageProto;
	public string onObstacleMessage;
	
	private ObjectAnimationPlayer walker;
	private int currNWay = 0;
	
	private GameObject[] segs;
	private GameObject[] segsProto;
	
	private GameObject[] items;
	private GameObject[] obstacles;
	private GameObject[] bonuses;
	
	private Randomizer rndSegs;
	private Randomizer rndItemAudios;
	private Randomizer rndObstacleAudios;
	
	private Vector3 walkerScaleBase = Vector3.one;
	private Vector3 moveDir = Vector3.right;
	private bool  walkerMoving = false;
	
	private float lastObstacleBumpTime = -1;
	/// <summary>
	/// Origin of the speed ramp once an obstacle or bonus has shifted it. At -1 the ramp still
	/// counts from startTime.
	/// </summary>
	private float startSpeedTime = -1;
	private float lastProgressTime = -1;
	private float lastFailAddTime = -1;
	
	private ProgressBar progressBar;
	public string progressBarName = "PROGRESS";
	private float raceDist = 0;
	
	private GameObject bonusMessage;
	private GameObject obstacleMessage;
	
	public AudioClip onBonusAudio;
	public AudioClip[] onObstacleAudios;
	public AudioClip onItemMissAudio;
	public AudioClip onForwardAudio;
	public AudioClip onBackAudio;
		
	protected override void Init ()
	{
		// Needs at least two lanes, because the first pass reads ways[1]. The axis comes from the
		// last lane with a nonzero component, and within one lane y wins over x. For example,
		// lanes (0,100) and (0,200) give moveDir up and waysDist 100.
		for(int i = 0; i < ways.Length; i++)
		{
			if(i == 0)
				waysDist = ((Vector2)(ways[1] - ways[0])).magnitude;
			else
				waysDist = Mathf.Min(waysDist, ((Vector2)(ways[i] - ways[i-1])).magnitude);
			
			if(ways[i].x != 0) moveDir = Vector3.right;
			if(ways[i].y != 0) moveDir = Vector3.up;
		}
		walker = findWithNameDeep(walkerName).GetComponent<ObjectAnimationPlayer>();
		walkerScaleBase = walker.transform.localScale;
		currNWay = getNearestNWay();
		setWalker(currNWay);
		
		
		segsProto = ObjBase.GetChilds(gameObject, segsContainerName);
		foreach(GameObject o in segsProto)
			o.SetActive(false);
		rndSegs = new Randomizer(segsProto.Length);
		
		rndObstacleAudios = new Randomizer(onObstacleAudios.Length);
		
		refreshSegs();
		initProgress();
		
		Menu.AttachTouchAction(gameObject, "button-up", onUp);
		Menu.AttachTouchAction(gameObject, "button-down", onDown);
	}
	
	private void initProgress()
	{
		progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
		// The bar spans the speed range, so min 100 and max 500 give 400 steps. Update_This feeds
		// it currSpeed - segsSpeedMin.
		progressBar.Init(Mathf.FloorToInt(segsSpeedMax-segsSpeedMin), 0);
	}
	private float getProgress()
	{
		return raceDist;
	}
	private float getAccelTime()
	{
		return currLevel.timeGold*0.8f;
	}
	private float getPrograssMax() 
	{
		float timeAccell = getAccelTime();
		float a = (segsSpeedMax-segsSpeedMin)/timeAccell;
		float progressMax = a*Mathf.Pow(timeAccell, 2) + segsSpeedMin*timeAccell;
		return progressMax;
	}
	
	protected override void StartGame ()
	{
		base.StartGame ();
		walker.Play(0);//start
		lastFailAddTime = Time.time;
		startSegs();
	}
	
	/// <summary>
	/// Slot 0 sits one segsDist step behind the origin, slot 1 at the origin and slot 3 two steps
	/// ahead. With (1000,0,0), slot 3 is at x 2000.
	/// </summary>
	private Vector3 getSegPos(int i)
	{
		return segsDist*(i-1);
	}
	
	private void refreshSegs()
	{
		// The first call fills all four slots: slots 0 and 1 are cloned from the first prototype
		// and slots 2 and 3 are picked by rndSegs. Later calls delete the segment that has
		// scrolled behind slot 0, shift the rest down one index and add a random clone in the last
		// slot.
		if(segs == null)
		{
			segs = new GameObject[4];
			for(int i = 0; i < segs.Length; i++)
			{
				int segIndex = 0;
				if(i > 1) segIndex = rndSegs.GetRandom();
				segs[i] = Instantiate(segsProto[segIndex], transform.position, segsProto[0].transform.rotation) as GameObject;
				segs[i].SetActive(true);
				segs[i].transform.parent = segsProto[0].transform.parent;
				segs[i].transform.localPosition = getSegPos(i);
			}
		} else {
			iTween.Stop(segs[0]);
			ObjBase.Delete(segs[0]);
			for(int i = 0; i < segs.Length-1; i++)
				segs[i] = segs[i+1];
			int indexLast = segs.Length-1;
			segs[indexLast] = Instantiate(segsProto[rndSegs.GetRandom()], transform.position, segsProto[0].transform.rotation) as GameObject;
			segs[indexLast].SetActive(true);
			segs[indexLast].transform.parent = segs[0].transform.parent;
			segs[indexLast].transform.localPosition = getSegPos(segs.Length-1);
		}
		
		// Re-scanned after every rebuild so the lists include objects inside the new segment.
		items = GameObject.FindGameObjectsWithTag(itemsTag);
		obstacles = GameObject.FindGameObjectsWithTag(obstaclesTag);
		bonuses = GameObject.FindGameObjectsWithTag(bonusTag);
	}
	
	private float getCurrSpeed()
	{
		// Ramps linearly from segsSpeedMin to segsSpeedMax over 95% of the gold time. With min
		// 100, max 500 and timeGold 40, tMax is 38, so after 19 s the speed is 300, and from 38 s
		// on it holds at 500.
		float tCount = Time.time - startTime;
		float tMax = currLevel.timeGold * 0.95f;
		if(startSpeedTime > 0)
			tCount = Time.time - startSpeedTime;
		
		float segmentRace = Mathf.Min(1, tCount / tMax); 
		return segsSpeedMin + (segsSpeedMax - segsSpeedMin) * segmentRace;
	}
	
	private float getSegsSpeed()
	{
		return getCurrSpeed();
	}
	
	private void startSegs()
	{
		// Speed is sampled once per segment move, so a bonus or obstacle takes effect on the next
		// move. Speed 250 of max 500 gives rate 0.5, which with rates 1 and 2 sets animation speed
		// to 1.5.
		float sgsSpeed = getSegsSpeed();
		float speedRate = sgsSpeed / segsSpeedMax;
		startSegs(segsDist.magnitude / sgsSpeed);
		walker.SetAnimationSpeed(walkerSpeedRateMin + (walkerSpeedRateMax - walkerSpeedRateMin)*speedRate);
	}
	
	private void startSegs(float time)
	{
		// Every segment moves back one slot in the same time, which keeps the spacing. Only the
		// last segment's tween calls updateSegs, so it runs once per move.
		for(int i = 0; i < segs.Length;i++)
		{
			Vector3 to = getSegPos(i-1);
			if(i == segs.Length-1)
				iTween.MoveTo(segs[i], iTween.Hash("position", to, "time", time, "islocal", true, "easetype", "linear", 
					"oncompletetarget", gameObject, "oncomplete", "updateSegs"));
			else
				iTween.MoveTo(segs[i], iTween.Hash("position", to, "time", time, "islocal", true, "easetype", "linear",
					"oncompletetarget", gameObject));
		}
		
	}
	
	private void updateSegs()
	{
		// Without this check, segments would keep recycling after gameWinDelay clears started.
		if(started && !finished)
		{
			refreshSegs();
			startSegs();
		}
	}
	
	private int getNearestNWay()
	{
		return getNearestNWay(walker.transform.localPosition);
	}
	
	/// <summary>
	/// Compares distance along the movement axis only, and a tie keeps the lower index.
	/// </summary>
	private int getNearestNWay(Vector3 walkerPos)
	{
		float wPosX = walkerPos.x;
		float wPosY = walkerPos.y;
		int nWay = 0;
		if(moveDir.y != 0)
		{
			float min = Mathf.Abs(wPosY - ways[0].y);
			for(int i = 1; i < ways.Length; i++)
			{
				if(Mathf.Abs(wPosY - ways[i].y) < min)
				{
					min = Mathf.Abs(wPosY - ways[i].y);
					nWay = i;
				}
			}
		} else if(moveDir.x != 0)
		{
			float min = Mathf.Abs(wPosX - ways[0].x);
			for(int i = 1; i < ways.Length; i++)
			{
				if(Mathf.Abs(wPosX - ways[i].x) < min)
				{
					min = Mathf.Abs(wPosX - ways[i].x);
					nWay = i;
				}
			}
		}
		return nWay;
	}
	
	private void setWalker()
	{
		setWalker(-1);
	}
	
	private Vector3 getWalkerScale(int nWay)
	{
		// Scale shrinks linearly with lane index. With walkerScaleFar 0.5 and four lanes, lanes 0
		// to 3 get factors 1, 0.875, 0.75 and 0.625.
		if(walkerScaleFar == 1) return walkerScaleBase;
		float rateF = 1-(1-walkerScaleFar)*nWay/ways.Length;
		Vector3 targetScale2 = walkerScaleBase * rateF;
		return targetScale2;
	}
	
	private void setWalker(int nWay)
	{
		// An out-of-range index, such as -1 from the overload without arguments, falls back to the
		// nearest lane. Only the movement-axis coordinate comes from the lane; the other keeps the
		// walker's value.
		if(nWay < 0 || nWay >= ways.Length) 
			nWay = getNearestNWay(walker.transform.position);
		Vector3 targetPos = ways[nWay];
		if(moveDir.x == 0)
			targetPos.x = walker.transform.localPosition.x;
		if(moveDir.y == 0)
			targetPos.y = walker.transform.localPosition.y;
		walker.transform.localPosition = targetPos;
		
		walker.transform.localScale = getWalkerScale(nWay);
	}
	
	private void moveWalker(int nWay)
	{
		if(nWay >= 0 && nWay < ways.Length)
		{
			// walkerMoving makes onUp and onDown ignore input until moveWalkerComplete runs at the
			// end of the position tween. The scale tween runs alongside it over the same time.
			walkerMoving = true;
			Vector3 targetPos = ways[nWay];
			if(moveDir.x == 0)
				targetPos.x = walker.transform.localPosition.x;
			if(moveDir.y == 0)
				targetPos.y = walker.transform.localPosition.y;
			iTween.MoveTo(walker.gameObject, iTween.Hash("position", targetPos, "time", walkerMoveTime, "islocal", true, "easetype", "linear",
				"oncompletetarget", gameObject, "oncomplete", "moveWalkerComplete"));
			
			iTween.ScaleTo(walker.gameObject, iTween.Hash("scale", getWalkerScale(nWay), "time", walkerMoveTime, "easetype", "linear"));
		}
	}
	
	private void moveWalkerComplete()
	{
		walkerMoving = false;
	}
	
	private void onUp()
	{
		// currNWay is clamped to the last lane, and the move and sound happen only if the index
		// changed.
		if(!walkerMoving) {
			int lastWay = currNWay;
			currNWay = Mathf.Min(currNWay+1, ways.Length-1);
			if(lastWay != currNWay)
			{
				moveWalker(currNWay);
				playAudio(onForwardAudio);
			}
		}
	}
	
	private void onDown()
	{
		if(!walkerMoving) {
			int lastWay = currNWay;
			currNWay = Mathf.Max(0, currNWay-1);
			if(lastWay != currNWay)
			{
				moveWalker(currNWay);
				playAudio(onBackAudio);
			}
		}
	}
	
	private void gameOver()
	{
		walker.Stop();
		foreach(GameObject o in segs) iTween.Stop(o);
		int stars = currStars();
		Debug.Log(stars);
		if(stars > 0)
		{
			GameWin();
		} else {
			GameFail();
		}
	}
	
	private void outMessage(GameObject proto, Vector3 posFrom)
	{
		Vector3 dist = Vector3.up * 500;
		GameObject message = null;
		// Each message kind has one instance, created on first use, and any proto other than
		// obstacleMessageProto uses the bonus slot. Each call resets it to full alpha at posFrom,
		// then floats it up 500 units while it fades out over one second.
		if(proto == obstacleMessageProto)
		{
			if(obstacleMessage == null)
				obstacleMessage = (GameObject) GameObject.Instantiate(obstacleMessageProto);
			message = obstacleMessage;
		}
		else
		{
			if(bonusMessage == null)
				bonusMessage = (GameObject) GameObject.Instantiate(bonusMessageProto);
			message = bonusMessage;
		}
		
		message.transform.parent = transform;
		message.transform.position = posFrom;
		ObjBase.SetAlpha(message, 1f);
		iTween.FadeTo(message, iTween.Hash("alpha", 0, "time", 1f, "easetype", "linear"));
		iTween.MoveTo(message, iTween.Hash("position", message.transform.position + dist, "time", 1f, "easetype", "linear"));
	}
	
	private void onObstacleCollide(GameObject obj)
	{
		if(!finished)
		{
			// A hit counts only while animation 0 plays, so nothing counts during animation 1. The
			// speed penalty applies to every counted hit, but the message and sound appear at most
			// once per second.
			if(walker.GetPlayingIndex() == 0)
			{
				iTween.FadeTo(obj, iTween.Hash("alpha", 0, "time", 0.5f, "easetype", "linear"));
				if(Time.time - lastObstacleBumpTime > 1)
				{
					outMessage(obstacleMessageProto, obj.transform.position);
					
					addFailCount(onObstacleAudios[rndObstacleAudios.GetRandom()]);
					lastObstacleBumpTime = Time.time;
				}
				
				// Moving the origin later lowers the speed by obstacleTimeLost seconds of ramp.
				// For example, 1 s on a 38 s ramp from 100 to 500 costs about 10.5.
				if(startSpeedTime < 0)
					startSpeedTime = startTime;
				startSpeedTime += obstacleTimeLost;
				
				SendMessage(onObstacleMessage);
				walker.Play(1);
			}
		}
	}
	
	private void onBonusCollode(GameObject obj)
	{
		iTween.FadeTo(obj, iTween.Hash("alpha", 0, "time", 0.5f, "easetype", "linear"));
		if(startSpeedTime < 0)
			startSpeedTime = startTime;
		// Moving the origin earlier raises the speed as if bonusTimeAdd more seconds had passed.
		startSpeedTime -= bonusTimeAdd;
		
		playAudio(onBonusAudio);
		outMessage(bonusMessageProto, obj.transform.position);
	}
	
	private bool collideObjs(GameObject[] items, System.Action<GameObject> onCollide)
	{
		Vector3 walkerPos = walker.transform.position;
		if(items != null)
		{
			for(int i = 0; i < items.Length; i++)
			{
				if(items[i] != null)
				{
					Vector3 itemPos = items[i].transform.position;
					// An object counts when its vertical offset is under half the lane gap and its
					// 2D distance is under itemRadius. Each call handles at most one object and
					// nulls it so it cannot fire again.
					if(Mathf.Abs(itemPos.y - walkerPos.y) < waysDist/2.0f)
						if(((Vector2)(itemPos - walkerPos)).magnitude < itemRadius)
					{
						onCollide(items[i]);
						items[i] = null;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	private bool missObjs(GameObject[] items, System.Action<GameObject> onMiss)
	{
		Vector3 walkerPos = walker.transform.position;
		// An object counts as passed when it lies on the side the segments scroll toward and is
		// more than twice itemRadius away along x. Each call handles at most one object and nulls
		// it.
		Vector3 segVector = -segsDist.normalized;
		if(items != null)
		{
			for(int i = 0; i < items.Length; i++)
			{
				if(items[i] != null)
				{
					Vector3 itemPos = items[i].transform.position;
					Vector3 posDist = itemPos - walkerPos;
					Vector3 posDistX = new Vector3(posDist.x, 0, 0).normalized;
					if(posDistX.x == segVector.x && Mathf.Abs(posDist.x) > itemRadius*2)
					{
						onMiss(items[i]);
						items[i] = null;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	private void addFailCount(AudioClip onFailAudio)
	{
		addFailCount(onFailAudio, 1);
	}
	private void addFailCount(AudioClip onFailAudio, int dcount)
	{
		playAudio(onFailAudio);
		lastFailAddTime = Time.time;
	}
	
	/// <summary>
	/// Right and up both go to the next lane index; left and down go to the previous one.
	/// </summary>
	protected override  void onKeyboardRight()
	{
		onUp();
	}
	
	protected override void onKeyboardLeft()
	{
		onDown();
	}
	
	protected override void onKeyboardUp()
	{
		onUp();
	}
	
	protected override void onKeyboardDown()
	{
		onDown();
	}
	
	private IEnumerator GameWin(float delay)
	{
		yield return new WaitForSeconds(delay);
		gameOver();
	}
	/// <summary>
	/// Clearing started stops collisions and repeat calls from Update_This. The wait lasts until
	/// the current AudioSource clip ends, and is never shorter than 0.5 s.
	/// </summary>
	private void gameWinDelay()
	{
		started = false;
		float delay = 0.5f;
		AudioSource src = GetComponent<AudioSource>();
		if(src != null && src.clip != null && src.isPlaying)
			delay = Mathf.Max(0.5f, src.clip.length - src.time);
		StartCoroutine(
			GameWin(delay)		
		);
	}
	
	protected override void Update_This ()
	{
		if(started)
		{
			if(!finished)
			{
				collideObjs(obstacles, onObstacleCollide);
				collideObjs(bonuses, onBonusCollode);
			}
			// Once any other animation finishes, the walker returns to animation 0.
			if(walker.GetPlayingIndex() != 0)
			{
				if(!walker.IsPlaying())
				{
					walker.Play(0);//start
				}
			}
			
			float currSpeed = getCurrSpeed();
			progressBar.SetCount(currSpeed - segsSpeedMin);
			if(currSpeed >= segsSpeedMax) 
			{
				gameWinDelay();
			}
		}
	}
}
