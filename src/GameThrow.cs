/*
 * Runs a catapult throwing round. Dragging away from the touch start aims and powers a throw,
 * shown as a dotted trajectory and a scrubbed catapult pose, and releasing launches the current
 * item as an ObjectBallistic. Items come one per throw in sorted child order from the prototype
 * set. A hit or floor landing updates every progress bar, sends the hit or miss message, and
 * either ends the round or loads the next item. Restart, triggered by the start message, resets
 * the counters and places the first item.
 */
using UnityEngine;

public class GameThrow : Game
{
	public AudioClip[] audioOnThrow;
	private Randomizer audioOnThrowRandom;
	
	public string onHitMessage;
	public string onMissMessage;
	public string targetName;
	public string catapultName;
	public string catapultAnimatorName;
	public string itemPlaceName;
	public string itemProtoSetName;
	public GameObject traceItem;
	/// <summary>
	/// More than maxFailCount misses fail the round; with 3, the fourth miss does.
	/// </summary>
	public int maxFailCount = 3;
	public int traceItemCount = 20;
	public float catapultRadius = 200f;
	public float catapultMaxSpeed = 100f;
	public float g = 9.8f;
	/// <summary>
	/// For the thrown item this is added to this object's y; the trace passes it unchanged.
	/// </summary>
	public float floorY;
	public string[] progressBarNames;

	private GameObject catapult;
	private GameObject catapultAnimator;
	private GameObject[] trace;

	private GameObject[] itemProtos;
	private GameObject itemPlace;

	/// <summary>
	/// Touch point at the first frame of a drag; later frames measure from it.
	/// </summary>
	private Vector2 startTouchPos = Vector3.zero;
	private Vector3 throwVelocity = Vector3.zero;

	private bool isTouched = false;

	private int okCount = 0;
	private int failCount = 0;

	private GameObject throwItem;
	private ProgressBar[] progressBars;

	protected override void Init()
	{
		progressBars = new ProgressBar[progressBarNames.Length];
		for (int i = 0; i < progressBarNames.Length; i++) {
			progressBars [i] = findWithNameDeep (progressBarNames [i]).GetComponent<ProgressBar> ();
		}
		catapult = findWithNameDeep (catapultName);
		catapultAnimator = findWithNameDeep(catapultAnimatorName);
		// Played once so that updateAnimation can then pin it to a frame.
		catapultAnimator.GetComponent<Animation> ().Play ();

		updateAnimation (0f);

		initItemsSet ();

		itemPlace = findWithNameDeep (itemPlaceName);

		Debug.Log ("----- anim=" + catapultAnimator);
	}

	private void initItemsSet()
	{
		GameObject itemsSet = findWithNameDeep (itemProtoSetName);
		itemProtos = new GameObject[itemsSet.transform.childCount];
		for (int i = 0; i < itemProtos.Length; i++) {
			itemProtos[i] = itemsSet.transform.GetChild(i).gameObject;
		}
		// Sorted so that prototype n is the item for throw n.
		itemProtos = PUBLIC.SortByIndex (itemProtos);
	}

	void Restart()
	{
		okCount = 0;
		failCount = 0;
		
		throwVelocity = Vector3.zero;
		isTouched = false;
		clearTrace ();
		
		foreach (ProgressBar pb in progressBars) {
			pb.Reset();
		}

		addThrowItem ();
	}

	GameObject getThrowItem(int n)
	{
		GameObject throwItem = null;
		if (n >= 0 && n < itemProtos.Length) {
			throwItem = (GameObject) Instantiate(itemProtos[n]);
			RedrawSprite(throwItem);
		}
		return throwItem;
	}

	private void addThrowItem()
	{
		if (throwItem != null) {
			Delete(throwItem);
		}
		// The throw count okCount + failCount picks the prototype; the previous item is deleted
		// first.
		throwItem = getThrowItem (okCount + failCount);
		throwItem.transform.parent = itemPlace.transform;
		throwItem.transform.localPosition = Vector3.zero;
		SetAlpha (throwItem, 1f);
	}

	bool checkFinish()
	{
		int n = okCount + failCount;
		// True once the throw count reaches one less than the prototype count.
		if (n >= itemProtos.Length - 1) {
			return true;
		}

		return false;
	}

	void clearTrace()
	{
		if (trace != null) {
			foreach (GameObject obj in trace) {
				Delete(obj);
			}

			Debug.Log("Trace Cleared");
		}

		trace = null;
	}

	void redrawTrace(Vector3 v)
	{
		Vector3 startPos = catapult.transform.position;
		float xm = calcMaxDist (v);
		
		// Dots are created once and reused each frame until clearTrace destroys them.
		if (trace == null) {
			trace = new GameObject[traceItemCount];
			for (int i=0; i < traceItemCount; i++) {
				trace[i] = (GameObject)Instantiate(traceItem);
			}
		}
		for (int i=0; i < traceItemCount; i++) {
			// Dots are spaced evenly from the catapult to the landing distance; their scale falls
			// from 1 to 0.24 with 20 dots.
			float tx = i * xm / traceItemCount;
			float ty = calcY(Vector3.zero, tx, v);
			Vector3 pos = startPos + Vector3.right * tx + Vector3.up * ty;
			trace[i].transform.position = pos;
			trace[i].transform.parent = this.transform;
			trace[i].transform.localScale = (1 - 0.8f * i / traceItemCount) * Vector3.one;
			RedrawSprite(trace[i]);
		}
	}

