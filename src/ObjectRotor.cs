/*
 * Lets the player turn the object about its Z axis by dragging a touch around it. onTouchAction
 * stores the first touch point and the Z angle at that moment. Each Update_This then sets the
 * angle to that start angle plus the angle the touch has swept around the object's centre. A touch
 * point of NULL_VECTOR2 ends the drag, and dragging works only while started, which CatchMessage
 * switches on and off.
 */
using UnityEngine;

public class ObjectRotor : TouchObject {
	
	public bool checkOnce = true;
	public float checkDelay = 2.0f;
	
	bool started;
	bool touched;
	GameObject[] linkedRotors;
	Vector2 startTouchPos = NULL_VECTOR2;
	float startAngle; 
	
	public string messageToStart;
	public string messageToStop;
	
	public bool randomOnStart;
	
	public string[] linkedNames;
	
	public float checkRotationAngle;
	public string checkRotationMessage;
	
	// Use this for initialization
	void Start () {
		
		if (linkedNames!=null && linkedNames.Length>0) {
			linkedRotors = new GameObject[linkedNames.Length];
			
			for (int i=0; i<linkedRotors.Length; i++) {
				linkedRotors[i] = findWithNameDeep(linkedNames[i]);
			}
		}
		// With no start message the rotor can be dragged from the first frame.
		if (messageToStart==null || messageToStart.Length==0) started = true;
		
	}
	
	// Update is called once per frame
	protected override void Update_This () {
		if (started && touched) {
			Vector2 touchPos = TouchObject.getTouchPointScreen();
			if (touchPos!=NULL_VECTOR2 && startTouchPos!=NULL_VECTOR2) {
				Vector3 dirToPos = Camera.main.ScreenToWorldPoint(touchPos) - this.transform.position;
				Vector3 dirToStartTouchPos = Camera.main.ScreenToWorldPoint(startTouchPos) - this.transform.position;
				float angle = Mathf.Atan2(dirToPos.y, dirToPos.x)*180/Mathf.PI;
				float startAngle2 = Mathf.Atan2(dirToStartTouchPos.y, dirToStartTouchPos.x)*180/Mathf.PI;				
				float dAngle = angle - startAngle2;
				
			
				// Example: startAngle 30, touch swept from 0° to 45°, current Z 30, so rAngle is
				// 45 and the object turns to 75; next frame rAngle is 0.
				float rAngle = startAngle + dAngle-this.transform.rotation.eulerAngles.z; 
				if (rAngle>180) rAngle = rAngle - 360;
				
				this.transform.Rotate(new Vector3(0,0,rAngle));
			} else {
				startTouchPos = NULL_VECTOR2;
				touched = false;
			}
		}
	}
	
	protected override void onTouchAction() {
		if (started && !touched && TouchObject.getTouchPointScreen()!=NULL_VECTOR2) {
			touched = true;
			startTouchPos = TouchObject.getTouchPointScreen();
			startAngle = this.transform.rotation.eulerAngles.z;
		}
	}
	
	protected override void CatchMessage(string message) {
		if (message==messageToStart) started = true;
		// When one string is both start and stop, stop wins because it is checked last.
		if (message==messageToStop) started = false;
	}
}
