using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectOnSlideAction : ObjBase
{
	public string onSlideMessage = null;
	public System.Action onSlideAction = null;
	public Vector2 slideSize = new Vector2( 100, 0 );
	public bool onSlideDestroy = false;

	Vector2 startPos = TouchObject.NULL_VECTOR2;

	void Update()
	{
		if ( TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2 )
		{
			Vector2 newPos = TouchObject.getTouchPoint();
			if ( startPos != TouchObject.NULL_VECTOR2 )
			{
				Vector2 dPos = newPos - startPos;
				if ( ( slideSize.x != 0 && Mathf.Abs( dPos.x ) >= Mathf.Abs( slideSize.x ) ) || ( slideSize.y != 0 && Mathf.Abs( dPos.y ) >= Mathf.Abs( slideSize.y )  ) )
				{
					startPos = newPos;
					SendMessage( onSlideMessage );
					if ( onSlideAction != null )
					{
						onSlideAction();
					}
					if ( onSlideDestroy )
					{
						Delete();
					}
				}
			}
			else
			{
				startPos = newPos;
			}
		}
		else
		{
			startPos = TouchObject.NULL_VECTOR2;
		}
	}

}
