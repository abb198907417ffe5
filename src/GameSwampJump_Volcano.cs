/*
 * Cycles a fire child: off for timeFireOff seconds, on for timeFireOn seconds, then again. Unlike
 * the bridge, it is tagged "ITEM" only while the fire is off. Turning the fire on after Activate
 * calls the stored callback, so the jumper's cell is rechecked.
 */
using UnityEngine;

public class GameSwampJump_Volcano : GameSwampJump_Item
{
	public GameObject fire;
	private bool fireOn = false;
	public float timeFireOn = 1.0f; // delay
	public float timeFireOff = 1.0f; // sec
	private float startTime = -1;

	// Use this for initialization
	void Start ()
	{
		startTime = Time.time;
		if (fire == null) {
			fire = this.findWithNameDeep("fire");
		}
		setFire (false);
	}

	void setFire(bool isOn)
	{
		fire.SetActive (isOn);
		fireOn = isOn;
		if (fireOn) {
			this.tag = "Untagged";
		} else {
			this.tag = "ITEM";
		}
	}

	// Update is called once per frame
	void Update ()
	{
		float dt = Time.time - startTime;
		if (dt < timeFireOff) {
			if (fireOn) {
				setFire(false);
			}
		} else if (dt >= timeFireOff && dt <= timeFireOff + timeFireOn) {
			if (!fireOn) {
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
