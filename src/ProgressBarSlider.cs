/*
 * Moves the first child along x across a width of scaleWidth centred on zero: count 0 gives
 * -scaleWidth/2 and count maxCount gives +scaleWidth/2.
 */
using UnityEngine;

public class ProgressBarSlider : ProgressBar 
{
	public float scaleWidth = 100;

	private GameObject pointer;

	void Awake()
	{
		pointer = transform.GetChild (0).gameObject;
	}

	protected override void Redraw(float count, bool inverted)
	{
		float x = count * scaleWidth / maxCount - scaleWidth/2;

		Vector3 v = pointer.transform.localPosition;
		v.x = x;

		pointer.transform.localPosition = v;
	}
}
