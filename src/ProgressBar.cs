/*
 * Draws a count as a row of maxCount copies of two hidden child prototypes, one for filled slots
 * and one for empty slots, and keeps currCount as the value shown. Start finds the prototypes and
 * their spacing, draws once if maxCount is already positive, and then sets ready. Before ready is
 * set, Init and SetCount only store values. Each redraw rebuilds every slot that has no cross, so
 * slots marked by SetCross keep their object. AddCount(int, float) starts a timed run that Update
 * spreads over frames until the whole amount has been added.
 */
using UnityEngine;

public class ProgressBar : ObjBase 
{
	public enum Align
	{
		CENTER,
		LEFT,
		RIGHT
	};

	/// <summary>
	/// -1 means unset. Init ignores sizes that are not above zero, and Start draws nothing until
	/// this is positive.
	/// </summary>
	public int maxCount = -1;
	public bool invertedScale = false;

	public GameObject protoOff;
	public GameObject protoOn;
	public Align align;
	public string iconCrossPic = "icon-close.png";

	protected GameObject[] items;
	protected GameObject[] itemsCrossed;
	/// <summary>
	/// Spacing between neighbouring slots, taken as the absolute per-axis distance between the two
	/// prototypes.
	/// </summary>
	protected Vector3 dv = Vector3.zero;

	protected float currCount = -1.0f;
	protected bool ready = false;

	/// <summary>
	/// These hold the amount still to add in a timed run, the value that run ends on, and the times
	/// at which the run ends and was last advanced.
	/// </summary>
	protected float addCountSumm;
	protected float addCountEnd;
	protected float stopCountTime = -1;
	protected float lastCountTime = -1;

	void Start () 
	{
		defineProtos ();	

		if (maxCount > 0)
		{
			Redraw (GetCount(), invertedScale);
		}

		ready = true;
	}

	public void Init(int maxCount)
	{
		Init(maxCount, 0);
	}

	public void Init(int maxCount, float count)
	{
		if (maxCount > 0) 
		{
			// A different size needs new arrays, so the old slot objects are removed first; Redraw
			// then allocates items at the new length.
			if(this.maxCount >0 && this.maxCount != maxCount)
			{
				Clear();
			}
			this.maxCount = maxCount;
			this.currCount = count;
		}
		

		if (ready)
		{
			Redraw (count, invertedScale);
		}
	}

	protected virtual void Clear()
	{
		if (items != null) 
		{
			foreach(GameObject o in items)
			{
				Delete(o);
			}
		}
		items = null;

		if (itemsCrossed != null) 
		{
			foreach(GameObject o in itemsCrossed)
			{
				Delete(o);
			}
		}
		itemsCrossed = null;
	}

	protected virtual Vector3 getDV()
	{
		return dv;
	}

	private void defineProtos()
	{
		// Only unset prototypes are filled from the children, and for each marker the first
		// matching child name is kept.
		if (protoOn == null || protoOff == null) 
		{
		
			for(int i=0;i<transform.childCount;i++)
			{
				GameObject go = transform.GetChild(i).gameObject;
				if(protoOff == null && go.name.Contains ("-off"))
				{
					protoOff = go;
				}
				if(protoOn == null && go.name.Contains ("-on"))
				{
					protoOn = go;
				}
			}

		}


		if (protoOn != null && protoOff != null) 
		{
			dv = (protoOn.transform.localPosition - protoOff.transform.localPosition);
			dv = new Vector3 (Mathf.Abs(dv.x), Mathf.Abs(dv.y), Mathf.Abs(dv.z));

			// The prototypes stay hidden so they never show as slots themselves; Redraw shows them
			// only while it clones them.
			protoOn.SetActive (false);
			protoOff.SetActive (false);
		}

	}

	protected void Redraw()
	{
		Redraw(currCount, invertedScale);
	}

