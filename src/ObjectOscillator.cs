using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectOscillator : TouchObject
{
	public string messageToStart;
	public string messageOnFinish;
	public float maxDX = 20;
	public float maxDY = 20;
	public float dir = 0; //0 - random
	public float actionTime = 1;
	public float oscillNum = 3;
	public bool startOnAwake = false;
	public bool loop = false;
	public bool half = false;

	bool isON = false;
	float startTime = 0;
	Vector3 startPosition = Vector3.zero;
	float dirSignX = 1;
	float dirSignY = 1;

	void Start()
	{
		if ( startOnAwake )
		{
			activate();
		}
	}

	protected override void Update_This()
	{
		if ( isON )
		{
			float dtime = Time.time - startTime;
			if ( dtime >= actionTime )
			{
				if ( loop )
				{
					startTime = Time.time;
				}
				else
				{
					isON = false;
					if ( messageOnFinish != null && messageOnFinish.Length > 0 )
					{
						SendMessage( messageOnFinish );
					}
				}
				transform.localPosition = startPosition; 
			}
			else
			{
				transform.localPosition = startPosition + getVector( dtime );
			}
		}
	}

	Vector3 getVector( float dtime )
	{
		float dxO = Mathf.Sin(oscillNum * 2 * Mathf.PI * dtime/actionTime);
		float dyO = Mathf.Sin(oscillNum * 2 * Mathf.PI * dtime/actionTime);
		float dx = (dirSignX * dxO * maxDX * (actionTime - dtime)/actionTime);
		float dy = (dirSignY * dyO * maxDY * (actionTime - dtime)/actionTime);
		if ( loop )
		{
			dx = dirSignX * maxDX * dxO;
			dy = dirSignY * maxDY * dyO;
		}
		if ( half )
		{
			dx = Mathf.Abs( dx ) * dirSignX;
			dy = Mathf.Abs( dy ) * dirSignY;
		}
		return new Vector3( dx, dy, 0 ); 
	}

	void activate()
	{
		if ( !isON )
		{
			isON = true;
			if ( dir == 0 )
			{
				dirSignX = 1 - 2 * Mathf.Round( UnityEngine.Random.Range( 0f, 1f ) );
				dirSignY = 1 - 2 * Mathf.Round( UnityEngine.Random.Range( 0f, 1f ) );
			}
			else
			{
				dirSignX = dirSignY = dir;
			}
			startTime = Time.time;
			startPosition = transform.localPosition;
		}
	}

	public void Stop()
	{
		isON = false;
		startTime = 0;
		transform.localPosition = startPosition;
	}

	protected override void CatchMessage(string message)
	{
		if ( message != null && message.Length > 0 )
		{
			if ( message == messageToStart )
			{
				activate();
			}
		}
	}
	
	protected override void onTapAction()
	{
		activate();
	}
}
