/*
 * Runs a tree-cutting game. Copies of a hidden trunk segment scroll by one segment step at a time,
 * and segment 0's tween ends each step by calling restartTreeSegs, which drops that segment,
 * shifts the others, appends a new one and restarts the motion. Tapped branches are queued. Each
 * frame Update_This sends the walker toward the nearest queued branch, times the cutter clip and
 * cuts the branch when the walker arrives. Stars compare the number of cut branches with the
 * branch total over treeSegCountMax segments.
 */
using UnityEngine;
using System.Collections;

public class GameCutBranches : Game {

	public string treeSegName;
	public Vector3 treeSegDist = Vector3.zero;
	public int treeSegCount = 3;
    public int treeSegCountMax = 50;
	public Vector2 speedMin = new Vector2(100f, 0);
	public Vector2 speedMax = new Vector2(200f, 0);

	public AudioClip onWalkAudio;
	public AudioClip[] onCutAudios;

	private GameObject treeSegProto;
	private GameObject[] treeSegs;
	private int branchCountMax;
	private int segCount;

	public GameObject targetProto;

	public string bodyWalkerName = "walker";
	public string bodyCutterName = "cutter";

	public float walkerSpeedRate = 1f;

	public string branchPieceName = "piece";
	public int branchPieceNFrom = 1;
	public int branchPieceNTo = 3;
	public int branchPieceCount = 5;
	public float branchPieceSpeed = 500f;

	private ArrayList branchTotalList;
	private ArrayList branchToCutList;
	private GameObject branchToCut;

	private int branchCountGold;
	private int branchCount;

	private Animation walker;
	private Animation cutter;

	private Randomizer rndCutAudio;

	public string progressLenName = "PROGRESS-LEN";
	private ProgressBar progressLen;

    // Use this for initialization
    protected override void Init () {
		rndCutAudio = new Randomizer(onCutAudios.Length);

		branchTotalList = new ArrayList();
		branchToCutList = new ArrayList();
		walker = findWithNameDeep(bodyWalkerName).GetComponent<Animation>();
		cutter = findWithNameDeep(bodyCutterName).GetComponent<Animation>();
		treeSegProto = findWithNameDeep(treeSegName);
        treeSegProto.SetActive(false);
		// Each segment can show at most as many branches as the prototype has children.
		branchCountMax = treeSegProto.transform.childCount;
		treeSegs = new GameObject[treeSegCount];
		segCount = treeSegCount;
		for(int i=0; i<treeSegs.Length; i++)
		{
			// getBranchesCount returns 0 for index 0, so the first segment shows no branches.
			int countBranches = getBranchesCount(i);
			var treeSeg = createTreeSeg(treeSegDist * i, countBranches);
			treeSeg.transform.parent = treeSegProto.transform.parent;
			treeSegs[i] = treeSeg;
		}

		branchCountGold = getGoldCount();
		interFace.InitStars(getCooperCount(), getSilverCount(), branchCountGold);
		interFace.SetProgressCircle(branchCountGold, 0);
		interFace.SetStars(0);
	
		// The length bar holds 10 units per segment step, and startTreeSegs removes 10 units on
		// each step.
		int totalLenInt = 10 * treeSegCountMax;
		progressLen = findWithNameDeep(progressLenName).GetComponent<ProgressBar>();
		progressLen.Init(totalLenInt, totalLenInt);

		Debug.Log("cooper=" + getCooperCount() + " silver=" + getSilverCount() + " gold=" + branchCountGold);
    }

	private int getGoldCount()
	{
		int total = 0;
		for(int segCount=0; segCount<treeSegCountMax; segCount++)
		{
			total += getBranchesCount(segCount);
		}
		return total;
	}

	private int getSilverCount()
	{
		// Silver and copper are 90 and 75 percent of gold, rounded up: a gold count of 101 gives
		// 91 and 76.
		return Mathf.CeilToInt(branchCountGold * 0.9f);
	}

	private int getCooperCount()
	{
		return Mathf.CeilToInt(branchCountGold * 0.75f);
	}

