/*
 * Holds the load slots of one side of the scale and reports how heavy that side is. Each child is
 * a slot whose first child marks where, and at what size, a placed visual should appear; Awake
 * records and removes these markers, then hides the slots. Add fills the first empty slot with a
 * clone of the given visual, and GetCount sums the descendants of all slots as the side's weight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
#pragma warning disable CS0219, CS0414
public class GameBallanceLoad_Target : ObjBase
{
	private GameObject[] cells;
	private Vector3[] posList;
	private Vector3[] scaleList;
	private float[] alphaList;

	void Awake()
	{
		cells = new GameObject[transform.childCount];
		posList = new Vector3[cells.Length];
		scaleList = new Vector3[cells.Length];
		alphaList = new float[cells.Length];
		for (int i = 0; i < cells.Length; i++)
		{
			cells[i] = transform.GetChild(i).gameObject;
			// Each slot needs at least one child; its local position and scale become the default
			// placement.
			GameObject pholder = cells[i].transform.GetChild(0).gameObject;
			posList[i] = pholder.transform.localPosition;
			scaleList[i] = pholder.transform.localScale;
			alphaList[i] = GetAlpha(cells[i]);
			Delete(pholder);
			cells[i].SetActive(false);
		}
	}

	GameObject AddItem(GameObject visual, int index)
	{
		GameObject cell = cells[index];
		Vector3 pos = posList[index];
		Vector3 scale = scaleList[index];
		cell.SetActive(true);
		SetAlpha(cell, 0);
		iTween.FadeTo(cell, alphaList[index], 0.5f);
		// Any existing children replace the recorded placement with the first child's, and all of
		// them are deleted, so the slot holds only the new visual.
		if (cell.transform.childCount > 0)
		{
			for (int i = 0; i < cell.transform.childCount; i++)
			{
				GameObject obj = cell.transform.GetChild(i).gameObject;
				if (i == 0)
				{
					pos = obj.transform.localPosition;
					scale = obj.transform.localScale;
				}
				Delete(obj);
			}
		}

		GameObject scell = Instantiate(visual, cell.transform.position, cell.transform.rotation) as GameObject;
		scell.transform.parent = cell.transform;
		scell.transform.localPosition = pos;
		scell.transform.localScale = scale;
		SetAlpha(scell, 1);
		iTween.Stop(scell, true);
		return cell;
	}

	int getFreeIndex()
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].transform.childCount < 1)
				return i;
		}
		return -1;
	}

	public GameObject Add(GameObject visual)
	{
		GameObject obj = null;
		int i = getFreeIndex();
		if (i >= 0 && i < cells.Length)
		{
			obj = AddItem(visual, i);
			i++;
		}

		return obj;
	}

	public int GetCount()
	{
		int count = 0;
		for (int i = 0; i < cells.Length; i++)
		{
			count += GetChildCount(cells[i]);
		}

		return count;
	}
}
