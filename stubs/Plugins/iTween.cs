// A small working replacement for the iTween plugin, written from its callers: a tween is a component on its
// target that moves, scales or rotates it, or fades its colour, alpha or volume, over frames of game time, with
// iTween's ease types, then calls oncomplete by name on oncompletetarget (the target by default) with
// oncompleteparams. A new tween of the same kind on an object replaces the running one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	enum Kind { Move, Scale, Rotate, RotateBy, Color, Audio }

	Kind kind;
	Hashtable args;
	float duration;
	float elapsed;
	bool begun;
	bool paused;
	EaseType ease = EaseType.easeOutExpo;
	Vector3 fromVector, toVector;
	float fromVolume, toVolume;
	Quaternion fromRotation;
	List<Renderer> renderers;
	List<Color> fromColors;
	Color toColor;
	bool alphaOnly;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { Launch(target, Kind.Rotate, Hash("rotation", rotation, "time", time)); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, args); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }

	public static void FadeTo(GameObject target, Hashtable args)
	{
		if (!args.ContainsKey("alpha") && args.ContainsKey("amount")) args["alpha"] = args["amount"];
		Launch(target, Kind.Color, args);
	}

	/// <summary>Sets the alpha at once and fades back to the alpha the object had.</summary>
	public static void FadeFrom(GameObject target, float alpha, float time)
	{
		float original = AlphaOf(target);
		foreach (Renderer r in Renderers(target)) SetAlpha(r, alpha);
		FadeTo(target, original, time);
	}

	/// <summary>
	/// The pitch argument is dropped in this stub, unlike iTween, which tweens the source's pitch
	/// along with its volume.
	/// </summary>
	public static void AudioTo(GameObject target, float volume, float pitch, float time) { AudioTo(target, Hash("volume", volume, "time", time)); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, Kind.Audio, args); }

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) DestroyImmediate(t);
	}

	public static void Stop(GameObject target, bool includeChildren)
	{
		Stop(target);
		if (includeChildren && target != null)
		{
			for (int i = 0; i < target.transform.childCount; i++) Stop(target.transform.GetChild(i).gameObject, true);
		}
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.paused = true;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.paused = false;
	}

	/// <summary>
	/// Only time, easetype, islocal, the target values and the oncomplete keys are read in this
	/// stub; iTween also honours keys such as delay, speed, looptype and ignoretimescale, which are
	/// ignored here.
	/// </summary>
	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null) return;
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.kind == kind) DestroyImmediate(old);
		}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		object e = args["easetype"];
		if (e is EaseType) t.ease = (EaseType)e;
		else if (e is string) Enum.TryParse((string)e, out t.ease);
	}

	bool Local { get { return args.ContainsKey("islocal") && (bool)args["islocal"]; } }

	static List<Renderer> Renderers(GameObject go)
	{
		List<Renderer> list = new List<Renderer>();
		Renderer r = go.GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != null) list.Add(r);
		for (int i = 0; i < go.transform.childCount; i++) list.AddRange(Renderers(go.transform.GetChild(i).gameObject));
		return list;
	}

	static float AlphaOf(GameObject go)
	{
		List<Renderer> list = Renderers(go);
		return list.Count > 0 ? list[0].material.color.a : 1f;
	}

	static void SetAlpha(Renderer r, float a)
	{
		Color c = r.material.color;
		c.a = a;
		r.material.color = c;
	}

	void Begin()
	{
		begun = true;
		Transform t = transform;
		switch (kind)
		{
			case Kind.Move:
				fromVector = Local ? t.localPosition : t.position;
				// A Transform given as position throws here, because the value is cast to Vector3;
				// iTween accepts a Transform or a Vector3, and also separate x, y and z keys.
				toVector = (Vector3)args["position"];
				break;
			case Kind.Scale:
				fromVector = t.localScale;
				toVector = (Vector3)args["scale"];
				break;
			case Kind.Rotate:
				fromVector = t.eulerAngles;
				toVector = (Vector3)args["rotation"];
				for (int i = 0; i < 3; i++) toVector = Set(toVector, i, Get(fromVector, i) + DeltaAngle(Get(fromVector, i), Get(toVector, i)));
				break;
			case Kind.RotateBy:
				fromRotation = t.localRotation;
				toVector = (Vector3)args["amount"] * 360f;
				break;
			case Kind.Color:
				// Colour tweens here reach only each renderer's first material and always take in
				// children. iTween also tweens lights and GUI elements and every material of a
				// renderer, and it leaves children out when includechildren is false.
				renderers = Renderers(gameObject);
				fromColors = new List<Color>();
				foreach (Renderer r in renderers) fromColors.Add(r.material.color);
				alphaOnly = !args.ContainsKey("color");
				toColor = alphaOnly ? Color.white : (Color)args["color"];
				if (alphaOnly) toColor.a = Convert.ToSingle(args["alpha"]);
				break;
			case Kind.Audio:
				AudioSource source = GetComponent<AudioSource>();
				fromVolume = source != null ? source.volume : 0f;
				toVolume = Convert.ToSingle(args["volume"]);
				break;
		}
	}

	static float DeltaAngle(float from, float to) { float d = (to - from) % 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return d; }

	static float Get(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }
	static Vector3 Set(Vector3 v, int i, float f) { if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f; return v; }

	void Apply(float p)
	{
		Transform t = transform;
		switch (kind)
		{
			case Kind.Move:
				Vector3 pos = fromVector + (toVector - fromVector) * p;
				if (Local) t.localPosition = pos; else t.position = pos;
				break;
			case Kind.Scale:
				t.localScale = fromVector + (toVector - fromVector) * p;
				break;
			case Kind.Rotate:
				t.eulerAngles = fromVector + (toVector - fromVector) * p;
				break;
			case Kind.RotateBy:
				t.localRotation = fromRotation;
				t.Rotate(toVector * p);
				break;
			case Kind.Color:
				for (int i = 0; i < renderers.Count; i++)
				{
					if (renderers[i] == null) continue;
					Color a = fromColors[i];
					Color b = alphaOnly ? new Color(a.r, a.g, a.b, toColor.a) : toColor;
					renderers[i].material.color = new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
				}
				break;
			case Kind.Audio:
				AudioSource source = GetComponent<AudioSource>();
				if (source != null) source.volume = fromVolume + (toVolume - fromVolume) * p;
				break;
		}
	}

	void Update()
	{
		if (paused || args == null) return;
		if (!begun) Begin();
		elapsed += Time.deltaTime;
		if (elapsed < duration)
		{
			Apply(Ease(ease, elapsed / duration));
			return;
		}
		Apply(1f);
		DestroyImmediate(this);
		string method = args["oncomplete"] as string;
		if (!string.IsNullOrEmpty(method))
		{
			GameObject receiver = args["oncompletetarget"] as GameObject;
			if (receiver == null && !args.ContainsKey("oncompletetarget")) receiver = gameObject;
			if (receiver != null) receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The share of the way covered at time share x, from 0 to 1, for each ease type (Penner's curves).</summary>
	internal static float Ease(EaseType type, float x)
	{
		const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
		float pi = Mathf.PI;
		switch (type)
		{
			case EaseType.easeInQuad: return x * x;
			case EaseType.easeOutQuad: return 1 - (1 - x) * (1 - x);
			case EaseType.easeInOutQuad: return x < 0.5f ? 2 * x * x : 1 - Mathf.Pow(-2 * x + 2, 2) / 2;
			case EaseType.easeInCubic: return x * x * x;
			case EaseType.easeOutCubic: return 1 - Mathf.Pow(1 - x, 3);
			case EaseType.easeInOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - Mathf.Pow(-2 * x + 2, 3) / 2;
			case EaseType.easeInQuart: return Mathf.Pow(x, 4);
			case EaseType.easeOutQuart: return 1 - Mathf.Pow(1 - x, 4);
			case EaseType.easeInOutQuart: return x < 0.5f ? 8 * Mathf.Pow(x, 4) : 1 - Mathf.Pow(-2 * x + 2, 4) / 2;
			case EaseType.easeInQuint: return Mathf.Pow(x, 5);
			case EaseType.easeOutQuint: return 1 - Mathf.Pow(1 - x, 5);
			case EaseType.easeInOutQuint: return x < 0.5f ? 16 * Mathf.Pow(x, 5) : 1 - Mathf.Pow(-2 * x + 2, 5) / 2;
			case EaseType.easeInSine: return 1 - Mathf.Cos(x * pi / 2);
			case EaseType.easeOutSine: return Mathf.Sin(x * pi / 2);
			case EaseType.easeInOutSine: return -(Mathf.Cos(pi * x) - 1) / 2;
			case EaseType.easeInExpo: return x == 0 ? 0 : Mathf.Pow(2, 10 * x - 10);
			case EaseType.easeOutExpo: return x == 1 ? 1 : 1 - Mathf.Pow(2, -10 * x);
			case EaseType.easeInOutExpo: return x == 0 ? 0 : x == 1 ? 1 : x < 0.5f ? Mathf.Pow(2, 20 * x - 10) / 2 : (2 - Mathf.Pow(2, -20 * x + 10)) / 2;
			case EaseType.easeInCirc: return 1 - Mathf.Sqrt(1 - x * x);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1 - (x - 1) * (x - 1));
			case EaseType.easeInOutCirc: return x < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * x * x)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * x + 2, 2)) + 1) / 2;
			case EaseType.easeInBack: return c3 * x * x * x - c1 * x * x;
			case EaseType.easeOutBack: return 1 + c3 * Mathf.Pow(x - 1, 3) + c1 * Mathf.Pow(x - 1, 2);
			case EaseType.easeInOutBack: return x < 0.5f ? 4 * x * x * ((c2 + 1) * 2 * x - c2) / 2 : (Mathf.Pow(2 * x - 2, 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2;
			case EaseType.easeInElastic: return x == 0 ? 0 : x == 1 ? 1 : -Mathf.Pow(2, 10 * x - 10) * Mathf.Sin((x * 10 - 10.75f) * 2 * pi / 3);
			case EaseType.easeOutElastic: return x == 0 ? 0 : x == 1 ? 1 : Mathf.Pow(2, -10 * x) * Mathf.Sin((x * 10 - 0.75f) * 2 * pi / 3) + 1;
			case EaseType.easeInOutElastic:
				if (x == 0 || x == 1) return x;
				return x < 0.5f ? -(Mathf.Pow(2, 20 * x - 10) * Mathf.Sin((20 * x - 11.125f) * 2 * pi / 4.5f)) / 2
					: Mathf.Pow(2, -20 * x + 10) * Mathf.Sin((20 * x - 11.125f) * 2 * pi / 4.5f) / 2 + 1;
			case EaseType.easeInBounce: return 1 - Bounce(1 - x);
			case EaseType.easeOutBounce: return Bounce(x);
			case EaseType.easeInOutBounce: return x < 0.5f ? (1 - Bounce(1 - 2 * x)) / 2 : (1 + Bounce(2 * x - 1)) / 2;
			// The spring curve here is a simpler overshoot than iTween's own spring function, so
			// springy tweens settle along a different path.
			case EaseType.spring: return x + Mathf.Sin(x * pi * 2.5f) * (1 - x) * 0.2f;
			case EaseType.punch: return x >= 1 ? 1 : Mathf.Sin(x * pi * 6) * (1 - x);
			default: return x;
		}
	}

	static float Bounce(float x)
	{
		const float n1 = 7.5625f, d1 = 2.75f;
		if (x < 1 / d1) return n1 * x * x;
		if (x < 2 / d1) { x -= 1.5f / d1; return n1 * x * x + 0.75f; }
		if (x < 2.5f / d1) { x -= 2.25f / d1; return n1 * x * x + 0.9375f; }
		x -= 2.625f / d1;
		return n1 * x * x + 0.984375f;
	}
}
