using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectRotate : TouchObject
{
	public bool startOnAwake = false;
	public string messageToStart;
	public bool loop = false;
	public bool linear = false;
	public float rotationTime = 1;
	public float rotationNumber = 1;
	public int dir = 1;

	float startTime = -1;

	void Start()
	{
		if ( startOnAwake )
		{
			activate();
		}
	}

	void activate()
	{
		if ( startTime < 0 || Time.time > startTime + rotationTime )
		{
			startTime = Time.time;
			string looptype = "none";
			string easetype = "easeInOutSine";
			if ( linear )
			{
				easetype = "linear";
			}
			if ( loop )
			{
				easetype = "linear";
			}
			iTween.RotateBy( gameObject, iTween.Hash( "amount", new Vector3( 0, 0, rotationNumber * dir ), "time", rotationTime, "looptype", looptype, "easetype", easetype, "oncomplete", "onComplete" ) );
		}
	}

	void onComplete()
	{
		if ( loop )
		{
			activate();
		}
	}

	protected override void CatchMessage(string message)
	{
		if ( message != null && message.Length > 0 )
		{
			if ( message == messageToStart )
			{
				activateOnTap();
			}
		}
	}
	
	protected override void onTapAction()
	{
		activate();
	}
}
