/*
 * Flags the object when a non-empty message equal to messageToDestroy arrives, then deletes it in
 * Update once any AudioSource has stopped.
 */
using UnityEngine;

public class ObjectDestroyOnMessage : ObjBase {

	public string messageToDestroy;

	bool killThis;
	void Update() {
		if (killThis) {
			if (GetComponent <AudioSource>() == null || ! GetComponent <AudioSource>().isPlaying) {
				ObjBase.Delete(gameObject);
			}
		}
	}

	protected override void CatchMessage (string message)
	{
		if (message != null && message.Length > 0 && message == messageToDestroy) {
			killThis = true;
		}
	}
}
