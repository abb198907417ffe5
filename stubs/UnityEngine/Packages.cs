// Stand-in for the Unity packages that the project imports: UI's Text, Events' UnityEvent, and the namespaces
// SceneManagement and Advertisements, which are imported and not called. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Imported by the project, never called: it makes the namespace exist.</summary>
	public static class SceneManager { }
}

namespace UnityEngine.Advertisements
{
	/// <summary>Imported by the project, never called: it makes the namespace exist.</summary>
	public static class Advertisement { }
}
