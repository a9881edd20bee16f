// Stand-in for the Unity engine (UnityEngine): the host's handle on the stand-in (the device and player loop the
// scripts would get from the engine): world reset, levels, frames, input state, layers, prefs file.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<string> s_OpenedUrls = new List<string>();
		static string s_PrefsFile;
		static string s_ResourcesFolder;

		const float FrameDelta = 1f / 30f;

		// Fresh world for a test (no callbacks run; the prefs file itself is untouched).
		public static void Reset()
		{
			Engine.Reset();
			s_OpenedUrls.Clear();
			s_PrefsFile = null;
			PlayerPrefs.s_Values.Clear();
			Input.Reset();
			Screen.Reset();
			SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water");
			Physics.s_Ignored.Clear();
		}

		public static string PrefsFile
		{
			get { return s_PrefsFile; }
			set { s_PrefsFile = value; PlayerPrefs.Load(value); }
		}

		public static string ResourcesFolder
		{
			get { return s_ResourcesFolder ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { s_ResourcesFolder = value; }
		}

		public static void RegisterLevel(string name, Action build) { Engine.s_Levels[name] = build; }

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }

		public static void Build(Action build) { Engine.Build(build); }

		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		public static void Frame() { Engine.Frame(FrameDelta); }

		public static void Advance(float seconds)
		{
			double end = Engine.s_Time + seconds;
			while (Engine.s_Time < end - 1e-5) Frame();
		}

		public static void SetLayers(params string[] names)
		{
			LayerMask.s_Names.Clear();
			LayerMask.s_Names.AddRange(names);
		}

		public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static List<GameObject> SceneObjects
		{
			get
			{
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject go in Engine.s_Objects)
				{
					if (!go.m_Destroyed && !go.IsPrefab) list.Add(go);
				}
				return list;
			}
		}

		public static List<string> OpenedUrls { get { return s_OpenedUrls; } }

		public static void SetKey(KeyCode key, bool down)
		{
			if (!down) Input.s_KeysDown.Remove(key);
			else if (!Input.s_KeysDown.ContainsKey(key)) Input.s_KeysDown[key] = Time.s_FrameCount + 1;
		}

		public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			Input.s_MousePosition = position;
			Input.s_MouseDown = buttonDown;
		}

		public static void SetTouch(bool touching, Vector2 position)
		{
			Input.s_Touching = touching;
			Input.s_TouchPosition = position;
		}

		public static void SetAcceleration(Vector3 a) { Input.s_Acceleration = a; }

		public static void SetDeviceOrientation(DeviceOrientation o) { Input.s_DeviceOrientation = o; }

		public static void SetMultiTouch(bool enabled) { Input.s_MultiTouch = enabled; }

		public static void SetScreen(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		// A UI kit that hides a control draws nothing for it; the renderer's own enabled flag stays the game's.
		public static void SetUndrawn(Renderer r, bool undrawn) { r.m_Undrawn = undrawn; }

		public static void AddClip(Animation animation, string name, float length) { animation.AddState(name, length); }

		public static void SetSeed(int seed) { Random.Seed(seed); }
	}
}
