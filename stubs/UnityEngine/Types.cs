// Stand-in for the Unity engine's values and services (math types, textures, sprites, PlayerPrefs,
// input, network state, remote settings, Social, scenes, UI): in memory, set by the host.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
	}

	/// <summary>A blank picture of the given size.</summary>
	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		/// <summary>
		/// Rect and pivot are ignored in this stub, unlike Unity, which cuts the sprite from that
		/// part of the texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
	}

	public class AudioSource : Behaviour { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public enum KeyCode { Escape }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>The host switches it.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public static class Input
	{
		/// <summary>True in the frame after the host pressed the key.</summary>
		public static bool GetKeyDown(KeyCode key) { return Engine.down.Contains(key); }
	}

	public static class Time
	{
		/// <summary>
		/// Each frame here lasts exactly Engine.Step seconds; Unity measures the real time of the
		/// last frame.
		/// </summary>
		public static float deltaTime { get { return Engine.Step; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.prefabs.TryGetValue(path, out Object o) ? o : null; }
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		public static readonly SortedDictionary<string, object> Entries = new SortedDictionary<string, object>();
		public static bool HasKey(string key) { return Entries.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Entries.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return Entries.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Entries.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Entries[key] = value; }
		public static void SetFloat(string key, float value) { Entries[key] = value; }
		public static void SetString(string key, string value) { Entries[key] = value; }
		public static void DeleteAll() { Entries.Clear(); }
	}

	/// <summary>Values arrive when the host delivers them; Updated is raised then.</summary>
	public static class RemoteSettings
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static event Action Updated;
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		/// <summary>
		/// A missing key throws here, where Unity gives a default value; Unity's overloads that
		/// take a default are absent too.
		/// </summary>
		public static int GetInt(string key) { return int.Parse(values[key]); }
		public static bool GetBool(string key) { return bool.Parse(values[key]); }
		public static string GetString(string key) { return values[key]; }

		public static void Deliver(IDictionary<string, string> delivered)
		{
			foreach (KeyValuePair<string, string> pair in delivered)
				values[pair.Key] = pair.Value;
			Updated?.Invoke();
		}

		internal static void Reset()
		{
			values.Clear();
			Updated = null;
		}
	}

	/// <summary>Everything forwards to the active platform.</summary>
	public static class Social
	{
		public static ISocialPlatform Active { get; set; }
		/// <summary>
		/// With no active platform each call throws here; Unity always has a default one.
		/// </summary>
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		/// <summary>Raised after a load has cleared the old scene: the host builds the new one.</summary>
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }

		internal static void RaiseLoaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
		internal static void Reset() { sceneLoaded = null; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Analytics
{
	internal class Unused { }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class GridLayoutGroup : Behaviour { }
}
