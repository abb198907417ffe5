/*
 * Runs a lane-jumping game in which a grid of object rows scrolls down one row per jump while the
 * jumper moves half a column left or right. Init builds the grid around the jumper. Each tap or
 * key calls onJump, which animates the jumper and every row with iTween; on completion the grid
 * shifts, gains a fresh top row, and the landing cell is checked. A cell tagged "ITEM" holds the
 * jumper; anything else costs a fail and forces a rescue jump to the nearest "ITEM" cell. The game
 * is won after gameStepsMax jumps and lost when failCount reaches failCountMax.
 */
using UnityEngine;
using System.Collections;

public class GameSwampJump : Game
{
	private enum JumperState
	{
		NONE,
		IDLE,
		JUMP,
		DAMAGE,
		DIE
	};
	/// <summary>
	/// getRandomIndex scales the step ranges in itemsProperties and emptyProperties by
	/// gameStepsMax, so changing it moves when each prototype can appear.
	/// </summary>
	public int gameStepsMax = 100;
	/// <summary>
	/// Number of independent random walks through the grid; cells under a walk are filled from
	/// itemsProtos.
	/// </summary>
	public int waysCount = 2;
	private int finishSteps = -1;
	
	public GameObject[] itemsProtos;
	/// <summary>
	/// For each prototype, x is its first step as a fraction of gameStepsMax, y its relative
	/// weight, and z its last step as a fraction, where a negative z means no end.
	/// </summary>
	public Vector3[] itemsProperties;
	public GameObject[] emptyProtos;
	public Vector3[] emptyProperties;
	public AnimationClip clipIdle;
	public AnimationClip clipJump;
	public AudioClip audioDamage;
	public AudioClip[] audioJump;
	private Randomizer rndAudioJump = null;

	public GameObject finishObject;
	
	/// <summary>
	/// Values of zero or below are computed from the screen size in initItemsField.
	/// </summary>
	public int NX = -1;
	public int NY = -1;
	public float zNear = 20.0f;
	public float zFar = 80.0f;

	public string jumperName = "JUMPER";
	public bool jumperLeftRight = true;
	private Animation jumper;
	private bool	jumperFlipped = false;
	public float	jumpTime = 0.5f;

	public Vector2 itemsDist = new Vector2(300, 150);

	/// <summary>
	/// Rows are indexed bottom to top; rows below the jumper's starting row stay null, and an entry
	/// is null where no object was placed.
	/// </summary>
	private GameObject[][] itemsField;
	private GameObject buttonLeft;
	private GameObject buttonRight;
	/// <summary>
	/// x is the column and y the grid row the jumper stands in; y never changes because the rows
	/// scroll instead.
	/// </summary>
	private Vector2 indexJumper = Vector2.zero;
	public bool emptyNullAvailable = true;

	/// <summary>
	/// Current column of each walk, advanced after every generated row.
	/// </summary>
	private int[] indexWay;

	private JumperState jumperState = JumperState.NONE;
	public int failCountMax = 3;
	private int failCount = 0;
	private int gameSteps = 0;

	private ProgressBar progressBar;
	private ProgressBar progressFail;
	public float finishObjectDist = 500f;
	
	void correctParams()
	{
		// Example: after two failed tries in a row, failCountMax 3 becomes 5 and gameStepsMax 100
		// becomes 75.
		if (ACCOUNT.GetFailsInRow (Game.currLevel.id) >= 2) {
			failCountMax += 2;
			gameStepsMax = Mathf.RoundToInt(gameStepsMax * 0.75f);
		}
	}

