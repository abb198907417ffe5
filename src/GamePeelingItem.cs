/*
 * Fades one peelable item as it is dragged. A touch arms it, the first touch frame records the
 * start point, and later frames measure the drag in world coordinates. Only drags whose angle lies
 * in the configured range reduce alpha.
 */
using UnityEngine;

public class GamePeelingItem:TouchObject {
	
	private bool isTouched = false;
	
	private Vector2 startTouchPointScreen = TouchObject.NULL_VECTOR2;
	private float dragAngleMin = -45;
	private float dragAngleMax = 45;
	private float maxDragDist = 100;

	/// <summary>
	/// The alpha captured while untouched, so each drag fades from the level left by earlier drags.
	/// </summary>
	private float alphaLast = 1;

	private System.Action<int, float> onPeel;
	
	public void Init(float dragAngleMin, float dragAngleMax, float maxDragDist, System.Action<int, float> onPeel){
		this.dragAngleMin = dragAngleMin;
		this.dragAngleMax = dragAngleMax;
		this.maxDragDist = maxDragDist;
		this.onPeel = onPeel;
	}

	protected override void onTouchAction () {
		isTouched = true;
	}

	protected override void Update_This () {
		if (isTouched) {
			Vector2 v1 = TouchObject.getTouchPointScreen ();
			if (startTouchPointScreen != TouchObject.NULL_VECTOR2) {
				if(v1 != TouchObject.NULL_VECTOR2){
					float rv = alphaLast;
					Vector3 vm = TouchObject.screenToWorld3 ((Vector3)v1) - TouchObject.screenToWorld3 ((Vector3)startTouchPointScreen);
					// The drag direction is converted to degrees: 0 is rightward and 90 is upward.
					float dA = Mathf.Atan2(vm.y , vm.x)*180/3.1415927f;
					if(dA>=dragAngleMin && dA<=dragAngleMax){
						float rvm = vm.magnitude/maxDragDist;
						// Alpha drops by the drag length over maxDragDist. For example, alphaLast
						// 1 with a 30-unit drag and maxDragDist 50 gives 0.4.
						rv = Mathf.Max(0, alphaLast - rvm);
						SetAlpha(rv);
						if(rv<1 && onPeel!=null){
							onPeel(gameObject.GetInstanceID(), rv);
						}
						// At 0.2 or below the item deletes itself, which the game counts toward
						// completion.
						if(rv<=0.2f){
							Delete();
						}
					}
				}else{
					// A null touch point means release, which ends this drag.
					isTouched = false;
					startTouchPointScreen = TouchObject.NULL_VECTOR2;
				}
			}else{
				startTouchPointScreen = v1;
			}
		} else {
			startTouchPointScreen = TouchObject.NULL_VECTOR2;

			alphaLast = GetAlpha();
		}
	}
}
