using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

[RequireComponent( typeof( Rigidbody ) )]

public class ObjectRigidBody : ObjBase
{
	public System.Action<int> onCollide = null;
	public System.Action<int> onOutScreen = null;
	public float angleMax = 45;

	Rigidbody rigid;
	Vector3 velocity = Vector3.zero;
	float screenWidth = -1;
	float screenHeight = -1;

	public Rigidbody getRigidBody()
	{
		if ( rigid == null )
		{
			rigid = gameObject.GetComponent<Rigidbody>();
		}
		return rigid;
	}
	
	void OnCollisionEnter( Collision info )
	{
		velocity = getRigidBody().velocity;
	}

	void OnCollisionExit( Collision info )
	{
		Vector3 newVel = getRigidBody().velocity;
		float angle =  Mathf.Atan2( Mathf.Abs( newVel.y ), Mathf.Abs( newVel.x ) );
		float maxAngle = angleMax * Mathf.PI / 180;
		if ( Mathf.Abs( angle ) > maxAngle )
		{
			newVel.x = Mathf.Sign( newVel.x ) * Mathf.Tan( maxAngle ) * Mathf.Abs( newVel.y );
		}
		newVel = newVel.normalized * velocity.magnitude;
		getRigidBody().velocity = newVel;
		if ( onCollide != null )
		{
			onCollide( gameObject.GetInstanceID() );
		}
	}

	void Update()
	{
		if ( screenWidth < 0 ) 
		{
			screenWidth = TouchObject.screenToWorldX( Screen.width );
		}
		if ( screenHeight < 0 ) 
		{
			screenHeight = TouchObject.screenToWorldY( Screen.height );
		}
		Vector3 pos = transform.position;
		if ( pos.x < -screenWidth/2 || pos.x > screenWidth/2 || pos.y < -screenHeight/2 || pos.y > screenHeight/2 )
		{
			if ( onOutScreen != null )
			{
				onOutScreen( gameObject.GetInstanceID() );
			}
		}
	}
}
