/*
 * Links the speed of a legacy Animation to the object's motion. Start plays the animation frozen
 * at speed 0. Each Update sets the speed to the rate-weighted sum of local position change divided
 * by the elapsed time.
 */
using UnityEngine;

public class ObjectAnimatorOnMove : ObjBase {
	private Animation anime;
	private Vector3 lastPos = Vector3.zero;
	private float lastTime = -1;
	public Vector3 rate = Vector3.one;
	
	void Start () {
		lastPos = transform.localPosition;
		lastTime = Time.time;
		anime = GetComponent<Animation>();
		if (anime!=null) {
			ObjBase.SetAnimationSpeed(anime, 0);
			anime.Play();
		} else {
			Debug.Log("no animation found");
		}
	}
	
	void Update () {
		if (anime!=null) {
			float dt = Time.time-lastTime;
			if (dt>0) {
				Vector3 dis = transform.localPosition-lastPos;
				Vector3 dis2 = new Vector3(dis.x*rate.x, dis.y*rate.y, dis.z*rate.z);
				// Moving 2 units along x in 0.5 s with rate (1,1,1) gives speed 4. Moving the
				// opposite way gives a negative speed and plays backward; equal x and -y moves
				// cancel out.
				float vel = (dis2.x+dis2.y+dis2.z)/dt;
				ObjBase.SetAnimationSpeed(anime, vel);
			}
			lastPos = transform.localPosition;
			lastTime = Time.time;
		}
	}
}
