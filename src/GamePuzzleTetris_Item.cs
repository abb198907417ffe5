/*
 * A movable piece made of its child cells: it records where each cell starts, moves on the shared
 * grid within range, rotates in 90-degree steps, and reports being in place when every cell is
 * back near its start. Finish fades the cells and then calls the supplied callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePuzzleTetris_Item : ObjBase
{
	public GameObject itemBg;

	List<GameObject> items;
	/// <summary>
	/// Scene positions of the cells at Awake, which OnPlace compares against.
	/// </summary>
	List<Vector3> itemsBasePos;

	bool enabled = true;

	bool touched = false;
	Vector2 startTouchPos = Vector2.zero;

	float angle = 0;

	System.Action onComplete;

	public Rect range = new Rect();
	public Vector2 step = Vector2.zero;

	void Awake() {
		items = new List<GameObject>();
		itemsBasePos = new List<Vector3>();
		for (int i = 0; i < transform.childCount; ++i) {
			GameObject go = transform.GetChild(i).gameObject;
			items.Add(go);
			itemsBasePos.Add(go.transform.position);
			// Cells move one unit along -z while in play; onFinishComplete moves them back by the
			// same amount.
			go.transform.position += Vector3.back;
		}
	}
	void Start() {
		for (int i = 0; i < items.Count; ++i) {
			GameObject bgItem = (GameObject)GameObject.Instantiate(itemBg);
			bgItem.transform.parent = items[i].transform;
			bgItem.transform.localPosition = Vector3.forward*0.5f;
			bgItem.transform.localScale = Vector3.one;
		}
	}

	public List<GameObject> GetItems() {
		return items;
	}

	public void Move(Vector3 dir) {
		if (enabled) {
			Vector3 v = transform.position + new Vector3(dir.x*step.x, dir.y*step.y, 0);
			// Clamping applies to the item origin, not its cells, so cells may lie outside range.
			v.x = Mathf.Max(range.xMin, Mathf.Min(range.xMax, v.x));
			v.y = Mathf.Max(range.yMin, Mathf.Min(range.yMax, v.y));
			v.z = transform.position.z;
			transform.position = v;
		}
	}
	public void Rotate(float dAngle) {
		if (enabled) {
			angle += dAngle;
			if (angle >= 360) angle -= 360;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}
	public bool Enabled { get { return enabled; } set { 
		enabled = value;
			foreach (GameObject item in items) {
				Collider col = item.GetComponent<Collider>();
				if (col != null) col.enabled = enabled;
			}
			
		}
	}

	public bool OnPlace() {
		for (int i = 0; i < items.Count; ++i) {
			// Each cell must be within a quarter of the step length of its own spot; step (1,1)
			// gives about 0.35. Cells are matched by index, so a symmetric shape counts only when
			// each cell returns to its own place.
			if (((Vector2)items[i].transform.position - (Vector2)itemsBasePos[i]).magnitude > step.magnitude * 0.25f) return false;
		}
		return true;
	}

	public void Finish(float dt, System.Action onComplete) {
		enabled = false;
		this.onComplete = onComplete;
		if (transform.childCount > 0) {
			for (int i = 0; i < transform.childCount; ++i) {
				GameObject ch = transform.GetChild(i).gameObject;
				GameObject ch_item = ch.transform.GetChild(0).gameObject;
				// Only the last child's fade reports completion, so onComplete fires once.
				if (i == transform.childCount-1) {
					iTween.FadeTo(ch_item, iTween.Hash("alpha", 0, "time", dt, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onFinishComplete"));
				}
				else {
				
					iTween.FadeTo(ch_item, iTween.Hash("alpha", 0, "time", dt, "easetype", "linear"));
				}
				iTween.ScaleTo(ch_item, Vector3.one*1.1f, dt);
			}
		}
	
	}

	void onFinishComplete() {
		for (int i = 0; i < transform.childCount; ++i) {
			GameObject ch = transform.GetChild(i).gameObject;
			ch.transform.position += Vector3.forward;
		}
		if (onComplete != null) onComplete();
	}

}
