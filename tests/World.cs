// The test base: a fresh launch of the app for each test (engine, plugin stand-ins, the game's statics,
// a temporary prefs file, en-US culture) and the few moves a player or a caller makes.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
	readonly string m_Prefs = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + ".prefs");
	readonly TextWriter m_Out = Console.Out;
	protected readonly StringWriter Log = new StringWriter();

	protected World()
	{
		CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		Console.SetOut(Log);
		Launch();
	}

	// A new process on the same device: saved prefs stay, everything else starts over
	protected void Launch()
	{
		if (null != Host.PrefsFile) PlayerPrefs.Save();
		Scenes.Setup(m_Prefs);		// Host.Reset, PluginHost.Reset, the game's statics as at start, device settings
	}

	public void Dispose()
	{
		Console.SetOut(m_Out);
		Host.Reset();
		PluginHost.Reset();
		File.Delete(m_Prefs);
		Assert.DoesNotContain("Exception in", Log.ToString());
	}

	// The whole game as the start loads it, run until the flight is under way
	protected static void Play(float seconds = 4f)
	{
		Scenes.RegisterAll();
		Host.LoadLevel(Scenes.Level);
		Host.Advance(seconds);
	}

	// Saved goal progress with every goal of the loaded level done but these, then a new launch
	protected void KeepGoals(params int[] ids)
	{
		string done = "";
		foreach (TaskListener.STask t in Go("Tasks").GetComponent<TaskListener>().m_Tasks)
		{
			if (Array.IndexOf(ids, t.id) < 0) done += (done.Length > 0 ? "," : "") + t.id + ":100";
		}
		Utilities.Save("Tasks", done);
		Launch();
	}

	protected static Transform Player { get { return Go("Player").transform; } }
	protected static LevelController Level { get { return Go("Level").GetComponent<LevelController>(); } }
	protected static UIPanelManager Menu { get { return Go("Panel-Manager").GetComponent<UIPanelManager>(); } }
	protected static float Distance() { return Ask<float>("GetDistanceTraveled"); }
	protected static int Nuts() { return Ask<int>("GetNuts"); }
	protected static TaskListener.STask Task(int id) { return Ask<int, TaskListener.STask>("GetTask", id); }
	protected static float Progress(int id) { return Ask<int, float>("GetTaskProgress", id); }
	protected static bool Active(int id) { return Ask<int, bool>("IsTaskActive", id); }

	// The goal tracker of that kind in the level's task set
	protected static int Goal<T>(Func<T, bool> pick = null) where T : Task
	{
		return Array.Find(Go("Tasks").GetComponents<T>(), t => null == pick || pick(t)).m_Task;
	}

	// A new copy of one of the level's spawnables (or its owl) placed beside the player
	protected static GameObject Drop(string prefab, float x = 0f, float z = 0f)
	{
		LevelController lc = Level;
		GameObject p = "Owl" == prefab ? lc._owlPrefab : Array.Find(lc._spawnables, s => s.prefab.name == prefab).prefab;
		return (GameObject)UnityEngine.Object.Instantiate(p, Player.position + new Vector3(x, 0f, z), Quaternion.identity);
	}

	// No random obstacles any more: the slope is emptied and spawns nothing new
	protected static void Clear()
	{
		foreach (LevelController.Spawnable s in Level._spawnables)
		{
			s.numToSpawnAtOnce = 0;
			foreach (GameObject g in s.list.Keys) g.SetActiveRecursively(false);
		}
	}

	// A tree in the way: the crash, then the game over
	protected static void Crash()
	{
		Drop("Tree");
		Host.Advance(2f);
	}

	// Objects the test builds, woken as a scene load would
	protected static T Make<T>(Action<T> set = null, GameObject parent = null) where T : Component
	{
		T c = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject(typeof(T).Name);
			if (null != parent) go.transform.parent = parent.transform;
			c = go.AddComponent<T>();
			if (null != set) set(c);
		});
		return c;
	}

	protected static GameObject Go(string name) { return Host.SceneObjects.Find(g => g.name == name); }

	// On screen: active up to its root, and no panel on the way dismissed
	protected static bool Shown(GameObject g) { return null != g && Program.Shown(g.transform); }

	protected static bool Shown(string name) { return Shown(Go(name)); }
	protected static string Text(string name) { return Go(name).GetComponent<SpriteText>().Text; }

	// A tap on a visible button (or tab) of that name
	protected static void Tap(string name) { Assert.True(Program.Tap(name, 1), "no visible button " + name); }

	// Messenger queries and messages as a caller sends them
	protected static T Ask<T>(string message, T value = default(T))
	{
		Messenger<T>.BroadcastToAllListeners(message, ref value);
		return value;
	}

	protected static U Ask<T, U>(string message, T key, U value = default(U))
	{
		Messenger<T, U>.BroadcastToAllListeners(message, ref key, ref value);
		return value;
	}

	protected static bool Send(string message) { return Messenger.BroadcastToAllListeners(message); }
	protected static void Send<T>(string message, T a) { Messenger<T>.BroadcastToAllListeners(message, ref a); }
	protected static void Send<T, U>(string message, T a, U b) { Messenger<T, U>.BroadcastToAllListeners(message, ref a, ref b); }
	protected static void Pause(bool pause) { Send("PauseWorld", pause); }

	// How often a message was sent, as a listener hears it
	protected static int[] Hear(string message)
	{
		int[] count = { 0 };
		Messenger.AddListener(new GameObject("Ear-" + message), message, () => count[0]++);
		return count;
	}
}
