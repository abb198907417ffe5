using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ObjectPatrol : ObjBase
{
	public GameObject[] places;
	public float moveTime = 1;
	public float delayTime = 2;

	int currentPlaceIndex = -1;
	float nextMoveTime = -1;
	Randomizer rnd = null;
	GameObject currentPlace = null;

	void Start()
	{
		nextMoveTime = Time.time + delayTime;
	}
	
	void Update()
	{
		if ( Time.time > nextMoveTime && places != null )
		{
			nextMoveTime = Time.time + moveTime + delayTime;
			if ( rnd == null )
			{
				rnd = new Randomizer( places.Length );
			}
			int newPlace = rnd.GetRandom();
			if ( newPlace == currentPlaceIndex )
			{
				newPlace = rnd.GetRandom();
			}
			Vector3 newPosition = places[newPlace].transform.position + Vector3.back;
			currentPlace = null;
			currentPlaceIndex = -1;
			iTween.MoveTo( gameObject, iTween.Hash( "position", newPosition, "time", moveTime, "easetype", "linear", "oncomplete", "onMoveComplete", "oncompleteparams", newPlace ) );
		}
	}

	void onMoveComplete( int index )
	{
		currentPlaceIndex = index;
		currentPlace = places[index];
	}

	public GameObject GetCurrentPlace()
	{
		return currentPlace;
	}

	public int GetCurrentPlaceIndex()
	{
		return currentPlaceIndex;
	}

}
