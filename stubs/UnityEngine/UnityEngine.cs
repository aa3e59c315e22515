// A stand-in for the game engine (Unity): only what the plug-in, its example and its tests call, done
// plainly. It draws nothing and has no rotation: a transform's position and facing are set directly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661 // Equals stays the object's own, as a set of them needs.

namespace UnityEngine
{
	/// <summary>Anything of the engine's: it is live until it is destroyed, and a destroyed one is equal to null.</summary>
	public class Object
	{
		private static readonly List<Object> live = new List<Object>();
		private static int made;
		private readonly int id = ++made;
		private bool destroyed;
		private string own;

		/// <summary>Live from the start.</summary>
		protected Object() { live.Add(this); }

		/// <summary>The object's name.</summary>
		public virtual string name { get { return own; } set { own = value; } }

		/// <summary>Unique to this object.</summary>
		public int GetInstanceID() { return id; }

		/// <summary>Every live object of a type, in the order they were made.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object { return live.OfType<T>().ToArray(); }

		/// <summary>Destroys an object at once: a game object with its children and components. A behaviour's OnDestroy runs first.</summary>
		public static void Destroy(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			if (g != null) {
				g.transform.parent = null;
				foreach (Transform child in g.transform.children.ToArray()) Destroy(child.gameObject);
				foreach (Component c in g.components.ToArray()) Destroy(c);
			}
			MonoBehaviour b = o as MonoBehaviour;
			if (b != null) b.Call("OnDestroy");
			Component part = o as Component;
			if (part != null) part.gameObject.components.Remove(part);
			o.destroyed = true;
			live.Remove(o);
		}

		/// <summary>As in the engine, a destroyed object is equal to null.</summary>
		public static bool operator ==(Object a, Object b) { bool x = Live(a), y = Live(b); return x && y ? ReferenceEquals(a, b) : x == y; }

		/// <summary>Not equal, as == has it.</summary>
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>Whether there is an object and it is not destroyed.</summary>
		private static bool Live(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
	}

	/// <summary>A thing in the scene: a name, a transform and components.</summary>
	public sealed class GameObject : Object
	{
		/// <summary>Its components, its transform first.</summary>
		internal readonly List<Component> components = new List<Component>();

		/// <summary>Where it is; every game object has one.</summary>
		public readonly Transform transform;

		/// <summary>Whether it is active; set here, since the stand-in does not switch objects off.</summary>
		public bool activeInHierarchy = true;

		/// <summary>A new game object with its transform.</summary>
		public GameObject(string name) { this.name = name; transform = (Transform)AddComponent(typeof(Transform)); }