	protected virtual void Redraw(float count, bool inverted)
	{
		// Clones copy the active state of their prototype, so both prototypes are shown while
		// copying and hidden again at the end.
		protoOn.SetActive (true);
		protoOff.SetActive (true);

		dv = getDV ();

		if (items == null) 
		{
			items = new GameObject[maxCount];
		}

		for (int i=0; i<maxCount; i++) 
		{
			// A slot with a cross in itemsCrossed is skipped, keeping its object and the cross
			// parented to it.
			if(itemsCrossed == null || i>=itemsCrossed.Length || itemsCrossed[i] == null)
			{
				Vector3 localScale = Vector3.one;

				GameObject go = null;
				Delete(items[i]);
				if(!inverted)
				{
					// Slot i is filled when i+1 <= count: with count 2.5, slots 0 and 1 are filled
					// and slot 2 is not.
					if(i+1<=count)
					{
						go = Instantiate (protoOn);
						localScale = protoOn.transform.localScale;
					}else{
					go = Instantiate (protoOff);
						localScale = protoOff.transform.localScale;
					}
				}else{
					if(i+1<=count)
					{
						go = Instantiate (protoOff);
						localScale = protoOff.transform.localScale;
					}else{
						go = Instantiate (protoOn);
						localScale = protoOn.transform.localScale;
					}
				}
				go.transform.parent = transform;
				go.transform.localScale = localScale;

				switch (align) 
				{
				case Align.LEFT:
					{
						go.transform.localPosition = dv * (float)i;
						break;
					}
				case Align.RIGHT:
					{
						// Right alignment mirrors the positions, so slot 0 sits furthest along dv,
						// at dv*(maxCount-1).
						go.transform.localPosition = dv * (float)(maxCount -1) - dv * (float)i ;
						break;
					}
				default :
					{
						// Centred: with maxCount 3 and dv (10,0,0), the slots land at x = -10, 0
						// and 10.
						go.transform.localPosition = dv * (float)i - dv * (float)(maxCount-1) * 0.5f;
						break;
					}
				}
				
				items[i] = go;
				RedrawSprite(go);
			}
		}
		
		protoOn.SetActive (false);
		protoOff.SetActive (false);
	}

	public float GetCount()
	{
		return currCount;
	}

	public void SetCount(float count)
	{
		currCount = count;

		if (ready) 
		{
			Redraw (GetCount (), invertedScale);
		}
	}

	public virtual void SetCross(int n)
	{
		// itemsCrossed grows to n+1 entries, keeping the existing crosses and leaving the new
		// entries null.
		if (itemsCrossed == null || n >= itemsCrossed.Length) 
		{
			if (itemsCrossed == null) 
			{
				itemsCrossed = new GameObject[n+1];
				for(int i=0;i<itemsCrossed.Length;i++)
				{
					itemsCrossed[i] = null;
				}
			}else{
				GameObject[] items = new GameObject[n+1];
				for(int i=0;i<items.Length;i++)
				{
					if(i<itemsCrossed.Length)
					{
						items[i] = itemsCrossed[i];
					}else{
						items[i] = null;
					}
				}
				itemsCrossed = items;
			}
		}

		// If slot n is drawn, the cross sprite is parented to it, offset half a unit along -z.
		// Otherwise a placeholder object still marks n as crossed, so later redraws skip that
		// slot.
		if (items != null && n < items.Length)
		{
			GameObject go = ResourceManager.createSprite ("interface", iconCrossPic);
			go.transform.parent = items [n].transform;
			go.transform.localPosition = Vector3.back * 0.5f;
			itemsCrossed[n] = go;
		}else{
			itemsCrossed[n] = new GameObject("CROSS-GHOST");
		}
	}


	public virtual void AddCount(GameObject obj)
	{
		// A negative (unset) count starts from zero, so the first AddCount shows 1.
		if(currCount < 0) currCount = 0;

		SetCount (currCount + 1);
	}

	public void AddCount()
	{
		AddCount (null);
	}

	public void DecCount()
	{
		// Clamped so that decreasing never goes below zero.
		float r = Mathf.Max (0, GetCount() - 1);

		SetCount (r);
	}

	public virtual void Reset()
	{
		currCount = 0;

		// Crosses are removed before the redraw, so every slot is rebuilt as empty.
		if (itemsCrossed != null) 
		{
			foreach(GameObject o in itemsCrossed)
			{
				Delete(o);
			}
		}
		itemsCrossed = null;

		SetCount (0);
	}

	public void AddCount(int countSumm, float dtime)
	{
		lastCountTime = Time.time;
		// The run lasts dtime seconds from now, and the amount is added on top of the current
		// count, so addCountEnd is the value reached when it finishes.
		stopCountTime = lastCountTime + dtime;
		addCountSumm = countSumm;
		addCountEnd = currCount + countSumm;
	}

	void Update()
	{
		// addCountSumm drops to zero on the final step, which ends the run.
		if (addCountSumm != 0) 
		{
			float dtime = Time.time - lastCountTime;

			// Each frame takes its share of the remaining time and of the remaining amount; the
			// last step (k = 1) ends at exactly the sum, whatever the shares rounded to.
			float span = stopCountTime - lastCountTime;
			float k = span > 0 ? Mathf.Min(1.0f, dtime / span) : 1.0f;
			// With 4 to add over 2 s and a 0.5 s frame, k is 0.25 and 1 is added, leaving 3 to add
			// over the remaining 1.5 s.
			float add = addCountSumm * k;

			currCount += add;
			addCountSumm -= add;
			if (k >= 1) currCount = addCountEnd;

			lastCountTime = Time.time;
			Redraw();
		}
	}
}
