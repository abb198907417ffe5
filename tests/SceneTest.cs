using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of every test: a new empty scene, a temporary working folder for the saved files, a new
/// unpaid account and the game's static state back at its start.
/// </summary>
public abstract class SceneTest : IDisposable
{
	readonly string oldDir;
	protected readonly string dir;

	protected SceneTest()
	{
		Engine.echo = false;
		Engine.Reset();
		oldDir = Directory.GetCurrentDirectory();
		dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Directory.SetCurrentDirectory(dir);
		ReloadAccount();
		SetStatic(typeof(Game), "closedPageId", null);
		Game.SetCurrLevel(null);
		Game.pauseCount = 0;
		PUBLIC.language = Language.Russian;
		LEVELS.RestoreLevels();
		ResourceManager.Refresh();
		OtherApps.ClearApps();
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	/// <summary>The account is read from its file again on next use, as after a restart.</summary>
	protected static void ReloadAccount() { SetStatic(typeof(ACCOUNT), "record", null); }

	protected static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	protected static object GetStatic(Type type, string field)
	{
		return type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
	}

	/// <summary>A GameObject named name under parent (or at the root).</summary>
	protected static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}
}
