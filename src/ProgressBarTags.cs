/*
 * Shows the count by activating the leading part of all scene objects that carry itemsTag. The
 * objects are fetched on the first redraw, either in index order or shuffled. Each SetCross call
 * lowers the effective count by one.
 */
using UnityEngine;

public class ProgressBarTags : ProgressBar 
{
	public string itemsTag = "ITEM";
	public bool random = false;

	private int countCross = 0;

	private GameObject[] getItems()
	{
		GameObject[] gs = GameObject.FindGameObjectsWithTag (itemsTag);
		if (!random) 
		{
			gs = PUBLIC.SortByIndex (gs);
		} else 
		{
			for(int i=0;i<gs.Length;i++)
			{
				int j = Random.Range(0, gs.Length);

				GameObject t = gs[i];
				gs[i] = gs[j];
				gs[j] = t;
			}
		}

		return gs; 
	}

	protected override void Redraw(float count, bool inverted)
	{
		if (items == null) 
		{
			items = getItems();
		}

		// With 20 items, maxCount 10 and count 3, n = 6 objects are active.
		int n = Mathf.FloorToInt (items.Length * (count - countCross) / maxCount);
		n = Mathf.Max (0, Mathf.Min (n, items.Length));

		for(int i=0;i<items.Length;i++)
		{
			if(i<n)
			{
				items[i].SetActive (true);
			}else 
			{
				items[i].SetActive (false);
			}
		}

	}

	public override void SetCross(int n)
	{
		countCross++;
	}

}
