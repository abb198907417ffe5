/*
 * Runs a tap-to-hop walk down a vertical road. Init stacks road segments that forward taps to
 * OnTap, and places pairs of shadows down the road: one within reach and one out of reach. A tap
 * sends the walker to the shadow nearest the last touch point and scrolls the road container over
 * the same time. During the hop health drains, and each time it runs out a fail is counted and the
 * drain restarts. OnMoveComplete refills health, accepts taps again, and wins once the walker has
 * covered roadLength; reaching maxFailCount fails the level.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSandWalk : Game
{
	public ProgressBar progress;
	public ProgressBar progressFail;
	
	public int maxFailCount = 3;
	public float roadLength = 10000;
	public int healthMax = 100;
	public float healthDecSpeed = 30.0f;
	public float walkerSpeed = 300;
	public float segHeight = 700;
	
	public Animator walker;
	public ProgressBar walkerProgress;
	public List<AudioClip> walkerWalkAudio;
	public List<AudioClip> walkerStopAudio;
	public AudioClip walkerFailAudio;
	
	public Transform roadContainer;
	public List<GameObject> shadowProtos;
	public GameObject segProto;
	public GameObject segFirstProto;
	public GameObject segLastProto;
	
	public Animator glowRange;
	public float glowRangeDiameter = 512;
	
	private List<GameObject> shadows;
	private Randomizer rndShadows;
	
	/// <summary>
	/// Zero fails give 3 stars, one gives 2, and two or more give 1.
	/// </summary>
	protected override int currStars ()
	{
		if(failCount == 0) return 3;
		if(failCount == 1) return 2;
		if(failCount > 0) return 1;
		return 0;
	}
	
	private float health = 100;
	
	private int failCount = 0;
	private Vector2 touchPoint = TouchObject.NULL_VECTOR2;
	private Vector3 walkerBasePos;
	
	private float startRunTime = -1;
		
	protected override void Init ()
	{
		progress.Init(Mathf.RoundToInt(roadLength), 0);
		health = healthMax;
		walkerProgress.Init(healthMax, healthMax);
		
		walkerBasePos = walker.transform.localPosition;
		
		SetGlowRange(walker.transform.position, true);
		
		failCount = 0;
		progressFail.Init(maxFailCount, maxFailCount);
		
		interFace.InitStars(maxFailCount, 2f, 1f);
		interFace.SetProgressCircle(maxFailCount, maxFailCount);
		
		rndShadows = new Randomizer(shadowProtos.Count);
		
		InitSegs();
		InitShadows();
	}
	
	private void InitSegs()
	{
		Vector3 leftUp = Vector3.zero;
		leftUp.z = segProto.transform.position.z;
		
		segProto.SetActive(false);
		segFirstProto.SetActive(false);
		segLastProto.SetActive(false);
		
		// Two extra segments cap the ends. For example, 10000 / 700 rounds up to 15, plus 2 makes
		// 17: the first and last are the end prototypes themselves and the middle 15 are clones.
		int cCount = Mathf.CeilToInt(roadLength/segHeight) + 2;
		for(int i = 0; i < cCount; i++)
		{
			GameObject proto = null;
			if(i == 0) proto = segFirstProto;
			else if(i == cCount-1) proto = segLastProto;
			else proto = (GameObject)Instantiate(segProto);
			
			proto.transform.SetParent(roadContainer);
			proto.transform.localPosition = leftUp + Vector3.down*segHeight*i;
			proto.SetActive(true);
			
			TouchObject to = proto.GetComponent<TouchObject>();
			if(to == null)
				to = proto.AddComponent<TouchObject>();
			
			to.onTapActionExtern = OnTap;
			
		}
	}
	
	private GameObject CreateShadow(Vector3 pos, string namePrefix)
	{
		GameObject proto = shadowProtos[rndShadows.GetRandom()];
		GameObject shadow = (GameObject)Instantiate(proto);
		shadow.transform.SetParent(roadContainer);
		shadow.transform.localPosition = pos;
		shadow.SetActive(true);
		shadow.name = namePrefix + proto.name;
		return shadow;
	}
	
	private void InitShadows()
	{
		foreach(GameObject proto in shadowProtos)
			proto.SetActive(false);
		
		Vector3 from = walker.transform.localPosition;
		// This is the distance covered before health runs out: 100 * 300 / 30 gives 1000 units.
		float maxDist = healthMax*walkerSpeed/healthDecSpeed;
		
		float horzMax = 0.75f*Screen.width/2;
		
		Debug.Log("maxDist="+maxDist);
		
		shadows = new List<GameObject>();
		int pathIndex = 0;
		while(Mathf.Abs(from.y) < roadLength)
		{
			bool skipPath = ACCOUNT.GetFailsInRow(Game.currLevel.id) > 2;
			// The correct shadow is 75–90% of maxDist away, or 60–80% once this level has more
			// than two fails in a row, so it stays within reach. Its horizontal step points to
			// negative x when from is right of 0, and to positive x otherwise.
			float currDist = skipPath ? Random.Range(maxDist*0.6f, maxDist*0.8f) : Random.Range(maxDist*0.75f, maxDist*0.9f);
			float currDeltaVert = Random.Range(0.5f, 1f)*currDist;
			float currDeltaHorz = Mathf.Sqrt(Mathf.Pow(currDist,2) - Mathf.Pow(currDeltaVert,2));
			if(from.x > 0) currDeltaHorz = -currDeltaHorz;
			Vector3 toCorrect = new Vector3(from.x + currDeltaHorz, from.y - currDeltaVert, from.z);
			
			GameObject shadow = CreateShadow(toCorrect, "correct-");
			shadows.Add(shadow);
			
			Vector3 toWrong = shadow.transform.localPosition;
			currDeltaVert = from.y - toWrong.y;
			// Both points are in roadContainer's local coordinates, so the spacing holds
			// wherever roadContainer sits.
			currDeltaHorz = Mathf.Sqrt(Mathf.Pow(maxDist*1.5f,2) - Mathf.Pow(currDeltaVert,2));
			// Places the wrong shadow on the opposite side from the correct one, 1.5 times maxDist
			// from the start. It is then clamped to 75% of half the screen width, which can pull
			// it closer.
			toWrong.x = from.x - currDeltaHorz*Mathf.Sign(toWrong.x - from.x);
			
			toWrong.x = Mathf.Min(horzMax, Mathf.Abs(toWrong.x))*Mathf.Sign(toWrong.x);
			
			GameObject shadowWrong = CreateShadow(toWrong, "wrong-");
			shadows.Add(shadowWrong);
			
			currDeltaVert = shadow.transform.localPosition.y - from.y;
			from = shadow.transform.localPosition;
			Debug.Log("pos="+from+" dy="+currDeltaVert);
			pathIndex++;
		}
		
	}
	
	protected override void StartGame ()
	{
		base.StartGame ();	
	}
	
	private int GetNearestIndex(Vector2 pos)
	{
		int index = -1;
		float minDistance = float.MaxValue;
		for(int i = 0; i < shadows.Count; i++)
		{
			Vector2 spos = shadows[i].transform.position;
			float dist = (spos - pos).magnitude;
			if(dist < minDistance)
			{
				minDistance = dist;
				index = i;
			}
		}
		return index;
	}
	
	private void OnTap()
	{
		// startRunTime >= 0 marks a hop in progress, and taps during a hop are ignored.
		if(startRunTime >= 0) return;
		
		startRunTime = Time.time;
		
		Vector2 v = touchPoint;
		int index = GetNearestIndex(v);
		Vector3 to = shadows[index].transform.localPosition;
		Vector2 dist = (Vector2)to - (Vector2)walker.transform.localPosition;
		float distLen = dist.magnitude;
		float time = distLen/walkerSpeed;
		iTween.MoveTo(walker.gameObject, iTween.Hash("position",to, "time", time
			, "easetype", "linear"
			, "islocal", true));
		
		walker.SetTrigger("run");
		
		SetGlowRange(walker.transform.position, false);
		
		// dist.y is negative for a downward hop, so the road container moves up by the same amount
		// in the same time. Its tween's completion calls OnMoveComplete.
		Vector3 roadDist = roadContainer.transform.position + Vector3.down*dist.y;
		iTween.MoveTo(roadContainer.gameObject, iTween.Hash("position", roadDist, "time", time
			, "easetype", "linear"
			, "oncompletetarget", gameObject
			, "oncomplete", "OnMoveComplete"));
		
		playAudio(walkerWalkAudio[Random.Range(0, walkerWalkAudio.Count)]);
		
		Debug.Log("MoveTo: " + to + " index=" + index);
	}
	
	private void SetGlowRange(Vector3 pos, bool enabled)
	{
		if(glowRange != null)
		{
			// The diameter is twice maxDist: 2 * 300 * 100 / 30 = 2000. Scaled against the
			// sprite's 512-unit size, that is about 3.9.
			float distMax = (healthMax/healthDecSpeed);
			float diameter = walkerSpeed*distMax*2;
			
			string stateTrigger = enabled ? "idle" : "hide";
			glowRange.SetTrigger(stateTrigger);
			glowRange.transform.localScale = Vector3.one*diameter/glowRangeDiameter;
			glowRange.transform.position = pos;
		}
	}
	private void OnMoveComplete()
	{
		health = healthMax;
		walkerProgress.SetCount(health);
		walker.SetTrigger("idle-shadow");
		
		SetGlowRange(walker.transform.position, true);
		
		// The stop sound plays only for hops longer than half a second.
		if(Time.time - startRunTime > 0.5f)
		{
			playAudio(walkerStopAudio[Random.Range(0, walkerStopAudio.Count)]);
		}
		
		if(!finished && WayLen >= roadLength) { finished = true; GameWin(currStars(), "mistakes", failCount); }
		
		startRunTime = -1;
		
		progress.SetCount(WayLen);
		
		Debug.Log("OnMoveComplete");
	}
	
	/// <summary>
	/// Vertical distance the walker has moved from where Init found it.
	/// </summary>
	private float WayLen { get { return Mathf.Abs(walkerBasePos.y - walker.transform.localPosition.y); } }
	
	protected override void Update_This ()
	{
		if(finished || !started) return;
		
		// The latest touch is stored every frame, so OnTap, fired by a segment's TouchObject, uses
		// the newest point.
		if(TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2)
		{
			touchPoint = TouchObject.getTouchPoint();
		}
		
		if(startRunTime >= 0)
		{
			// Health falls linearly from the hop's start. At zero the timer restarts and the
			// walker keeps moving, so one long hop can count several fails.
			float lost = (Time.time - startRunTime)*healthDecSpeed;
			health = Mathf.Max(0f, healthMax - lost);
			walkerProgress.SetCount(health);
			progress.SetCount(WayLen);
			
			if(health <= 0)
			{
				health = healthMax;
				startRunTime = Time.time;
				failCount++;
				progressFail.SetCount(maxFailCount - failCount);
				interFace.SetProgressCircle(maxFailCount - failCount);
				
				playAudio(walkerFailAudio);
				
				// Reaching the limit stops both tweens mid-hop and fails the level.
				if(failCount >= maxFailCount)
				{
					finished = true;
					
					iTween.Stop(walker.gameObject);
					iTween.Stop(roadContainer.gameObject);
					walker.SetTrigger("idle-sand");
					GameFail();
				}
				
				Debug.Log("failCount="+failCount);
			}
		}
	}
}
