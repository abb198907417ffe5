/*
 * Drives one gauge needle whose angle grows while on at maxAngle/heatTime degrees per second and
 * falls while off at maxAngle/coolTime, or more slowly at maxAngle/coolOverheatTime if overheated.
 * The angle stays within 0..maxAngle. The cold, heating and overheat bands are read by GameHeating
 * to score and cue the player.
 */
using UnityEngine;

public class GameHeatingDevice : ObjBase
{
	public float heatTime = 20;
	public float coolTime = 10;
	public float coolOverheatTime = 30;
	public float heatAngle = 45;
	public float overheatAngle = 270;
	public float maxAngle = 350;

	GameObject arrow;
	float angle;
	float startAngle;
	Vector3 axis;

	bool isOn = false;

	void Awake(){
		arrow = findWithNameDeep ("arrow");
		// Records the arrow's rest rotation so later angles are applied relative to it.
		arrow.transform.rotation.ToAngleAxis (out startAngle, out axis);
		Debug.Log (name+" axis="+axis+" angle="+angle);
		setAngle (45);
	}

	void setAngle(float angle){
		// Subtracting from the rest angle turns the needle the same way as the angle grows.
		arrow.transform.rotation = Quaternion.AngleAxis (startAngle - angle, axis);
	}

	public void SetOn(bool isOn) {
		this.isOn = isOn;
	}

	public bool IsOn() {
		return isOn;
	}

	public bool IsCold(){
		if (angle < heatAngle) { 
			return true;
		} else {
			return false;
		}
	}

	public bool IsHeating() {
		// Both ends are inclusive, so at exactly overheatAngle a gauge counts as both heating and
		// overheated.
		if (angle >= heatAngle && angle <= overheatAngle) { 
			return true;
		} else {
			return false;
		}
	}

	public bool IsOverheat() {
		if(angle >= overheatAngle) {
			return true;
		} else {
			return false;
		}
	}

	void Update(){
		if (isOn) {
			// E.g. maxAngle 350 and heatTime 20 give 17.5 degrees per second.
			angle += Time.deltaTime * maxAngle / heatTime;
		} else {
			float i = IsOverheat () ? coolOverheatTime : coolTime;
			angle -= Time.deltaTime * maxAngle / i;
		}
		angle = Mathf.Max (0, Mathf.Min (maxAngle, angle));
		setAngle (angle);
	}
}
