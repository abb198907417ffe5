/*
 * Drives one competing runner. Once StartRace is called it drifts left at loseSpeed and looks
 * ahead in x for tagged obstacles. When it finds one, it pauses the drift and slides vertically at
 * moveSpeed to a free height. Its scale and depth follow its height between wayMin and wayMax.
 * SetLoseSpeed both changes the drift and replans the dodge immediately.
 */
using UnityEngine;

public class GameRunCompetition_Enemy : ObjBase
{
	public Vector3 wayMin = new Vector3(0, -200, 0);
	public Vector3 wayMax = new Vector3(0, 200, 0);
	private GameRunCompetition game;
	public float moveSpeed = 200;
	private bool started;
	private Vector3 currShift = Vector3.zero;
	private float moveTime;
	private Vector3 scaleBase = Vector3.one;
	private Vector3 posFrom = Vector3.zero;
	private Vector3 posTo = Vector3.zero;
	public float loseSpeed;

	public void Init(GameRunCompetition game)
	{
		this.game = game;
	}

	void Start()
	{
		scaleBase = transform.localScale;
	}

	/// <summary>
	/// 0 at wayMin.y and 1 at wayMax.y: with -200 and 200, y 100 gives 0.75.
	/// </summary>
	float getRate(Vector3 pos)
	{
		float hMax = wayMax.y;
		float hMin = wayMin.y;
		float hMax_Min = Mathf.Abs (hMax - hMin);

		float hToMin = pos.y - hMin;
		float rate = hToMin / hMax_Min;
		return rate;
	}

	Vector3 getScale()
	{
		// Before Init or StartRace, and after StopRace, the current scale is kept.
		if (game == null)
		{
			return transform.localScale;
		}

		float rate = getRate (transform.position);
		Vector3 scale = scaleBase * (1 + (game.walkerScaleFar - 1) * rate);
		return scale;
	}

	public void StartRace(GameRunCompetition game)
	{
		this.game = game;
		started = true;
	}

	public void StopRace()
	{
		this.game = null;
		started = false;
	}

	GameObject[] getObstacles()
	{
		return GameObject.FindGameObjectsWithTag ("OBSTACLE");
	}

	float RaceDir()
	{
		if (game.segsDist.x > 0)
			return 1;
		return -1;
	}

	float getSafeDist()
	{
		return 1.5f * game.itemRadius;
	}

	/// <summary>
	/// Finds the nearest obstacle ahead in dir, within minDist in x and radius in y. minDist
	/// shrinks to each match so that closer obstacles win.
	/// </summary>
	GameObject getNextObstacle(GameObject[] objs, Vector3 pos, float dir, float radius, float minDist)
	{
		GameObject res = null;
		foreach (GameObject obj in objs)
		{
			Vector3 offset = obj.transform.position - pos;
			float dirMove = offset.x * dir;
			if (dirMove > 0 && dirMove < minDist && Mathf.Abs (offset.y) < radius)
			{
				minDist = Mathf.Abs (offset.x);
				res = obj;
			}
		}
		return res;
	}

	/// <summary>
	/// The lookahead is 1.5 times the distance the scroll gains during a dodge. For example,
	/// itemRadius 50 gives safeDist 75, moveSpeed 100 gives 0.75 s, and segment speed 300 minus 10
	/// gives about 326. The enemy moves safeDist above the obstacle if that stays below wayMax,
	/// otherwise below. If both sides are blocked, it goes toward the blocker that is farther away.
	/// </summary>
	Vector3 getShift()
	{
		Vector3 shift = Vector3.zero;
		GameObject[] objs = getObstacles ();
		GameObject next = null;
		float dir = RaceDir ();
		float safeDist = getSafeDist ();
		float safeTime = safeDist / moveSpeed;
		float minDist = 1.5f * Mathf.Abs ((game.getSegSpeed () - loseSpeed) * safeTime);
		next = getNextObstacle (objs, transform.position, dir, safeDist, minDist);
		if (next != null)
		{
			Vector3 shiftDir = next.transform.position.y + safeDist < wayMax.y ? Vector3.up : Vector3.down;
			shift = (next.transform.position.y + safeDist * shiftDir.y - transform.position.y) * Vector3.up;

			Vector3 shiftPos = next.transform.position + safeDist * shiftDir;
			GameObject second = getNextObstacle (objs, shiftPos, dir, safeDist, minDist);

			if (second != null)
			{
				Vector3 shiftPos2 = next.transform.position - safeDist * shiftDir;
				if (shiftPos2.y < wayMax.y && shiftPos2.y > wayMin.y)
				{
					GameObject third = getNextObstacle (objs, shiftPos2, dir, safeDist, minDist);

					if (third != null)
					{
						Vector3 toSecondDiff = second.transform.position - transform.position;
						Vector3 toThirdDiff = third.transform.position - transform.position;

						if (Mathf.Abs (toSecondDiff.x) < Mathf.Abs (toThirdDiff.x))
						{
							shift = (shiftPos2.y - transform.position.y) * Vector3.up;
						}
						else
						{
							shift = (shiftPos.y - transform.position.y) * Vector3.up;
						}
					}
				}
			}
		}

		return shift;
	}

	/// <summary>
	/// The target y is clamped to the lane range. Update then interpolates from posFrom to posTo at
	/// moveSpeed.
	/// </summary>
	void moveTo(Vector3 dv)
	{
		Vector3 newPos = transform.position + dv;
		newPos.y = Mathf.Max (wayMin.y, Mathf.Min (wayMax.y, newPos.y));
		posFrom = transform.position;
		posTo = newPos;
		moveTime = Time.time;
	}

	void moveComplete()
	{
		currShift = Vector3.zero;
	}

	Vector3 correctPos(Vector3 pos)
	{
		float i = getRate (pos);
		pos.z = wayMin.z + (wayMax.z - wayMin.z) * i;
		return pos;
	}

	public void SetLoseSpeed(float loseSpeed)
	{
		this.loseSpeed = loseSpeed;
		currShift = getShift ();
		if (currShift != Vector3.zero)
		{
			moveTo (currShift);
		}
	}

	void Update()
	{
		if (started)
		{
			// While a shift is running, the leftward drift is paused. The shift ends when the
			// interpolation reaches 1.
			if (currShift != Vector3.zero)
			{
				float moveDt = Time.time - moveTime;
				float moveDist = moveSpeed * moveDt;
				float rate = Mathf.Min (1, moveDist / (posTo - posFrom).magnitude);

				Vector3 pos = posFrom + (posTo - posFrom) * rate;
				transform.position = correctPos (pos);

				if (rate == 1)
				{
					moveComplete ();
				}
			}
			else
			{
				currShift = getShift ();
				if (currShift != Vector3.zero)
				{
					moveTo (currShift);
				}
				else
				{
					transform.position += Vector3.left * this.loseSpeed * Time.deltaTime;
				}
			}
		}

		transform.localScale = getScale ();
	}
}
