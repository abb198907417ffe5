using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text;

/// <summary>
/// Global helpers: the darkness curtain, menus, scene start and quit, sorting by the index in
/// names, text wrapping, the current language and debug output.
/// </summary>
public static class PUBLIC
{
	public static Language language = Language.Russian;

	/// <summary>
	/// Full-screen curtain in front of the camera; ROOT creates it opaque, and fades run on it.
	/// </summary>
	public static SpriteTextureMap2D DARKNESS;

	private const float DARKNESS_TIME = 0.5f;
	private static int darknessFade = 0;

	public static void createDarkness()
	{
		Transform parent = Camera.main != null ? Camera.main.transform : ObjBase.Root.transform;
		GameObject obj = ResourceManager.createSprite("interface", "darkness", "DARKNESS");
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.forward;
		obj.transform.localScale = new Vector3(Camera2D.targetWidth, Camera2D.targetHeight, 1);
		DARKNESS = obj.GetComponent<SpriteTextureMap2D>();
		DARKNESS.setAlpha(1);
	}

	/// <summary>
	/// Fades the curtain out, to transparent, and then calls onComplete.
	/// </summary>
	public static void downDarkness(Action onComplete)
	{
		fadeDarkness(0, onComplete);
	}

	/// <summary>
	/// Fades the curtain in, to opaque, and then calls onComplete.
	/// </summary>
	public static void riseDarkness(Action onComplete)
	{
		fadeDarkness(1, onComplete);
	}

	/// <summary>
	/// The callback also comes when the curtain is already at the target, one frame later. A new
	/// fade takes over from one still running, whose callback is dropped.
	/// </summary>
	private static void fadeDarkness(float alpha, Action onComplete)
	{
		darknessFade++;
		if (DARKNESS == null)
		{
			if (onComplete != null)
				onComplete();
			return;
		}
		DARKNESS.StartCoroutine(fadeDarkness(alpha, onComplete, darknessFade));
	}

	private static IEnumerator fadeDarkness(float alpha, Action onComplete, int fade)
	{
		do
		{
			yield return null;
			if (fade != darknessFade || DARKNESS == null)
				yield break;
			float a = DARKNESS.getAlpha();
			float step = Time.deltaTime / DARKNESS_TIME;
			DARKNESS.setAlpha(a < alpha ? Mathf.Min(alpha, a + step) : Mathf.Max(alpha, a - step));
		} while (DARKNESS.getAlpha() != alpha);

		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// The full version opens every level of the main story and has no banner.
	/// </summary>
	public static void switchToFull()
	{
		LEVELS.RestoreLevels();
		BANNER.Close();
	}

	public static void StartScene(string sceneName)
	{
		Debug.Log("StartScene: " + sceneName);
		Application.LoadLevel(sceneName);
	}

	public static void QuitGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// Instantiates the menu prefab from Resources in front of the camera and slides it in.
	/// </summary>
	public static GameObject OpenMenu(string prefabName)
	{
		Transform parent = Camera.main != null ? Camera.main.transform : null;
		GameObject obj = GetMenu(prefabName, parent, 5);
		obj.GetComponent<Menu>().Activate();
		return obj;
	}

	/// <summary>
	/// Only instantiates the menu prefab under parent at local depth z; the caller activates it.
	/// </summary>
	public static GameObject GetMenu(string prefabName, Transform parent, float z)
	{
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(prefabName)) as GameObject;
		obj.name = prefabName;
		obj.transform.parent = parent;
		obj.transform.localPosition = new Vector3(0, 0, z);
		return obj;
	}

	/// <summary>
	/// The last number in an object's name, e.g. 12 for "node-12"; -1 when it has none.
	/// </summary>
	public static int getIndex(string objectName)
	{
		int end = objectName.Length;
		while (end > 0 && !char.IsDigit(objectName[end - 1]))
			end--;
		int start = end;
		while (start > 0 && char.IsDigit(objectName[start - 1]))
			start--;
		if (start == end)
			return -1;
		return int.Parse(objectName.Substring(start, end - start));
	}

	/// <summary>
	/// Orders objects by the index in their names; objects with equal indexes keep their order. Null
	/// gives null.
	/// </summary>
	public static GameObject[] SortByIndex(GameObject[] objs)
	{
		if (objs == null)
			return null;
		return objs.OrderBy(obj => getIndex(obj.name)).ToArray();
	}

	/// <summary>
	/// Wraps text by words into lines of at most lineLength characters; a longer word stands alone
	/// on its line. Existing line breaks are kept.
	/// </summary>
	public static string formatString(string text, int lineLength)
	{
		if (text == null)
			return null;
		StringBuilder result = new StringBuilder();
		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
				result.Append('\n');
			int length = 0;
			foreach (string word in lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (length > 0 && length + 1 + word.Length > lineLength)
				{
					result.Append('\n');
					length = 0;
				}
				else if (length > 0)
				{
					result.Append(' ');
					length++;
				}
				result.Append(word);
				length += word.Length;
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// The size of the object's atlas sprite; zero without one.
	/// </summary>
	public static Vector2 getSpriteSize(GameObject obj)
	{
		SpriteTextureMap2D tm = obj.GetComponent<SpriteTextureMap2D>();
		return tm != null ? tm.getSize() : Vector2.zero;
	}

	public static void SendMessageDown(string message)
	{
		ObjBase.SendMessageDown(message);
	}

	public static void OutDebug(object message)
	{
		Debug.Log(message);
	}

	public static void OutDebugWarning(object message)
	{
		Debug.LogWarning(message);
	}
}
