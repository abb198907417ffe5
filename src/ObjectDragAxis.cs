/*
 * Lets the player drag the object along one of several axes, chosen from the direction of the
 * first movement, with travel limited to the axis length from the base position. A drag starts
 * when a touch hits the object, which stores the screen start point and the camera distance. Each
 * frame both touch points are projected to that depth. The world delta is projected onto the
 * chosen axis, converted to parent space and limited by getDV. On release onReleaseAction fires.
 * If backTime is set the object tweens back to base, and onBackComplete then resets the axis and
 * fires onBackAction.
 */
using UnityEngine;

public class ObjectDragAxis : TouchObject
{
	public Vector3[] dragToSet;
	public Vector3 dragTo = Vector3.up;
	private Vector3 basePos;
	private Vector3 lastPos;
	public bool mirror = false;
	public float backTime = -1.0f;
	private bool isBack = false;
	public System.Action<int> onReleaseAction;
	public System.Action<int> onBackAction;
	private float minBaseDist;
	private Vector2 startTouchPos = NULL_VECTOR2;
	private float camDist = -1.0f;
	private Vector3 currAxis = Vector3.zero;
	private bool isDrag = false;

	// Use this for initialization
	void Start ()
	{
		basePos = transform.localPosition;
		if (dragToSet == null || dragToSet.Length == 0) {
			dragToSet = new Vector3[1] {dragTo}; 
		}
		Vector3 objPos = transform.localPosition;
		// A fifth of the first axis's length in parent space sets how close to base a released
		// object must be for the axis choice to reset.
		Vector3 dragEnd = transform.parent.worldToLocalMatrix.MultiplyPoint (transform.position + dragToSet [0]);
		minBaseDist = (dragEnd - objPos).magnitude * 0.2f;
	}

	public Vector3 getBasePos() {
		return basePos;
	}

	public Vector3 getBasePosition() {
		return basePos;
	}

	public void setBasePosition(Vector3 basePos) {
		setBasePos (basePos);
	}

	public void setBasePos(Vector3 basePos) {
		this.basePos = basePos;
		if ((transform.localPosition - basePos).magnitude > 2.0f && !isDrag) {
			MoveTo (basePos);
		}
	}

	public void resetBasePosition() {
		setBasePosition (transform.localPosition);
	}

	public void goToBasePosition(Vector3 basePosition) {
		this.basePos = basePosition;
		MoveTo (basePos);
	}
	
	public void goToBasePosition() {
		MoveTo (basePos);
	}

	private Vector3 getDV(Vector3 pos, Vector3 dv) {
		Vector3 axis = transform.parent.worldToLocalMatrix.MultiplyVector (currAxis);

		Vector3 newDV = pos + dv;
		if (mirror) {
			// Mirror mode allows travel in both directions along the axis and caps the distance
			// from base at the axis length.
			if ((newDV - basePos).magnitude > axis.magnitude) {
				newDV = basePos + dv.normalized * axis.magnitude;
				return newDV - pos;
			}
		} 

		if (!mirror) {
			Vector3 p1 = basePos + axis;

			// Moving with the axis stops at its end, basePos + axis. Moving against it, a step
			// that would end farther from base than the current position puts the object at base
			// instead.
			if (dv.normalized == axis.normalized) {
				if ((newDV - basePos).magnitude > axis.magnitude) {
					return p1 - pos;
				}
			} 
			if (dv.normalized != axis.normalized) {
				if ((newDV - basePos).magnitude > (transform.localPosition - basePos).magnitude) {
					return basePos - pos;
				}
			}
		}

		return dv;
	}

	private Vector3 getNearAxis(Vector3 dv) {
		Vector3 n = Vector3.zero;
		float axisLength = dragToSet [0].magnitude;
		// Movements shorter than 5% of the first axis's length return zero, so no axis is fixed
		// until the finger has moved that far; e.g. an axis length of 100 needs 5 units.
		if (dv.magnitude >= axisLength*0.05f) {

			if (dragToSet.Length < 2) {
				return dragToSet [0];
			}

			float minDot = 0;
			foreach (Vector3 axis in dragToSet) {
				Vector3 proj = Vector3.Project (dv, axis.normalized);
				float pr = proj.magnitude;
				// A projection pointing against the axis scores zero, so only axes in the movement
				// direction compete, and the longest projection wins.
				if ((proj.normalized + axis.normalized).magnitude < (proj.normalized - axis.normalized).magnitude) {
					pr = 0;
				}
				if (pr > minDot) {
					minDot = pr;
					n = axis;
				}
			}
		}
		return n;
	}

	protected override void Update_This ()
	{
		if (!frozen && !isBack) {
			Vector2 touchPos = TouchObject.getTouchPointScreen ();
			if (touchPos != NULL_VECTOR2) {			
				if (startTouchPos != NULL_VECTOR2) {
					Vector3 v3sp = new Vector3 (startTouchPos.x, startTouchPos.y, camDist);
					Vector3 v3cp = new Vector3 (touchPos.x, touchPos.y, camDist);
					
					Vector3 r0 = Camera.main.ScreenToWorldPoint (v3sp);
					Vector3 r1 = Camera.main.ScreenToWorldPoint (v3cp);
					
					Vector3 dv1 = r1 - r0;
					
					if (currAxis == Vector3.zero) {
						currAxis = getNearAxis(r1 - r0);
					}
					Vector3 dv = Vector3.Project (dv1, currAxis);
					dv = transform.parent.worldToLocalMatrix.MultiplyVector(dv);
					dv = getDV(lastPos, dv);

					transform.localPosition = lastPos + dv;
				} else if (TouchObject.isTouchID(gameObject.GetInstanceID())) {
					isDrag = true;
					startTouchPos = touchPos;
					lastPos = transform.localPosition;
					camDist = (Camera.main.transform.position - transform.position).magnitude;
				}
			} else if (startTouchPos != NULL_VECTOR2) {
				isDrag = false;
				if (onReleaseAction != null) {
					onReleaseAction(gameObject.GetInstanceID());
				}
				startTouchPos = NULL_VECTOR2;
				if (backTime < 0) {
					if ((transform.localPosition-basePos).magnitude <= minBaseDist) {
					  currAxis = Vector3.zero;
					}
				} else {
					isBack = true;
					MoveTo (basePos);
				}
			}
		}
	}
	
	void MoveTo(Vector3 pos)
	{
		iTween.MoveTo(gameObject, iTween.Hash ("position", pos, "time", backTime, "islocal", true, "easetype", "linear", "oncomplete", "onBackComplete"));
	}

	void onBackComplete()
	{
		transform.localPosition = basePos;
		currAxis = Vector3.zero;
		isBack = false;
		isDrag = false;
		if (onBackAction != null) {
			onBackAction(gameObject.GetInstanceID());
		}
	}
}
