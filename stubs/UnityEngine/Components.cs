// Stand-in for the Unity engine's built-in components and assets: camera, rendering, physics, audio, animation,
// microphone and movie playback. Nothing is drawn or heard and nothing moves by itself: they keep their values;
// a clip plays for its length of game time; raycasts test box and sphere colliders. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// ---- camera and rendering ------------------------------------------------------------------------------

	/// <summary>An orthographic camera: screen points map to world points from orthographicSize and Screen.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.activeInHierarchy && go.tag == "MainCamera")
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				}
				return null;
			}
		}

		public static Camera current { get { return null; } }

		float rate { get { return orthographicSize * 2f / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * rate, (p.y - Screen.height / 2f) * rate, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / rate + Screen.width / 2f, local.y / rate + Screen.height / 2f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward);
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material() { color = Color.white; }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Color color { get; set; }
		/// <summary>The "_MainTex" property, as in Unity.</summary>
		public Texture mainTexture { get { object t; properties.TryGetValue("_MainTex", out t); return t as Texture; } set { properties["_MainTex"] = value; } }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
	}

	public sealed class Mesh : Object
	{
		public void Clear() { }
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		internal float pixelsPerUnit;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() { text = string.Empty; }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Renderer : Component
	{
		[NonSerialized] bool instanced;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }

		/// <summary>The first read makes this renderer its own copy of the shared material, as Unity does.</summary>
		public Material material
		{
			get
			{
				if (sharedMaterial == null) return null;
				if (!instanced)
				{
					sharedMaterial = new Material(sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshFilter : Component
	{
		Mesh meshValue;
		public Mesh sharedMesh { get { return meshValue; } set { meshValue = value; } }
		/// <summary>
		/// In this stub the first read hands back the stored mesh itself, or a new empty one; Unity
		/// instead gives the filter its own copy of an assigned shared mesh on that first read.
		/// </summary>
		public Mesh mesh { get { if (meshValue == null) meshValue = new Mesh(); return meshValue; } set { meshValue = value; } }
	}

	// ---- physics ----------------------------------------------------------------------------------------------

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

	/// <summary>Holds what the scripts set; forces change the velocity, and nothing moves by itself.</summary>
	public sealed class Rigidbody : Component
	{
		bool sleeping;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float sleepThreshold { get; set; } = 0.005f;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			sleeping = false;
			// The velocity changes at once here, using Time.deltaTime; Unity applies forces at its
			// next physics step over the fixed time step. Mass, drag, gravity and constraints move
			// nothing here.
			if (mode == ForceMode.Force) velocity += force * (Time.deltaTime / mass);
			else if (mode == ForceMode.Impulse) velocity += force / mass;
			else velocity += force;
		}

		/// <summary>
		/// Torque here is divided by mass; Unity scales it by the body's inertia tensor.
		/// </summary>
		public void AddTorque(float x, float y, float z) { sleeping = false; angularVelocity += new Vector3(x, y, z) * Time.deltaTime / mass; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
	}

	public sealed class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; }
		public float staticFriction { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public PhysicMaterial material { get; set; }

		internal virtual bool Intersect(Ray ray, float inflate, out float distance) { distance = 0; return false; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>As in Unity, a box added to a sprite takes the sprite's size (and Unity's depth of 0.2).</summary>
		internal void FitSprite()
		{
			SpriteRenderer r = gameObject.GetComponent<SpriteRenderer>();
			if (r != null && r.sprite != null) size = new Vector3(r.sprite.rect.width / r.sprite.pixelsPerUnit, r.sprite.rect.height / r.sprite.pixelsPerUnit, 0.2f);
		}

		/// <summary>Tests the ray against the world bounds of the box.</summary>
		internal override bool Intersect(Ray ray, float inflate, out float distance)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			// Rays are tested against the box's world-aligned bounds, so a rotated box is hit in
			// corner gaps that Unity's oriented box would miss. The inflate for SphereCast
			// likewise grows a box, not a swept sphere.
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -size.x : size.x, (i & 2) == 0 ? -size.y : size.y, (i & 4) == 0 ? -size.z : size.z) * 0.5f;
				Vector3 w = m.MultiplyPoint3x4(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			Vector3 pad = Vector3.one * inflate;
			return Physics.RayBox(ray, min - pad, max + pad, out distance);
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool Intersect(Ray ray, float inflate, out float distance)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) + inflate;
			Vector3 c = transform.TransformPoint(center);
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - q;
			distance = 0;
			if (disc < 0) return false;
			float sq = (float)Math.Sqrt(disc);
			distance = -b - sq;
			// A ray that starts inside the sphere hits it here at its exit point, whereas Unity's
			// Raycast and SphereCast do not report colliders they start inside.
			if (distance < 0) distance = -b + sq;
			return distance >= 0;
		}
	}

	/// <summary>
	/// With no Intersect override, casts never hit a capsule in this stub, unlike Unity.
	/// </summary>
	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
	}

	public sealed class HingeJoint : Joint { }
	public sealed class FixedJoint : Joint { }

	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } }
		public Vector3 direction { get { return d; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		internal float distance;
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 normal, Collider otherCollider) { this.normal = normal; this.otherCollider = otherCollider; }
		public Vector3 normal { get; private set; }
		public Collider otherCollider { get; private set; }
	}

	/// <summary>Built by a test that plays the physics engine's part and delivers it by SendMessage.</summary>
	public class Collision
	{
		public Collision(Collider collider, ContactPoint[] contacts) { this.collider = collider; this.contacts = contacts ?? new ContactPoint[0]; }
		public Collider collider { get; private set; }
		public ContactPoint[] contacts { get; private set; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray, 0f, float.PositiveInfinity, out hitInfo); }

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo) { return Cast(ray, radius, float.PositiveInfinity, out hitInfo); }

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = Hits(ray, 0f, maxDistance);
			return hits.ToArray();
		}

		static bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
		{
			List<RaycastHit> hits = Hits(ray, radius, maxDistance);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		static List<RaycastHit> Hits(Ray ray, float radius, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					float d;
					if (c.enabled && c.Intersect(ray, radius, out d) && d <= maxDistance)
					{
						RaycastHit h = new RaycastHit();
						h.collider = c;
						h.point = ray.origin + ray.direction * d;
						h.distance = d;
						hits.Add(h);
					}
				}
			}
			// Hits are sorted nearest first here; Unity gives RaycastAll results in no set order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		internal static bool RayBox(Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0) return false;
			// A ray whose origin is inside the box hits at distance 0 here, unlike Unity.
			distance = Math.Max(0, tmin);
			return true;
		}
	}

	// ---- audio ------------------------------------------------------------------------------------------------

	/// <summary>Keeps real samples: Create, GetData and SetData.</summary>
	public sealed class AudioClip : Object
	{
		float[] data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.data = new float[lengthSamples * channels];
			return clip;
		}

		public bool GetData(float[] target, int offsetSamples)
		{
			for (int i = 0; i < target.Length && data.Length > 0; i++) target[i] = data[(offsetSamples * channels + i) % data.Length];
			return true;
		}

		public bool SetData(float[] source, int offsetSamples)
		{
			for (int i = 0; i < source.Length && data.Length > 0; i++) data[(offsetSamples * channels + i) % data.Length] = source[i];
			return true;
		}
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

	/// <summary>Play makes isPlaying true until the clip's length of game time has passed (for ever when looping).</summary>
	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;
		[NonSerialized] float playStart;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioRolloffMode rolloffMode { get; set; }
		public float maxDistance { get; set; } = 500f;
		public float dopplerLevel { get; set; } = 1f;

		internal override void OnAwake()
		{
			if (playOnAwake && clip != null) Play();
		}

		public void Play()
		{
			playing = clip != null;
			playStart = Time.time;
		}

		public void Stop() { playing = false; }

		/// <summary>
		/// Play time is measured in scaled game time, so Time.timeScale stretches or stops it here;
		/// Unity's audio keeps playing in real time.
		/// </summary>
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - playStart < clip.length); } }

		public float time
		{
			get
			{
				if (!playing || clip == null) return 0f;
				float t = Time.time - playStart;
				return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length);
			}
		}

		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } }
	}

	/// <summary>One device; Start returns a clip whose position advances with game time, silent until a test writes samples into it.</summary>
	public static class Microphone
	{
		static AudioClip recording;
		static float recordStart;
		static bool recordLoop;
		static bool recordingOn;

		public static string[] devices { get { return new string[] { "Built-in Microphone" }; } }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			recordStart = Time.time;
			recordLoop = loop;
			recordingOn = true;
			return recording;
		}

		public static void End(string deviceName) { recordingOn = false; }

		public static bool IsRecording(string deviceName)
		{
			if (recordingOn && !recordLoop && Time.time - recordStart >= recording.length) recordingOn = false;
			return recordingOn;
		}

		public static int GetPosition(string deviceName)
		{
			if (recording == null) return 0;
			int pos = (int)((Time.time - recordStart) * recording.frequency);
			return recordLoop ? pos % recording.samples : Math.Min(pos, recording.samples);
		}

		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			// Always 0 and 0 here, which Unity uses to mean the device takes any frequency; Unity
			// reports the real device's range.
			minFreq = 0;
			maxFreq = 0;
		}

		internal static void Reset() { recording = null; recordingOn = false; }
	}

	// ---- animation --------------------------------------------------------------------------------------------

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		/// <summary>Settable here, as the clip has no curves to measure.</summary>
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal AnimationClip clip;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length { get { return clip.length; } }
	}

	/// <summary>Legacy animation: Play makes isPlaying true until the clip's length of game time, at its speed, has passed.</summary>
	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		[NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[NonSerialized] AnimationState playingState;
		[NonSerialized] float playStart;
		public AnimationClip clip { get; set; }

		internal override void OnAwake()
		{
			if (clip != null) Play();
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (name == null || !clips.ContainsKey(name)) return null;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					s.clip = clips[name];
					states[name] = s;
				}
				return s;
			}
		}

		public AnimationClip GetClip(string name) { AnimationClip c; return name != null && clips.TryGetValue(name, out c) ? c : null; }

		public void AddClip(AnimationClip clip, string newName)
		{
			clips[newName] = clip;
			states.Remove(newName);
		}

		public bool Play()
		{
			if (clip == null) return false;
			if (GetClip(clip.name) == null) AddClip(clip, clip.name);
			playingState = this[clip.name];
			playStart = Time.time;
			return true;
		}

		public void Stop() { playingState = null; }

		public bool isPlaying
		{
			get
			{
				AnimationState s = playingState;
				if (s == null) return false;
				if (s.clip.wrapMode == WrapMode.Loop || s.speed == 0) return true;
				// State time is never advanced here, so this measures from the time set before
				// Play; in Unity the state's time runs on as the clip plays.
				float remaining = s.speed > 0 ? (s.length - s.time) / s.speed : s.time / -s.speed;
				return Time.time - playStart < remaining;
			}
		}
	}

	/// <summary>Keeps the triggers it was set.</summary>
	public sealed class Animator : Behaviour
	{
		[NonSerialized] public readonly List<string> triggers = new List<string>();
		/// <summary>
		/// Triggers are only recorded in this stub; no state machine consumes or resets them as
		/// Unity's Animator does.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	// ---- movies -----------------------------------------------------------------------------------------------

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	/// <summary>A movie is not shown: it is logged.</summary>
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path)
		{
			// Returns at once here; Unity pauses the game while the movie plays.
			Debug.Log("PlayFullScreenMovie: " + path);
			return true;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return PlayFullScreenMovie(path);
		}
	}
}
