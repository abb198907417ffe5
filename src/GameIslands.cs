/*
 * Runs a boat game: items travel toward the boat row by row in perspective, and the boat shifts
 * one column left or right on each move. GetPosition maps a column i and row j into range, with
 * far rows narrower and higher, and GetScale grows items with j. Each OnDir sets the boat column,
 * and MoveItems spends one water, tweens everything one row down, and locks input through isBusy.
 * MoveItemsComplete then applies hits next to the boat, removes rows at the edge and spawns a new
 * top row. It ends the game on zero water or after totalSteps moves; otherwise it redraws the
 * guide traces and unlocks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameIslands : Game {

	/// <summary>
	/// Columns include in-between slots: stepX 3 gives 5 columns (0 to 4); islands use even columns
	/// on even steps and odd columns on odd steps.
	/// </summary>
	private int StepX{
		get{ return stepX*2 - 1;}
	}

	private int StepY{
		get{ return stepY;}
	}

	public GameObject traceDot;
	public List<GameObject> itemsProtos;
	public List<GameObject> obstaclesProtos;        

    public int stepX = 3;
    public int stepY = 4;

	public int boatStepX = 2;
	public int boatStepY = 2;

    public Rect range = new Rect(-500, -400, 1000, 660);
	public float moveTime = 2f;

	public GameObject boat;
	public bool boatFlipped = false;

	public Animation waveMove;

	public int totalSteps = 50;

	public int progressWaterMax = 10;
    int step = 0;

    /// <summary>
    /// Returns the highest star count whose threshold water exceeds. With progressWaterMax 10 the
    /// thresholds are 8, 5 and 0, so water 9 gives 3 stars, 6 gives 2, 1 gives 1 and 0 gives 0.
    /// </summary>
    protected override int currStars()
    {
        for (int i = 3; i > 0; i--)
            if (progressWaterValue > CalcWaterValue(i)) return i;

            return 0;
    }

    int CalcWaterValue(int stars)
	{
		switch (stars) {
		case 3: 
			// RoundToInt(7.5) is 8 for a max of 10.
			return Mathf.RoundToInt((progressWaterMax * 3f / 4f));
		case 2: 
			return Mathf.RoundToInt((progressWaterMax * 1.0f / 2.0f));
		case 1:
			return 0;
		default:
			return 0;
		}
	}

	int progressWaterValue;

	Dictionary<GameObject, Index> items = new Dictionary<GameObject, Index>();
	Vector3 boatScale;

	public ProgressBar progress;

	public AudioClip[] actionAudios;
	public AudioClip bonusAudio;
	public AudioClip obstacleAudio;

	Animator boatAnimator;

	protected override void Init ()
	{
		foreach (GameObject proto in itemsProtos) {
			proto.SetActive(false);
		}

		foreach (GameObject proto in obstaclesProtos) {
			proto.SetActive(false);
		}

		// Randomizers pick prototype indices for islands and obstacles; the prototypes are hidden
		// and only cloned.
		rndIsland = new Randomizer (itemsProtos.Count);
		rndObstacle = new Randomizer (obstaclesProtos.Count);

		Vector3 p = GetPosition (boatStepX, boatStepY);
		p.z = boat.transform.position.z;
		boat.transform.localPosition = p;
		boatScale = boat.transform.localScale;

		boatAnimator = boat.GetComponent<Animator>();

		boatAnimator.SetTrigger ("idle");

		// progress bar
		progressWaterValue = progressWaterMax;
		interFace.SetProgressCircle (progressWaterMax,progressWaterValue);
        // The star marks receive the water each rating may lose from full: 10, 5 and 2 for a max
        // of 10.
        interFace.InitStars(progressWaterMax - CalcWaterValue(1), progressWaterMax - CalcWaterValue(2), progressWaterMax - CalcWaterValue(3));
        progress.Init (totalSteps, 0);

		CreateItems ();

		RedrawTrace ();

		AnimationState state = waveMove[waveMove.clip.name];
		// Scales the wave clip so that one play lasts moveTime: a 1 s clip with moveTime 2 plays
		// at speed 0.5.
		state.speed = state.length / moveTime;
	}

    float GetYRate(int j)
    {
        // Row height follows (j/(stepY-1))^2, clamped at 1, so far rows bunch near the top: with
        // stepY 4, row 1 sits 1/9 of the height down.
        float r = Mathf.Min(1, (float)j / (stepY - 1));
        return Mathf.Pow(r, 2f);
    }

    float GetXRate(int j)
    {
        // Row width follows (j/(stepY-1))^1.2, so row 0 has width 0 and every item in it sits at
        // the horizontal center.
        float r = Mathf.Min(1, (float)j / (stepY - 1));
        return Mathf.Pow(r, 1.2f);
    }

    float GetScaleRate(int j)
    {
        // This is not clamped, so with stepY 4 the scale reaches 1 at row 2 and goes past 1 at row
        // 3.
        float r = (float)j / (stepY - 2);
        return Mathf.Pow(r, 1.2f);
    }

	Vector3 GetScale(Index index){
		return Vector3.one * GetScaleRate (index.j);
	}

	Vector2 GetPosition(Index index){
		return GetPosition (index.i, index.j);
	}

	Vector2 GetPosition(int i, int j){
		float w = range.width * GetXRate (j);
		float x = range.xMin + range.width / 2  - w / 2 + w * i / (StepX - 1f);
		float y = range.yMax - range.height * GetYRate (j);
        return new Vector2 (x, y);
	}

	Randomizer rndIsland;
	Randomizer rndObstacle;
	GameObject traceLeft;
	GameObject traceRight;

	GameObject CreateItem(int i, int j){
		int rnd = rndIsland.GetRandom ();

		GameObject proto = itemsProtos [rnd];
		GameObject item = GameObject.Instantiate (proto);
		Index index = new Index {
			i = i, 
			j = j
		};
		item.SetActive (true);
		item.transform.SetParent (proto.transform.parent);
		Vector3 p = GetPosition (index);
		p.z = proto.transform.localPosition.z;
		item.transform.localPosition = p;

		item.transform.localScale = GetScale (index);
		return item;
	}

	GameObject CreateObstacle(int i, int j){
		int rnd = rndObstacle.GetRandom ();
		GameObject proto = obstaclesProtos [rnd];
		GameObject item = GameObject.Instantiate (proto);
		Index index = new Index {
			i = i, 
			j = j
		};
		item.SetActive (true);
		item.transform.SetParent (proto.transform.parent);
		Vector3 p = GetPosition (index);
		p.z = proto.transform.localPosition.z;
		item.transform.localPosition = p;

		item.transform.localScale = GetScale (index);

		return item;
	}

	/// <summary>
	/// With step below 0 this is the initial fill: parity comes from j and no obstacle is added.
	/// Each island column gets an island with about even odds, and one is forced when none came up.
	/// An obstacle is added on the opposite column parity when a step is given.
	/// </summary>
	Dictionary<GameObject,Index> CreateItems(int j, int step = -1){
		bool create_obstacle = step >= 0;

		if(step < 0){
			step = j;
		}

		Dictionary<GameObject,Index> dict = new Dictionary<GameObject,Index> ();

		int start = (step % 2 > 0) ? 1: 0;
		int end = (step % 2 > 0) ? StepX - 1 : StepX;
		for (int i = start; i < end; i+=2) {
			if (UnityEngine.Random.Range (0f, 2f) > 1f) {
				Index index = new Index {
					i = i,
					j = j
				};
				GameObject item = CreateItem (i, j);
				dict.Add (item, index);
			}
		}

		if (dict.Count < 1) {
			int xx0 =UnityEngine.Random.Range (start, end);
			// Snaps the random column onto the row's parity: on an odd step (start 1, end 4),
			// draws 1, 2 and 3 give columns 1, 3 and 3.
			xx0 = Mathf.FloorToInt(xx0 / 2f) * 2 + start;

			Index index0 = new Index {
				i =xx0, 
				j = j
			};

			GameObject item0 = CreateItem (index0.i, index0.j);
			dict.Add (item0, index0);
		}

		if (create_obstacle) {
			int xx = UnityEngine.Random.Range (start, end);
			// Adds 1 after snapping to move onto the other parity: on an even step, draws 0 to 4
			// give 1, 1, 3, 3 and 5.
			xx = Mathf.FloorToInt(xx / 2f) * 2 + start + 1;
			Index index = new Index {
				i = xx,
				j = j
			};
			GameObject item = CreateObstacle (index.i, index.j);
			dict.Add (item, index);
		}

		return dict;
	}

	void CreateItems(){
		// Fills rows 0 to StepY-2 so that the board starts full before the first move.
		for (int j = 0; j < StepY-1; j++) {
			Dictionary<GameObject,Index> dict = CreateItems(j);

			foreach(GameObject obj in dict.Keys){
				items.Add(obj, dict[obj]);
			}
		}
    }

	bool isBusy;

	void MoveItems(){
		if (!isBusy) {

			traceLeft.SetActive (false);
			traceRight.SetActive (false);

			waveMove.Play ();
			isBusy = true;
			step ++;
			progress.SetCount (step);
			// Each move costs one water, so without bonuses the water runs out after
			// progressWaterMax moves.
			progressWaterValue = Mathf.Max(0, progressWaterValue - 1);
			interFace.SetProgressCircle (progressWaterValue);
			interFace.SetStars(currStars());

			int cnt = 0;
			// The boat tweens to its column, which OnDir has already updated.
			Vector3 p = GetPosition (boatStepX, boatStepY);
			p.z = boat.transform.position.z;

			boatAnimator.SetTrigger ("action");

			iTween.MoveTo(boat, iTween.Hash(
				"position", p
				, "time", moveTime
				, "easetype", "linear"
				, "islocal", true
				));

			foreach (GameObject obj in items.Keys) {
				Index index	= items[obj];
				index.j++;
				Vector3 sc = GetScale(index);
				Vector3 pos = GetPosition(index);
				// Items moving beyond the boat row get their z lowered by 20 more on each such
				// move.
				pos.z = obj.transform.localPosition.z + (index.j > boatStepY?-20:0);
				iTween.ScaleTo(obj, iTween.Hash(
					"scale", sc
					, "time", moveTime
					, "easetype", "linear"
					));

				// Only the last item's tween carries the oncomplete callback, so MoveItemsComplete
				// runs once per move.
				if(cnt < items.Keys.Count - 1){
					iTween.MoveTo(obj, iTween.Hash(
						"position", pos
						, "time", moveTime
						, "easetype", "linear"
						, "islocal", true
						));
				}
				else{
					iTween.MoveTo(obj, iTween.Hash(
						"position", pos
						, "time", moveTime
						, "easetype", "linear"
						, "islocal", true
						, "oncompletetarget", gameObject
						, "oncomplete", "MoveItemsComplete"
					));
				}
				cnt++;
			}
			playAudio (actionAudios [UnityEngine.Random.Range (0, actionAudios.Length)]);
		}
	}

	void MoveItemsComplete(){
		Debug.Log ("MoveItemsComplete");
		boatAnimator.SetTrigger ("idle");
		List<GameObject> remove = new List<GameObject> ();
		AudioClip gotaudio = null;


		foreach(GameObject obj in items.Keys){
			Index index = items[obj];
			// A hit is an item in the boat row within one column of the boat: a bonus adds 2 water
			// and flies its first child to the progress bar, and an obstacle subtracts 2.
			if(Mathf.Abs(index.i - boatStepX) <= 1 && index.j == boatStepY){

				if(obj.tag == "BONUS")
				{
					if(obj.transform.childCount > 0){
						GameObject o = obj.transform.GetChild(0).gameObject;
						FlyToTarget.GoTo(o
							, interFace.GetProgressBar().gameObject
							, 0.5f
							, null
							, null
							, 0.2f
							);
						o.SetActive(false);
					}

					progressWaterValue += 2;
					gotaudio = bonusAudio;
				}

				if(obj.tag == "OBSTACLE")
				{
					progressWaterValue -= 2;

					gotaudio = obstacleAudio;

					boatAnimator.SetTrigger ("bump");
				}
			}
			if(index.j == StepY - 1){
				remove.Add(obj);
			}
		}

		// The water is clamped after all hits: water 3 drops to 2 on the move, then an obstacle
		// brings it to 0 and the game fails.
		progressWaterValue = Mathf.Max (0, Mathf.Min (progressWaterValue, progressWaterMax));
		interFace.SetProgressCircle (progressWaterValue);
        interFace.SetStars(currStars());

		if (remove.Count > 0) {
			foreach(GameObject obj in remove){
				items.Remove(obj);
				Destroy(obj);
			}
		}

		// The new top row uses the already incremented step for its parity and always includes an
		// obstacle.
		Dictionary<GameObject,Index> dict = CreateItems (0, step);

		foreach(GameObject obj in dict.Keys){
			items.Add(obj, dict[obj]);
		}

		if (gotaudio != null) {
			playAudio(gotaudio);
		}

		// Failure is checked before the win, so the last move with zero water still loses.
		if (progressWaterValue <= 0) {
			GameFail ();
		}
		else 
		if (step >= totalSteps) {
            GameWin(currStars(), "water", progressWaterValue);
		} else {
			RedrawTrace ();
			isBusy = false;
		}
	}

	void FlyComplete(GameObject obj){
		if (obj != null) {
			Destroy (obj);
		}
	}

	/// <summary>
	/// Draws count dots from the boat toward a cell and turns them red if an obstacle occupies that
	/// cell. Existing children of parent are reused before new ones are cloned. Dot i sits i/count
	/// of the way and is scaled by 1 - 0.7*i/count, so with 10 dots the last is at 0.37 scale.
	/// </summary>
	GameObject CreateTrace(GameObject parent, Vector3 posFrom, int indexTo_i, int indexTo_j, int count){
		Vector3 posTo = GetPosition (indexTo_i, indexTo_j); 

		Color color = Color.white;

		foreach(var obj in items.Keys){
			if(obj.tag == "OBSTACLE"){
				Index index = items[obj];

				if(index.i == indexTo_i && index.j == indexTo_j){
					color = Color.red;
					break;
				}
			}
		}

		GameObject o = parent != null? parent:new GameObject("trace-" + (posFrom.x<posTo.x?"left":"right"));
		o.transform.SetParent (transform);
		o.transform.position = boat.transform.position;

		Vector3 step = (posTo - posFrom) / count;
		step.z = 0;

		for (int i = 0; i < count; i++) {
			GameObject dot = i < o.transform.childCount? o.transform.GetChild(i).gameObject:GameObject.Instantiate(traceDot);
			dot.transform.SetParent(o.transform);
			dot.transform.position = posFrom + i * step;
			dot.transform.localScale = traceDot.transform.localScale * (1 - 0.7f * i / count);
			dot.SetActive(true);
			SpriteRenderer dotPic = dot.GetComponent<SpriteRenderer>();
			dotPic.color = color;
		}

		return o;
	}

	void RedrawTrace(){
		// Traces point to the diagonal cells one row above the boat, that is, to the next row that
		// reaches it.
		traceLeft = CreateTrace (traceLeft, boat.transform.position, boatStepX - 1, boatStepY - 1, 10);
		traceRight = CreateTrace (traceRight, boat.transform.position, boatStepX + 1, boatStepY - 1, 10);
		traceLeft.SetActive (true);
		traceRight.SetActive (true);
	}

	void OnDir(int dir){
		if (!isBusy) {
			// The clamp is [leftLimit, rightLimit-1]: with 5 columns that is 1 to 3 on even steps
			// and 0 to 4 on odd steps. A boat at 1 that moves left on an even step stays at 1, but
			// the move still runs.
			int start = (step % 2 > 0) ? 1: 0;
			int end = (step % 2 > 0) ? StepX - 1 : StepX;
			int leftLimit = (step % 2 > 0) ? 0 : 1;
			int rightLimit = (step % 2 > 0) ? StepX : StepX - 1;

			int index = Mathf.Min (rightLimit - 1, Mathf.Max (leftLimit, (boatStepX + dir)));
			int d = index - boatStepX;
			boatStepX = index;

			// Mirrors boatScale.x when its sign differs from d, or from -d when boatFlipped is
			// set.
			if (Mathf.Sign (boatScale.x) != (boatFlipped? -d:d)) {
				boatScale.x *= -1;
			}
			boat.transform.localScale = boatScale;
			MoveItems ();
		}
	}

	public void OnLeft(){
		OnDir (-1);
	}

	public void OnRight(){
		OnDir (1);
	}

	protected override void onKeyboardLeft ()
	{
		OnLeft ();
	}

	protected override void onKeyboardRight ()
	{
		OnRight ();
	}
}
