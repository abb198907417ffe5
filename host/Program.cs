using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for the first scene. It builds the loading scene that START
/// looks up, runs frames until the scene "main" has loaded, and prints what the loading screen
/// showed and the scene loaded.
/// </summary>
public static class Program
{
	public static int Main()
	{
		Engine.echo = false;
		Engine.Reset();

		GameObject screen = new GameObject("LOADING");
		new GameObject("txt").AddComponent<ObjectText>().transform.parent = screen.transform;
		new GameObject("txt-percent").AddComponent<ObjectText>().transform.parent = screen.transform;
		new GameObject("star").transform.parent = screen.transform;
		screen.AddComponent<START>();
		ObjectText txt = screen.transform.GetChild(0).GetComponent<ObjectText>();
		ObjectText txtPercent = screen.transform.GetChild(1).GetComponent<ObjectText>();
		txt.setTextAll(string.Empty);
		txtPercent.setTextAll(string.Empty);

		string loaded = null;
		Engine.SceneLoaded += name => loaded = name;
		string lastText = null, lastPercent = null;
		for (int frame = 0; frame < 1000 && loaded == null; frame++)
		{
			Engine.Frame();
			if (loaded != null)
				break;
			string text = Shown(txt), percent = Shown(txtPercent);
			if (text != lastText && text.Length > 0)
				Console.WriteLine("loading screen: " + (lastText = text));
			if (percent != lastPercent && percent.Length > 0)
				Console.WriteLine("loading screen: " + (lastPercent = percent));
		}
		foreach (Exception e in Engine.exceptions)
			Console.WriteLine("error: " + e);
		Console.WriteLine("scene loaded: " + (loaded ?? "none"));
		return loaded == "main" && Engine.exceptions.Count == 0 ? 0 : 1;
	}

	/// <summary>
	/// The text an ObjectText shows in the current language; empty while it is hidden.
	/// </summary>
	static string Shown(ObjectText text)
	{
		if (!text.gameObject.activeInHierarchy)
			return string.Empty;
		return PUBLIC.language == Language.Russian ? text.TextRus : text.Text;
	}
}