	protected override int currStars()
	{
		int cutted = branchCount;
		if (cutted >= branchCountGold)
			return 3;
		if (cutted >= getSilverCount())
			return 2;
		if (cutted >= getCooperCount())
			return 1;
		return 0;
	}

	protected override void StartGame() {
		base.StartGame();

		walker.Play();
		startTreeSegs();
	}

	/// <summary>
	/// The branch count grows with segCount over treeSegCountMax, is at least 1 inside the range
	/// and is 0 outside it. With 6 children and a maximum of 50, segment 25 gives 6 * 0.5 = 3
	/// branches.
	/// </summary>
	private int getBranchesCount(int segCount)
	{
		if (segCount < 1 || segCount > treeSegCountMax)
			return 0;
		float countRounded = Mathf.Max(1, branchCountMax * Mathf.Min(1f, (float)segCount / (float)treeSegCountMax));
		var countInt = Mathf.RoundToInt(countRounded);
		return countInt;
	}

	private GameObject createTreeSeg(Vector3 posLocal, int countBranches)
	{
		var obj = GameObject.Instantiate(treeSegProto, treeSegProto.transform.position, treeSegProto.transform.rotation) as GameObject;
		obj.transform.parent = treeSegProto.transform.parent;
		obj.transform.localPosition += posLocal;
		obj.transform.localScale = treeSegProto.transform.localScale;
        obj.SetActive(true);
		var branches = new GameObject[obj.transform.childCount];
		for(int i=0; i<branches.Length; i++)
			branches[i] = obj.transform.GetChild(i).gameObject;

		// Random branches are deactivated until the required count is left, but every branch,
		// hidden or not, still gets a tap handler and joins branchTotalList.
		int countHide = branches.Length - countBranches;
		if (countHide > 0)
		{
			var rndBranch = new Randomizer(branches.Length);
			for(int i=0; i<countHide; i++)
				branches[rndBranch.GetRandom()].SetActive(false);
		}

		foreach(var branch in branches)
		{
			var tapper = branch.GetComponent<TouchObject>();
			if (tapper == null)
				tapper = branch.AddComponent<TouchObject>();
			// onTapBranch looks the tapped id up in branchTotalList, which is filled just below.
			tapper.onTapActionExternId = onTapBranch;
			branchTotalList.Add(branch);
		}

		return obj;
	}

	private GameObject addTargetCross(GameObject objParent)
	{
		var obj = GameObject.Instantiate(targetProto, objParent.transform.position + Vector3.back * 0.5f, objParent.transform.rotation) as GameObject;
		obj.transform.parent = objParent.transform;
		return obj;
	}

	private void onTapBranch(int id)
	{
		GameObject branch = findObjectById(branchTotalList, id);
		if (branch != null)
		{
			branchToCutList.Add(branch);
			addTargetCross(branch);
		}
	}

	private int treeSegCountFinish()
	{
		// The game ends after treeSegCountMax + treeSegCount scroll steps.
		return treeSegCountMax + treeSegCount;
	}

	private void restartTreeSegs()
	{
		if (!finished)
		{
			// Only the front segment is deleted; the remaining segments shift forward one slot.
			Delete(treeSegs[0]);
			segCount ++;
			for(int i=0; i<treeSegs.Length; i++)
			{
				int countBranches = getBranchesCount(segCount);
				if (i < treeSegs.Length - 1)
				{
					treeSegs[i] = treeSegs[i + 1];
				}
				else if (segCount < treeSegCountMax + treeSegCount / 2)
				{
					treeSegs[i] = createTreeSeg(treeSegDist * (treeSegCount - 1), countBranches);
				}
				else
				{
					treeSegs[i] = null;
				}
			}

			// At the end, any star wins and no star fails, so falling short of the copper count
			// loses.
			if (segCount >= treeSegCountFinish())
			{
				int countMissed = Mathf.Max(0, branchCountGold - branchCount);
				int stars = currStars();
				Debug.Log("branchCount=" + branchCount + " gold=" + branchCountGold);
				if (stars > 0)
					GameWin(stars, "missed", countMissed);
				else
					GameFail();
				walker.Stop();
			}
			else
				startTreeSegs();
		}
	}

