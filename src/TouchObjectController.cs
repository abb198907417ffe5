/*
 * Reads touch or mouse input once per frame and records the results that TouchObject instances
 * query. Each frame it clears the previous results, then raycasts from each pointer through
 * Camera.main. It keeps up to two hit objects and IDs, the IDs that slid, the largest movement,
 * and tap candidates with their times. Tap candidates build up in lastTapIDs while the total slide
 * stays under SLIDING_SIZE inches. releaseIDs, derived by comparing them with the current frame,
 * answers isTapID. It also keeps a smoothed frame rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Reads the input before the objects that query it in their own Update.
[DefaultExecutionOrder(-100)]
public class TouchObjectController : MonoBehaviour {
	const string TOUCH_MOUSE = "TOUCH_MOUSE";
	const string TOUCH_FINGER = "TOUCH_FINGER";

	/// <summary>
	/// These lists are rebuilt every frame and capped at two entries by addObjs and addIDs.
	/// </summary>
	ArrayList touchObjs = new ArrayList();
	ArrayList touchIDs = new ArrayList();
	IdDataList tapIDs;
	/// <summary>
	/// Carries tap candidates across frames. Sliding too far clears it, cancelling pending taps.
	/// </summary>
	IdDataList lastTapIDs = new IdDataList ();
	IdData[] releaseIDs ;


	ArrayList slideIDs = new ArrayList();
	const float SLIDING_SIZE=0.2f;
	/// <summary>
	/// Sums the per-frame slide lengths in pixels while a pointer is down, and resets to 0 when
	/// none is.
	/// </summary>
	float slideTouch; 

	Vector2 slide = Vector2.zero;

	Vector2 lastMouseTouch = TouchObject.NULL_VECTOR2 ;

	/// <summary>
	/// Holds the previous screen position per finger index, with NULL_VECTOR2 marking no previous
	/// sample.
	/// </summary>
	Vector2[] lastTouchPos = new Vector2[10];
	Vector2[] touchedPosList;

	bool globalTouch;

	//-------------
	public static GameObject hitObject(Vector2 pointScreen){
		GameObject go=null;
		if(Camera.main!=null){
			Ray r =Camera.main.ScreenPointToRay(pointScreen);
			RaycastHit rh;
			// The return value is ignored. On a miss the RaycastHit stays default, so its collider
			// is null and go stays null.
			Physics.Raycast (r,out rh);
			if(rh.collider!=null){
				go = rh.collider.gameObject;
			}
		}
		return go;
	}
	private int hitID(Vector2 pointScreen){
		GameObject go = hitObject (pointScreen);
		if(go!=null){
			return go.GetInstanceID();
		}else{
			// 0 stands for no hit. updateTouch skips it, while updateMouse records it as an ID.
			return 0;
		}
	}
	//--------------
	void clearArray(ArrayList array){
		array.Clear ();
	}
	//--------------
	float fps = 30;
	void Update () {
		slide = Vector2.zero;
		clearArray (touchObjs);
		clearArray (touchIDs);
		tapIDs = new IdDataList ();
		clearArray (slideIDs);
		
		// Fingers take precedence over the mouse. With neither, all pointer history is reset.
		switch(getTouchState()){
		case TOUCH_FINGER:
			updateTouch();break;
		case TOUCH_MOUSE:
			updateMouse();break;
		default:
			lastMouseTouch = TouchObject.NULL_VECTOR2;
			//stop slide
			globalTouch = false;
			touchedPosList = null;
			clearLastTouchPos();
			break;
		}

		if(!globalTouch){
			slideTouch = 0;
		}else{
			slideTouch += slide.magnitude;
		}
		// Converts the pixel total to inches. Example: slides of 30 and 40 px on a 160-dpi screen
		// give 70/160 ≈ 0.44, which is above 0.2, so pending taps are cleared.
		float dpi = slideTouch/ Screen.dpi;
		if( dpi  > SLIDING_SIZE){
			lastTapIDs.Clear();
		}else{
			lastTapIDs.Add(tapIDs.GetList() );
			releaseIDs = tapIDs.Compare(lastTapIDs.GetList());
		}
		// When the threshold was passed, releaseIDs was not reassigned this frame, so the previous
		// frame's value is removed.
		lastTapIDs.Remove(releaseIDs);


        // Averages the old value with this frame's rate. Example: 30 and a 60 fps frame give 45.
        fps = (fps + 1/Time.deltaTime)/2;
    }

    public float getFPS()
    {
        return fps;
    }
	private void updateTouch(){
		//----------------
		slide = Vector2.zero;
		if(Input.touchCount>0){
			globalTouch = true;
			touchedPosList = new Vector2[Input.touchCount];
			// Iterates past the current touch count so that slots for lifted fingers get reset
			// below.
			for(int i=0;i< Mathf.Max(lastTouchPos.Length,Input.touchCount);i++){
				
				if(i< Input.touchCount){
					Touch t = Input.touches[i];
					GameObject go = hitObject(t.position);
					if(go!=null){
						addObjs(touchObjs,go);
					}
					int id = hitID(t.position);
					if(id!=0){
						addIDs(touchIDs,id);
					}


					// Assigning to Vector2 drops the z of the world point.
					touchedPosList[i] = Camera.main.ScreenToWorldPoint(t.position);
					
					//Hit
					if(lastTapIDs!=null){
						// Candidates from earlier frames are copied into this frame's list.
						tapIDs.Add ( lastTapIDs.GetList());
					}
					switch(t.phase){
					case TouchPhase.Began://hit 1 or more times
						tapIDs.Add( id , Time.time);

						break;
					case TouchPhase.Ended:
						tapIDs.Remove(id);
						break;
					case TouchPhase.Moved: //slide
						if(t.deltaPosition.magnitude > 0){
							addIDs(slideIDs,id);
						}
						break;
					}
					//------
					Vector2 slideTemp=Vector2.zero;
					// A finger's first frame has no previous sample, so it contributes no slide.
					if(lastTouchPos[i]!=TouchObject.NULL_VECTOR2){
						slideTemp = t.position - lastTouchPos[i] ;
					}
					lastTouchPos[i]=t.position;
					
					// Only the largest finger movement this frame becomes slide.
					if(slideTemp.magnitude>slide.magnitude){
						slide = slideTemp;
					}

				}else if(i<lastTouchPos.Length){
					lastTouchPos[i]=TouchObject.NULL_VECTOR2;
				}
			}
		}else{
			globalTouch = false;
			touchedPosList=null;
			clearLastTouchPos();
		}
		//-----------------------
		
	}
	private void updateMouse(){
		Camera m=Camera.main;
		Vector2 v = Input.mousePosition;

		int id=0;
		slide = Vector2.zero;
		if(m!=null){
			// Also runs on the button-up frame so that the release is processed.
			if(Input.GetMouseButton(0) ||Input.GetMouseButtonUp(0) ){
				GameObject go = hitObject((Vector2)Input.mousePosition);
				if(go!=null){
					addObjs(touchObjs,go);
				}
               
				id=hitID((Vector2)Input.mousePosition);
				addIDs(touchIDs,id);
				
				if(lastMouseTouch!=TouchObject.NULL_VECTOR2){
					slide = v- lastMouseTouch;
				}
				lastMouseTouch = v;
				
				
				addIDs(slideIDs,id);
				
				//hit
				if(lastTapIDs!=null){
					tapIDs.Add ( lastTapIDs.GetList());
				}
				if(Input.GetMouseButtonDown(0)){
					tapIDs.Add( id , Time.time);
				}
				if(Input.GetMouseButtonUp(0))
				{
					// This empties the list, including the carried-over candidates copied in
					// above, so the release frame holds none.
					tapIDs.Clear();
				}
				
				
				
				
				
				
				touchedPosList = new Vector2[]{m.ScreenToWorldPoint(Input.mousePosition)};
				//touch
				globalTouch = true;
			}
		}
	}
	void addObjs(ArrayList array,GameObject obj){
		if(array==null){
			array = new ArrayList();
		}
		// Further hits this frame are dropped. The null branch only replaces the local parameter,
		// not the caller's list.
		if(array.Count<2){
			array.Add(obj);
		}
	}
	void addIDs(ArrayList array,int id){
		if(array==null){
			array = new ArrayList();
		}
		if(array.Count<2){
			array.Add(id);
		}
	}
	//----------------
	void clearLastTouchPos(){
		for(int i=0;i<lastTouchPos.Length;i++){
			lastTouchPos[i]=TouchObject.NULL_VECTOR2;
		}
	}
	//----------------
	
	//--------------
	public static string getTouchState(){
		// Stays null when no finger is down and the mouse button is neither held nor just
		// released.
		string state=null;
		if(Input.touchCount>0){
			state = TOUCH_FINGER;
		}else if(Input.GetMouseButton(0) ||Input.GetMouseButtonUp(0) ){
			state = TOUCH_MOUSE;
		}
		return state;
	}
	public Vector2 getTouchPointScreen(){
		Vector2 pointScreen = TouchObject.NULL_VECTOR2;
		string state = getTouchState();
		switch(state){
		case TOUCH_FINGER:
			// Only the first finger is reported.
			pointScreen = Input.GetTouch(0).position;break;
		case TOUCH_MOUSE:
			pointScreen = Input.mousePosition;break;
		default:
			break;
		}
		return pointScreen;
	}
	public Vector2 getTouchPoint(){
		Vector2 pointScreen = getTouchPointScreen();
		if(pointScreen == TouchObject.NULL_VECTOR2){
			return TouchObject.NULL_VECTOR2;
		}
		// NULL_VECTOR2 passes through unconverted, and the z of the world point is dropped.
		return Camera.main.ScreenToWorldPoint(pointScreen);
	}
	public Vector2[] getTouchPointList()
	{
		return touchedPosList;
	}
	public GameObject[] getTouchedObjects(){
		if(touchObjs==null || touchObjs.Count<1){
			return null;
		}
		GameObject[] gos = new GameObject[touchObjs.Count];
		for(int i=0;i<gos.Length;i++){
			gos[i] = (GameObject)touchObjs[i];
		}
		return gos;
	}
	
	public int[] getTouchedIds(){
		if(touchIDs==null || touchIDs.Count<1){
			return null;
		}
		int[] ids = new int[touchIDs.Count];
		for(int i=0;i<ids.Length;i++){
			ids[i] = (int)touchIDs[i];
		}
		return ids;
	}
	//----------------
	bool containsID(ArrayList array,int id){
		bool flag = false;
		if(array!=null){
			for(int i=0;i<array.Count;i++){
				if(id == (int)array[i]){
					flag=true;
				}
			}
		}
		return flag;
	}
	public bool isTouchID(int id){
		return containsID(touchIDs,id);
	}
	public bool isTapID(int id){
		if(releaseIDs!=null)
			foreach(IdData data in releaseIDs){
				// A released ID counts as a tap only if its stored time is less than 0.5 seconds
				// before now.
				if(data.id == id && ( Time.time-data.time) <0.5f ){
					return true;// only 1 data
				}
			}
		return false;
	}
	public bool isTapID(){
		if(releaseIDs!=null)
		{
			// Checks only that releaseIDs is non-null, not its contents or age.
			return true;
		}
		return false;
	}
	public bool isSlideID(int id){
		return containsID(slideIDs,id);
	}
	public Vector2 slideSize(){
		return slide;
	}
	public bool isGlobalTouch(){
		return globalTouch;
	}
}
