// Stand-in for the Unity engine's player loop. Engine is the stand-in's own control surface (not a Unity API):
// the host and the tests advance it one frame at a time, reset it to a new empty scene, build prefabs and
// deliver the application's pause and quit. A frame moves Time on by a fixed step, runs pending Starts,
// Update, coroutines, then the destroys and a pending scene load. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Game time of one frame (Time.deltaTime).</summary>
		public static float frameTime = 0.02f;
		/// <summary>What Debug wrote since the last Reset.</summary>
		public static readonly List<string> log = new List<string>();
		/// <summary>Exceptions thrown by the project's callbacks, logged and caught as Unity does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();
		/// <summary>URLs given to Application.OpenURL.</summary>
		public static readonly List<string> openedURLs = new List<string>();
		/// <summary>Runs after a scene has loaded, with its name: a scene has no contents of its own here.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>When false, Debug writes only to the log list.</summary>
		public static bool echo = true;

		internal static int frameCount;
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Component> live = new List<Component>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static string pendingScene;
		static AsyncOperation pendingAsync;
		static Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

		/// <summary>A new empty scene: every object goes without callbacks; time, input and registries start over.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) MarkDestroyed(go);
			objects.Clear();
			live.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			pendingScene = null;
			pendingAsync = null;
			frameCount = 0;
			Time.time = 0;
			Time.deltaTime = frameTime;
			Input.Reset();
			Resources.registry.Clear();
			Screen.Reset();
			Application.platform = RuntimePlatform.OSXPlayer;
			Application.loadedLevelName = string.Empty;
			Microphone.Reset();
			UnityEngine.Purchasing.UnityPurchasing.ResetStore();
			// Random is reseeded with the fixed seed 1, so every Reset gives the same sequence;
			// Unity seeds it differently on each launch.
			Random.rnd = new System.Random(1);
			log.Clear();
			exceptions.Clear();
			openedURLs.Clear();
			SceneLoaded = null;
		}

		/// <summary>A GameObject that is an asset (a prefab): it is not in the scene and gets no callbacks.</summary>
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name, true);
			go.isAsset = true;
			return go;
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames until at least the given game time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end - 1e-4f) Frame();
		}

		public static void Frame()
		{
			frameCount++;
			Time.deltaTime = frameTime;
			Time.time = (float)(Time.time + (double)frameTime);
			RunStarts();
			// Only Update is called in this loop; Unity also calls FixedUpdate and LateUpdate
			// every frame, and neither is ever called here.
			foreach (Component c in live.OrderBy(ExecutionOrder).ToArray())
			{
				if (c.started && !c.destroyed && ((Behaviour)c).enabledValue && c.owner.activeInHierarchy) Call(c, "Update", null, false);
			}
			StepCoroutines();
			ProcessDestroys();
			ProcessSceneLoad();
			Input.EndFrame();
			live.RemoveAll(c => c.destroyed);
		}

		/// <summary>Scripts run in their execution order, then in the order they were added.</summary>
		static int ExecutionOrder(Component c)
		{
			DefaultExecutionOrder a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(c.GetType(), typeof(DefaultExecutionOrder));
			return a == null ? 0 : a.order;
		}

		/// <summary>Delivers OnApplicationPause to every active object, as a device does when the app goes to the background.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (go.activeInHierarchy) Deliver(go, "OnApplicationPause", paused, true);
			}
		}

		internal static void ApplicationQuit()
		{
			foreach (GameObject go in SceneObjects())
			{
				if (go.activeInHierarchy) Deliver(go, "OnApplicationQuit", null, false);
			}
		}

		internal static List<GameObject> SceneObjects()
		{
			objects.RemoveAll(o => o.destroyed);
			return new List<GameObject>(objects);
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root, list);
			return list;
		}

		static void AddSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) AddSubtree(child.gameObject, list);
		}

		internal static void JoinScene(GameObject root)
		{
			foreach (GameObject go in Subtree(root))
			{
				go.isAsset = false;
				go.activeCache = false;
				objects.Add(go);
			}
			RefreshActivation(root);
		}

		internal static void Reparented(GameObject go)
		{
			Transform p = go.transform.parentTransform;
			bool toAsset = p != null && p.gameObject.isAsset;
			if (toAsset && !go.isAsset) MakeAsset(go);
			else if (!toAsset && go.isAsset && p != null) JoinScene(go);
			else RefreshActivation(go);
		}

		internal static void MakeAsset(GameObject root)
		{
			foreach (GameObject go in Subtree(root))
			{
				go.isAsset = true;
				go.activeCache = false;
				objects.Remove(go);
			}
		}

		/// <summary>Fires Awake, OnEnable and OnDisable where activeInHierarchy changed, parents first.</summary>
		internal static void RefreshActivation(GameObject root)
		{
			foreach (GameObject go in Subtree(root))
			{
				bool now = go.activeInHierarchy;
				if (now == go.activeCache) continue;
				go.activeCache = now;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed) continue;
					if (now)
					{
						if (!c.awoken) Awaken(c);
						else if (c is Behaviour && ((Behaviour)c).enabledValue) Call(c, "OnEnable", null, false);
					}
					else if (c.awoken && c is Behaviour && ((Behaviour)c).enabledValue)
					{
						Call(c, "OnDisable", null, false);
					}
				}
				if (!now) coroutines.RemoveAll(co => co.owner.owner == go);
			}
		}

		internal static void Awaken(Component c)
		{
			if (c.awoken || c is Transform) return;
			c.awoken = true;
			c.OnAwake();
			if (c is MonoBehaviour) live.Add(c);
			Call(c, "Awake", null, false);
			if (!c.destroyed && c is Behaviour && ((Behaviour)c).enabledValue && c.owner.activeInHierarchy)
				Call(c, "OnEnable", null, false);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (Component c in live.ToArray())
				{
					if (c.started || c.destroyed || !((Behaviour)c).enabledValue || !c.owner.activeInHierarchy) continue;
					c.started = true;
					any = true;
					Call(c, "Start", null, false);
				}
				if (!any) break;
			}
		}

		// ---- messages and callbacks -------------------------------------------------------------------

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + "|" + name;
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
				}
				if (list.Count > 0) break;
			}
			found = list.ToArray();
			methodCache[key] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object arg, bool withArg)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				Type pt = ps[0].ParameterType;
				if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg))
				{
					if (one == null) one = m;
				}
			}
			if (withArg && arg != null) return one ?? none;
			return withArg ? (one ?? none) : (none ?? one);
		}

		/// <summary>Calls the method of that name on the component, found on its class or a base, any visibility.</summary>
		internal static bool Call(Component c, string name, object arg, bool withArg)
		{
			MethodInfo m = Pick(Methods(c.GetType(), name), arg, withArg);
			if (m == null) return false;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
			return true;
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static bool Deliver(GameObject go, string name, object arg, bool withArg)
		{
			if (!Object.Alive(go) || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed) received |= Call(c, name, arg, withArg);
			}
			return received;
		}

		// ---- coroutines --------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.stack.Push(routine);
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = frameCount;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitingFor = y;
				if (y is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitingFor;
			if (w is WaitForSeconds) return Time.time >= co.resumeTime - 1e-5f;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!Object.Alive(co.owner) || !co.owner.owner.activeInHierarchy) { co.done = true; continue; }
				if (co.lastFrame == frameCount || !Ready(co)) continue;
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		// ---- destroying ----------------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		static void ProcessDestroys()
		{
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time + 1e-5f);
			pendingDestroys.RemoveAll(p => p.Value <= Time.time + 1e-5f);
			foreach (KeyValuePair<Object, float> p in due)
			{
				if (Object.Alive(p.Key)) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> tree = Subtree(go);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c.awoken && g.activeCache && c is Behaviour && ((Behaviour)c).enabledValue) Call(c, "OnDisable", null, false);
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null, false);
					}
				}
				Transform p = go.transform.parentTransform;
				if (p != null) p.children.Remove(go.transform);
				go.transform.parentTransform = null;
				foreach (GameObject g in tree) MarkDestroyed(g);
				objects.RemoveAll(o => o.destroyed);
			}
			else if (comp != null && !(comp is Transform))
			{
				if (comp.awoken && comp.owner.activeCache && comp is Behaviour && ((Behaviour)comp).enabledValue) Call(comp, "OnDisable", null, false);
				if (comp.awoken && comp is MonoBehaviour) Call(comp, "OnDestroy", null, false);
				comp.owner.components.Remove(comp);
				comp.destroyed = true;
				coroutines.RemoveAll(co => co.owner == comp);
			}
			else if (!(comp is Transform))
			{
				obj.destroyed = true;
			}
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			coroutines.RemoveAll(co => co.owner.owner == g);
		}

		// ---- scenes ---------------------------------------------------------------------------------------

		internal static void LoadScene(string name)
		{
			pendingScene = name;
		}

		internal static AsyncOperation LoadSceneAsync(string name)
		{
			pendingAsync = new AsyncOperation();
			pendingAsync.sceneName = name;
			return pendingAsync;
		}

		static void ProcessSceneLoad()
		{
			string name = pendingScene;
			AsyncOperation op = pendingAsync;
			if (op != null && name == null)
			{
				op.steps++;
				op.progress = Math.Min(0.9f, op.steps * 0.3f);
				if (op.steps < 5) return;
				name = op.sceneName;
			}
			if (name == null) return;
			pendingScene = null;
			pendingAsync = null;
			foreach (GameObject go in SceneObjects())
			{
				if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Debug.Log("Scene loaded: " + name);
			if (op != null) { op.isDone = true; op.progress = 1f; }
			if (SceneLoaded != null) SceneLoaded(name);
		}
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal int steps;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
	}

	public static class Debug
	{
		static void Write(string level, object message)
		{
			string line = level + (message == null ? "Null" : message.ToString());
			Engine.log.Add(line);
			if (Engine.echo) Console.WriteLine(line);
		}

		public static void Log(object message) { Write(string.Empty, message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		/// <summary>
		/// DrawLine and DrawRay do nothing here; Unity draws the line in the Scene view for the
		/// given duration.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.OSXPlayer;
		/// <summary>
		/// persistentDataPath is the process's current directory here, where Unity gives a
		/// per-application data folder that depends on the platform.
		/// </summary>
		public static string persistentDataPath { get { return System.IO.Directory.GetCurrentDirectory(); } }
		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			Engine.openedURLs.Add(url);
		}

		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadSceneAsync(name); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Quit only logs and delivers OnApplicationQuit, and frames keep running afterwards;
			// Unity's player stops the application.
			Engine.ApplicationQuit();
		}
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static ScreenOrientation orientation { get; set; }
		public static int sleepTimeout { get; set; }

		static Screen() { Reset(); }

		internal static void Reset()
		{
			// These sizes and this orientation are fixed values that only the host or a test
			// changes; Unity reports those of the actual display and device.
			width = 1024;
			height = 768;
			dpi = 160;
			orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = 0;
		}
	}

	public enum KeyCode
	{
		Return = 13, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Home = 278, KeypadEnter = 271, Menu = 319
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input is state that the host or a test sets before a frame; Down and Up come from the change between frames.</summary>
	public static class Input
	{
		static bool[] buttons = new bool[3], lastButtons = new bool[3];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; }

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } set { touchList = value ?? new Touch[0]; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

		internal static void EndFrame()
		{
			Array.Copy(buttons, lastButtons, buttons.Length);
			lastKeys = new HashSet<KeyCode>(keys);
		}

		internal static void Reset()
		{
			buttons = new bool[3];
			lastButtons = new bool[3];
			keys.Clear();
			lastKeys.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
		}
	}

	/// <summary>Resources.Load returns what the host or a test registered under that path, else null.</summary>
	public static class Resources
	{
		internal static Dictionary<string, Object> registry = new Dictionary<string, Object>();

		/// <summary>Stand-in control: registers an asset; a GameObject becomes a prefab, out of the scene.</summary>
		public static void Register(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null && !go.isAsset) Engine.MakeAsset(go);
			if (asset != null && string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
			registry[path] = asset;
		}

		public static Object Load(string path)
		{
			Object found;
			return path != null && registry.TryGetValue(path, out found) && Object.Alive(found) ? found : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		/// <summary>
		/// Does nothing here and returns nothing; Unity's UnloadUnusedAssets frees assets that
		/// nothing references and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
