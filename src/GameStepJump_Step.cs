/*
 * Provides a base step that is always available and takes its landing place and attach point from
 * its first child; with no children, Attach leaves the walker unparented.
 */
using UnityEngine;

//***************************************************
public class GameStepJump_Step : ObjBase {
	public bool moving;
	public int stepCount=1;
	public float wayRateFrom=0;
	public float wayRateTo=1;
	
	public virtual bool IsAvailable(){
		return true;
	}
	public virtual Vector3 GetPlace(){
		if(transform.childCount>0){
			return transform.GetChild(0).gameObject.transform.position;
		}else{
			return transform.position;
		}
	}
	public virtual void Attach(GameObject obj){
		if(transform.childCount>0){
			obj.transform.parent=transform.GetChild(0);
			float z=obj.transform.localPosition.z;
			obj.transform.localPosition=Vector3.forward*z;
		}
	}
}
