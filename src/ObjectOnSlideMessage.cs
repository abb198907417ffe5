using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectOnSlideMessage : TouchObject
{
	public string onSlideMessage = null;
	public float toActionLength = 100;
	public float slideDirection = 0;
	public bool activateOnce = true;

	float dslide = 0;
	Vector2 firstTouchPos = TouchObject.NULL_VECTOR2;

	protected override void Update_This()
	{
		if ( onSlideMessage != null && onSlideMessage.Length > 0 )
		{
			if ( TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2 )
			{
				Vector2 newPos = TouchObject.getTouchPoint();
				if ( firstTouchPos != TouchObject.NULL_VECTOR2 )
				{
					Vector2 delta = newPos - firstTouchPos;
					float dirSlide = Mathf.Atan2( delta.y, delta.x ) * 180 / Mathf.PI;
					float ddir = Mathf.Abs( slideDirection - dirSlide );
					if ( ddir > 180 )
					{
						ddir = 360 - ddir;
					}
					if ( ddir < 45 )
					{
						dslide = delta.magnitude;
						
						if ( dslide >= toActionLength )
						{
							SendMessage( onSlideMessage );
							if ( activateOnce )
							{
								onSlideMessage = null;
							}
							dslide = 0;
							firstTouchPos = TouchObject.NULL_VECTOR2;
						}
					}
				}
				else
				{
					firstTouchPos = newPos;
					dslide = 0;
				}
			}
			else
			{
				firstTouchPos = TouchObject.NULL_VECTOR2;
			}
		}
	}

}
