// Stand-in helpers shared by the plugin replacements (no original): a clock that runs delayed
// plugin answers from a hidden engine-driven object, calls by name, and the host's reset call.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class PluginHost
{
	/// <summary>Host/test call: drops all plugin state (records, pending answers, event listeners).</summary>
	public static void Reset()
	{
		PluginClock.Clear();
		UIPanelBase.ClearHidden();
		FlurryAndroid.Reset();
		MobclixAndroid.Reset();
		EtceteraAndroid.Reset();
		OpenFeintFacade.Reset();
		GameCenterBinding.Reset();
		StoreKitBinding.Reset();
	}

	// Calls a method by name (any visibility, searched up the class chain); false when it is missing.
	public static bool CallByName(object target, string method, params object[] args)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == method && m.GetParameters().Length == args.Length)
				{
					m.Invoke(m.IsStatic ? null : target, args);
					return true;
				}
			}
		}
		return false;
	}
}

// Runs delayed plugin answers in game time, from the Update of a hidden helper object.
public static class PluginClock
{
	struct Pending { public float due; public Action act; }
	static readonly List<Pending> s_Pending = new List<Pending>();
	static PluginTicker s_Ticker;

	public static void After(float seconds, Action act)
	{
		if (s_Ticker == null)
		{
			// the world was reset: nothing left over from before may run
			s_Pending.Clear();
			GameObject go = new GameObject("~PluginClock");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Ticker = go.AddComponent<PluginTicker>();
		}
		s_Pending.Add(new Pending { due = Time.time + seconds, act = act });
	}

	public static void Clear()
	{
		s_Pending.Clear();
	}

	public static void Tick()
	{
		for (int i = 0; i < s_Pending.Count; ++i)
		{
			if (s_Pending[i].due <= Time.time)
			{
				Action act = s_Pending[i].act;
				s_Pending.RemoveAt(i--);
				act();
			}
		}
	}
}

public class PluginTicker : MonoBehaviour
{
	void Update()
	{
		PluginClock.Tick();
	}
}
