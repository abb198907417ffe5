using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


[RequireComponent (typeof (Rigidbody))]
public class ObjectRigid : TouchObject
{
	public float torqueForce = 10f;
	public float delayAnimation;
	float dTime;

	protected override void onTouchAction()
	{
		if ( dTime >= delayAnimation )
		{
			GetComponent<Rigidbody>().AddTorque( 0, 0, 100 );
			dTime = 0;
			print( "rigid torqued" );
		}
	}
	protected override void Update_This()
	{
		dTime = Mathf.Min( dTime + Time.deltaTime, delayAnimation );
	}
}
