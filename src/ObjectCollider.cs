/*
 * Reports a new collision by passing the other collider's object to onCollision, provided the
 * object is not frozen and a handler is set, and logs the collider's name.
 */
using UnityEngine;

public class ObjectCollider : ObjBase
{
	public System.Action<GameObject> onCollision;
	float lastCollisionTime = -1.0f;

	void OnCollisionEnter (Collision collision)
	{
		Debug.Log (collision.collider.name);
		if (!frozen && onCollision != null && lastCollisionTime < 0.0f && ((Time.time - lastCollisionTime) > Time.deltaTime)) {
			onCollision (collision.collider.gameObject);
		}
	}
}
