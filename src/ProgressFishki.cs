/*
 * Places child markers along x by value and enlarges the one furthest right. The first marker's
 * starting x sets the range: values from 0 to maxValue map from that x to its mirror, so a start
 * of -50 puts 0 at -50 and maxValue at 50.
 */
using UnityEngine;

public class ProgressFishki : ObjBase 
{
	public float maxValue = 100;
	public float scaleFirst = 1.0f;
	public float scaleOthers = 0.5f;

	private GameObject[] fishki;
	private Vector3 startPos;

	void Awake()
	{
		if (fishki == null) 
		{
			Init();
		}
	}

	private void Init()
	{
		fishki = PUBLIC.SortByIndex(GetChilds());

		startPos = fishki [0].transform.localPosition;
	}

	private float getX(float val)
	{
		float k = Mathf.Max (0, Mathf.Min (1.0f, val / maxValue));
		float result = startPos.x + Mathf.Abs(startPos.x) * 2.0f * k;

		return result;
	}

	public void SetValues(float[] values)
	{
		if (fishki == null) 
		{
			Init();
		}

		// Values beyond the number of markers are ignored, and markers without a value keep their
		// position.
		for(int i=0;i<values.Length; i++)
		{
			if(i<fishki.Length)
			{
				Vector3 v = fishki[i].transform.localPosition;
				v.x = getX(values[i]);
				fishki[i].transform.localPosition = v;
			}
		}

		// find maximum
		int maxIx = 0;
		// Ties keep the lower index, since only a strictly greater x replaces the current one.
		for (int i=1;i<fishki.Length; i++) 
		{
			if(fishki[i].transform.localPosition.x > fishki[maxIx].transform.localPosition.x)
			{
				maxIx = i;
			}
		}

		// scale them
		for (int i=0;i<fishki.Length; i++) 
		{
			if(i != maxIx)
			{
				fishki[i].transform.localScale = Vector3.one * scaleOthers;
			}else{
				fishki[i].transform.localScale = Vector3.one * scaleFirst;
			}
		}
	}

}
