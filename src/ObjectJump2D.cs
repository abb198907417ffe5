using UnityEngine;

/// <summary>
/// ObjectJump along jumpVector instead of up: out to jumpVector and back to the start in jumpTime,
/// on the same profile as the jump's height.
/// </summary>
public class ObjectJump2D : ObjectJump
{
	public Vector3 jumpVector;

	private bool jumping = false;
	private Vector3 startPos;
	private float startTime;

	protected override void onTapAction()
	{
		if (!jumping)
		{
			jumping = true;
			startPos = transform.localPosition;
			startTime = Time.time;
		}
		base.onTapAction();
	}

	protected override void Update_This()
	{
		if (jumping)
		{
			float t = (Time.time - startTime) / jumpTime;
			if (t < 1)
			{
				// 4t(1-t) is the jump's height as a share of jumpHeight: 0 at both ends, 1 halfway.
				transform.localPosition = startPos + jumpVector * (4 * t * (1 - t));
			}
			else
			{
				transform.localPosition = startPos;
				jumping = false;
				StopJump();
			}
		}
	}
}
