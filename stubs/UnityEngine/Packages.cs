// Stand-in for the Unity packages that the project imports: UI's Text, Events' UnityEvent, and the namespaces
// SceneManagement and Advertisements, which are imported and not called. Not Unity's code.
using System;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; }
	}
}

namespace UnityEngine.Events
{
	/// <summary>Its calls are wired in the inspector, which is not here, so an event has none to run.</summary>
	[Serializable]
	public class UnityEvent
	{
		public void Invoke() { }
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
