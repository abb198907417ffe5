/*
 * Deletes the object after a touch, a tap or a finger drag of a set length. On the object itself
 * this goes through the touch callbacks; with anyPlace it works anywhere on screen by polling the
 * global touch state in Update_This. Callbacks and polling only set toKill, and the deletion
 * happens in Update_This.
 */
using UnityEngine;

public class ObjectDestroyOn : TouchObject {
	public Vector2 destroyOnFingerMove = Vector2.zero;
	public bool destroyOnTouch;
	public bool destroyOnTap;
	public bool anyPlace;

	private bool toKill;

	float lastTouchTime = -1.0f;

	/// <summary>
	/// NULL_VECTOR2 marks that no touch start has been recorded yet.
	/// </summary>
	Vector2 lastTouchPlace = NULL_VECTOR2;

	protected override void onTapAction() {
			if (destroyOnTap) {
				toKill = true;
			}
	}

	protected override void onTouchAction() {
			if (destroyOnTouch) {
				toKill = true;
			} else if ((destroyOnFingerMove.magnitude) > 0.0f) {
				if (lastTouchPlace == NULL_VECTOR2) {
					lastTouchPlace = TouchObject.getTouchPoint();
				}
				// Drag distance is measured from the first touch point; e.g. a threshold of
				// (30,40) needs 50 units of movement.
				if ((TouchObject.getTouchPoint()-lastTouchPlace).magnitude >= destroyOnFingerMove.magnitude) {
					toKill = true;
				}
			}
	}

	protected override void Update_This () {
		if (anyPlace) {

			if (destroyOnTouch) {
				if (TouchObject.isGlobalTouch()) {
					toKill = true;
				}
			}
			if (destroyOnTap || (destroyOnFingerMove.magnitude) > 0.0f) {
				if (TouchObject.isGlobalTouch()){
					if (lastTouchTime < 0.0f) {
						lastTouchTime = Time.time;
					}
					if (lastTouchPlace == NULL_VECTOR2) {
						lastTouchPlace = TouchObject.getTouchPoint();
					}
					if ((destroyOnFingerMove.magnitude) > 0.0f) {
						if ((TouchObject.getTouchPoint()-lastTouchPlace).magnitude >= destroyOnFingerMove.magnitude) {
							toKill = true;
						}
					}

				} else {
					// With anyPlace a tap counts only if the touch lasted less than 0.5 seconds
					// before release.
					if (destroyOnTap && lastTouchTime >= 0.0f && (Time.time-lastTouchTime) < 0.5f) {
						toKill = true;
					}
					lastTouchTime = -1.0f;
					lastTouchPlace = NULL_VECTOR2;
				}

			}
		}

		if (toKill) {
			Delete ();
		}
	}
}
