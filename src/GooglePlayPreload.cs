/*
 * On Android, waits until the main expansion file is present (fetching it when absent), loads it
 * through WWW's cache and then opens the "start" scene; on other platforms it opens that scene at
 * once. Start calls preload, which starts the loadLevel coroutine; loadLevel polls every half
 * second until the main path appears. The scene object named "button" is hidden while a fetch runs
 * and shown again after a successful load.
 */
using UnityEngine;
using System.Collections;

public class GooglePlayPreload: ObjBase {
	
	private string nextScene = "start";
	
	GameObject objLoad;
	string expPath;
	string logtxt;
	
	bool downloadStarted = false;
	
	void Start () {
		Debug.Log("---------- start: " + Time.time);
		if (Application.platform == RuntimePlatform.Android && GooglePlayDownloader.RunningOnAndroid ())
		{
			Debug.Log ("+++++++ Start preloading");
			Debug.Log ("---->> GetExpansionFilePath="+GooglePlayDownloader.GetExpansionFilePath ());
			Debug.Log ("---->> GetMainOBBPath="+GooglePlayDownloader.GetMainOBBPath (expPath));
			Debug.Log ("---->> GetPatchOBBPath="+GooglePlayDownloader.GetPatchOBBPath (expPath));
			
			objLoad = GameObject.Find("button");
			
			preload ();
		}
		else 
		{
			Debug.Log ("------ GooglePlayDownloader is required only on Android devices");
			Application.LoadLevel(nextScene);
		}
	}
	
	void preload () {
		expPath = GooglePlayDownloader.GetExpansionFilePath ();
		if (expPath != null) {
			string mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
			
			if (mainPath == null) {
				objLoad.SetActive(false);
				
				GooglePlayDownloader.FetchOBB ();
				StartCoroutine(loadLevel());
			} else {
				StartCoroutine(loadLevel());
			}
		} else
		{
			// No coroutine starts here, so the app stays on this scene.
			Debug.LogWarning ("External storage is not available!");
		}
	}
	
	protected IEnumerator loadLevel ()
	{
		string mainPath;
		do {
			yield return new WaitForSeconds(0.5f);
			
			mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
			
			Debug.Log ("waiting: expPath="+expPath+", mainPath="+mainPath);
		} while (mainPath == null);
		
		// Prevents a second load if loadLevel is started more than once.
		if (!downloadStarted) {
			downloadStarted = true;
			
			string url = "file://"+mainPath;
			Debug.Log ("downloading: url="+url);
			
			WWW www = WWW.LoadFromCacheOrDownload(url, 0);
			
			yield return www;
			
			// On error the scene is not changed, and a button hidden for a fetch stays hidden.
			if (www.error != null)
				Debug.LogWarning ("wwww error " + www.error);
			else 
			{
				Debug.Log ("--- DOWNLOAD COMPLETE ---");
				
				objLoad.SetActive(true);
				Application.LoadLevel(nextScene);
			}
		}
	}
}
