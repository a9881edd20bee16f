/*
 * Wraps the Game Center binding in static calls for scores, leaderboards and achievements, and
 * caches achievement data. Awake keeps the first instance across scene loads and destroys later
 * ones. Start creates the caches, subscribes handlers and begins authentication. Once the player
 * is authenticated, player progress and, if not yet received, achievement metadata are requested.
 * Results land in the static dictionaries, and the first load of each kind is announced with a
 * broadcast.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCenterInterface : MonoBehaviour
{
    /// <summary>
    /// Achievement metadata keyed by identifier, filled when the metadata loads.
    /// </summary>
    static public Dictionary<string, GameCenterAchievementMetadata> m_Achievements;
	static public Dictionary<string, GameCenterAchievement> m_PlayerAchievements = null;
    /// <summary>
    /// Static, so it survives scene loads and marks that a surviving instance exists.
    /// </summary>
    static bool m_Init;
    /// <summary>
    /// Each flag becomes true on the first successful load of its kind and gates that load's
    /// one-time broadcast.
    /// </summary>
    static public bool m_ReceivedAchievements;
    static public bool m_ReceivedPlayerAchievements;
     
	void Start()
	{
		m_Achievements = new Dictionary<string, GameCenterAchievementMetadata>();
		m_PlayerAchievements = new Dictionary<string, GameCenterAchievement>();

		// The metadata handlers are added once the player is authenticated
		GameCenterManager.playerAuthenticated += OnPlayerAuthenticated;
		GameCenterManager.achievementsLoaded += OnGetPlayerAchievements;
		GameCenterManager.loadAchievementsFailed += OnGetPlayerAchievementsFail;
		GameCenterManager.playerLoggedOut += OnPlayerLoggedOut;
		GameCenterManager.reportAchievementFinished += OnReportAchievement;

		GameCenterBinding.authenticateLocalPlayer();
	}

    void Awake()
    {
        if (!m_Init)
        {
            DontDestroyOnLoad(gameObject);
            m_Init = true;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    static public void ReportScore(int score, string categoryId)
    {
        GameCenterBinding.reportScore(score, categoryId);
    }
  
    static public string GetID()
    {
        return GameCenterBinding.playerIdentifier();
    }
  
    static public string GetAlias()
    {
        return GameCenterBinding.playerAlias();
    }

    static public void ShowLeaderboard()
    {
        ShowLeaderboard(GameCenterLeaderboardTimeScope.AllTime, null);
    }

    static public void ShowLeaderboard(GameCenterLeaderboardTimeScope timeScope)
    {
        ShowLeaderboard(timeScope, null);
    }

    static public void ShowLeaderboard(string categoryId)
    {
        ShowLeaderboard(GameCenterLeaderboardTimeScope.AllTime, categoryId);
    }

    static public void ShowLeaderboard(GameCenterLeaderboardTimeScope timeScope, string categoryId)
    {
        // A null category shows the leaderboard without naming one; any other value names the
        // board.
        if (null == categoryId)
            GameCenterBinding.showLeaderboardWithTimeScope(timeScope);
        else
            GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(timeScope, categoryId);
    }

    static public void ReportAchievement(string id)
    {
        // Reports full completion on Game Center's 0 to 100 progress scale.
        ReportAchievement(id, 100.0f);
    }
    static public void ReportAchievement(string id, float progress)
    {
        GameCenterBinding.reportAchievement(id, progress);
    }

    static public void ShowAchievements()
    {
        GameCenterBinding.showAchievements();
    }

    static private void OnPlayerAuthenticated()
    {
		// Unsubscribes itself, so this handler runs for one authentication only.
		GameCenterManager.playerAuthenticated -= OnPlayerAuthenticated;

		if (!m_ReceivedPlayerAchievements)
			GameCenterBinding.getAchievements();

        if(!m_ReceivedAchievements)
        {
            // The metadata handlers are subscribed per request and removed again on success or
            // failure.
            GameCenterManager.achievementMetadataLoaded += OnGetAchievements;
            GameCenterManager.retrieveAchievementMetadataFailed += OnGetAchievementsFailed;
            GameCenterBinding.retrieveAchievementMetadata();
        }
    }

    static private void OnPlayerDataLoaded(List<GameCenterPlayer> Friends)
    {
    }

    static private void OnPlayerLoggedOut()
    {
        Messenger.BroadcastToAllListeners("PlayerLoggedOut");
		// Resetting the flag and the cache lets the next progress load broadcast again.
		m_ReceivedPlayerAchievements = false;
		// m_PlayerAchievements is created in Start.
		m_PlayerAchievements.Clear();
    }

    static private void OnGetPlayerAchievements(List<GameCenterAchievement> achievements)
    {
		if(achievements != null)
		{
			foreach(GameCenterAchievement a in achievements)
			{
				// Adds new identifiers and overwrites known ones, so a repeated identifier keeps
				// its last entry.
				if(!m_PlayerAchievements.ContainsKey(a.identifier))
				{
					m_PlayerAchievements.Add(a.identifier, a);
				}
				else
				{
					m_PlayerAchievements[a.identifier] = a;
				}
			}
		}
		
		if(!m_ReceivedPlayerAchievements)
		{
			m_ReceivedPlayerAchievements = true;
        	Messenger.BroadcastToAllListeners("PlayerAchievementsLoaded");
		}
    }

    static private void OnGetPlayerAchievementsFail(string error)
    {
		Debug.Log("Player achievements failed:" + error);
    }

    static private void OnGetAchievements(List<GameCenterAchievementMetadata> achievements)
    {
        GameCenterManager.achievementMetadataLoaded -= OnGetAchievements;
        GameCenterManager.retrieveAchievementMetadataFailed -= OnGetAchievementsFailed;

		if(achievements != null)
		{
			foreach (GameCenterAchievementMetadata a in achievements)
			{
				// Dictionary.Add throws ArgumentException if an identifier is already present.
				m_Achievements.Add(a.identifier, a);
			}
		}
        
        if(!m_ReceivedAchievements)
        {
            m_ReceivedAchievements = true;
            
            Messenger.BroadcastToAllListeners("AchievementsLoaded");
        }
    }

    /// <summary>
    /// The received flag stays false here, so no loaded broadcast is sent.
    /// </summary>
    static private void OnGetAchievementsFailed(string error)
    {
        GameCenterManager.achievementMetadataLoaded -= OnGetAchievements;
        GameCenterManager.retrieveAchievementMetadataFailed -= OnGetAchievementsFailed;

        Debug.Log("Achievements failed:" + error);
    }
    
    static private void OnReportAchievement(string id)
    {
        // Refetches player progress so the cache reflects the report. The flag is already set, so
        // no second broadcast follows.
        GameCenterBinding.getAchievements();
    }
}