	protected override void Init()
	{
		correctParams();

		if (audioJump != null) {
			rndAudioJump = new Randomizer(audioJump.Length);
		}

		jumperFlipped = !jumperLeftRight;

		// Must exist before initItemsField, which centres every walk.
		indexWay = new int[waysCount];

		GameObject jumperObject = findWithNameDeep(jumperName);
		jumper = jumperObject.GetComponent<Animation>();
		if (jumper == null) {
			jumper = jumperObject.AddComponent<Animation>();
		}
		SetAnimation (jumper, clipIdle);
		jumper.Play ();

		jumperState = JumperState.IDLE;
		
		if (finishObject == null) {
			finishObject = findWithNameDeep ("FINISH");
		}

		// Remaining step count at which the finish object starts scrolling in; with the defaults,
		// 500 / 150 rounds to 3.
		finishSteps = Mathf.RoundToInt (finishObjectDist / itemsDist.y);

		// Only the first object returned is kept; its collider doubles as the "ready to jump"
		// flag.
		buttonLeft = Menu.AttachTouchAction (this.gameObject, "button-left", onJumpLeft) [0];
		buttonRight = Menu.AttachTouchAction (this.gameObject, "button-right", onJumpRight) [0];
		
		// Needs jumper to be found first, because getItemsLine places rows relative to the
		// jumper's position.
		initItemsField();
		
		progressBar = findWithNameDeep ("PROGRESS").GetComponent<ProgressBar> ();
		progressBar.Init (gameStepsMax, 0f);

		progressFail = findWithNameDeep ("PROGRESS-FAIL").GetComponent<ProgressBar> ();
		progressFail.Init (failCountMax, failCountMax);

		// Untimed levels are rated by mistakes, so the interface shows the fail allowance instead.
		if (gameTime() < 0) {
			interFace.InitStars(failCountMax, 2f, 1.0f);
			interFace.SetProgressCircle(failCountMax, failCountMax);
		}
	}

	private float gameTime()
	{
		if (Game.currLevel.timeCooper > 0) {
			return Game.currLevel.timeCooper;
		}
		return -1f;
	}

	protected override int currStars()
	{
		if (gameTime () > 0) {
			return base.currStars();
		}

		// Untimed rating: 0 fails gives 3 stars, 1 fail gives 2, fewer than failCountMax gives 1,
		// otherwise 0.
		if (failCount <= 0) {
			return 3;
		} else if (failCount <= 1) {
			return 2;
		} else if (failCount < failCountMax) {
			return 1;
		}
		
		return 0;
	}

	int nextIndex(int index)
	{
		// RoundToInt of a value in [0,1] is 0 or 1, so dn is +1 or -1; a step off either edge is
		// reflected, e.g. column 0 with dn -1 becomes column 1.
		int dn = 1 - 2 * Mathf.RoundToInt(Random.Range(0f, 1f));
		int newIndex = index + dn;
		if (newIndex < 0 || newIndex > NX - 1) {
			newIndex = index - dn;
		}

		return newIndex;
	}

	bool isOnWay(int ix)
	{
		foreach (int id in indexWay) {
			if (id == ix) {
				return true;
			}
		}

		return false;
	}

	GameObject[] getItemsLine(int steps, int iy)
	{
		GameObject[] lineObjects = new GameObject[NX];
		// iy0 is the row's offset from the jumper's row; rows beyond gameStepsMax come back all
		// null, leaving empty space past the end.
		int iy0 = iy - Mathf.FloorToInt (NY / 2f - 2f);
		if (steps <= gameStepsMax) {
			for (int ix = 0; ix < NX; ix++) {
				GameObject itemObject = null;
				if (isOnWay (ix)) {
					itemObject = getItemRandom (steps);
				} else {
					itemObject = getEmptyRandom (steps);
				}

				if (itemObject != null) {
					// NX/2 is integer division, so columns are centred on x = 0 and spaced half
					// itemsDist.x apart; with NX 5, ix 0..4 gives -2..2 half-spacings.
					float x = (ix - NX/2) * itemsDist.x/2;
					float y = jumper.transform.position.y + iy0 * itemsDist.y;
					float z = jumper.transform.position.z + 10f;

					itemObject.transform.position = new Vector3(x, y, z);
					lineObjects [ix] = itemObject;
					itemObject.transform.parent = this.transform;
				}

			}
		}

		return lineObjects;
	}

	void nextIndexWay()
	{
		for (int i = 0; i < indexWay.Length; i++) {
			indexWay[i] = nextIndex(indexWay[i]);
		}
	}

