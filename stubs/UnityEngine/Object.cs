// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): the members that src/ calls, run by Player in place of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		static int nextId;
		[NonSerialized] readonly int instanceId = ++nextId;
		[NonSerialized] internal bool destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() {
			return instanceId;
		}

		/// <summary>A copy of a GameObject with its children and its components' fields; references into the copied tree point at the copies.</summary>
		public static Object Instantiate(Object original) {
			var map = new Dictionary<Object, Object>();
			// The argument is cast to GameObject, so passing a component throws
			// InvalidCastException here, while Unity copies that component's GameObject and
			// returns the copied component.
			GameObject copy = Clone((GameObject)original, map);
			copy.name = original.name + "(Clone)";
			foreach (var pair in map) {
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			Player.Awaken(copy);
			return copy;
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> map) {
			var copy = new GameObject(source.name) { tag = source.tag };
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType());
				n.go = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform) {
				Clone(child.gameObject, map).transform.parent = copy.transform;
			}
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
				// Copies every instance field not marked NonSerialized, private ones included,
				// while Unity's Instantiate copies only serialized fields, public or marked
				// SerializeField.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		static object MapValue(object value, Dictionary<Object, Object> map) {
			if (value is Object o && map.TryGetValue(o, out Object copy)) return copy;
			if (value is Array array) {
				var result = (Array)array.Clone();
				for (int i = 0; i < result.Length; i++) result.SetValue(MapValue(result.GetValue(i), map), i);
				return result;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				var result = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) result.Add(MapValue(item, map));
				return result;
			}
			return value;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			Player.Destroy(obj);
		}

		/// <summary>
		/// Only a GameObject is accepted, and the cast throws for anything else, while Unity also
		/// takes a component and keeps its whole GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			((GameObject)target).kept = true;
		}

		static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() {
			return instanceId;
		}
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true;
		[NonSerialized] internal bool prefab;
		[NonSerialized] internal bool kept;
		public string tag = "Untagged";

		public Transform transform { get; }

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			Player.objects.Add(this);
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>False for a prefab and its children, which are held outside the scene.</summary>
		internal bool inScene {
			get { return !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.inScene); }
		}

		/// <summary>
		/// Unity also sends OnEnable and OnDisable when the active state changes; this stub sends
		/// neither and only awakens behaviours not yet awoken.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
			if (activeInHierarchy) Player.Awaken(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { go = this };
			components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy && inScene) Player.Awaken(mb);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) {
				if (c is T t) return t;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : class {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>The object itself first, then its children depth first; active objects only.</summary>
		public T[] GetComponentsInChildren<T>() where T : class {
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list) where T : class {
			if (!activeInHierarchy) return;
			foreach (Component c in components) {
				if (c is T t) list.Add(t);
			}
			foreach (Transform child in transform) child.gameObject.Collect(list);
		}

		/// <summary>Calls the named method on each MonoBehaviour of an active object; one that returns IEnumerator runs as a coroutine.</summary>
		public void SendMessage(string methodName, object value = null) {
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour mb) Player.Invoke(mb, methodName, value == null ? new object[0] : new[] { value });
			}
		}

		public static GameObject Find(string name) {
			foreach (GameObject go in Player.Objects) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;

		public GameObject gameObject {
			get { return go; }
		}

		public Transform transform {
			get { return go.transform; }
		}

		public override string name {
			get { return go.name; }
			set { go.name = value; }
		}

		public T GetComponent<T>() where T : class {
			return go.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : class {
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : class {
			return go.GetComponentsInChildren<T>();
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public Camera camera {
			get { return GetComponent<Camera>(); }
		}

		public Animation animation {
			get { return GetComponent<Animation>(); }
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field: setting it calls no OnEnable or OnDisable, unlike Unity's property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Player.StartCoroutine(this, routine);
		}
	}

	/// <summary>Position, scale and angles; a child's position is its parent's plus its local position scaled by the parents' scale, with no rotation.</summary>
	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;
		[NonSerialized] Transform parentTransform;
		[NonSerialized] readonly List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentTransform; }
			// Keeps localPosition as it was, so the world position moves with the new parent,
			// while Unity's parent setter keeps the world position and changes the local one.
			set {
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(localPosition, parentTransform.lossyScale); }
			set {
				if (parentTransform == null) {
					localPosition = value;
					return;
				}
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}
}