	private Vector2 getSpeed(int segCount)
	{
		// Speed rises linearly with the steps taken since the start. With treeSegCount 3 and a
		// maximum of 50, segCount 28 gives (28 - 3) / 50 = 0.5, halfway between speedMin and
		// speedMax.
		return speedMin + (speedMax - speedMin) * Mathf.Min(1f, (float)(segCount - treeSegCount) / (float)treeSegCountMax);
	}

	private Vector2 getSpeed()
	{
		return getSpeed(segCount);
	}

	private void startTreeSegs()
	{
		var speed = getSpeed();
		// Each step moves every segment back by one treeSegDist at the current speed. Only segment
		// 0's tween calls restartTreeSegs, so each step gives a single callback.
		float time = treeSegDist.magnitude / speed.magnitude;
		for(int i=0; i<treeSegs.Length; i++)
		{
			if (treeSegs[i] != null)
			{
				Vector3 pos = treeSegs[i].transform.localPosition - treeSegDist;
				if (i > 0)
					iTween.MoveTo(treeSegs[i], iTween.Hash("position", pos, "time", time, "easetype", "linear", "islocal", true));
				else
					iTween.MoveTo(treeSegs[i], iTween.Hash("position", pos, "time", time, "easetype", "linear", "islocal", true, "oncompletetarget", gameObject, "oncomplete", "restartTreeSegs"));
			}
		}

		// walker animation
		float walkerAnimSpeed = speed.magnitude / speedMin.magnitude;
		// The walker animation scales with the speed relative to speedMin: at twice speedMin, it
		// plays twice as fast times walkerSpeedRate.
		SetAnimationSpeed(walker, walkerAnimSpeed * walkerSpeedRate);

		// progress
		progressLen.AddCount(-10, time);
	}

	private void cutBranch()
	{
		// Runs as the walker tween's oncomplete: it bursts branchToCut into pieces, clears the
		// target and raises the score shown by the stars and the progress circle.
		var explosion = branchToCut.AddComponent<ObjectExplosionSprite>();
		explosion.pieceName = branchPieceName;
		explosion.pieceNFrom = branchPieceNFrom;
		explosion.pieceNTo = branchPieceNTo;
		explosion.pieceNumber = branchPieceCount;
		explosion.pieceLifeTime = 1f;
		explosion.pieceSpeed = branchPieceSpeed;
		explosion.Explode();
		branchToCut = null;
		branchCount ++;
		interFace.SetStars(currStars());
		interFace.SetProgressCircle(branchCount);
	}

	private void deleteBranch(GameObject branch)
	{
		if (branch != null)
		{
			Delete(branch);
		}
	}

	private Vector3 getBranchLocalPosition(GameObject obj)
	{
		return obj.transform.parent.localPosition + obj.transform.localPosition;
	}

	private int getNearestBranchIndex(Vector3 pos)
	{
		// Returns the queued branch nearest in x and y, or -1 when the queue is empty. Because the
		// comparison is <=, a tie goes to the later entry.
		int indexMin = -1;
		float valueMin = float.MaxValue;
		for(int i=0; i<branchToCutList.Count; i++)
		{
			GameObject obj = (GameObject)branchToCutList[i];
			float value = ((Vector2)pos - (Vector2)obj.transform.position).magnitude;
			if (value <= valueMin)
			{
				indexMin = i;
				valueMin = value;
			}
		}
		return indexMin;
	}

	private void removeBackBranches()
	{
		// The queue is rebuilt with only the non-null branches whose combined segment and branch x
		// is at or below the walker's x.
		ArrayList list = new ArrayList();
		for(int i=0; i<branchToCutList.Count; i++)
		{
			GameObject obj = (GameObject)branchToCutList[i];
			if (obj != null)
			{
				if (getBranchLocalPosition(obj).x <= walker.transform.localPosition.x)
				{
					list.Add(obj);
				}
				else
				{
					// hide target cross
					if (obj.transform.childCount > 0)
						Delete(obj.transform.GetChild(0).gameObject);
				}
			}
		}
		branchToCutList = list;
	}

