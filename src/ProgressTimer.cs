/*
 * Spaces its slots so that the whole row spans the distance between the two prototypes: for a
 * distance of 100 and maxCount 4, each step is 25 along x.
 */
using UnityEngine;

public class ProgressTimer : ProgressBar 
{
	private Vector2 protoDV = Vector2.zero;

	protected override Vector3 getDV ()
	{
		if (protoOn == null || protoOff == null) 
		{
			return dv;
		}

		if (protoDV == Vector2.zero) 
		{
			protoDV = protoOff.transform.localPosition - protoOn.transform.localPosition;
		}

		if (maxCount <= 0) 
		{
			return dv;
		}

		return Vector3.right * protoDV.magnitude / maxCount;
	}

}
