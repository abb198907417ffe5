// Stand-in for the Unity engine's object model: Object with Unity's null for destroyed objects, Instantiate's
// deep copy of the fields Unity serializes, and the attributes the project uses. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1000;
		internal int instanceId;
		internal bool destroyed;
		string objName = string.Empty;

		public Object() { instanceId = nextId++; }

		public virtual string name { get { return objName; } set { objName = value ?? string.Empty; } }

		public int GetInstanceID() { return instanceId; }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && !Alive(this)); }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return Alive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj)) Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			// An array of the asked type, as Unity's, so that "as T[]" works.
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, position, rotation);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	/// <summary>A script's place in the frame's Update order (Unity's Script Execution Order): lower first, 0 by default.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		public DefaultExecutionOrder(int order) { this.order = order; }
		public int order { get; private set; }
	}

	/// <summary>
	/// Instantiate: copies a GameObject tree (or the tree of a component) with its components. Project
	/// components get the fields Unity serializes (public or [SerializeField], not static, const, readonly or
	/// [NonSerialized], of a serializable type); engine components get all their state. A reference into the
	/// copied tree points at the copy. Awake runs on the copies.
	/// </summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			// Unlike the one-argument form and Unity, which both throw ArgumentException for a
			// null or destroyed original, this form has no check. Null fails with
			// NullReferenceException, a destroyed GameObject or component is copied anyway, and an
			// object that is neither a GameObject nor a Component fails the cast.
			GameObject root = (original as GameObject) ?? ((Component)original).gameObject;
			Object copy = Clone(original, root, true, position, rotation);
			return copy;
		}

		internal static Object Clone(Object original)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = (original as GameObject) ?? (original as Component)?.gameObject;
			if (root == null) return CloneAsset(original);
			return Clone(original, root, false, Vector3.zero, Quaternion.identity);
		}

		static Object CloneAsset(Object original)
		{
			// An asset is copied field by field and shallowly here, private and non-serialized
			// fields included, so its lists and arrays are shared with the original; Unity's copy
			// takes only the serialized fields and gets its own collections.
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (FieldInfo f in AllFields(original.GetType(), typeof(Object)))
				f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static Object Clone(Object original, GameObject root, bool place, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copyRoot = CopyTree(root, null, map);
			copyRoot.name = root.name + "(Clone)";
			if (place)
			{
				copyRoot.transform.localPosition = position;
				copyRoot.transform.localRotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			Engine.JoinScene(copyRoot);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, true);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.activeSelfValue = src.activeSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null)
			{
				dst.transform.parentTransform = parent;
				parent.children.Add(dst.transform);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = dst;
				if (c is Behaviour) ((Behaviour)copy).enabledValue = ((Behaviour)c).enabledValue;
				dst.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.gameObject, dst.transform, map);
			return dst;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static IEnumerable<FieldInfo> AllFields(Type t, Type stop)
		{
			for (; t != null && t != stop && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
			}
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in AllFields(src.GetType(), typeof(Component)))
			{
				if (IsEngineType(f.DeclaringType))
				{
					if (f.IsNotSerialized) continue;
					// Engine state is copied whole; only a component's own owner link is not.
					f.SetValue(dst, CopyEngineValue(f.GetValue(src), map));
				}
				else if (IsSerialized(f))
				{
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
				}
			}
		}

		static object CopyEngineValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is IDictionary || (v is IList && !(v is Array))) return Activator.CreateInstance(v.GetType(), v);
			if (v is Array) return ((Array)v).Clone();
			return v;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}

		static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
			if (IsEngineType(t) && t.IsValueType) return true;
			return t.IsSerializable && !t.IsGenericType && t.Namespace != "System.Collections";
		}

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map)
		{
			if (v == null)
			{
				// Unity never keeps a serialized string or plain class null: it makes an empty one.
				if (declared == typeof(string)) return string.Empty;
				// A null array, list or plain serializable class stays null in the copy here,
				// while Unity's copy would hold an empty one.
				return null;
			}
			if (v is Object) return CopyEngineValue(v, map);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
				return c;
			}
			if (v is IList && t.IsGenericType)
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) c.Add(CopyValue(item, t.GetGenericArguments()[0], map));
				return c;
			}
			if (IsEngineType(t) && t.IsValueType) return v;
			object copy = Activator.CreateInstance(t, true);
			for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
			{
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((IsEngineType(k) && !f.IsNotSerialized) || IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map));
				}
			}
			return copy;
		}
	}
}
