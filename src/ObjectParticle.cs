using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ObjectParticle : ObjBase
{
	public Material material;
	public string sprName;
	public bool startOnAwake;
	public int nFrom = 1;
	public int nTo = 3;
	public Vector2 speedMin = new Vector2( 50, 50 );
	public Vector2 speedMax = new Vector2( 100, 100 );
	public float timeMin = 1;
	public float timeMax = 2;
	public Vector2 size = new Vector2( 100, 100 );
	public float delayMin = 0.5f;
	public float delayMax = 1.0f;

	Randomizer random;
	bool started = false;
	float nextGenerateTime = -1;

	void Start()
	{
		random = new Randomizer( nFrom, nTo + 1 ); //включ.
		if ( startOnAwake )
		{
			started = true;
		}
	}

	void generateParticle()
	{
		int n = random.GetRandom();
		string spr = sprName + n;
		GameObject objS = ResourceManager.createSprite( material, spr + ".png", spr );
		objS.transform.position = transform.position + new Vector3( UnityEngine.Random.Range( -size.x, size.x ), UnityEngine.Random.Range( -size.y, size.y ), 0 );
		float time = UnityEngine.Random.Range( timeMin, timeMax );
		Vector3 dd = ( Vector3 )new Vector2( UnityEngine.Random.Range( speedMin.x, speedMax.x ), UnityEngine.Random.Range( speedMin.y, speedMax.y ) );
		Vector3 finalPos = objS.transform.position + dd * time;
		iTween.MoveTo( objS, iTween.Hash( "position", finalPos, "time", time, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "deleteParticle", "oncompleteparams", objS ) );
	}
	
	void deleteParticle( GameObject obj )
	{
		Delete( obj );
	}

	public void StartParticles()
	{
		started = true;
	}
	
	public void StopParticles()
	{
		started = false;
	}

	void Update()
	{
		if ( started )
		{
			if ( nextGenerateTime < 0 )
			{
				nextGenerateTime = Time.time + UnityEngine.Random.Range( delayMin, delayMax );
			}
			if ( Time.time >= nextGenerateTime )
			{
				generateParticle();
				nextGenerateTime = Time.time + UnityEngine.Random.Range( delayMin, delayMax );
			}
		}
	}

}