	void initItemsField()
	{
		// screenHeight is converted from Screen.width. NY adds two spare rows above the visible
		// height, and NX is always odd so that one column sits at the centre.
		float screenHeight = TouchObject.screenToWorldY(Screen.width);
		float HH = TouchObject.screenToWorldY (Screen.height);

		if (NY <= 0) {
			NY = Mathf.CeilToInt (HH / itemsDist.y) + 2;
		}

		if (NX <= 0) {
			NX = Mathf.FloorToInt (screenHeight / itemsDist.x) * 2 + 1;
		}
		
		itemsField = new GameObject[NY][];
		for (int i = 0; i < indexWay.Length; i++) {
			indexWay[i] = NX/2;
		}
		
		for (int ny = 0; ny < NY; ny++) {
			// steps counts rows from the jumper's row; with NY 10, the jumper stands in row 3,
			// rows 0 to 2 stay null, and rows 3 to 9 get steps 0 to 6.
			int steps = ny - Mathf.FloorToInt(NY/2f - 2f);

			if (steps >= 0) {
				if (steps == 0) {
					indexJumper = new Vector2(NX/2, ny);
				}
				itemsField[ny] = getItemsLine(steps, ny);
				// Walks move after each row, so consecutive rows of one walk differ by exactly one
				// column, matching a single jump.
				nextIndexWay();
			}
		}
	}

	int getRandomIndex(Vector3[] properties, int steps)
	{
		return getRandomIndex (properties, steps, false);
	}

	int getRandomIndex(Vector3[] properties, int steps, bool null_available)
	{
		if (properties == null) {
			return -1;
		}
		
		// Builds a cumulative distribution over the prototypes whose step range contains steps,
		// plus -1 with weight 1 when null_available is set.
		ArrayList indices = new ArrayList();
		ArrayList probabilities = new ArrayList();
		int    index = 0;
		float probSum = 0;
		if (null_available) {
			indices.Add(-1);
			probabilities.Add(1.0f);
			probSum = 1.0f;
			index = -1;
		}
		
		for (int iPr = 0; iPr < properties.Length; iPr++) {
			// Example with gameStepsMax 100: x 0.2 and z 0.5 allow steps 20 to 50, while z -1
			// makes the range open-ended.
			int from = Mathf.RoundToInt(gameStepsMax * properties[iPr].x);
			int to   = Mathf.RoundToInt(gameStepsMax * properties[iPr].z);
			if (steps >= from) {
				if (steps <= to || to < 0) {
					indices.Add(iPr);
					probabilities.Add(properties[iPr].y);
					probSum += properties[iPr].y;
				}
			}
		}
		
		// Example: weights of null 1, A 2 and B 1 give probSum 4 and cumulative values 0.25, 0.75
		// and 1.0; probDen 0.6 then selects A.
		for(int i = 0; i < probabilities.Count; i++) {
			probabilities[i] = (float)probabilities[i] / probSum;
			if (i > 0) {
				probabilities[i] = (float)probabilities[i] + (float)probabilities[i-1];
			}
		}
		
		float probDen = Random.Range (0f, 1f);
		// The loop does not stop at the first match, so a value on a shared boundary picks the
		// later entry. If no prototype qualifies, index keeps its start value: 0 without the null
		// option, -1 with it.
		for(int i = 0; i < probabilities.Count; i++) {
			float probFrom = 0;
			if (i > 0) {
				probFrom = (float)probabilities[i-1];
			}

			float probTo = (float)probabilities[i];
			
			if (probDen >= probFrom && probDen <= probTo) {
				index = (int)indices[i];
			}
		}

		return index;
	}

	/// <summary>
	/// No null option is passed, so every on-way cell gets an object; the random suffix only varies
	/// the name.
	/// </summary>
	GameObject getItemRandom(int steps)
	{
		int id = getRandomIndex(itemsProperties, steps);
		GameObject obj = (GameObject)Instantiate(itemsProtos[id], itemsProtos[id].transform.position, itemsProtos[id].transform.rotation);
		obj.SetActive(true);
		obj.name = itemsProtos[id].name + "-" + Random.Range(0, 100).ToString();

		return obj;
	}

	GameObject getEmptyRandom(int steps)
	{
		// A negative id leaves this cell empty.
		int id = getRandomIndex(emptyProperties, steps, emptyNullAvailable);
		if (id < 0) {
			return null;
		}

		GameObject obj = (GameObject)Instantiate(emptyProtos[id], emptyProtos[id].transform.position, emptyProtos[id].transform.rotation);
		obj.SetActive(true);
		obj.name = emptyProtos[id].name + "-" + Random.Range(0, 100).ToString();
		
		return obj;
	}

	void onJumpLeft()
	{
		onJump(-1);
	}
	
