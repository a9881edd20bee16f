// Stand-ins for the social services that are not rebuilt (OpenFeint Android facade, Game Center
// binding and manager): a local player signs in, achievements are those the host declares, scores
// and achievement reports are recorded in public lists, and the dashboards are printed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates the OpenFeint Android facade and the Game Center binding, keeping all state in static
/// memory. A local player signs in with no server; achievements the host declares start at 0 and
/// change with updates, unlocks and reports, while scores, reports and opened screens go into
/// public lists for a host or test to read. Answers are queued on PluginClock so they run on a
/// later frame: OpenFeint's reach the GameObject named at Init through a method called by name, and
/// Game Center's are raised as GameCenterManager events. Each class's Reset clears its records and
/// sign-in state.
/// </summary>
public class OpenFeintFacade
{
	/// <summary>Host/test records: submitted scores, achievement updates, unlocks, launched screens.</summary>
	public static readonly List<KeyValuePair<string, int>> Scores = new List<KeyValuePair<string, int>>();
	public static readonly List<KeyValuePair<int, float>> AchievementUpdates = new List<KeyValuePair<int, float>>();
	public static readonly List<int> Unlocks = new List<int>();
	public static readonly List<string> Launches = new List<string>();
	static readonly Dictionary<string, float> s_Achievements = new Dictionary<string, float>();
	static bool s_LoggedIn;
	static bool s_Declined;
	static string s_Target;
	static string s_OnLoggedIn;
	static string s_OnLoggedOut;

	internal static void Reset()
	{
		Scores.Clear();
		AchievementUpdates.Clear();
		Unlocks.Clear();
		Launches.Clear();
		s_Achievements.Clear();
		s_LoggedIn = s_Declined = false;
	}

	/// <summary>Host call: the achievements the service knows (ids), all not yet achieved.</summary>
	public static void DeclareAchievements(params int[] ids)
	{
		foreach (int id in ids) s_Achievements[id.ToString()] = 0.0f;
	}

	// Calls the named method with one string on the scripts of the named GameObject, as the Java side does.
	static void SendToGame(string method, string param)
	{
		GameObject target = GameObject.Find(s_Target);
		if (null == target)
		{
			Debug.LogWarning("OpenFeint: no object " + s_Target);
			return;
		}
		foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
		{
			if (PluginHost.CallByName(script, method, param)) return;
		}
	}

	public void Init(string appName, string key, string secret, string id, int orientation, string gameObjectName, string onLoggedIn, string onLoggedOut, string onCustomApproval)
	{
		s_Target = gameObjectName;
		s_OnLoggedIn = onLoggedIn;
		s_OnLoggedOut = onLoggedOut;
		Debug.Log("OpenFeint: init " + appName + ", asking for approval");
		PluginClock.After(0.0f, () => SendToGame(onCustomApproval, ""));
	}

	public void UserApprovedFeintAuto()
	{
		s_Declined = false;
		if (s_LoggedIn) return;
		s_LoggedIn = true;
		Debug.Log("OpenFeint: local player logged in");
		PluginClock.After(0.0f, () => SendToGame(s_OnLoggedIn, "LocalPlayer"));
	}

	public void UserDeclinedFeint()
	{
		s_Declined = true;
		bool wasLoggedIn = s_LoggedIn;
		s_LoggedIn = false;
		if (wasLoggedIn) PluginClock.After(0.0f, () => SendToGame(s_OnLoggedOut, ""));
	}

	public bool IsFeintDeclined() { return s_Declined; }

	public bool isUserLoggedIn() { return s_LoggedIn; }

	public string userName() { return s_LoggedIn ? "LocalPlayer" : ""; }

	// A java.util.List of achievement objects (resourceID, percentComplete, isUnlocked); null when logged out.
	public AndroidJavaObject GetAchievements()
	{
		if (!s_LoggedIn) return null;
		List<AndroidJavaObject> list = new List<AndroidJavaObject>();
		foreach (KeyValuePair<string, float> a in s_Achievements)
			list.Add(new JavaAchievement(a.Key, a.Value));
		return new JavaList(list);
	}

