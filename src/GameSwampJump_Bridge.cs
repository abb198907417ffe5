/*
 * Alternates an obstacle between hidden for timeFireOff seconds and shown for timeFireOn seconds,
 * then restarts the cycle. Only while shown is the object tagged "ITEM", so the jumper can stand
 * on it. Each time it appears after Activate, the stored callback rechecks the jumper's cell.
 */
using UnityEngine;

public class GameSwampJump_Bridge : GameSwampJump_Item
{
	public GameObject obstacle;
	private bool isOn = false;
	public float timeFireOn = 1.0f; // delay
	public float timeFireOff = 1.0f; // sec
	private float startTime = -1;

	// Use this for initialization
	void Start ()
	{
		startTime = Time.time;
		if (obstacle == null) {
			obstacle = this.findWithNameDeep("item");
		}
		setFire (false);
	}

	void setFire(bool isOn)
	{
		obstacle.SetActive (isOn);
		this.isOn = isOn;
		tag = isOn ? "ITEM" : "Untagged";
	}

	// Update is called once per frame
	void Update ()
	{
		float dt = Time.time - startTime;
		if (dt < timeFireOff) {
			if (isOn) {
				setFire(false);
			}
		} else if (dt >= timeFireOff && dt <= timeFireOff + timeFireOn) {
			if (!isOn) {
				setFire(true);
				if (onCompleteAction != null) {
					onCompleteAction();
				}
			}
		} else {
			startTime = Time.time;
		}

}
}
