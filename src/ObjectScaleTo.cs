/*
 * On a tap or messageToStart, tweens to the current scale times scaleTo per axis, so repeated taps
 * compound: 2 twice gives 4.
 */
using UnityEngine;

public class ObjectScaleTo : TouchObject {
	
	public string messageToStart;
	public Vector3 scaleTo = Vector3.one;
	public float scaleTime = 1;
	
	protected override void  onTapAction ()
	{	
		Vector3 starScale = transform.localScale;
		Vector3 scaleTo2 = new Vector3(starScale.x*scaleTo.x, starScale.y*scaleTo.y, starScale.z*scaleTo.z);
		iTween.ScaleTo(this.gameObject, scaleTo2, scaleTime);
		
	}
	
	protected override void CatchMessage(string message) {
		if (message == messageToStart) {
			activateOnTap();
		}
	}
}
