/*
 * Uses its existing children, ordered by PUBLIC.SortByIndex, as the slots, and shows the count by
 * setting each child's alpha to alphaOn or alphaOff instead of cloning prototypes.
 */
using UnityEngine;

public class ProgressBarAssembled : ProgressBar 
{
	public float alphaOn = 1.0f;
	public float alphaOff = 0.3f;

	void Awake()
	{
		items = new GameObject[transform.childCount];
		for(int i=0;i<items.Length;i++)
		{
			items[i] = transform.GetChild(i).gameObject;
		}
		items = PUBLIC.SortByIndex (items);

		// Awake sets maxCount from the children, so the size is known before any Init or Start.
		maxCount = items.Length;
	}

	/// <summary>
	/// Nothing is deleted, since the slots are the object's own children.
	/// </summary>
	protected override void Clear ()
	{}

	void Start()
	{
		Redraw ();
		ready = true;
	}

	
	protected override void Redraw(float count, bool inverted)
	{
		for (int i=0; i<items.Length; i++) 
		{
			// Crossed slots keep whatever alpha they had.
			if(itemsCrossed == null || i>=itemsCrossed.Length || ! itemsCrossed[i])
			{
				if(!inverted)
				{
					if(i+1<=count)
					{
						SetAlpha(items[i], alphaOn);
					}else{
						SetAlpha(items[i], alphaOff);
					}
				}else{
					if(i+1<=count)
					{
						SetAlpha(items[i], alphaOff);
					}else{
						SetAlpha(items[i], alphaOn);
					}
				}
			}
		}
	}
}