	class JavaList : AndroidJavaObject
	{
		readonly List<AndroidJavaObject> m_Items;

		public JavaList(List<AndroidJavaObject> items) : base("java.util.ArrayList") { m_Items = items; }

		public override T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "size") return (T)(object)m_Items.Count;
			if (methodName == "get") return (T)(object)m_Items[(int)args[0]];
			return default(T);
		}
	}

	class JavaAchievement : AndroidJavaObject
	{
		readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

		public JavaAchievement(string id, float percent) : base("com.openfeint.api.resource.Achievement")
		{
			m_Fields["resourceID"] = id;
			m_Fields["percentComplete"] = percent;
			m_Fields["isUnlocked"] = percent >= 100.0f;
		}

		public override T Get<T>(string fieldName) { return (T)m_Fields[fieldName]; }
	}

	public void SubmitScore(string leaderboardId, int score)
	{
		Scores.Add(new KeyValuePair<string, int>(leaderboardId, score));
		Debug.Log("OpenFeint: score " + score + " to leaderboard " + leaderboardId);
	}

	public void UpdateAchievement(int achievementId, float progress, bool showNotification)
	{
		AchievementUpdates.Add(new KeyValuePair<int, float>(achievementId, progress));
		if (s_Achievements.ContainsKey(achievementId.ToString())) s_Achievements[achievementId.ToString()] = progress;
		Debug.Log("OpenFeint: achievement " + achievementId + " at " + progress + "%");
	}

	public void UnlockAchievement(int achievementId)
	{
		Unlocks.Add(achievementId);
		if (s_Achievements.ContainsKey(achievementId.ToString())) s_Achievements[achievementId.ToString()] = 100.0f;
		Debug.Log("OpenFeint: achievement " + achievementId + " unlocked");
	}

	void Launch(string what)
	{
		Launches.Add(what);
		Debug.Log("OpenFeint: launch " + what);
	}

	public void LaunchDashboard() { Launch("Dashboard"); }
	public void LaunchLeaderboards() { Launch("Leaderboards"); }
	public void LaunchDashboardWithLeaderboardID(string leaderboardId) { Launch("Leaderboard " + leaderboardId); }
	public void LaunchAchievements() { Launch("Achievements"); }
}

public class GameCenterAchievement
{
	public string identifier;
	public float percentComplete;
	public bool completed;

	public GameCenterAchievement()
	{
	}

	// From an OpenFeint achievement object of the Java bridge.
	public GameCenterAchievement(AndroidJavaObject ajo)
	{
		identifier = ajo.Get<string>("resourceID");
		percentComplete = ajo.Get<float>("percentComplete");
		completed = ajo.Get<bool>("isUnlocked");
	}
}

public class GameCenterAchievementMetadata
{
	public string identifier;
}

public class GameCenterPlayer
{
}

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterManager
{
	public static event Action playerAuthenticated;
	public static event Action playerLoggedOut;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<string> loadAchievementsFailed;
	public static event Action<List<GameCenterAchievementMetadata>> achievementMetadataLoaded;
	public static event Action<string> retrieveAchievementMetadataFailed;
	public static event Action<string> reportAchievementFinished;

	internal static void Reset()
	{
		playerAuthenticated = playerLoggedOut = null;
		achievementsLoaded = null;
		loadAchievementsFailed = retrieveAchievementMetadataFailed = reportAchievementFinished = null;
		achievementMetadataLoaded = null;
	}

	internal static void Authenticated() { if (null != playerAuthenticated) playerAuthenticated(); }
	internal static void AchievementsLoaded(List<GameCenterAchievement> list) { if (null != achievementsLoaded) achievementsLoaded(list); }
	internal static void AchievementsFailed(string error) { if (null != loadAchievementsFailed) loadAchievementsFailed(error); }
	internal static void MetadataLoaded(List<GameCenterAchievementMetadata> list) { if (null != achievementMetadataLoaded) achievementMetadataLoaded(list); }
	internal static void MetadataFailed(string error) { if (null != retrieveAchievementMetadataFailed) retrieveAchievementMetadataFailed(error); }
	internal static void ReportFinished(string id) { if (null != reportAchievementFinished) reportAchievementFinished(id); }
}

