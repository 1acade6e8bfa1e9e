// Stands in for Unity's Time, Input, Screen, Application, PlayerPrefs, Debug, LayerMask, attributes, GUI, Animator, Social.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// Simulated time: every frame is 1/60 s, scaled by timeScale.
	public static class Time
	{
		internal const double Frame = 1.0 / 60;
		internal static double now, unscaledNow, fixedNow;
		internal static bool inFixed;
		static float delta;

		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		public static int frameCount { get; private set; }
		public static float time { get { return (float)(inFixed ? fixedNow : now); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }

		internal static void Advance()
		{
			frameCount++;
			unscaledNow += Frame;
			delta = (float)Frame * timeScale;
			now += Frame * timeScale;
		}

		internal static void Reset()
		{
			now = unscaledNow = fixedNow = 0;
			delta = 0;
			frameCount = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum KeyCode
	{
		None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	// Keys and the pointer as the host sets them; each simulated change shows on the next frame.
	public static class Input
	{
		static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static readonly Queue<KeyValuePair<Vector3, bool>> pointer = new Queue<KeyValuePair<Vector3, bool>>();
		static Vector3 position;
		static bool down, wasDown;

		public static Vector3 mousePosition { get { return position; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// Only button 0 is ever tracked here, so buttons 1 and 2 always read false in all three
		/// queries, unlike Unity, which reports every mouse button.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down && !wasDown; }
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !down && wasDown; }

		public static void SimulateKeyDown(KeyCode key) { pendingKeys.Add(key); }
		public static void SimulatePointer(Vector3 screenPos, bool down) { pointer.Enqueue(new KeyValuePair<Vector3, bool>(screenPos, down)); }

		internal static void NextFrame()
		{
			keysDown = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();
			wasDown = down;
			if (pointer.Count > 0)
			{
				KeyValuePair<Vector3, bool> p = pointer.Dequeue();
				position = p.Key;
				down = p.Value;
			}
		}

		internal static void Reset()
		{
			pendingKeys.Clear();
			keysDown.Clear();
			pointer.Clear();
			position = Vector3.zero;
			down = wasDown = false;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// The size starts at 1280 by 720 and changes only through SetResolution, unlike Unity,
		/// which reports the real screen or window size.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// The fullscreen argument is ignored here, while Unity uses it to switch the display mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7,
		IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, WP8Player = 18
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// The platform can be set here and starts as Android whatever machine runs the program,
		/// unlike Unity, where it is read-only and names the real platform.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = string.Empty;

		// Set by Quit; the host ends when it sees it.
		public static bool quitRequested { get; set; }

		public static void Quit()
		{
			Engine.SendAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
			quitRequested = true;
		}

		/// <summary>
		/// The URL is only logged here, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void LoadLevel(int index) { Engine.QueueLoad(index, null, false, null); }
		public static void LoadLevel(string name) { Engine.QueueLoad(-1, name, false, null); }
		public static AsyncOperation LoadLevelAsync(int index) { return Load(index, null, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Load(-1, levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Load(index, null, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Load(-1, levelName, true); }
		static AsyncOperation Load(int index, string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueLoad(index, name, additive, op);
			return op;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This always gives the same fixed text here, unlike Unity, which reports the running
		/// device's model.
		/// </summary>
		public static string deviceModel { get { return "Android Phone"; } }
	}

	// One file; its path from PLAYERPREFS_FILE (default: the temp folder). Every change is written.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "playerprefs.json") : path;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && loadedFrom == path) return values;
				values = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path) && new FileInfo(path).Length > 0)
					foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
					{
						string v = p.Value[1].GetString();
						values[p.Key] = p.Value[0].GetString() == "i" ? int.Parse(v) : (object)v;
					}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			Dictionary<string, string[]> file = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> p in Values)
				file[p.Key] = new[] { p.Value is int ? "i" : "s", Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture) };
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception)
		{
			Host.exceptions.Add(exception);
			Log("Exception: " + exception);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	// Layer names are project settings: ProjectSettings/Layers.txt beside the program, lines "INDEX NAME".
	public struct LayerMask
	{
		static string[] names;
		int mask;

		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		static string[] Names
		{
			get
			{
				if (names != null) return names;
				names = new string[32];
				string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] parts = line.Trim().Split(new[] { ' ' }, 2);
						if (parts.Length == 2 && int.TryParse(parts[0], out int i) && i >= 0 && i < 32) names[i] = parts[1].Trim();
					}
				return names;
			}
		}

		/// <summary>
		/// Names come only from Layers.txt, so without that file every name is missing and even
		/// "Default" gives -1, unlike Unity, whose built-in layers such as "Default" on layer 0
		/// always exist.
		/// </summary>
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Names[layer] ?? string.Empty : string.Empty; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	// IMGUI: nothing is drawn and no button is ever pressed.
	public class GUIStyleState
	{
		public Color textColor;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	// Keeps its parameters; no animation is played.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1;
		public void SetBool(string name, bool value) { parameters[name] = value; }
	}

	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new LocalPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }

		// Without a platform nobody can sign in.
		class LocalPlatform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public string userName { get { return string.Empty; } }
			public string id { get { return string.Empty; } }
			public Texture2D image { get { return null; } }
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { callback(false); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}
}
