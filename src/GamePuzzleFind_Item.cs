/*
 * Card used by GamePuzzleFind: a tap flips it open, and each flip scales the card to zero width,
 * switches its back side, then scales back and reports to the owner with the card's instance ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GamePuzzleFind_Item : TouchObject{

	/// <summary>
	/// Duration of each half of a flip, so a full flip takes twice this.
	/// </summary>
	public float timeSwitch = 0.2f;
	
	GameObject objBackSide;
	Action<int> onOpenAction;
	Action<int> onCloseAction;
	
	bool active = false;
	bool isOpen = false;
	
	public void Init(GameObject objBorder, GameObject objBackSide, Action <int> onOpenAction, Action <int> onCloseAction){
		this.onOpenAction = onOpenAction;
		this.onCloseAction = onCloseAction;
		
		
		if (objBorder != null) {
			// The border sits one unit and the back side half a unit toward the camera, so the
			// border draws over the back side, which covers the face.
			GameObject objFrame = (GameObject)Instantiate(objBorder, transform.position+Vector3.back, transform.rotation);
			objFrame.transform.parent = transform;
			objFrame.transform.localScale = Vector3.one;
		}

		this.objBackSide = (GameObject) Instantiate (objBackSide, transform.position + Vector3.back*0.5f, transform.rotation);
		this.objBackSide.transform.parent = transform;
		this.objBackSide.transform.localScale = Vector3.one;


		if(GetComponent<Collider>() == null){
			gameObject.AddComponent<BoxCollider>();
		}
		

	}
	
	public void SetActive(bool active){
		this.active = active;
	}

	public bool IsActive(){
		return active;
	}

	public bool IsOpen(){
		return isOpen;
	}
	
	protected override void onTapAction(){
		OpenItem ();
	}
	/// <summary>
	/// iTween calls the named method on this object when the scale ends, which chains the two
	/// halves of the flip.
	/// </summary>
	void ScaleTo(Vector3 scale, string onCompleteStr){
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scale,
		                                       "time", timeSwitch,
		                                       "islocal", true,
		                                       "easetype", "linear",
		                                       "oncomplete", onCompleteStr)
		               );
		
	}

	IEnumerator openItem(float delay){
		yield return new WaitForSeconds(delay);
		OpenItem ();
	}

	IEnumerator closeItem(float delay){
		yield return new WaitForSeconds(delay);
		CloseItem ();
	}

	public void OpenItem(float delay){

		StartCoroutine (openItem(delay));

	}

	public void OpenItem(){

		// isOpen changes when the flip starts, so repeated calls during an animation are ignored.
		if (!isOpen) {
			Vector3 sc = new Vector3 (0, 1, 1);
			ScaleTo (sc, "onOpenPrepare");
			isOpen = true;
		}
	}
	
	/// <summary>
	/// Halfway through, the back side is hidden only for active cards, so an inactive card still
	/// shows its back after opening.
	/// </summary>
	void onOpenPrepare(){
		objBackSide.SetActive (!active);
		ScaleTo (Vector3.one, "onOpenComplete");
	}
	
	void onOpenComplete(){
		if (onOpenAction != null) {
			onOpenAction (gameObject.GetInstanceID());
		}
	}

	public void CloseItem(float delay){
		
		StartCoroutine (closeItem(delay));
		
	}

	public void CloseItem(){
		if (isOpen) {
			Vector3 sc = new Vector3 (0, 1, 1);
			ScaleTo (sc, "onClosePrepare");
			isOpen = false;
		}
	}
	
	void onClosePrepare(){
		objBackSide.SetActive (true);
		ScaleTo (Vector3.one, "onCloseComplete");
	}
	
	void onCloseComplete(){
		if (onCloseAction != null) {
			onCloseAction (gameObject.GetInstanceID());
		}
	}
}