	float calcY(Vector3 startPos, float x, Vector3 v)
	{
		return  ObjectBallistic.calcY (startPos, x, v, g);
	}
	
	Vector3 calcPos(Vector3 startPos, Vector3 v, float t)
	{
		return ObjectBallistic.calcPos (startPos, v, t, g);
	}
	
	float calcMaxDist(Vector3 v)
	{
		return ObjectBallistic.calcMaxDist (v, floorY, g);
	}

	void updateAnimation(float rate)
	{
		Animation animation = catapultAnimator.GetComponent<Animation> ();
		AnimationState animationState = animation [animation.clip.name];
		// Speed 0 freezes the clip at rate times its length, so rate 0 is the rest pose and 1 is
		// full draw.
		animationState.time = animation.clip.length * rate;
		animationState.speed = 0;
	}
	
	protected override void Update_This()
	{
		if (!frozen) {
			if (TouchObject.isGlobalTouch () && TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2) {
				if (!isTouched) {
					startTouchPos = TouchObject.getTouchPoint ();
				}
				isTouched = true;
				Vector2 currTouchPos = TouchObject.getTouchPoint ();
				Vector2 v = currTouchPos - startTouchPos;
				// Drags under 50 cancel aiming. Power r is the drag length over catapultRadius,
				// capped at 1, and the velocity points opposite the drag: with radius 200, a drag
				// of 100 gives half of catapultMaxSpeed.
				if (v.magnitude > 50f) {
					float r = Mathf.Min(1f, v.magnitude / catapultRadius);
					throwVelocity = -v.normalized * r * catapultMaxSpeed;
					
					redrawTrace(throwVelocity);
					
					updateAnimation(r);
				} else {
					clearTrace();
					throwVelocity = Vector3.zero;
				}
			} else {
				if (isTouched) {
					isTouched = false;
					clearTrace();
					// A release after a cancelled drag has zero velocity and throws nothing.
					if (throwVelocity.magnitude > 0) {
						ThrowItem();
					}
				}
			}
		}
	}

	private void ThrowItem()
	{
		// An attached ObjectBallistic means this item is already flying, so a second release is
		// ignored.
		if (throwItem != null && throwItem.GetComponent<ObjectBallistic>() == null) {
			updateAnimation(0f);
			throwItem.transform.parent = this.transform;
			throwItem.transform.position = catapult.transform.position;
			ObjectBallistic ball = throwItem.AddComponent<ObjectBallistic>();
			ball.velocity = throwVelocity;
			ball.floorY = this.transform.position.y + floorY;
			ball.targetName = targetName;
			ball.onTargetAction = onTarget;
			ball.onFloorAction = onFloor;
			ball.startOnAwake = true;
			
			ObjectRotate rotator = throwItem.AddComponent<ObjectRotate>();
			rotator.rotationTime = 2f;
			rotator.rotationNumber = 5f;
			rotator.activateOnTap();

			throwVelocity = Vector3.zero;

			if (audioOnThrow != null) {
				if (audioOnThrowRandom == null) {
					// Created on the first throw from the clip count.
					audioOnThrowRandom = new Randomizer(0, audioOnThrow.Length);
				}
				playAudio(audioOnThrow[audioOnThrowRandom.GetRandom()]);
			}
		}
	}

	private void onTarget(int id)
	{
		onThrowComplete (1, 0);
		SendMessage (onHitMessage);
	}

	private void onFloor()
	{
		onThrowComplete (0, 1);
		SendMessage (onMissMessage);
	}

	private void onThrowComplete(int dOk, int dFail)
	{
		// n is the index of the throw just finished: a miss crosses slot n and sets the bars to
		// n+1, while a hit adds prototype n.
		int n = okCount + failCount;
		if (dFail > 0) {
			setProgressCross(n);
		}
		if (dOk > 0) {
			addProgress(itemProtos[n]);
		} else {
			setProgressCount(n+dOk+dFail);
		}

		okCount += dOk;
		failCount += dFail;
		
		Delete (throwItem);
		if (failCount > maxFailCount) {
			this.SendMessage(onFailMessage);
		} else if (okCount + failCount >= itemProtos.Length) {
			// Stars: 0 misses gives 3, 1 miss gives 2, and more gives 1.
			saveStars(Mathf.Max(1, 3 - failCount));
			this.SendMessage(onFinishMessage);
		} else {
			addThrowItem();
		}
	}

	private void addProgress(GameObject obj)
	{
		foreach (ProgressBar pb in progressBars) {
			pb.AddCount (obj);
		}
	}

	private void setProgressCount(int count)
	{
		foreach (ProgressBar pb in progressBars) {
			pb.SetCount (count);
		}
	}

	private void setProgressCross(int n)
	{
		foreach (ProgressBar pb in progressBars) {
			pb.SetCross (n);
		}
	}

	protected override void CatchMessage_This(string message)
	{
		// Restart both begins and repeats the round.
		if (message == this.messageToStart) {
			Restart();
		}
	}
}
