using System;
using UnityEngine;

/// <summary>
/// What a level's scene holds besides its game: the camera and the prefabs that the code loads
/// from Resources (INTERFACE and the menus), with input through the engine's mouse.
/// </summary>
public abstract class GameScene : SceneTest
{
	protected GameObject cam;

	protected GameScene()
	{
		cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 384;
		cam.transform.position = new Vector3(0, 0, -10);
		RegisterInterface();
		foreach (string name in new string[] { "MENU-INTRO", "MENU-WIN", "MENU-FAIL" }) RegisterMenu<MenuStartEndGame>(name);
		RegisterMenu<Menu>("MENU-PAUSE");
		RegisterMenu<MenuExit>("MENU-EXIT");
	}

	/// <summary>A tappable object: a box collider of the given size around its position.</summary>
	protected static GameObject Button(GameObject parent, string name, float x, float y, float size = 40)
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
		go.AddComponent<TouchObject>();
		return go;
	}

	protected static GameObject Text(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<ObjectText>();
		return go;
	}

	/// <summary>A ProgressBar with its on and off prototypes.</summary>
	protected static T Bar<T>(GameObject parent, string name) where T : ProgressBar
	{
		GameObject go = Child(parent, name);
		Child(go, name + "-on").transform.localPosition = new Vector3(10, 0, 0);
		Child(go, name + "-off");
		return go.AddComponent<T>();
	}

	static void RegisterInterface()
	{
		GameObject root = Engine.NewPrefab("INTERFACE");
		Button(root, "button-pause", 480, 350);
		GameObject circle = Child(root, "PROGRESS-CIRCLE");
		Child(circle, "circle").AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Text(circle, "txt");
		circle.AddComponent<ProgressBarCircle>();
		for (int i = 1; i <= 3; i++)
		{
			Child(root, "star-dot-" + i).transform.localPosition = new Vector3(0, 50, 0);
			Child(root, "star-" + i).AddComponent<SpriteTextureMap2D>();
		}
		root.AddComponent<Interface>();
		Resources.Register("INTERFACE", root);
	}

	/// <summary>A menu prefab with CONTENT (its buttons and texts) and bg, as Menu needs.</summary>
	protected static GameObject RegisterMenu<T>(string name) where T : Menu
	{
		GameObject root = Engine.NewPrefab(name);
		GameObject content = Child(root, "CONTENT");
		string[] buttons = { "button-start", "button-next", "button-replay", "button-menu", "button-close", "button-yes" };
		for (int i = 0; i < buttons.Length; i++) Button(content, buttons[i], -300 + 120 * i, -200);
		foreach (string text in new string[] { "txt-title", "txt-info", "txt-result" }) Text(content, text);
		for (int i = 1; i <= 3; i++) Child(content, "star-" + i).AddComponent<SpriteTextureMap2D>();
		Child(root, "bg").AddComponent<Sprite2D>();
		root.AddComponent<T>();
		Resources.Register(name, root);
		return root;
	}

	/// <summary>Presses the mouse over the object's position for a frame and releases it.</summary>
	protected static void Tap(GameObject obj)
	{
		TapScreen(Camera.main.WorldToScreenPoint(obj.transform.position));
	}

	protected static void TapScreen(Vector3 screen)
	{
		Engine.Frame();
		Input.mousePosition = screen;
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
	}

	/// <summary>Runs frames until the condition holds; false when it does not within the time.</summary>
	protected static bool RunUntil(Func<bool> condition, float seconds = 30)
	{
		float end = Time.time + seconds;
		while (!condition())
		{
			if (Time.time > end) return false;
			Engine.Frame();
		}
		return true;
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>The open menu of that name, once its buttons are live (after the slide-in).</summary>
	protected static GameObject OpenedMenu(string name)
	{
		GameObject menu = null;
		RunUntil(() => (menu = Find(name)) != null, 5);
		Engine.RunSeconds(1);
		return menu;
	}

	/// <summary>
	/// Adds the game to its scene with its level current and its fields set before Awake, as a scene
	/// load does, then plays the intro menu's start button.
	/// </summary>
	protected static T StartLevel<T>(string levelId, GameObject scene, Action<T> configure = null) where T : Game
	{
		Game.SetCurrLevel(LEVELS.GetLevel(levelId));
		bool active = scene.activeSelf;
		scene.SetActive(false);
		T game = scene.AddComponent<T>();
		if (configure != null) configure(game);
		scene.SetActive(active);
		Tap(ObjBase.findWithNameDeep(OpenedMenu("MENU-INTRO"), "button-start"));
		RunUntil(() => Find("MENU-INTRO") == null, 5);
		return game;
	}
}
