// Stand-in for the Unity engine (UnityEngine): Time, Debug, Input, Screen, Application, Resources, WWW, PlayerPrefs and friends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_Time;
		internal static float s_FixedTime;
		internal static float s_DeltaTime;
		internal static bool s_InFixed;
		internal static int s_FrameCount;
		static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
		/// <summary>
		/// Fixed at 0.02 with no setter, unlike Unity, where Time.fixedDeltaTime can be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
	}

	public sealed class Debug
	{
		/// <summary>
		/// Writes to standard output instead of the Unity console. Warnings and errors are only
		/// prefixed text on the same stream, not separate log types.
		/// </summary>
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
	}

	public struct Touch
	{
		internal Vector2 m_Position;

		public Vector2 position { get { return m_Position; } }
	}

	public sealed class Input
	{
		internal static readonly Dictionary<KeyCode, int> s_KeysDown = new Dictionary<KeyCode, int>();   // key -> frame it went down
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		internal static Vector3 s_MousePosition;
		internal static bool s_MouseDown;
		internal static bool s_Touching;
		internal static Vector2 s_TouchPosition;
		internal static Vector3 s_Acceleration;
		internal static DeviceOrientation s_DeviceOrientation;
		internal static bool s_MultiTouch;

		internal static void Reset()
		{
			s_KeysDown.Clear();
			s_Axes.Clear();
			s_MousePosition = Vector3.zero;
			s_MouseDown = false;
			s_Touching = false;
			s_TouchPosition = Vector2.zero;
			s_Acceleration = Vector3.zero;
			s_DeviceOrientation = DeviceOrientation.Unknown;
			s_MultiTouch = false;
		}

		public static bool multiTouchEnabled { get { return s_MultiTouch; } }
		public static DeviceOrientation deviceOrientation { get { return s_DeviceOrientation; } }
		public static Vector3 acceleration { get { return s_Acceleration; } }
		/// <summary>
		/// At most one touch is ever reported, unlike Unity, which reports each finger on a
		/// multi-touch screen.
		/// </summary>
		public static int touchCount { get { return s_Touching ? 1 : 0; } }
		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return s_KeysDown.TryGetValue(key, out frame) && frame == Time.s_FrameCount;
		}

		/// <summary>
		/// Only button 0 can read as held, and any other button gives false in this stub, unlike
		/// Unity, which tracks each mouse button.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_MouseDown; }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}


		public static Touch GetTouch(int index)
		{
			if (index != 0 || !s_Touching) throw new ArgumentException("Index out of bounds.");
			return new Touch { m_Position = s_TouchPosition };
		}
	}

	public sealed class Screen
	{
		internal static int s_Width;
		internal static int s_Height;

		static Screen() { Reset(); }

		internal static void Reset()
		{
			// The size is fixed at 800 by 480 unless internal code changes it, unlike Unity, where
			// it follows the device display.
			s_Width = 800;
			s_Height = 480;
			orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = -2;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static ScreenOrientation orientation { get; set; }
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public sealed class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public sealed class AsyncOperation
	{
		internal bool m_Done;

		public bool isDone { get { return m_Done; } }
	}

	public sealed class Application
	{
		// The game runs as the Android build; there is deliberately no way to change this.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static bool isLoadingLevel { get { return Engine.s_Loading; } }

		public static NetworkReachability internetReachability
		{
			get
			{
				try
				{
					return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
						? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				}
				catch (Exception)
				{
					return NetworkReachability.NotReachable;
				}
			}
		}

		public static void LoadLevelAdditive(string name) { Engine.BuildLevel(name); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.AddAsync(op, levelName);
			return op;
		}

		public static void OpenURL(string url)
		{
			// Only prints and records the address; no browser is opened, unlike Unity's OpenURL.
			Console.Out.WriteLine("[OpenURL] " + url);
			Host.s_OpenedUrls.Add(url);
		}
	}

	public sealed class Resources
	{
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			Engine.AddAsync(op, null);
			return op;
		}

		// Text assets only: <ResourcesFolder>/<path>.<any extension>; null when missing.
		public static Object Load(string path)
		{
			string folder = Host.ResourcesFolder;
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			string file = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string candidate in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(candidate) == file || Path.GetFileName(candidate) == file)
				{
					TextAsset asset = new TextAsset();
					asset.name = file;
					asset.m_Text = File.ReadAllText(candidate);
					return asset;
				}
			}
			return null;
		}

		/// <summary>
		/// The type argument is ignored, so a text asset comes back whatever type is asked for,
		/// unlike Unity, which returns only an object of that type.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) { return Load(path); }
	}

	// A real HTTP GET on a background task.
	public sealed class WWW
	{
		static readonly System.Net.Http.HttpClient s_Client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		volatile bool m_Done;
		string m_Error;
		string m_Text = "";

		public WWW(string url)
		{
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					using (System.Net.Http.HttpResponseMessage r = await s_Client.GetAsync(url))
					{
						m_Text = await r.Content.ReadAsStringAsync();
						if (!r.IsSuccessStatusCode) m_Error = ((int)r.StatusCode) + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					m_Error = e.Message;
				}
				m_Done = true;
			});
		}

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public string text { get { return m_Done ? m_Text : ""; } }
	}

	// Kept in memory; Save writes Host.PrefsFile (one "type<TAB>key<TAB>value" line per key, escaped).
	public sealed class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_Values.Remove(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }

		public static void Save()
		{
			string file = Host.PrefsFile;
			if (string.IsNullOrEmpty(file)) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_Values)
			{
				string type = kv.Value is int ? "i" : "s";
				string value = kv.Value.ToString();
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(file, sb.ToString());
		}

		internal static void Load(string file)
		{
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				if (parts[0] == "i") { int i; if (int.TryParse(value, out i)) s_Values[key] = i; }
				else s_Values[key] = value;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}

	public sealed class SystemInfo
	{
		static string s_Id;

		// Stable on one machine: a hash of the machine name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null)
				{
					byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					s_Id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_Id;
			}
		}
	}

	public struct LayerMask
	{
		/// <summary>
		/// Only these built-in names are known, so project-defined layers give -1 here, unlike
		/// Unity, which reads the project's layer settings.
		/// </summary>
		internal static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

		public static int NameToLayer(string layerName)
		{
			int i = s_Names.IndexOf(layerName);
			return string.IsNullOrEmpty(layerName) ? -1 : i;
		}

	}

	public sealed class Physics
	{
		internal static readonly HashSet<int> s_Ignored = new HashSet<int>();

		static int Key(int a, int b) { return Math.Min(a, b) * 64 + Math.Max(a, b); }

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) s_Ignored.Add(Key(layer1, layer2));
			else s_Ignored.Remove(Key(layer1, layer2));
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_Ignored.Contains(Key(layer1, layer2)); }
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6,
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319,
		Mouse0 = 323,
	}
}
