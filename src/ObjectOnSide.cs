using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ObjectOnSide : TouchObject
{
	public enum AlignX
	{
		NONE = 0,
		LEFT,
		RIGHT
	}
	public enum AlignY
	{
		NONE = 0,
		BOTTOM,
		TOP
	}

	public AlignX alignX;
	public AlignY alignY;

	float DX, DY;

	float screen2World( float xy )
	{
		return TouchObject.screenToWorldX( xy );
	}

	void Start()
	{
		float newDX = screen2World( Screen.width/2f );
		float newDY = screen2World( Screen.height/2f );
		if ( newDX != DX || newDY != DY )
		{
			DX = newDX;
			DY = newDY;
			Redraw();
		}
	}

	void Redraw()
	{
		Vector3 pos = transform.localPosition;
		
		switch ( alignX )
		{
		case AlignX.LEFT:
			pos.x = -DX;
			break;
		case AlignX.RIGHT:
			pos.x = DX;
			break;
		}
		switch ( alignY )
		{
		case AlignY.BOTTOM:
			pos.y = -DY;
			break;
		case AlignY.TOP:
			pos.y = DY;
			break;
		}
		transform.localPosition = pos;
	}

}
