/*
 * Opens a door when a drag that began on it travels far enough in a chosen direction. Opening
 * sends onSlideMessage, scales the door to scaleTo, disables its collider and plays the open
 * sound. Start moves the inherited action sound into audioOpen and clears audioAction.
 */
using UnityEngine;

public class ObjectDoor : TouchObject {

	public string onSlideMessage;
	public float slideDirection;
	public float toActionLength = 100;
	public Vector3 scaleTo = Vector3.one;
	public float openTime = 1;

	private AudioClip audioOpen;
	bool isDrug;
	Vector2 firstTouchPos = Vector2.zero;

	void Start() {
		if (audioAction != null) {
			audioOpen = audioAction;
		}
		audioAction = null;
	}

	protected override void Update_This() {
		if (isDrug) {
			// A touch point farther than 10000 units from the origin ends the drag.
			if (TouchObject.getTouchPoint().magnitude > 10000) {
				isDrug = false;
			}
		}
	}
	
	protected override void onTouchAction() {
		if (!isDrug) {
			firstTouchPos = TouchObject.getTouchPoint();
			isDrug = true;
		}
	}

	protected override void onGlobalSlideAction(Vector2 ds) {
		if (GetComponent <Collider>() != null && GetComponent <Collider>().enabled) {
			if (isDrug) {
				Vector2 vTouchPoint = TouchObject.getTouchPoint();
				if ((vTouchPoint - firstTouchPos).magnitude >= toActionLength) {
					Vector2 vTouchDir = vTouchPoint - firstTouchPos;
					// The angle runs in degrees from -180 to 180. For a positive slideDirection,
					// negative angles shift into 0..360, so slideDirection 270 matches a downward
					// drag at -90, read as 270.
					float touchAngle = Mathf.Atan2(vTouchDir.y,vTouchDir.x)*180.0f/Mathf.PI;
					if (slideDirection > 0) {
						if (touchAngle < 0) {
							touchAngle += 360;
						}
					}

					float angleDelta = Mathf.Abs (slideDirection - touchAngle);
					Debug.Log("onSlideAction: dir="+touchAngle+", slideDir="+slideDirection + ", d="+angleDelta);
					// A drag within 45 degrees either side of slideDirection counts; a disabled
					// collider stops later matches.
					if (angleDelta < 45) {
						SendMessage (onSlideMessage);
						iTween.ScaleTo(gameObject, scaleTo, openTime);

						if (GetComponent <Collider>() != null) {
							GetComponent <Collider>().enabled = false;
						}

						playAudioClip (audioOpen);
					}
				}
			}
		}
	}
}
