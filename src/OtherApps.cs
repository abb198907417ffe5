using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The list of the maker's other apps: RecordApps' built-in list with its icons from Resources,
/// handed over a frame later, as a download would be, and kept until ClearApps.
/// </summary>
public static class OtherApps
{
	private static RecordApps apps = null;
	private static Texture[] textures = null;

	public static void GetApps(Action<RecordApps, Texture[]> onLoaded)
	{
		ObjBase.initROOT();
		ObjBase.Root.GetComponent<ROOT>().StartCoroutine(loadApps(onLoaded));
	}

	private static IEnumerator loadApps(Action<RecordApps, Texture[]> onLoaded)
	{
		yield return null;
		if (apps == null)
		{
			apps = new RecordApps();
			apps.apps = RecordApps.appsLocal;
			textures = new Texture[apps.apps.Length];
			for (int i = 0; i < apps.apps.Length; i++)
			{
				textures[i] = Resources.Load(apps.apps[i].icon_url) as Texture;
			}
		}
		onLoaded(apps, textures);
	}

	public static void ClearApps()
	{
		apps = null;
		textures = null;
	}
}
