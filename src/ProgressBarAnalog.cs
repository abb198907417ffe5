/*
 * Shows the count as the rotation of a child arrow. count/maxCount, clamped to 0..1, is mapped
 * linearly onto angleMin..angleMax, and only the difference from the arrow's current z angle is
 * applied.
 */
using UnityEngine;

public class ProgressBarAnalog : ProgressBar 
{
	public string arrowName = "arrow";

	public float angleMin = -45.0f;
	public float angleMax = 45.0f;

	private GameObject arrow;

	protected override void Redraw (float count, bool inverted)
	{
		if(arrow == null)
		{
			arrow = findWithNameDeep (arrowName);
		}

		float k = Mathf.Min (1.0f, Mathf.Max (0.0f, count / maxCount));
		float angle = angleMin + (angleMax - angleMin) * k;

		if (angle > 0.0f) 
		{
			angle = 360.0f - angle;
		}
		else
		{
			angle = -angle;
		}

		float dA = angle - arrow.transform.rotation.eulerAngles.z;

		arrow.transform.Rotate (new Vector3 (0, 0, dA));

	}

}