	/// <summary>
	/// When a nearer branch appears while one is already targeted, the old target goes back into
	/// the queue dimmed to half alpha and its tweens are stopped. The cutter is then timed for the
	/// new branch. If the old target is nearer, nothing changes.
	/// </summary>
	private void updateBranchToCut()
	{
		int indexNear = getNearestBranchIndex(walker.transform.position);
		if (indexNear >= 0)
		{
			GameObject branchNew = (GameObject)branchToCutList[indexNear];
			if (branchNew != branchToCut) 
			{
				// previous branch
				if (branchToCut != null) 
				{
					float newDist = ((Vector2)branchNew.transform.position - (Vector2)walker.transform.position).magnitude;
					float prevDist = ((Vector2)branchToCut.transform.position - (Vector2)walker.transform.position).magnitude;
					if (prevDist > newDist)
					{
						Debug.Log(newDist + " vs " + prevDist);
						Debug.Log(branchNew.transform.localPosition + " vs " + branchToCut.transform.localPosition);
						iTween.Stop(branchToCut);
						branchToCutList.Add(branchToCut);
						startCutAnimation(branchNew);
						SetAlpha(branchToCut, 0.5f);
					}
					else
					{
						branchNew = null;
					}
				}
				if (branchNew != null)
				{
					// new branch
					branchToCut = branchNew;
					walkerGoToBranch(branchToCut);
					branchToCutList.RemoveAt(indexNear);
					SetAlpha(branchToCut, 1f);
				}
			}
		}
	}

	private void walkerGoToBranch(GameObject branch)
	{
		// The walker's target keeps its own x and z and takes the branch's y, so it moves only
		// vertically.
		Vector3 posLocal = walker.transform.localPosition;
		Vector3 branchPosLocal = getBranchLocalPosition(branch);
		posLocal.y = branchPosLocal.y;

		// The difference vector has no y part, so the time is the branch's x and z gap divided by
		// scroll speed. The walker therefore arrives as the scrolling branch reaches it, and
		// cutBranch is then called by name.
		float time = (branchPosLocal - posLocal).magnitude / getSpeed().magnitude;
		iTween.MoveTo(walker.gameObject, iTween.Hash("position", posLocal, "time", time, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "cutBranch"));

		playAudio(onWalkAudio);
	}

	private GameObject branchJustCut;

	/// <summary>
	/// The clip is started only when the branch will arrive within one clip length, and it is sped
	/// up to end on arrival. For a 1 second clip and 0.5 seconds to go, the speed is 2.
	/// branchJustCut keeps updateCutAnimation from restarting the clip for the same branch.
	/// </summary>
	private void startCutAnimation(GameObject branchToCut)
	{
		float dx = Mathf.Abs(walker.transform.localPosition.x - getBranchLocalPosition(branchToCut).x);
		float timeMax = dx / getSpeed().magnitude;
		if (timeMax > 0 && timeMax <= cutter.clip.length)
		{
			float cutAnimSpeed = cutter.clip.length / timeMax;
			SetAnimationSpeed(cutter, cutAnimSpeed);
			
			cutter.Play();

			playAudio(onCutAudios[rndCutAudio.GetRandom()]);

			branchJustCut = branchToCut;
		}
	}

	private void updateCutAnimation()
	{
		// Each frame, the start is retried for a target that has not yet been animated, until the
		// cutter is idle and the branch is close enough.
		if (!cutter.isPlaying && branchToCut != branchJustCut)
		{
			startCutAnimation(branchToCut);
		}
	}

    // Update is called once per frame
    protected override void Update_This () {
		if (branchToCutList.Count > 0)
		{
			removeBackBranches();
			updateBranchToCut();
		}
		if (branchToCut != null)
		{
			updateCutAnimation();
		}
    }

	
}
