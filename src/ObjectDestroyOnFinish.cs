/*
 * Deletes the object once nothing on it is playing: an AnimatedSprite, a legacy Animation or an
 * AudioSource. The first Update only sets started, so the check begins on the second frame.
 */
using UnityEngine;

public class ObjectDestroyOnFinish : ObjBase
{

	private bool started;
	AnimatedSprite anime;

	// Use this for initialization
	void Start ()
	{
		anime = GetComponent<AnimatedSprite> ();
	}

	bool isPlaying() {

		if (anime != null && anime.isPlaying()) {
			return true;
		}

		if (GetComponent <Animation> () != null && GetComponent <Animation> ().isPlaying) {
			return true;
		}

		if (GetComponent <AudioSource>() != null && GetComponent <AudioSource>().isPlaying) {
			return true;
		}

		return false;
	}
	// Update is called once per frame
	void Update ()
	{
		if (started && !isPlaying ()) {
			Delete ();
		} else if (!started) {
		    started = true;
		} else if (started && !isPlaying ()) {
			Delete ();
		}
	}
}
