/*
 * Shows a hint by carrying a puzzle segment under this object while its animation plays, with a
 * "finger-pic" child drawn over it. A touch puts the segment back, and the next Update_This runs
 * the callback and delete().
 */
using UnityEngine;


public class GamePuzzle_Helper : TouchObject
{

	GameObject puzzleSegment;
	Transform puzzleParent;
	Vector3 puzzleSegmentPlace;
	System.Action onKillAction;
	bool toKill = false;

	public void Play(GameObject puzzleSegment, System.Action onKillAction)
	{
		this.onKillAction = onKillAction;
		this.puzzleSegment = puzzleSegment;
		puzzleParent = puzzleSegment.transform.parent;
		puzzleSegmentPlace = puzzleSegment.transform.position;
		// The old parent and world position are saved so onTouchAction can restore them exactly;
		// local z -0.5 draws the segment in front.
		puzzleSegment.transform.parent = transform;

		Vector3 v = puzzleSegment.transform.localPosition;
		v.z = -0.5f;
		puzzleSegment.transform.localPosition = v;

		GameObject go = ObjBase.findWithNameDeep(gameObject, "finger-pic");
		go.transform.position = puzzleSegment.transform.position + Vector3.back*0.5f;


		GetComponent<Animation>().Play();
	}

	protected override void onTouchAction()
	{
		// toKill makes this run once and defers the callback and delete() to Update_This.
		if (!toKill) {
			GetComponent<Animation>().Stop();
			puzzleSegment.transform.parent = puzzleParent;
			puzzleSegment.transform.position = puzzleSegmentPlace;
			toKill = true;
		}
	}
	protected override void Update_This()
	{
		if (toKill) {
			toKill = false;

			if (onKillAction != null) onKillAction();

			delete();
		}
	}
}
