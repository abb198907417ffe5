/*
 * Highlights only the slot whose position equals the count. That child gets alphaOn and a looping
 * ObjectScale; all other children get alphaOff, and any ObjectScale on them is stopped.
 */
using UnityEngine;

public class ProgressBarAssembledOne : ProgressBar 
{
	public bool pulse;
	public float alphaOn = 1.0f;
	public float alphaOff = 0.3f;

	void Start()
	{
		items = new GameObject[transform.childCount];
		for(int i=0;i<items.Length;i++)
		{
			items[i] = transform.GetChild(i).gameObject;
		}
		items = PUBLIC.SortByIndex (items);

		maxCount = items.Length;
	
		Redraw ();
		ready = true;
	}

	
	protected override void Redraw(float count, bool inverted)
	{
		for (int i=0; i<items.Length; i++) 
		{
			ObjectScale c = items[i].GetComponent<ObjectScale>();

			// The match is exact, so a count of 2 lights slot 1 only, while a fractional or zero
			// count lights none.
			if(i+1 == count)
			{
				SetAlpha(items[i], alphaOn);
				if(c == null)
				{
					c = items[i].AddComponent<ObjectScale>();
					c.scaleTime = 1.0f;
					c.scaleTo = 0.9f;
					c.loop = true;
					c.startOnAwake = true;
				}else{
					c.Play();
				}
			}else{
				SetAlpha(items[i], alphaOff);
				if(c != null)
				{
					c.Stop();
				}
			}
		}
	}
}
