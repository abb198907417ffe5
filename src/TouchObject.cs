/*
 * Gives game objects touch and mouse behaviour through one shared TouchObjectController. The first
 * TouchObject to update creates that controller. After that, each instance's Update asks it
 * whether this GameObject's instance ID was touched, tapped or slid this frame, and dispatches to
 * virtual hooks and external callbacks. The static methods forward to the same controller and
 * return fallback values (false, NULL_VECTOR2, null, -1 or 30) until it exists. Freezing blocks
 * all per-frame dispatch, including Update_This, for objects that are freezable.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class TouchObject : ObjBase {
	public const int FINGER_NUMBER = 2;
	/// <summary>
	/// Marks "no point". Positions are compared against it with ==, so it sits far outside any real
	/// screen coordinate.
	/// </summary>
	public static Vector2 NULL_VECTOR2 = new Vector2(100000000,100000000);

	/// <summary>
	/// Shared by every instance and created lazily in Update, so the static queries return their
	/// fallbacks before the first TouchObject has updated.
	/// </summary>
	private static TouchObjectController touchObjectController=null;

	//-------------
	public static float GetFPS(){
		if(touchObjectController != null){
			return touchObjectController.getFPS ();
		}
		// 30 matches the controller's starting fps value.
		return 30;
	}

	//-------------
	private static float getRate(){
		Camera cam = Camera.main;
		if(cam == null){
			cam = Camera.current;
		}
		// Gives world units per screen pixel for an orthographic camera, whose visible height is
		// twice orthographicSize. Example: size 5 on a 1000-pixel-tall screen gives 0.01.
		return cam.orthographicSize*2/Screen.height;
	}
	public static Vector2 screenToWorld2(Vector2 screenXY){
		Camera cam = Camera.main;
		if(cam == null){
			cam = Camera.current;
		}
		Vector3 camPos = cam.transform.position;
		float rate = getRate();
		// Scales the offset from the screen centre and adds it to the camera position. Example:
		// rate 0.01, an 800x600 screen, the point (500,300) and the camera at (2,0) give
		// (2+100*0.01, 0) = (3,0). Screen.width/2 is integer division, so odd sizes round the
		// centre down.
		return new Vector2(
			camPos.x+ (screenXY.x-Screen.width/2)*rate,
			camPos.y+ (screenXY.y-Screen.height/2)*rate
		);
	}
	public static Vector3 screenToWorld3(Vector3 screenXY){
		float rate = getRate();
		// Only scales by the rate. It neither subtracts the screen centre nor adds the camera
		// position, so it suits lengths and deltas. z passes through unscaled.
		return new Vector3(
			screenXY.x * rate,
			screenXY.y * rate,
			screenXY.z
			);
	}
	public static float screenToWorldX(float screenX){
		return screenToWorld3(new Vector3(screenX,0,0)).x;
	}
	public static float screenToWorldY(float screenY){
		return screenToWorld3 (new Vector3(0,screenY,0)).y;
	}
	//--------------
	//--------------
	public static bool isGlobalTouch(){
		if(touchObjectController==null){
			return false;
		}
		return touchObjectController.isGlobalTouch();
	}
	public static bool isTouchID(int id){
		if(touchObjectController==null){
			return false;
		}
		return touchObjectController.isTouchID(id);
	}

	public static bool isTapID(int id){
		if(touchObjectController==null){
			return false;
		}
		return touchObjectController.isTapID(id);
	}
	public static bool isTapID(){
		if(touchObjectController==null){
			return false;
		}
		return touchObjectController.isTapID ();
	}
	public static bool isSlideID(int id){
		if(touchObjectController==null){
			return false;
		}
		return touchObjectController.isSlideID(id);
	}
	public static Vector2 getTouchPointScreen(){
		if(touchObjectController==null){
			return NULL_VECTOR2;
		}
		return touchObjectController.getTouchPointScreen();
	}
	
	public static Vector2 getTouchPoint(){
		if(touchObjectController==null){
			return NULL_VECTOR2;
		}
		return touchObjectController.getTouchPoint();
	}
	
	public static Vector2[] getTouchPointList(){
		if(touchObjectController==null){
			return null;
		}
		return touchObjectController.getTouchPointList();
	}
	
	public static int getTouchId(Vector2 screenPoint){
		if(touchObjectController==null){
			return -1;
		}
		// Raycasts directly through the static hitObject. The controller check only decides
		// whether -1 comes back before any controller exists.
		GameObject go = TouchObjectController.hitObject(screenPoint);
		if(go!=null){
			return go.GetInstanceID();
		}
		return -1;
	}
	public static int[] getTouchedIds(){
		
		if(touchObjectController==null){
			return null;
		}
		return touchObjectController.getTouchedIds();
		
	}
	public static GameObject[] getTouchedObjects(){
		if(touchObjectController!=null){
			return touchObjectController.getTouchedObjects();
		}
		return null;
	}
	//'-------------



	public string onTapMessage;
	/// <summary>
	/// The Id variants receive this GameObject's instance ID, the same key the controller uses for
	/// hits.
	/// </summary>
	public Action onTapActionExtern;
	public Action<int> onTapActionExternId;
	public Action onTouchActionExtern;
	public Action<int> onTouchActionExternId;
	/// <summary>
	/// When false, input is dispatched even while the object is frozen.
	/// </summary>
	public bool freezable = true;
	public AudioClip audioAction;

	public UnityEvent onTapEvent;

	/// <summary>
	/// Subclasses can clear this to suppress SendMessage on tap and keep the other callbacks.
	/// </summary>
	protected bool onTapMessageOn = true;
	//----------------------
	void Update () {

		if(touchObjectController == null){
			GameObject go = new GameObject("TOUCH_OBJECT_CONROLLER");
			touchObjectController= go.AddComponent<TouchObjectController>();
		}

		// Dispatch is skipped only when the object is both frozen and freezable.
		if(!frozen || !freezable){

			if(touchObjectController.isGlobalTouch() ){
				onGlobalTouchAction();
			}
			if(touchObjectController.isTouchID(gameObject.GetInstanceID ())){

				activateOnTouch();
			}
			if(touchObjectController.isTapID(gameObject.GetInstanceID ())){

				activateOnTap();
			}
			// This is the largest pointer movement this frame, in pixels. Every dispatching
			// instance gets onGlobalSlideAction, but only the one whose ID slid gets
			// onSlideAction.
			Vector2 vDelta = touchObjectController.slideSize();
			if(vDelta.magnitude!=0){
				if(touchObjectController.isSlideID(gameObject.GetInstanceID ())){
					onSlideAction(vDelta);
				}
				onGlobalSlideAction(vDelta);
			}
			Update_This();
		}


	}
	
	protected void playAudioClip(AudioClip clip){
		if(!mute){
			// The passed clip is installed on the AudioSource, which is added when missing.
			if(GetComponent<AudioSource>()==null || GetComponent<AudioSource>().clip!=clip){
				if(GetComponent<AudioSource>()==null){
					gameObject.AddComponent<AudioSource>();
				}
				GetComponent<AudioSource>().clip = clip;
			}
			playAudio(); 
		}
	}
	private AudioClip getDefaultClip(){//has no audioclip, but has AudioSource
		if(GetComponent<AudioSource>()!=null && GetComponent<AudioSource>().clip!=null ){
			// Falls back to the AudioSource's existing clip only when more than one ObjBase
			// component shares this GameObject.
			ObjBase[] comps = gameObject.GetComponents<ObjBase>();
			if(comps.Length > 1){
				return GetComponent<AudioSource>().clip;
			}
		}
		return null;
	}

	public void activateOnTap(){		
		// The hook runs before the audio step. A subclass can therefore set audioAction here and
		// have this same tap play it.
		onTapAction();
		if(audioAction==null){
			// The fallback is cached in audioAction, so the lookup repeats only while it keeps
			// returning null.
			audioAction = getDefaultClip();
		}
		if(audioAction!=null){
			playAudioClip(audioAction);


		}
		if(onTapMessageOn){
			string message = onTapMessage;
			if(message!=null  && message.Length >0){
				// SendMessage calls the named method on every component of this GameObject. With
				// the default options, Unity logs an error when no component has it.
				SendMessage(message);
			}
		}
		if(onTapActionExtern!=null){
			onTapActionExtern();
		}
		if(onTapActionExternId!=null){
			onTapActionExternId(gameObject.GetInstanceID());
		}
		if(onTapEvent!= null){
			onTapEvent.Invoke();
		}
	}
	public void activateOnTouch(){
		
		onTouchAction();

		if(onTouchActionExtern!=null){
			onTouchActionExtern();
		}
		
		if(onTouchActionExternId!=null){
			onTouchActionExternId(gameObject.GetInstanceID());
		}
	}

	//-----------------
	virtual protected void onTouchAction(){
	}
	virtual protected void onTapAction(){
	}
	virtual protected void onSlideAction(Vector2 delta){
	}
	virtual protected void onGlobalSlideAction(Vector2 delta){
	}
	virtual protected void onGlobalTouchAction(){
	}
	virtual protected void Update_This(){
	}
	// ---------------
}
