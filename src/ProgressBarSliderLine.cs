/*
 * Stretches the first child along x only, by count/maxCount clamped to 0..1 and reversed when
 * inverted, keeping its starting y and z scale.
 */
using UnityEngine;

public class ProgressBarSliderLine : ProgressBar 
{
	private GameObject filler;
	private Vector3 scaleBase = Vector3.one;

	void Awake()
	{
		filler = transform.GetChild (0).gameObject;
		scaleBase = filler.transform.localScale;

		// An unset count becomes zero.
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

		filler.transform.localScale = new Vector3 (scaleBase.x * k, scaleBase.y, scaleBase.z);
	}

}
