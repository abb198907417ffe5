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

	/// <summary>Holds the calls a scene adds to it and runs them in order; added calls are not copied by Instantiate.</summary>
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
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