	void onJumpRight()
	{
		onJump(1);
	}
	
	void onJump(int dn)
	{
		// Ignored unless the jumper is idle, the game is started and not finished; a counted jump
		// moves one row and ends in onJumpComplete.
		if (jumperState == JumperState.IDLE &&
			started &&
			!finished) {
			gameSteps++;
			progressBar.SetCount(gameSteps);
			jumpTo (dn, 1, "onJumpComplete");
			if (audioJump != null) {
				playAudio(audioJump[rndAudioJump.GetRandom()]);
			}
		}
	}

	Vector3 CorrectZ(Vector3 pos)
	{
		// Maps height to depth: at or above Screen.height/2, z is zFar, and lower positions move
		// toward zNear. Example with height 800 and the defaults: y 0 gives t 0.5 and z 50.
		float H = Mathf.Max (0, (Screen.height/2f - pos.y));
		float t = Mathf.Min (1, H / Screen.height);
		pos.z = zFar + (zNear - zFar) * t;

		return pos;
	}
	
	void jumpTo(int dn, int dy, string strAction) {
		if (started) { // !started in trigger stop state
			// The field scrolls down dy rows while the jumper only moves sideways.
			indexJumper.x += dn;
			jumperState = JumperState.JUMP;

			// Disabling the colliders blocks taps and, through onKeyboardLeft and onKeyboardRight,
			// keys until onJumpStop re-enables them.
			buttonLeft.GetComponent<Collider>().enabled = false;
			buttonRight.GetComponent<Collider>().enabled = false;

			// jumperFlipped records the facing; the sprite is mirrored only when the jump
			// direction opposes it.
			if( (!jumperFlipped && dn < 0) || ( jumperFlipped && dn > 0) ) {
				jumperFlipped=!jumperFlipped;
				flip(jumper.gameObject);
			}

			SetAnimation (jumper, clipJump);
			// Stretches the clip to last exactly jumpTime.
			SetAnimationSpeed (jumper, clipJump.length / jumpTime);
			jumper.Play ();
			
			var newPos = jumper.transform.position + itemsDist.x * Vector3.right * dn / 2;
			newPos = CorrectZ(newPos);
			// iTween calls strAction on this object with dy when the move ends: onJumpComplete for
			// normal jumps, onJumpStop for rescue jumps.
			iTween.MoveTo(jumper.gameObject, iTween.Hash("position", newPos,
														"time", jumpTime,
														"islocal", true,
														"easetype", "linear",
														"oncompletetarget", this.gameObject,
														"oncompleteparams", dy,
														"oncomplete", strAction
														));
			
			if (dy > 0) {
				for (int iy = 0; iy < itemsField.Length; iy++) {
					if (itemsField [iy] != null) {
						for (int ix = 0; ix < itemsField [iy].Length; ix++) {
							if (itemsField [iy] [ix] != null) {
								GameObject itemObject = itemsField [iy] [ix];
								var newPos2 = itemObject.transform.position + itemsDist.y * Vector3.down * dy;
								newPos2 = CorrectZ(newPos2);
								iTween.MoveTo(itemObject, iTween.Hash("position", newPos2,
																		"time", jumpTime,
																		"islocal", true,
																		"easetype", "linear"
																		));
							}
						}
					}
				}
			}

			if (finishObject != null) {
				if (gameStepsMax - gameSteps <= finishSteps) {
					Vector3 newPos3 = finishObject.transform.position + Vector3.down * itemsDist.y * dy;
					newPos3 = CorrectZ (newPos3);
					iTween.MoveTo (finishObject, iTween.Hash ("position", newPos3,
					                                         "time", jumpTime,
					                                         "islocal", true,
					                                         "easetype", "linear"
					));
				}
			}
		}
	}

	void onJumpComplete(int dy)
	{
		// The grid must shift before the landing check, which reads the jumper's row.
		onJumpStop(dy);
		checkJumperPlace ();

		// Checking started prevents a win after checkJumperPlace has already ended the game with
		// GameFail.
		if (started && gameSteps >= gameStepsMax) {
			started = false;
			finished = true;
			if (gameTime() < 0) {
				GameWin (currStars(), "mistakes", failCount);
			} else {
				GameWin();
			}
		}
	}
	
