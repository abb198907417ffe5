using UnityEngine;

/// <summary>
/// ObjBase's child lookups, callable on any GameObject.
/// </summary>
public static class GameObjectExtensions
{
	public static GameObject findWithNameDeep(this GameObject obj, string name)
	{
		return ObjBase.findWithNameDeep(obj, name);
	}

	public static GameObject[] GetChilds(this GameObject obj, string containerName)
	{
		return ObjBase.GetChilds(obj, containerName);
	}
}
