/*
 * Turns off or on the Colliders of the object and its direct children, at Start, on tap, or on the
 * block and unblock messages.
 */
using UnityEngine;

public class ObjectBlocker : TouchObject {
	public bool		blockOnAwake;
	public string	messageToBlock;
	public string	messageToUnblock;
	public bool		blockOnTap;

	void Start () {
		if (blockOnAwake) {
			setCollider(gameObject, false);
		}
	}

	private void setCollider(GameObject obj, bool enabled) {
		if (obj.GetComponent<Collider>()!=null) {
			obj.GetComponent<Collider>().enabled = enabled;
		}
		// Goes one level deep only; grandchildren keep their collider state.
		for (int i = 0; i<obj.transform.childCount; i++) {
			GameObject ch = obj.transform.GetChild(i).gameObject;
			if (ch.GetComponent<Collider>()!=null) {
				ch.GetComponent<Collider>().enabled = enabled;
			}
		}
	}

	protected override void onTapAction() {
		// Blocking on tap needs a Collider on the object itself, even though the children are
		// switched too.
		if (blockOnTap && GetComponent<Collider>()!=null) {
			setCollider(gameObject, false);
		}
	}

	//override
	protected override void CatchMessage(string message) {
		// Null or empty messages are ignored, so an empty setting never matches them.
		if (message!=null && message.Length>0) {
			if (message==messageToBlock) {
				setCollider(gameObject, false);
			}
			if (message==messageToUnblock) {
				setCollider(gameObject, true);
			}
		}
	}

}
