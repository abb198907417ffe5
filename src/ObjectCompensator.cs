/*
 * Each frame nudges a parented object's local rotation against its world rotation by subtracting
 * the world quaternion's x, y and z parts, scaled by rateXYZ per second, from the local ones.
 */
using UnityEngine;

public class ObjectCompensator : ObjBase
{
	public Vector3 rateXYZ = new Vector3 (0.5f, 0.5f, 0.5f);

	// Use this for initialization
	void Start ()
	{	
	}

	// Update is called once per frame
	void Update ()
	{
		Vector3 angleDelta = rateXYZ; 
		angleDelta.x = angleDelta.x * Time.deltaTime;
		angleDelta.y = angleDelta.y * Time.deltaTime;
		angleDelta.z = angleDelta.z * Time.deltaTime;
		// An object without a parent is left untouched.
		GameObject objParent = transform.parent != null ? transform.parent.gameObject : null;
		if (objParent != null) {

			Quaternion rot = transform.rotation;
			Quaternion rotBase = transform.localRotation;

			transform.localRotation = new Quaternion (rotBase.x - rot.x*angleDelta.x, 
				rotBase.y- rot.y * angleDelta.y , rotBase.z - rot.z * angleDelta.z, rot.w);
		}
	}
}