// Answers come one frame later, as from the native side.
public static class GameCenterBinding
{
	/// <summary>Host/test records: reported scores (category, score), achievement reports (id, percent), show calls.</summary>
	public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
	public static readonly List<KeyValuePair<string, float>> ReportedAchievements = new List<KeyValuePair<string, float>>();
	public static readonly List<string> Shown = new List<string>();
	static readonly Dictionary<string, float> s_Achievements = new Dictionary<string, float>();
	static bool s_Authenticated;

	internal static void Reset()
	{
		GameCenterManager.Reset();
		ReportedScores.Clear();
		ReportedAchievements.Clear();
		Shown.Clear();
		s_Achievements.Clear();
		s_Authenticated = false;
	}

	/// <summary>Host call: the achievement ids the service knows, all not yet achieved.</summary>
	public static void DeclareAchievements(params string[] ids)
	{
		foreach (string id in ids) s_Achievements[id] = 0.0f;
	}

	/// <summary>
	/// In this stub sign-in always succeeds at once and nothing here ever raises playerLoggedOut,
	/// whereas Game Center authentication can fail or be cancelled by the player.
	/// </summary>
	public static void authenticateLocalPlayer()
	{
		s_Authenticated = true;
		Debug.Log("GameCenter: local player signed in");
		PluginClock.After(0.0f, GameCenterManager.Authenticated);
	}

	/// <summary>
	/// This stub gives the same fixed identifier to every signed-in player, whereas Game Center
	/// gives each player their own identifier.
	/// </summary>
	public static string playerIdentifier() { return s_Authenticated ? "G:0001" : ""; }

	public static string playerAlias() { return s_Authenticated ? "LocalPlayer" : ""; }

	public static void getAchievements()
	{
		PluginClock.After(0.0f, () =>
		{
			if (!s_Authenticated)
			{
				GameCenterManager.AchievementsFailed("player not authenticated");
				return;
			}
			List<GameCenterAchievement> list = new List<GameCenterAchievement>();
			foreach (KeyValuePair<string, float> a in s_Achievements)
				list.Add(new GameCenterAchievement { identifier = a.Key, percentComplete = a.Value, completed = a.Value >= 100.0f });
			GameCenterManager.AchievementsLoaded(list);
		});
	}

	public static void retrieveAchievementMetadata()
	{
		PluginClock.After(0.0f, () =>
		{
			if (!s_Authenticated)
			{
				GameCenterManager.MetadataFailed("player not authenticated");
				return;
			}
			List<GameCenterAchievementMetadata> list = new List<GameCenterAchievementMetadata>();
			foreach (string id in s_Achievements.Keys) list.Add(new GameCenterAchievementMetadata { identifier = id });
			GameCenterManager.MetadataLoaded(list);
		});
	}

	public static void reportScore(long score, string category)
	{
		ReportedScores.Add(new KeyValuePair<string, long>(category, score));
		Debug.Log("GameCenter: score " + score + " to " + category);
	}

	public static void reportAchievement(string identifier, float percentComplete)
	{
		ReportedAchievements.Add(new KeyValuePair<string, float>(identifier, percentComplete));
		if (s_Achievements.ContainsKey(identifier)) s_Achievements[identifier] = percentComplete;
		Debug.Log("GameCenter: achievement " + identifier + " at " + percentComplete + "%");
		PluginClock.After(0.0f, () => GameCenterManager.ReportFinished(identifier));
	}

	static void Show(string what)
	{
		Shown.Add(what);
		Debug.Log("GameCenter: show " + what);
	}

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { Show("Leaderboard " + timeScope); }

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
	{
		Show("Leaderboard " + timeScope + " " + leaderboardId);
	}

	public static void showAchievements() { Show("Achievements"); }
}
