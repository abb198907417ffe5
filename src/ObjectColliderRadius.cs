/*
 * Each frame measures the distance to a target found by name, ignoring depth when is2D is set, and
 * calls onCollision with this object on each entry within radius.
 */
using UnityEngine;

public class ObjectColliderRadius : ObjBase
{
	public bool is2D = true;
	public System.Action<GameObject> onCollision;
	public float radius = 100.0f;
	GameObject target = null;
	public string targetName = null;
	/// <summary>
	/// Latches while the target is in range, so the handler fires on entry rather than every frame.
	/// </summary>
	bool isCollided;

	// Update is called once per frame
	void Update ()
	{
		if (target == null) {
			target = GameObject.Find (targetName);
		}
		if (target != null) {
			Vector3 pos = target.transform.position - transform.position;
			if (is2D) {
				pos.z = 0;
			}
			if (pos.magnitude <= radius) {
				if (!isCollided) {
					if (onCollision != null) {
						onCollision (gameObject);
					}
				}
				isCollided = true;
			} else {
				isCollided = false;
			}
		}
	}

	void onEnable ()
	{
		isCollided = false;
	}
}
