/*
 * Collects copies of the objects it is given, stacked upward with one copy per AddCount, instead
 * of drawing a fixed row. maxCount follows the number of items collected. Reset removes the
 * crosses, the items and every child, and Start calls Reset so the bar begins empty.
 */
using UnityEngine;

public class ProgressBarCollector : ProgressBar 
{
	public float dY = 30.0f;


	void Start () 
	{
		Reset ();
		
		ready = true;
	}

	public override void Reset ()
	{
		if (itemsCrossed != null) 
		{
			foreach(GameObject o in itemsCrossed)
			{
				Delete(o);
			}
		}
		itemsCrossed = null;

		if (items != null) 
		{
			foreach(GameObject o in items)
			{
				Delete(o);
			}
		}
		items = null;

		if (transform.childCount > 0) 
		{
			GameObject[] childs = new GameObject[transform.childCount];

			for(int i=0;i<transform.childCount; i++)
			{
				childs[i] = transform.GetChild(i).gameObject;
			}

			for(int i=0;i<childs.Length; i++)
			{
				Delete(childs[i]);
			}
		}
		
		currCount = 0;
	}

	/// <summary>
	/// Empty, so SetCount and Init change only the stored count.
	/// </summary>
	protected override void Redraw(float count, bool inverted)
	{
	}

	public override void AddCount(GameObject proto)
	{
		// n is the index after the current count. A crossed entry at that index blocks the add and
		// leaves the count unchanged.
		int n = Mathf.RoundToInt (GetCount () + 1);
		UnityEngine.Debug.Log ("AddCount name=" + name + " n=" + n);

		if (itemsCrossed == null || n >= itemsCrossed.Length || itemsCrossed [n] == null) 
		{
			currCount ++;

			GameObject go = GameObject.Instantiate (proto, transform.position, transform.rotation) as GameObject;
			RedrawSprite (go);
			SetAlpha (go, 1.0f);

			if (items == null) 
			{
				items = new GameObject[1];
			} else {
				GameObject[] items = new GameObject[this.items.Length + 1];
				for (int i = 0; i < this.items.Length; i++) {
					items [i] = this.items [i];
				}
				this.items = items;
			}

			items [items.Length - 1] = go;
			maxCount = this.items.Length;

			go.transform.parent = transform;
			// Each item sits dY higher than the previous one and 0.1 further along -z, so the
			// third item lands at (0, 2*dY, -0.2).
			go.transform.localPosition = Vector3.up * (float)(maxCount - 1) * dY + 0.1f * (maxCount -1) * Vector3.back;
		}

		UnityEngine.Debug.Log ("AddCount ProgressBarCollector: " + name + " maxCount=" + maxCount);
	}
}
