/*
 * Shows a paged list of other apps, two per page, loaded asynchronously through OtherApps.GetApps.
 * The load callback filters the records and keeps icon textures aligned by index with them, then
 * fills the two slots starting at currIndex. The left and right buttons move by a page, and
 * tapping a slot opens that record's store link.
 */
using UnityEngine;
using System.Collections;

public class GameOtherApps:Game{

	private RecordAppsData[] appsData;
	private Texture[] iconTextures;
	private int currIndex = 0;
	private const int APPS_ON_PAGE = 2;
	private GameObject objLoading;
	private GameObject[] apps;
	private GameObject buttonLeft;
	private GameObject buttonRight;
	private bool loaded = false;
	/// <summary>
	/// Set in OnDestroy so that a load callback arriving after the object is gone does not touch
	/// its UI.
	/// </summary>
	private bool destroyed = false;

	private string appURL;
	
	protected override void Init(){
		
		//append extra CLOSE button action
		Menu.attachTapAction(gameObject, "button-close", CloseIt);
		buttonLeft = attachTapAction ("button-left", onLeft);
		buttonRight = attachTapAction ("button-right", onRight);
		objLoading = findWithNameDeep ("txt-loading");
		
		apps = new GameObject[APPS_ON_PAGE];
		for (int i = 0; i < APPS_ON_PAGE; i++) {
			apps[i] = findWithNameDeep("APP-"+(i+1));
			apps[i].SetActive(false);
		}
		OtherApps.GetApps (onLoadComplete);
	}

	/// <summary>
	/// Reuses the named object's TouchObject or adds one, then replaces its tap handler.
	/// </summary>
	private GameObject attachTapAction(string buttonName, System.Action action){
		GameObject obj = findWithNameDeep(buttonName);
		TouchObject to = obj.GetComponent<TouchObject> ();
		if (to == null) {
			to = obj.AddComponent<TouchObject> ();
		}
		to.onTapActionExtern = action;

		return obj;
	}

	private void onLoadComplete(RecordApps loadedApps, Texture[] textures){
		if (!destroyed) {
			ArrayList ar = new ArrayList ();
			ArrayList art = new ArrayList ();
			// ar and art grow together, so appsData[i] and iconTextures[i] refer to the same app.
			// Records without a link are dropped.
			for (int i=0; i<loadedApps.apps.Length; i++) {
				if (loadedApps.apps[i].app_id != "mobi.fenvanex.summer"  //don't show this game :)
				    && getURL(loadedApps.apps[i])!=null) {
					ar.Add(loadedApps.apps[i]);
					art.Add (textures[i]);
				}
			}
			appsData = new RecordAppsData [ar.Count];
			iconTextures = new Texture [art.Count];
			for (int i=0; i<ar.Count; i++) {
				appsData[i] = (RecordAppsData)ar[i];
				iconTextures[i] = (Texture)art[i];
			}
			objLoading.SetActive (false);
			Redraw ();
		}
		// Set even when destroyed. Paging checks this flag because appsData is null until the load
		// completes.
		loaded = true;
	}

	private void Redraw(){
		checkButtons ();
		for (int i=0; i<APPS_ON_PAGE; i++) {
			int id = currIndex + i;
			if (id < appsData.Length) {
				apps[i].SetActive(true);
				setData(apps[i], appsData[id], iconTextures[id]);
			}else{
				apps[i].SetActive(false);
			}
		}
	}

	private void setData(GameObject obj, RecordAppsData appsData, Texture tex){
		MenuClass.SetText (obj, "txt-name", appsData.app_name);
		MenuClass.SetText (obj, "txt-about", PUBLIC.formatString (appsData.about, 25));

		GameObject icon = ObjBase.findWithNameDeep (obj, "icon");
		icon.GetComponent<Renderer>().material.SetTexture ("_MainTex",tex);

		TouchObject to = obj.GetComponent<TouchObject> ();
		if (to == null) {
			to = obj.AddComponent<TouchObject> ();
		}
		to.onTapActionExternId = onTapApp;
	}

	private void checkButtons(){
		if (currIndex == 0) {
			buttonLeft.SetActive(false);
		} else {
			buttonLeft.SetActive(true);
		}
		// With 5 apps and currIndex 4, 4+2 is at least 5, so the right button hides.
		if (currIndex + APPS_ON_PAGE >= appsData.Length) {
			buttonRight.SetActive(false);
		} else {
			buttonRight.SetActive(true);
		}
	}

	private string getURL(RecordAppsData appData){
		return appData.googleplay;
	}


	/// <summary>
	/// The tap handler receives an instance ID. It is matched against the two slot objects to find
	/// the slot index, then offset by currIndex to reach the record.
	/// </summary>
	void onTapApp(int id){
		int n = -1;
		appURL = null;
		for (int i=0; i<apps.Length; i++) {
			if (((GameObject)apps[i]).GetInstanceID () == id) {
				n = i;
			}
		}
		if (n >= 0) {
			appURL = getURL(appsData[currIndex + n]);
			openURL();
		}
	}

	void openURL(){
		Application.OpenURL(appURL);
		appURL = null;
	}

	private void onLeft(){
		if (loaded && currIndex >= APPS_ON_PAGE) {
			// The Max keeps the index from going negative, although the guard already requires a
			// full page behind.
			currIndex = Mathf.Max (0, currIndex - APPS_ON_PAGE);
			Redraw ();
		}
	}

	private void onRight(){
		if (loaded && currIndex + APPS_ON_PAGE < appsData.Length) {
			currIndex += APPS_ON_PAGE;
			Redraw();
		}
	}
	
	/// <summary>
	/// Clears the shared app data before returning to the main menu.
	/// </summary>
	private void CloseIt(){
		OtherApps.ClearApps ();
		Close (MESSAGE_MAIN_MENU);
	}
	
	protected override void onAndroidEscape(){
		CloseIt ();
	}

	void OnDestroy(){
		destroyed = true;
	}
}
