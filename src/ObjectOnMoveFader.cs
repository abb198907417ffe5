using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ObjectOnMoveFader : ObjBase
{
	public string[] objNames;
	public Rect[] visibleRanges;
	public float fadeSize = 100;

	GameObject[] objs;
	bool[] objsActive;
	Vector3 startPos = Vector3.zero;

	void Start()
	{
		objs = new GameObject[objNames.Length];
		objsActive = new bool[objNames.Length];
		for ( int i = 0; i < objs.Length; i ++ )
		{
			objs[i] = GameObject.Find( objNames[i] );
			objsActive[i] = true;
		}
		startPos = transform.localPosition;
		Update();
	}
	
	void SetAlfa( GameObject obj, float a )
	{
		if ( obj.GetComponent<Renderer>() != null && obj.GetComponent<Renderer>().material != null )
		{
			Color newC = obj.GetComponent<Renderer>().material.color;
			newC.a = a;
			obj.GetComponent<Renderer>().material.color = newC;

			if ( obj.GetComponent<Collider>() != null )
			{
				if ( a == 0 )
				{
					obj.GetComponent<Collider>().enabled = false;
				}
				else
				{
					obj.GetComponent<Collider>().enabled = true;
				}
			}

			if ( obj.GetComponent<AudioSource>() != null )
			{
				obj.GetComponent<AudioSource>().volume = a;
			}
		}

		if ( obj.transform.childCount > 0 )
		{
			for ( int i = 0; i < obj.transform.childCount; i ++ )
			{
				SetAlfa( obj.transform.GetChild( i ).gameObject, a );
				}
			}
	}

	void Update()
	{
		ArrayList byId = new ArrayList();

		for ( int i = 0; i < objs.Length; i ++ )
		{
			if ( ( i < visibleRanges.Length ) )
			{
				GameObject obj = objs[i];
				Rect r = visibleRanges[i];

				Vector3 pos = transform.localPosition;
				if ( pos.x >= startPos.x + r.xMin && pos.x <= startPos.x + r.xMax )
				{
					if ( !objsActive[i] )
					{
						obj.SetActive( true );
						objsActive[i] = true;
					}
					byId.Add( obj.GetInstanceID() );
					float FADE_SIZE = fadeSize;
					float a = 1;
					if ( pos.x <= startPos.x + r.xMin + FADE_SIZE )
					{
						a = (pos.x - startPos.x - r.xMin)/FADE_SIZE;
					}
					if ( pos.x >= startPos.x + r.xMax - FADE_SIZE )
					{
						a = (startPos.x + r.xMax - pos.x)/FADE_SIZE;
					}

					SetAlfa( obj, a );
				}
				else
				{
					bool isOnByID = false;
					if ( byId.Count > 0 )
					{
						for ( int j = 0; j < byId.Count; j ++ )
						{
							if ( obj.GetInstanceID() == (int)byId[j] )
							{
								isOnByID = true;
							}
						}
					}
					if ( !isOnByID && objsActive[i] )
					{
						obj.SetActive( false );
						objsActive[i] = false;
					}
				}
			}
		}
	}

}
