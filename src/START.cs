/*
 * Loading screen that waits until the screen orientation suits the target size, then swaps its
 * prompt for the localized loading text. Half a second later it starts loading the scene 'main'
 * asynchronously and shows the progress as a percentage each frame.
 */
using UnityEngine;

public class START : ObjBase {
	private bool toLoad = false;
	private AsyncOperation async;
	private float startTime = -1;
	private ObjectText txt;
	private ObjectText txtPercent;
	
	
	void Start () {
		txt = findWithNameDeep("txt").GetComponent<ObjectText>();
		txtPercent = findWithNameDeep("txt-percent").GetComponent<ObjectText>();
		
		txtPercent.gameObject.SetActive(false);
		
		CheckOrientation();
	}
	
	private bool isLandscape() {
		if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight) {
			return true;
		}
		return false;
	}
	
	private bool isPortrait() {
		if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Off Android this is true. On Android the orientation must match the target shape: landscape
	/// for wider than tall, portrait for taller than wide. Equal sides pass only off Android.
	/// </summary>
	private bool correctRotation() {
		bool ret = false;
		if (Application.platform != RuntimePlatform.Android) ret = true;
		if (Camera2D.targetWidth > Camera2D.targetHeight && isLandscape()) {
			ret = true;
		}
		if (Camera2D.targetWidth < Camera2D.targetHeight && isPortrait()) {
			ret = true;
		}
			
		return ret;
	}
	
	private void CheckOrientation() {
		if (correctRotation()) {
			ObjBase.Delete( findWithNameDeep("star") );
			
			txtPercent.gameObject.SetActive(true);
			txt.setText(RecordLocalization.getStringLoc("loading"));
			txt.redraw();
			
			startTime = Time.time;
			toLoad = true;
		}
	}
	
	
	private void setProgress(float progress) {
		// Progress from 0 to 1 becomes a rounded percent, so 0.456 shows 46%.
		int percent = Mathf.RoundToInt(progress*100);
		txtPercent.setTextAll(percent +"%");
		txtPercent.redraw();
	}
	
	void Update() {
		if (toLoad) {
			// The async==null check makes the load start only once.
			if (Time.time-startTime>0.5f && async==null) {
				string levelName = "main";
				
				async = Application.LoadLevelAsync( levelName );
			}
		} else {
			CheckOrientation();
		}
		
		if (async!=null) {
			if (async.isDone)  {
				setProgress(1);
			} else setProgress(async.progress);
		}
	}
}
