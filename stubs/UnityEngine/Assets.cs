// Stand-in for Unity's saves, assets and device-side components: PlayerPrefs, Resources,
// AudioSource, AudioClip, Sprite, Collider, Camera, Renderer, Material, ParticleSystem,
// Animation and the script attributes. They keep state and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {

	/// <summary>Kept in a plain text file, one key, type and value a line, tab-separated.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;

		internal static void Load(string file) {
			path = file;
			values.Clear();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				values[parts[0]] = parts[1] == "int" ? int.Parse(parts[2], CultureInfo.InvariantCulture)
					: parts[1] == "float" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
			}
		}

		public static void Save() {
			if (path == null) return;
			File.WriteAllLines(path, values.Select(v => string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}",
				v.Key, v.Value is int ? "int" : v.Value is float ? "float" : "string", v.Value)));
		}

		public static int GetInt(string key) {
			return values.TryGetValue(key, out object v) && v is int i ? i : 0;
		}

		public static float GetFloat(string key) {
			return values.TryGetValue(key, out object v) && v is float f ? f : 0f;
		}

		public static string GetString(string key) {
			return values.TryGetValue(key, out object v) && v is string s ? s : "";
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
		}

		public static void SetFloat(string key, float value) {
			values[key] = value;
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}

		public static bool HasKey(string key) {
			return values.ContainsKey(key);
		}

		public static void DeleteAll() {
			values.Clear();
		}
	}

	/// <summary>Reads the Resources folder copied beside the program: a WAV gives an AudioClip, a PNG a Sprite.</summary>
	public static class Resources {
		public static T Load<T>(string path) where T : Object {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav")) {
				byte[] wav = File.ReadAllBytes(file + ".wav");
				int byteRate = BitConverter.ToInt32(wav, 28), dataSize = BitConverter.ToInt32(wav, 40);
				return new AudioClip { name = Path.GetFileName(path), length = (float)dataSize / byteRate } as T;
			}
			if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png")) return new Sprite { name = Path.GetFileName(path) } as T;
			// Only AudioClip from a .wav and Sprite from a .png load in this stub; every other
			// type gives null, while Unity also loads types such as GameObject and Texture2D.
			return null;
		}

		/// <summary>
		/// Empty in this stub: nothing is unloaded, and no AsyncOperation is returned as Unity's
		/// does.
		/// </summary>
		public static void UnloadUnusedAssets() {
		}
	}

	public class AudioClip : Object {
		public float length { get; internal set; }
	}

	public class Sprite : Object {
	}

	public class Material : Object {
		public int renderQueue;
	}

	public class AudioSource : Behaviour {
		public bool mute;
		public float volume = 1f;
		public bool loop;
		public AudioClip clip;
		public bool playOnAwake = true;
		[NonSerialized] float playedAt = -1;

		public void Play() {
			playedAt = Time.time;
		}

		public bool isPlaying {
			get { return clip != null && playedAt >= 0 && (loop || Time.time - playedAt < clip.length); }
		}
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class Renderer : Component {
		public Material sharedMaterial;
	}

	/// <summary>Plays from its creation until its duration has passed.</summary>
	public class ParticleSystem : Component {
		public float duration = 1f;
		[NonSerialized] readonly float createdAt = Time.time;

		public bool isPlaying {
			get { return Time.time - createdAt < duration; }
		}
	}

	public class Animation : Behaviour {
		/// <summary>
		/// Always returns true and plays nothing in this stub; Unity returns false when there is no
		/// default clip to play.
		/// </summary>
		public bool Play() {
			return true;
		}
	}

	public class Camera : Behaviour {
		public Rect rect = new Rect(0, 0, 1, 1);
		public float orthographicSize = 5f;
		public bool orthographic;

		/// <summary>The first live camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Player.Objects) {
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
				}
				return null;
			}
		}

		/// <summary>For an orthographic camera: pixels from the bottom left of the screen.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 d = position - transform.position;
			float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width * rect.width / (Screen.height * rect.height);
			return new Vector3((rect.x + rect.width * (0.5f + d.x / (2 * halfWidth))) * Screen.width,
				(rect.y + rect.height * (0.5f + d.y / (2 * halfHeight))) * Screen.height, d.z);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// The type argument is ignored here; in Unity this attribute makes AddComponent also add
		/// the required component.
		/// </summary>
		public RequireComponent(Type type) {
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {
		}
	}
}
