using UnityEngine;

/// <summary>
/// Rotates and stretches this object along axis so it spans the distance to objTargetName every
/// frame.
/// </summary>
public class ObjectConnect2D : ObjBase {

	public string objTargetName;
	GameObject objTarget;
	public Vector2 axis = Vector2.right;
	float size = 0.0f;
	Vector3 scale = Vector3.one;
	// Use this for initialization
	void Start () {
		scale = transform.localScale;
		objTarget = GameObject.Find (objTargetName);
		size = getSize ();
		// objTarget is used without a null check, so the named object must exist at Start.
		Connect ();
	}
	
	float getSize () {
		// Falls back to 1 when there is no Sprite2D, so the stretch equals the raw distance.
		float sz = 1.0f;
		Sprite2D sprite = GetComponent <Sprite2D>();
		if (sprite != null) {
			if (axis.x != 0) {
				sz = sprite.getSize().x;
			} else {
				sz = sprite.getSize().y;
			}
		}
		return sz;
	}
	
	void Connect () {
		
		float angle = Vector2.Angle (axis, (Vector2)objTarget.transform.position - (Vector2)transform.position);
		if (axis.x * (objTarget.transform.position.y - transform.position.y) - axis.y * (objTarget.transform.position.x - transform.position.x) > 0) {
			angle = -angle;
		}
		
		// Vector2.Angle is unsigned (0..180), so the sign is taken from the side of the axis the
		// target lies on.
		transform.rotation = Quaternion.AngleAxis (angle, Vector3.back);
		
		float dist = ((Vector2)(objTarget.transform.position - transform.position)).magnitude;
		// Stretch only x: a 50-unit distance with size 100 halves the original x scale.
		transform.localScale = new Vector3 (scale.x * dist / size, scale.y, scale.z);
	}

	// Update is called once per frame
	void Update () {
		Connect ();
	}
}
