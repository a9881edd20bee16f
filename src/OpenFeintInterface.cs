/*
 * Keeps one persistent OpenFeint session for the game on Android and exposes static calls for
 * scores, achievements and dashboards. The first instance's Awake keeps its object across scene
 * loads and initialises the facade, while later instances destroy themselves. On login,
 * OnUserLoggedIn copies the player's achievements from the Java list into m_PlayerAchievements and
 * broadcasts "PlayerAchievementsLoaded". UpdateAchievement and UnlockAchievement consult that
 * cache, so only listed, unfinished achievements reach the facade. The static methods rely on
 * m_AndroidOpenFeint and m_PlayerAchievements, which InitOpenFeint creates, so they need that
 * first Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpenFeintInterface : MonoBehaviour 
{
	// ----------------------------------------
	// Members
	// ----------------------------------------
	#region MEMBERS
	public string		_AppName	= "Bounce";
	/// <summary>
	/// Passed unchanged, together with _AppName, to the facade's Init.
	/// </summary>
	public string		_Key		= "YOUR_OPENFEINT_KEY";
	public string		_Secret		= "YOUR_OPENFEINT_SECRET";
	public string		_ID			= "YOUR_OPENFEINT_APP_ID";
	#endregion
	
	// ----------------------------------------
	// Read Only members
	// ----------------------------------------
	#region READ_ONLY_MEMBERS
	private static OpenFeintFacade	m_AndroidOpenFeint	= null;
	/// <summary>
	/// Static, so it outlives scene loads and marks that a kept instance already exists.
	/// </summary>
	private static bool				m_Init				= false;
	#endregion
	
	// ----------------------------------------
	// Public Members
	// ----------------------------------------
	#region PUBLIC_MEMBERS
	[HideInInspector]
	public static Dictionary<string, GameCenterAchievement>	m_PlayerAchievements;
	/// <summary>
	/// Set only after OnUserLoggedIn has filled the cache from a non-null list.
	/// </summary>
	[HideInInspector]
	public static bool m_ReceivedPlayerAchievements		= false;	
	#endregion

	// ----------------------------------------
	// MonoBehaviour code
	// ----------------------------------------
	#region MONOBEHAVIOUR_CODE
	private void Awake () 
	{
		// Only the first instance initialises; any duplicate arriving with a reloaded scene is
		// removed at once.
		if (!m_Init)
		{
			// keep the object around on Level restarts
			DontDestroyOnLoad(this.gameObject);
		
			m_Init = true;
			InitOpenFeint();		
		}
		else
		{
			// Dupe, so delete yourself
			DestroyImmediate(this.gameObject);
		}
	}
	#endregion

	// ----------------------------------------
	// OnUserLoggedIn
	// ----------------------------------------
	#region ON_USER_LOGGED_IN
	private void OnUserLoggedIn(string param)
	{
		// The Java list is walked through its size and get calls; a null list leaves the cache and
		// flag untouched.
		AndroidJavaObject achievements = m_AndroidOpenFeint.GetAchievements();
		if (null != achievements)
		{
			int size = achievements.Call<int>("size");
			for (int i=0;i < size; i++)
			{
				AndroidJavaObject achievementObject = achievements.Call<AndroidJavaObject>("get",i);
				if (null != achievementObject)
				{	
					GameCenterAchievement ach = new GameCenterAchievement(achievementObject);
					// An existing entry is replaced, so logging in again refreshes the cached
					// progress.
					if (!m_PlayerAchievements.ContainsKey(ach.identifier))
					{
						m_PlayerAchievements.Add(ach.identifier,ach);

					}
					else
					{
						// Update the item
						m_PlayerAchievements[ach.identifier] = ach;
					}
				}
			}
			
			m_ReceivedPlayerAchievements = true;
			Messenger.BroadcastToAllListeners("PlayerAchievementsLoaded");
		}
	}
	#endregion
	
	// ----------------------------------------
	// OnUserLoggedOut
	// ----------------------------------------
	#region ON_USER_LOGGED_OUT
	private void OnUserLoggedOut(string param)
	{
		Messenger.BroadcastToAllListeners("PlayerLoggedOut");
	}
	#endregion
		
	// ----------------------------------------
	// OnCustomApprovalFlow
	// ----------------------------------------
	#region ON_CUSTOM_APPROVAL_FLOW
	private void OnCustomApprovalFlow(string param)
	{
		// Be a little sneaky about it... just do it quickly
		Invoke("DelayedApproveFeint", 0.001f);
	}
	#endregion
	
	// ----------------------------------------
	// DelayedApproveFeint
	// ----------------------------------------
	#region DELAYED_APPROVE_FEINT
	private void DelayedApproveFeint()
	{
		// Runs ApproveFeint from a later Invoke rather than inside the approval callback itself.
		ApproveFeint();
	}
	#endregion

	// ----------------------------------------
	// CODE SUPPORT
	// ----------------------------------------
	#region CODE_SUPPORT	
	
	// ----------------------------------------
	// InitOpenFeint
	// ----------------------------------------
	#region INIT_OPEN_FEINT	
	void InitOpenFeint()
	{	
		m_PlayerAchievements	= new Dictionary<string, GameCenterAchievement>();		
		m_AndroidOpenFeint		= new OpenFeintFacade();
		// Hands the facade this object's name and the names of the three handlers above, which
		// have no other caller in this class. Renaming the object or those methods breaks that
		// link.
		m_AndroidOpenFeint.Init(_AppName, _Key, _Secret, _ID, (int)Screen.orientation, this.name, "OnUserLoggedIn", "OnUserLoggedOut", "OnCustomApprovalFlow");
	}
	#endregion
	
	// ----------------------------------------
	// ApproveFeint
	// ----------------------------------------
	#region APPROVE_FEINT
	public static void ApproveFeint()
	{
		m_AndroidOpenFeint.UserApprovedFeintAuto();
	}
	#endregion
	
	// ----------------------------------------
	// DeclineFeint
	// ----------------------------------------
	#region DENY_FEINT
	public static void DeclineFeint()
	{
		m_AndroidOpenFeint.UserDeclinedFeint();
	}
	#endregion
	
	// ----------------------------------------
	// ReportScore
	// ----------------------------------------
	#region REPORT_SCORE
	public static void ReportScore(int score, string leaderboard)
	{
		// Off Android the score is dropped.
		if (Application.platform == RuntimePlatform.Android)
		{
			m_AndroidOpenFeint.SubmitScore(leaderboard, score);
		}
	}
	#endregion
		
	// ----------------------------------------
	// ShowDashboard
	// ----------------------------------------
	#region SHOW_DASHBOARD
	public static void ShowDashboard()
	{
		// Tries to get the user approved before opening the dashboard.
		EnsureUserLoggedIn();
		
		m_AndroidOpenFeint.LaunchDashboard();
	}
	#endregion

	// ----------------------------------------
	// ShowLeaderboards
	// ---------------------------------------
	#region SHOW_LEADERBOARDS
	public static void ShowLeaderboards()
	{
		EnsureUserLoggedIn();
		
		m_AndroidOpenFeint.LaunchLeaderboards();
	}
	#endregion

	// ----------------------------------------
	// UpdateAchievement
	// ----------------------------------------
	#region UPDATE_ACHIEVEMENT
	public static void UpdateAchievement(int achievement, float progress)
	{		
		GameCenterAchievement ach;
		// The cache is keyed by the achievement number as text; for example, 12 looks up "12".
		if (m_PlayerAchievements.TryGetValue(achievement.ToString(), out ach)) 
		{				
			if (ach.completed)
			{
				// Already Unlocked
				return; 
			}
			
			// Compares whole percents. With a stored 49.7, a progress of 49.9 floors to the same
			// 49 and is skipped, while 50.1 floors to 50 and goes through.
			if (Mathf.FloorToInt(ach.percentComplete) >= Mathf.FloorToInt(progress))
			{
				// No update necessary
				return;
			}
				
			ach.percentComplete = progress;
		}
		else
		{
			// Not an achievement we care about
			return;
		}		
	
		// The cache is updated first, so a repeat call with the same progress returns early.
		m_AndroidOpenFeint.UpdateAchievement(achievement, progress, false);
	}
	#endregion

	// ----------------------------------------
	// UnlockAchievement
	// ----------------------------------------
	#region UNLOCK_ACHIEVEMENT
	public static void UnlockAchievement(int achievement)
	{
		GameCenterAchievement ach;
		if (m_PlayerAchievements.TryGetValue(achievement.ToString(), out ach)) 
		{		
			if (ach.completed)
			{
				// Already Unlocked
				return; 
			}
			
			// Update our achievement list
			ach.percentComplete		= 100.0f;
			// The cache is marked complete before the facade call, so any later unlock or update
			// for this achievement returns early.
			ach.completed			= true;
		}
		else
		{
			// Not an achievement we care about
			return;
		}
		
		m_AndroidOpenFeint.UnlockAchievement(achievement);
	}
	#endregion
		
	// ----------------------------------------
	// ShowLeaderboard
	// ----------------------------------------
	#region SHOW_LEADERBOARD
	public static void ShowLeaderboard (string leaderboard) 
	{		
	    EnsureUserLoggedIn ();
		m_AndroidOpenFeint.LaunchDashboardWithLeaderboardID (leaderboard);
	}
	#endregion
		
	// ----------------------------------------
	// ShowAchievements
	// ----------------------------------------
	#region SHOW_ACHIEVEMENTS
	public static void ShowAchievements()
	{
		EnsureUserLoggedIn();
		
		m_AndroidOpenFeint.LaunchAchievements();
	}
	#endregion
	
	// ----------------------------------------
	// IsLoggedOn
	// ----------------------------------------
	#region IS_LOGGED_ON
	public static bool IsLoggedOn()
	{
		// Unlike ReportScore and GetAlias, this has no platform check.
		return m_AndroidOpenFeint.isUserLoggedIn();
	}
	#endregion

	// ----------------------------------------
	// GetAlias
	// ----------------------------------------
	#region GET_ALIAS
	public static string GetAlias()
	{
		// Off Android the alias is an empty string.
		if (Application.platform == RuntimePlatform.Android)
		{
			return m_AndroidOpenFeint.userName();
		}
		
		return string.Empty;
	}
	#endregion
	
	// ----------------------------------------
	// EnsureUserLoggedIn
	// ----------------------------------------
	#region ENSURE_USER_LOGGED_IN
	public static void EnsureUserLoggedIn()
	{
		// Acts only when no user is logged in and OpenFeint was declined; in every other case it
		// does nothing.
		if (!m_AndroidOpenFeint.isUserLoggedIn())
		{
			if (m_AndroidOpenFeint.IsFeintDeclined())
			{
				// We want to force both of these on the user as if they don't have an OpenFeint user, they can't
				// Do anything which is a dead end for them
				ApproveFeint();			
			}
		}
	}
	#endregion
	#endregion
}
