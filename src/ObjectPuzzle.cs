using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ObjectPuzzle : ObjBase
{
	public AudioClip onCompleteAudio;
	public string onCompleteMessage;
	public Action onCompleteAction;
	public float onCompleteFadeTime = -1f;

	GameObject[] segs;
	GameObject segSelected;
	Vector3 posSelected;
	Vector3[] basePositions;
	Vector2 lastTouchPos = Vector3.zero;
	bool complete = false;
	
	void Start()
	{
		segs = new GameObject[gameObject.transform.childCount];
		basePositions = new Vector3[segs.Length];
		for ( int i = 0; i < segs.Length; i ++ )
		{
			segs[i] = transform.GetChild( i ).gameObject;
			basePositions[i] = segs[i].transform.position;
			if ( segs[i].GetComponent<Collider>() == null )
			{
				segs[i].AddComponent<BoxCollider>();
			}
		}
		mixSegs();
	}

	void mixSegs()
	{
		foreach (GameObject obj1 in segs )
		{
			int rnd = UnityEngine.Random.Range( 0, segs.Length );
			GameObject obj2 = segs[rnd];
			Vector3 pos1obj = obj2.transform.position;
			obj2.transform.position = obj1.transform.position;
			obj1.transform.position = pos1obj;
		}
	}

	bool checkAssembled()
	{
		bool assembled = true;
		for ( int i = 0; i < segs.Length; i ++ )
		{
			Vector3 pos = segs[i].transform.position;
			if ( ( ( Vector2 )( pos - basePositions[i] ) ).magnitude > 10 )
			{
				assembled = false;
			}
		}
		return assembled;
	}

	void Update()
	{
		if ( !complete )
		{
			if ( checkAssembled() )
			{
				onComplete();
			}

			GameObject[] touches = TouchObject.getTouchedObjects();
			if ( TouchObject.isGlobalTouch() )
			{
				if ( segSelected == null )
				{
					if ( touches != null )
					{
						foreach (GameObject obj in segs )
						{
							if ( segSelected == null )
							{
								foreach ( GameObject oo in touches )
								{
									if ( oo.GetInstanceID() == obj.GetInstanceID() )
									{
										segSelected = obj;
										
										posSelected = obj.transform.position;
									}
								}
							}
						}
					}
					if ( segSelected != null )
					{
						foreach (GameObject obj in segs )
						{
							if ( obj != segSelected )
							{
								obj.GetComponent<Collider>().enabled = false;
							}
						}
						lastTouchPos = TouchObject.getTouchPoint();
						segSelected.transform.position = segSelected.transform.position + Vector3.back * 5;
						segSelected.GetComponent<Collider>().enabled = true;
					}
				}
				else
				{
					if ( TouchObject.getTouchPoint().magnitude < 10000 )
					{
						Vector2 mousePos = TouchObject.getTouchPoint();
						Vector2 delta = mousePos - lastTouchPos;
						segSelected.transform.position += ( Vector3 )delta;
						lastTouchPos = mousePos;
					}
				}
			}
			else
			{
				if ( segSelected != null )
				{
					onRelease();
					foreach (GameObject obj in segs )
					{
						obj.GetComponent<Collider>().enabled = true;
					}
					segSelected = null;
				}
			}
		}
	}

	void onRelease()
	{
		Vector3 segSize = segSelected.gameObject.GetComponent<BoxCollider>().size;
		int index = -1;
		for ( int i = 0; i < segs.Length; i ++ )
		{
			if ( segs[i] != segSelected )
			{
				Vector3 delta = segSelected.transform.position - segs[i].transform.position;
				float dpx = Mathf.Abs( delta.x );
				float dpy = Mathf.Abs( delta.y );
				if ( dpx < segSize.x/2 && dpy < segSize.y/2 )
				{
					index = i;
				}
			}
		}
		if ( index >= 0 )
		{
			Vector3 posToChange = segs[index].transform.position;
			segs[index].transform.position = posSelected;
			segSelected.transform.position = posToChange;
		}
	}

	void onComplete()
	{
		complete = true;
		SendMessage( onCompleteMessage );
		if ( onCompleteAction != null )
		{
			onCompleteAction();
		}
		if ( onCompleteFadeTime > 0 )
		{
			foreach ( GameObject obj in segs )
			{
				iTween.FadeTo( obj.gameObject, 0, onCompleteFadeTime );
			}
		}
		playAudio( onCompleteAudio );
	}
}