	void onJumpStop(int dy)
	{
		// For each scrolled row: delete the bottom row's objects, move the rows down, and build a
		// new top row.
		for (int i = 0; i < dy; i++) {
			// shift offstage row
			if (itemsField [0] != null) {
				for (int ix = 0; ix < itemsField [0].Length; ix++) {
					if (itemsField [0] [ix] != null) {
						ObjBase.Delete(itemsField [0] [ix]);
					}
				}
			}

			for (int iy = 1; iy < itemsField.Length; iy++) {
					itemsField [iy - 1] = itemsField [iy];
			}
			
			// add line
			itemsField[NY - 1] = getItemsLine(gameSteps + NY - dy + i - (int)indexJumper.y, NY - dy + i);
			nextIndexWay();
		}

		buttonLeft.GetComponent<Collider>().enabled = true;
		buttonRight.GetComponent<Collider>().enabled = true;

		SetAnimation (jumper, clipIdle);
		SetAnimationSpeed (jumper, 1f);
		jumper.Play ();

		// Only after this can onJump and checkJumperPlace act again.
		jumperState = JumperState.IDLE;
	}

	GameObject getItem(int ix, int iy)
	{
		// Out-of-range columns and null rows both read as an empty cell, which checkJumperPlace
		// treats as damage.
		if (ix >= 0 && ix < NX) {
			if (itemsField[iy] != null) {
				return itemsField[iy][ix];
			}
		}

		return null;
	}

	Vector2 getNearestItem(int nx, int ny)
	{
		// Searches row ny outward from column nx, trying right before left at each distance, then
		// recurses to the next row up; it returns (0,0) when no row holds an "ITEM" object.
		if (itemsField [ny] != null) {
			for (int dn = 0; dn < NX; dn++) {
				int x_plus = nx + dn;
				int x_minus = nx - dn;
				if (x_plus >= 0 && x_plus < NX) {
					if (itemsField [ny] [x_plus] != null) {
						if (itemsField [ny] [x_plus].tag == "ITEM") {
							return new Vector2 (x_plus, ny);
						}
					}
				}
				if (x_minus >= 0 && x_minus < NX) {
					if (itemsField [ny] [x_minus] != null) {
						if (itemsField [ny] [x_minus].tag == "ITEM") {
							return new Vector2 (x_minus, ny);
						}
					}
				}
			}
		}

		if (ny < NY - 1) {
			return getNearestItem(nx, ny+1);
		}

		return Vector2.zero;
	}
	
	void checkJumperPlace()
	{
		// Items call this back when they finish or switch state, so the jumper's cell is judged
		// again.
		if (jumperState == JumperState.IDLE && started) {
			int ix = (int)indexJumper.x;
			int iy = (int)indexJumper.y;
			GameObject obj = getItem(ix, iy);
			if (obj != null && obj.tag == "ITEM") {
				GameSwampJump_Item item = obj.GetComponent<GameSwampJump_Item>();
				if (item == null) {
					item = obj.AddComponent<GameSwampJump_Item>();
				}
				// Activate runs once per item; this keeps repeat checks from restarting it.
				if (!item.IsActivated()) {
					item.Activate(checkJumperPlace);
				}
			} else {
				// damage
				if (gameSteps < gameStepsMax) {
					failCount++;
					if (gameTime () < 0) {
						interFace.SetProgressCircle (failCountMax - failCount);
					}
					progressFail.SetCount (failCountMax - failCount);
					playAudio (audioDamage);
					// The search starts one row up, so the rescue carries the jumper forward d.y
					// rows and sideways d.x columns without counting a step; it ends in
					// onJumpStop, skipping the win check and another landing check.
					Vector2 index = getNearestItem ((int)indexJumper.x, (int)indexJumper.y + 1);
					Vector2 d = index - indexJumper;
					jumpTo ((int)d.x, (int)d.y, "onJumpStop");

					if (failCount >= failCountMax) {
						started = false;
						GameFail ();
					}
				}
			}
		}
	}

	protected override void onKeyboardLeft()
	{
		// The collider flag stands in for the idle state, so keys are ignored mid-jump.
		if (buttonLeft.GetComponent<Collider>().enabled) {
			onJumpLeft ();
		}
	}

	protected override void onKeyboardRight()
	{
		if (buttonRight.GetComponent<Collider>().enabled) {
			onJumpRight();
		}
	}
}
