using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectRain : TouchObject
{
	public string messageToStart;
	public string onFinishMessage;
	public float animationSpeedRate = 1;
	public float rainTime = 4;
	public bool killOnFinish = true;
	
	ObjectAnimator animator;
	float startTime = -1;
	ArrayList sprs;
	bool killThis = false;

	void Start()
	{
		animator = GetComponent<ObjectAnimator>();
		if ( animator == null )
		{
			animator = gameObject.AddComponent<ObjectAnimator>();
		}
		animator.setSpeed( animator.getSpeed() * animationSpeedRate );
		animator.isLoop = false;
		animator.stopPlay();
		sprs = getSprs();
		setAllAlpha( 0 );
	}

	ArrayList getSprs()
	{
		ArrayList arr = new ArrayList();
		for ( int i = 0; i < transform.childCount; i ++ )
		{
			GameObject obj = transform.GetChild( i ).gameObject;
			SpriteTextureMap2D stm = obj.GetComponent<SpriteTextureMap2D>();
			if ( stm != null )
			{
				arr.Add( stm );
			}
		}
		if ( arr.Count < 1 )
		{
			arr = null;
		}
		return arr;
	}

	void setAllAlpha( float alpha )
	{
		if ( sprs != null )
		{
			for ( int i = 0; i < sprs.Count; i ++ )
			{
				SpriteTextureMap2D stm = ( SpriteTextureMap2D ) sprs[i];
				stm.setAlpha( alpha );
			}
		}
	}

	void Go()
	{
		startTime = Time.time;
		animator.isLoop = true;
		animator.stopPlay();
	}

	protected override void Update_This()
	{
		float dtime = Time.time - startTime;
		if ( startTime > 0 )
		{
			if ( dtime <= rainTime )
			{
				float alpha2 = Mathf.Min( 1, 2 * Mathf.Sin( Mathf.PI * dtime/ rainTime ));
				setAllAlpha( alpha2 );
			}
			else
			{
				if ( onFinishMessage != null && onFinishMessage.Length > 0 )
				{
					SendMessage( onFinishMessage );
				}
				startTime = -1;
				animator.isLoop = false;
				animator.stopPlay();
				if ( killOnFinish )
				{
					killThis = true;
				}
			}
		}

		if ( killThis )
		{
			Delete( gameObject );
		}
	}

	protected override void onTapAction()
	{
		Go();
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
}
