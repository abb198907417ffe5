/*
 * Deletes the object at start when onAndroid is set and the app runs on Android.
 */
using UnityEngine;

public class ObjectDestroyOnOS : ObjBase
{
	public bool oniOS = false;
	public bool onAndroid = false;

	// Use this for initialization
	void Start ()
	{
		if (onAndroid && Application.platform == RuntimePlatform.Android) {
			Delete ();
		}
	}
}
