using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectPipeline : ObjBase
{
	public string onCompleteMessage = null;
	ArrayList pipes = null;

	void Awake()
	{
		for ( int i = 0; i < transform.childCount; i ++ )
		{
			GameObject obj = transform.GetChild( i ).gameObject;
			if ( obj.tag != "STATIC" )
			{
				ObjectRotorTap rotor = obj.AddComponent<ObjectRotorTap>();
				rotor.randomStartRotation = true;
				
				rotor.delayTap = 0.5f;
				if ( pipes == null )
				{
					pipes = new ArrayList();
				}
				pipes.Add( rotor );
			}
		}
	}

	void Update()
	{
		if ( pipes != null )
		{
			int nRotated = 0;
			for ( int i = 0; i < pipes.Count; i ++ )
			{
				ObjectRotorTap rotor = ( ObjectRotorTap )pipes[i];
				if ( rotor.isRotated() )
				{
					nRotated ++;
				}
			}
			if ( nRotated == 0 )
			{
				onComplete();
			}
		}
	}

	void addScaler( GameObject obj )
	{
		ObjectScale scaler = obj.AddComponent<ObjectScale>();
		scaler.scaleTo = 1.2f;
		scaler.scaleTime = 0.5f;
		scaler.startOnAwake = true;
	}

	void onComplete()
	{
		pipes.Clear();
		pipes = null;
		if ( onCompleteMessage != null && onCompleteMessage.Length > 0 )
		{
			SendMessage( onCompleteMessage );
		}
		for ( int i = 0; i < transform.childCount; i ++ )
		{
			GameObject obj = transform.GetChild( i ).gameObject;
			addScaler( obj );
			if ( obj.GetComponent<Collider>() != null )
			{
				obj.GetComponent<Collider>().enabled = false;
			}
		}
	}

}
