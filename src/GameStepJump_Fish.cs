/*
 * Provides a step that is available only while its fish is up. A chain of coroutines sinks the
 * fish 100 units and fades it and the waves out over outTime, then marks it unavailable. After
 * about hideTime it raises and fades both back over inTime, marking the step available again, and
 * waits about showTime before repeating.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameStepJump_Fish : GameStepJump_Step {
	GameObject fish;
	GameObject waves;
	public float showTime=3;
	public float outTime=1;
	public float hideTime=3;
	public float inTime=1;
	bool isAvailable=true;

	void Start () {
		fish=findWithNameDeep("fish");
		waves=findWithNameDeep("waves");
		StartCoroutine(doOut(showTime));
	}
	private IEnumerator doOut(float dt){
		yield return new WaitForSeconds(dt);
		Vector3 pos=fish.transform.localPosition+Vector3.down*100;
		iTween.MoveTo(fish,iTween.Hash("position",pos,"time",outTime,"islocal",true));
		iTween.FadeTo(fish,0,outTime);
		iTween.FadeTo(waves,0,outTime);
		StartCoroutine(doHide(outTime));
	}
	private IEnumerator doHide(float dt){
		yield return new WaitForSeconds(dt);
		isAvailable=false;
		// Each wait varies by ±10%, so hideTime 3 gives 2.7 to 3.3 seconds.
		StartCoroutine(doIn(UnityEngine.Random.Range(0.9f,1.1f)*hideTime));
	}
	private IEnumerator doIn(float dt){
		yield return new WaitForSeconds(dt);
		Vector3 pos=fish.transform.localPosition+Vector3.up*100;
		iTween.MoveTo(fish,iTween.Hash("position",pos,"time",inTime,"islocal",true));
		iTween.FadeTo(fish,1,inTime);
		iTween.FadeTo(waves,1,inTime);
		isAvailable=true;
		StartCoroutine(doShow(inTime));
	}
	private IEnumerator doShow(float dt){
		yield return new WaitForSeconds(dt);
		StartCoroutine(doOut(UnityEngine.Random.Range(0.9f,1.1f)*showTime));
	}
	public override bool IsAvailable(){
		return isAvailable;
	}
	/// <summary>
	/// Parents the walker to this object itself rather than to a child, keeping only its local z.
	/// </summary>
	public override void Attach(GameObject obj){
		obj.transform.parent=this.transform;
		float z=obj.transform.localPosition.z;
		obj.transform.localPosition=Vector3.forward*z;
	}
	
}