		/// <summary>Adds a component of a type.</summary>
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component of a type; a behaviour's Awake runs at once, as in the engine.</summary>
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) b.Call("Awake");
			return c;
		}
	}

	/// <summary>A part of a game object.</summary>
	public class Component : Object
	{
		/// <summary>The game object it is part of.</summary>
		public GameObject gameObject { get; internal set; }

		/// <summary>Its game object's transform.</summary>
		public Transform transform { get { return gameObject.transform; } }

		/// <summary>A component goes by its game object's name.</summary>
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		/// <summary>The first component of a type on the same game object, or null.</summary>
		public T GetComponent<T>() where T : Component { return gameObject.components.OfType<T>().FirstOrDefault(); }

		/// <summary>The components of a type on this game object and every one below it; those of inactive ones only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		/// <summary>Adds the components of a type from a transform down.</summary>
		private static void Collect<T>(Transform t, bool inactive, List<T> found) where T : Component
		{
			if (!inactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.components.OfType<T>());
			foreach (Transform child in t.children) Collect(child, inactive, found);
		}
	}

	/// <summary>A behaviour: the stand-in calls its own Awake when it is added, Start before its first frame, Update every frame and OnDestroy when it is destroyed.</summary>
	public class MonoBehaviour : Component
	{
		private bool started;

		/// <summary>Calls the behaviour's own method of that name, private or not, where it has one.</summary>
		internal void Call(string method)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(this, null);
		}

		/// <summary>Runs frames of a step in seconds: the clocks move on, every new behaviour is started, then every live one is updated.</summary>
		public static void Run(int frames, float step)
		{
			for (int f = 0; f < frames; f++) {
				Time.time += step;
				Time.realtimeSinceStartup += step;
				Time.timeSinceLevelLoad += step;
				foreach (MonoBehaviour b in FindObjectsOfType<MonoBehaviour>()) if (b != null && !b.started) { b.started = true; b.Call("Start"); }
				foreach (MonoBehaviour b in FindObjectsOfType<MonoBehaviour>()) if (b != null) b.Call("Update");
			}
		}
	}

	/// <summary>Where a game object is: its parent and children, and its position, facing and scale in the world.</summary>
	public sealed class Transform : Component
	{
		/// <summary>The transforms right below this one.</summary>
		internal readonly List<Transform> children = new List<Transform>();
		private Transform above;

		/// <summary>In the world.</summary>
		public Vector3 position;

		/// <summary>Which way it faces, in the world.</summary>
		public Vector3 forward = new Vector3(0f, 0f, 1f);

		/// <summary>Its scale in the world.</summary>
		public Vector3 lossyScale = new Vector3(1f, 1f, 1f);

		/// <summary>The transform above, or null; setting it moves this one among the new one's children.</summary>
		public Transform parent
		{
			get { return above; }
			set { if (!ReferenceEquals(above, null)) above.children.Remove(this); above = value; if (!ReferenceEquals(value, null)) value.children.Add(this); }
		}

		/// <summary>A point given in this transform's space, in the world's.</summary>
		public Vector3 TransformPoint(Vector3 point) { return position + Vector3.Scale(point, lossyScale); }
	}

	/// <summary>What draws a game object: the stand-in draws nothing, but keeps whether it would and the box it would fill.</summary>
	public class Renderer : Component
	{
		/// <summary>True: not drawn.</summary>
		public bool forceRenderingOff;

		/// <summary>The box it is drawn in, in the world.</summary>
		public Bounds bounds;
	}

	/// <summary>What draws a particle system.</summary>
	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	/// <summary>A particle system; the stand-in makes no particles.</summary>
	public sealed class ParticleSystem : Component
	{
		/// <summary>Takes away the particles made so far: with none made, there is nothing to take.</summary>
		public void Clear(bool withChildren) { }
	}

	/// <summary>A box that things hit, round a point of its transform.</summary>
	public sealed class BoxCollider : Component
	{
		/// <summary>In the transform's space.</summary>
		public Vector3 center, size;
	}

	/// <summary>A box square to the world.</summary>
	public struct Bounds
	{
		/// <summary>In the world.</summary>
		public Vector3 center, size;

		/// <summary>A box round a centre.</summary>
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		/// <summary>Half the size.</summary>
		public Vector3 extents { get { return size * 0.5f; } }

		/// <summary>Whether a point is in the box or on its side.</summary>
		public bool Contains(Vector3 point) { Vector3 d = point - center, e = extents; return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z; }
	}

	/// <summary>A point or a direction.</summary>
	public struct Vector3
	{
		/// <summary>The point at the origin.</summary>
		public static readonly Vector3 zero = new Vector3(0f, 0f, 0f);

		/// <summary>Its three numbers.</summary>
		public float x, y, z;

		/// <summary>A vector of three numbers.</summary>
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		/// <summary>The length squared.</summary>
		public float sqrMagnitude { get { return Dot(this, this); } }

		/// <summary>The length.</summary>
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

		/// <summary>The same direction at length 1, or zero for a vector too short to have one.</summary>
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		/// <summary>The dot product.</summary>
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		/// <summary>Each number of one times the same of the other.</summary>
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		/// <summary>The sum.</summary>
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

		/// <summary>The difference.</summary>
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

		/// <summary>Scaled up.</summary>
		public static Vector3 operator *(Vector3 a, float k) { return new Vector3(a.x * k, a.y * k, a.z * k); }

		/// <summary>Scaled down.</summary>
		public static Vector3 operator /(Vector3 a, float k) { return new Vector3(a.x / k, a.y / k, a.z / k); }
	}

	/// <summary>The engine's sums on floats.</summary>
	public static class Mathf
	{
		/// <summary>The natural log.</summary>
		public static float Log(float f) { return (float)Math.Log(f); }

		/// <summary>The square root.</summary>
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

		/// <summary>The value without its sign.</summary>
		public static float Abs(float f) { return Math.Abs(f); }

		/// <summary>The greater.</summary>
		public static float Max(float a, float b) { return Math.Max(a, b); }

		/// <summary>The smaller.</summary>
		public static float Min(float a, float b) { return Math.Min(a, b); }

		/// <summary>Kept within 0 and 1.</summary>
		public static float Clamp01(float f) { return Math.Min(Math.Max(f, 0f), 1f); }

		/// <summary>From a to b as t goes from 0 to 1; t is kept within them.</summary>
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		/// <summary>How far v is from a to b, within 0 and 1; 0 where a and b are the same.</summary>
		public static float InverseLerp(float a, float b, float v) { return a == b ? 0f : Clamp01((v - a) / (b - a)); }

		/// <summary>From a to b as t goes from 0 to 1, easing in and out; t is kept within them.</summary>
		public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = t * t * (3f - 2f * t); return from + (to - from) * t; }
	}

	/// <summary>The clocks, in seconds; the frames that MonoBehaviour.Run runs move them on.</summary>
	public static class Time
	{
		/// <summary>Since the game started, in game time.</summary>
		public static float time { get; internal set; }

		/// <summary>Since the game started, in real time.</summary>
		public static float realtimeSinceStartup { get; internal set; }

		/// <summary>Since the scene was loaded.</summary>
		public static float timeSinceLevelLoad { get; internal set; }
	}

	/// <summary>How text is drawn; the stand-in writes plain lines.</summary>
	public sealed class GUIStyle
	{
	}

	/// <summary>Draws a window's contents one under another.</summary>
	public static class GUILayout
	{
		/// <summary>Writes the text out as one line.</summary>
		public static void Label(string text, GUIStyle style) { Console.WriteLine(text); }
	}
}
