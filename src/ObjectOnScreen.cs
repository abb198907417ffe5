/*
 * Wraps the object around the screen each frame unless frozen: passing an edge by margin dx or dy
 * moves it just past the opposite edge.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class ObjectOnScreen : ObjBase
{
	public float dx = 0;
	public float dy = 0;

	void Update()
	{
		if ( !frozen )
		{
			Vector3 pos = transform.position;
			float w = TouchObject.screenToWorldX( Screen.width );
			float h = TouchObject.screenToWorldX( Screen.height );
			Vector2 newPos = new Vector2( pos.x, pos.y );
			if ( pos.x >= w/2 + dx )
			{
				// Using 0.9 of the margin keeps it inside the trigger bound: w=1000, dx=50 sends
				// x=550 to -545, which does not wrap back.
				newPos.x = -w/2 - dx*0.9f;
			}
			if ( pos.x <= -w/2 - dx )
			{
				newPos.x = +w/2 + dx*0.9f;
			}
			if ( pos.y >= h/2 + dy )
			{
				newPos.y = -h/2 - dy*0.9f;
			}
			if ( pos.y <= -h/2 - dy )
			{
				newPos.y = +h/2 + dy*0.9f;
			}
			// newPos is a Vector2, so this sets z to 0.
			transform.position = newPos;
		}
	}

}
