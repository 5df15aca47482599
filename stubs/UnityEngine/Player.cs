// Stand-in for the Unity player: the frame loop, messages, coroutines, scene loading, Time,
// Input, Screen and Application. Player is the stand-in's own API, used by the example and the
// tests; the rest keeps Unity 4's names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal Coroutine waitingFor;
		internal int resumeFrame;
		internal bool done;
	}

	public static class Player {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool loading;
		static int levelToLoad = -1;

		public static int frameCount { get; private set; }
		public static bool running { get; private set; }
		public static int loadedLevel { get; private set; }
		/// <summary>Exceptions thrown by the scripts, which the player logs and goes on, as Unity does.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		/// <summary>Live objects of the loaded scenes, in creation order; prefabs left out.</summary>
		public static IEnumerable<GameObject> Objects {
			get { return objects.Where(o => o.inScene).ToArray(); }
		}

		public static void Register(int index, Action build) {
			scenes[index] = build;
		}

		/// <summary>Clears what an earlier start left, reads PlayerPrefs from prefsPath (kept as they are when null) and loads scene 0.</summary>
		public static void Start(string prefsPath) {
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			coroutines.Clear();
			toDestroy.Clear();
			keys.Clear();
			errors.Clear();
			if (prefsPath != null) PlayerPrefs.Load(prefsPath);
			running = true;
			Load(0);
		}

		/// <summary>The object and its children become prefabs: held outside the scene, they get no messages.</summary>
		public static void MakePrefab(GameObject go) {
			go.prefab = true;
		}

		public static void HoldKey(KeyCode key) {
			keys.Add(key);
		}

		public static void Wait(float seconds) {
			int frames = (int)Math.Round(seconds / Time.deltaTime);
			for (int i = 0; i < frames && running; i++) Frame();
		}

		public static void Frame() {
			frameCount++;
			RunStarts();
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.started && !mb.destroyed) Invoke(mb, "Update", new object[0]);
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.waitingFor == null && c.resumeFrame <= frameCount) Step(c);
			}
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.started && !mb.destroyed) Invoke(mb, "LateUpdate", new object[0]);
			}
			while (toDestroy.Count > 0) {
				Object obj = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
			coroutines.RemoveAll(c => c.done);
			keys.Clear();
			if (levelToLoad >= 0) {
				int level = levelToLoad;
				levelToLoad = -1;
				foreach (GameObject go in objects.ToArray()) {
					if (go.transform.parent == null && !go.kept) DestroyNow(go);
				}
				Load(level);
			}
		}

		static void RunStarts() {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.awoken && !mb.started) {
					mb.started = true;
					Invoke(mb, "Start", new object[0]);
				}
			}
		}

		/// <summary>Builds the scene and runs its Awakes, then its Starts, as the first frame of a scene does before it is seen.</summary>
		static void Load(int level) {
			loadedLevel = level;
			loading = true;
			scenes[level]();
			loading = false;
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null) Awaken(go);
			}
			RunStarts();
		}

		static IEnumerable<MonoBehaviour> Behaviours() {
			return objects.Where(o => o.activeInHierarchy && o.inScene).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(mb => mb.enabled).ToArray();
		}

		internal static void Awaken(GameObject go) {
			if (loading || !go.activeInHierarchy || !go.inScene) return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>()) Awaken(mb);
		}

		internal static void Awaken(MonoBehaviour mb) {
			if (loading || mb.awoken) return;
			mb.awoken = true;
			Invoke(mb, "Awake", new object[0]);
		}

		/// <summary>Calls a method by name, public or not; one that returns IEnumerator is started as a coroutine.</summary>
		internal static void Invoke(MonoBehaviour mb, string name, object[] args) {
			MethodInfo method = null;
			for (Type t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
			}
			if (method == null) return;
			try {
				object result = method.Invoke(mb, args);
				if (result is IEnumerator routine) StartCoroutine(mb, routine);
			} catch (TargetInvocationException e) {
				Log(e.InnerException);
			}
		}

		static void Log(Exception e) {
			errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c) {
			c.waitingFor = null;
			while (true) {
				bool more;
				try {
					more = !c.owner.destroyed && c.routine.MoveNext();
				} catch (Exception e) {
					Log(e);
					more = false;
				}
				if (!more) {
					c.done = true;
					foreach (Coroutine waiting in coroutines.ToArray()) {
						if (waiting.waitingFor == c && !waiting.done) Step(waiting);
					}
					return;
				}
				object current = c.routine.Current;
				if (current is Coroutine inner) {
					if (inner.done) continue;
					c.waitingFor = inner;
				} else if (current is WaitForSeconds wait) {
					c.resumeFrame = frameCount + Math.Max(1, (int)Math.Ceiling(wait.seconds / Time.deltaTime - 0.001f));
				} else {
					c.resumeFrame = frameCount + 1;
				}
				return;
			}
		}

		internal static void Destroy(Object obj) {
			if (obj && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		static void DestroyNow(Object obj) {
			if (!obj) return;
			if (obj is Component c) {
				c.gameObject.components.Remove(c);
				Dispose(c);
				return;
			}
			var go = (GameObject)obj;
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			foreach (Component comp in go.components.ToArray()) Dispose(comp);
			go.destroyed = true;
			go.transform.parent = null;
			objects.Remove(go);
		}

		static void Dispose(Component c) {
			if (c is MonoBehaviour mb && mb.awoken) Invoke(mb, "OnDestroy", new object[0]);
			c.destroyed = true;
		}

		internal static void LoadLevel(int level) {
			levelToLoad = level;
		}

		internal static void Quit() {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.awoken) Invoke(mb, "OnApplicationQuit", new object[0]);
			}
			PlayerPrefs.Save();
			running = false;
		}
	}

	public static class Application {
		public static bool isPlaying {
			get { return true; }
		}

		public static int loadedLevel {
			get { return Player.loadedLevel; }
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(int index) {
			Player.LoadLevel(index);
		}

		public static void Quit() {
			Player.Quit();
		}

		/// <summary>There is no browser here: prints the address.</summary>
		public static void OpenURL(string url) {
			Console.WriteLine("open " + url);
		}
	}

	/// <summary>Game time: frames of a fixed 1/30 s.</summary>
	public static class Time {
		public static float deltaTime {
			get { return 1f / 30f; }
		}

		public static float time {
			get { return Player.frameCount * deltaTime; }
		}
	}

	public enum KeyCode {
		Space,
		Escape,
		Home
	}

	public static class Input {
		public static bool GetKey(KeyCode key) {
			return Player.keys.Contains(key);
		}
	}

	public static class Screen {
		public static int width = 640;
		public static int height = 960;
	}
}
