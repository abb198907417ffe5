/*
 * Lets the player drag the object within a rectangle around its base position and, on release,
 * optionally returns it there with a short iTween move. Start turns dragRect into offsets from the
 * start position, or builds it from dragDXY, and locks an axis whose range is zero. Update_This
 * starts a drag when the global touch hits this object and records the first touch point and
 * position. Each later frame it sets the position to that start plus the finger's travel, clamped.
 * Release fires onReleaseAction and, with backForceOn, sends onBackMessage and starts the return.
 * onCompleteMove snaps to base and fires onBackAction.
 */
using UnityEngine;

public class ObjectDrag : TouchObject
{
	private bool isDrag = false;
	private bool isBack = false;
	private bool blockX = false;
	private bool blockY = false;

	public bool randomStartPlace = false;
	public Rect dragRect = new Rect (0, 0, 0, 0);
	public Vector2 dragDXY = new Vector2 (1e+10f, 1e+10f);
	public bool backForceOn = true;
	public System.Action<int> onReleaseAction;
	public System.Action<int> onBackAction;
	public string onBackMessage;
	private Vector3 lastPosition;
	private Vector3 basePosition = (Vector3) NULL_VECTOR2;
	private Vector2 firstTouchPos = NULL_VECTOR2;

	// Use this for initialization
	void Start ()
	{
		// A given rect holds parent-space bounds; subtracting the start position makes them
		// offsets that the clamps add back. E.g. a rect x of 100 with the object at 40 becomes 60,
		// and 40 + 60 restores 100.
		if (dragRect.width > 0 || dragRect.height > 0) {
			dragRect.x = dragRect.x - transform.localPosition.x;
			dragRect.y = dragRect.y - transform.localPosition.y;
		}

		if (dragDXY.x != 0 || dragDXY.y != 0) {
			// With no rect, dragDXY gives a symmetric range; the default 1e10 leaves movement
			// effectively unbounded.
			if (dragRect.width == 0 && dragRect.height == 0) {
				dragRect.xMin = -dragDXY.x;
				dragRect.xMax = dragDXY.x;
				dragRect.yMin = -dragDXY.y;
				dragRect.yMax = dragDXY.y;
			}
		}
		if (dragDXY.x == 0 && dragRect.width == 0) {
			blockX = true;
		}
		if (dragDXY.y == 0 && dragRect.height == 0) {
			blockY = true;
		}

		Vector3 startRandomPos = Vector3.zero;

		if (randomStartPlace) {
			startRandomPos = new Vector3(Random.Range(dragRect.xMin, dragRect.xMax), Random.Range(dragRect.yMin, dragRect.yMax), 0);
		}
		basePosition = transform.localPosition;
		transform.localPosition = basePosition + startRandomPos; 
	}

	protected override void Update_This ()
	{
		if (!frozen) {
			if (TouchObject.isGlobalTouch ()) {
				if (!isDrag && TouchObject.isTouchID (gameObject.GetInstanceID())) {
					isDrag = true;
				}
				if (isDrag && TouchObject.getTouchPointScreen () != NULL_VECTOR2) {
					Vector2 currentTouchPos = TouchObject.getTouchPoint ();
	
					if (firstTouchPos != NULL_VECTOR2) {
						// Finger travel since the drag began is added to the position held at that
						// moment, so the object keeps its offset under the finger.
						Vector3 ds = lastPosition + (Vector3)(currentTouchPos - firstTouchPos);
						if (blockX) {
							ds.x = transform.localPosition.x;
						} else {
							ds.x = Mathf.Max (basePosition.x + dragRect.xMin, ds.x);
							ds.x = Mathf.Min (basePosition.x + dragRect.xMax, ds.x);
						}
						if (!blockY) {
							ds.y = Mathf.Max (basePosition.y + dragRect.yMin, ds.y);
							ds.y = Mathf.Min (basePosition.y + dragRect.yMax, ds.y);
						} else {
							ds.y = transform.localPosition.y;
						}
						transform.localPosition = ds;
					} else {
						firstTouchPos = currentTouchPos;
						lastPosition = transform.localPosition;
					}
				}
			} else {
				if (isDrag) {
					if (onReleaseAction != null) {
						onReleaseAction(gameObject.GetInstanceID());
					}
					
					if (backForceOn) {
						SendMessage (onBackMessage);
						isBack = true;
						MoveTo (basePosition);
					}
				}
				isDrag = false;
				firstTouchPos = NULL_VECTOR2;
			}
		}
	}

	void MoveTo(Vector3 pos)
	{
		iTween.MoveTo(gameObject, iTween.Hash ("position", pos, "islocal", true, "time", 0.3f, "oncomplete", "onCompleteMove"));
	}

	void onCompleteMove()
	{
		transform.localPosition = basePosition;
		isBack = false;
		if (onBackAction != null) {
			onBackAction(gameObject.GetInstanceID());
		}
	}

	public Vector3 getBasePosition() {
		return basePosition;
	}

	public void setBasePosition(Vector3 basePosition) {
		this.basePosition = basePosition;
		// A new base more than 2 units away starts a return move, but not during a drag.
		if ((transform.localPosition - basePosition).magnitude > 2.0f && !isDrag) {
			MoveTo(basePosition);
		}
	}

	public bool IsDrag () {
		return isDrag;
	}

	public bool IsBack() {
		return isBack;
	}

	public void goToBasePosition(Vector3 basePosition) {
		this.basePosition = basePosition;
		MoveTo (basePosition);
	}

	public void goToBasePosition() {
		MoveTo (basePosition);
	}

}
