/*
 * Shows the count by scaling the first child from its starting scale by count/maxCount, clamped to
 * 0..1 and reversed when inverted. With scaleTime above zero, iTween animates the change after any
 * earlier tween on the child is stopped.
 */
using UnityEngine;

public class ProgressBarScale : ProgressBar 
{
	public float scaleTime = 0.0f;
	private GameObject filler;
	private Vector3 scaleBase = Vector3.one;

	void Awake()
	{
		filler = transform.GetChild (0).gameObject;
		scaleBase = filler.transform.localScale;

		if (currCount < 0) 
		{
			currCount = 0;
		}
	}

	protected override void Redraw(float count, bool inverted)
	{
		currCount = count;

		float k = Mathf.Max (0, Mathf.Min (1.0f, count / maxCount));
		if (inverted) 
		{
			k = 1.0f - k;
		}

		Vector3 newScale = scaleBase * k;

		iTween.Stop (filler);
		if (scaleTime > 0) 
		{
			iTween.ScaleTo (filler, iTween.Hash ("scale", newScale, "time", scaleTime, "easetype", "linear"));
		} else 
		{
			filler.transform.localScale = newScale;
		}
	}

}
