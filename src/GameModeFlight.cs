/*
 * Runs the arcade game mode and keeps cumulative player statistics that persist between sessions.
 * The statistics live in a serializable TrackedStats object, which Start loads from the
 * PlayerPrefs key GoingNuts and which is saved on restart and on game over. Messages bound to this
 * object update the counters. Game over adds distance and nuts, tracks the longest flight,
 * switches to the game-over audio mix, logs metrics and reports both scores. Restart zeroes
 * everything and switches the mix off, and GetStats hands the live object to the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

public class GameModeFlight : GameMode
{
    [Serializable]
    public class TrackedStats : ISerializable
    {
        public int m_NutsCollected;
        /// <summary>
        /// One counter per nut type; GrabbedNut types 1 to 5 map to indexes 0 to 4.
        /// </summary>
        public int[] m_NutsCollectedByType = new int[5];
        public int m_CurrentNuts;
        public float m_LongestFlight;
        public float m_TotalDistanceTraveled;
        public int m_DeathsTotal;
        public int m_DeathsByTree;
        public int m_DeathsByDynamite;
        public int m_DeathsByOwl;
        /// <summary>
        /// Written under the key version but not read back by the deserialization constructor.
        /// </summary>
        private const int Version = 0;

        public TrackedStats()
        {
        }

        public TrackedStats(SerializationInfo info, StreamingContext ctxt)
        {
            // Each field goes through a TryCatch reader, so a field absent from the saved data
            // loads as 0 instead of failing the whole load.
            m_NutsCollected = TryCatchInt(info, "m_NutsCollected");
            m_CurrentNuts = TryCatchInt(info, "m_CurrentNuts");
            m_LongestFlight = TryCatchFloat(info, "m_LongestFlight");
            m_TotalDistanceTraveled = TryCatchFloat(info, "m_TotalDistanceTraveled");
            m_DeathsTotal = TryCatchInt(info, "m_DeathsTotal");
            m_DeathsByTree = TryCatchInt(info, "m_DeathsByTree");
            m_DeathsByDynamite = TryCatchInt(info, "m_DeathsByDynamite");
            m_DeathsByOwl = TryCatchInt(info, "m_DeathsByOwl");

            for (int nutsType = 0; nutsType < m_NutsCollectedByType.Length; nutsType++)
            {
                // Keys are the field name plus the index, m_NutsCollectedByType0 to
                // m_NutsCollectedByType4, and must match those written in GetObjectData.
                m_NutsCollectedByType[nutsType] = TryCatchInt(info, "m_NutsCollectedByType" + nutsType);
            }
        }

        /// <summary>
        /// Zeroes every counter, including the lifetime totals and the longest flight.
        /// </summary>
        public void Reset()
        {
            m_NutsCollected = 0;
            for (int nutsType = 0; nutsType < m_NutsCollectedByType.Length; nutsType++)
            {
                m_NutsCollectedByType[nutsType] = 0;
            }
            m_CurrentNuts = 0;
            m_DeathsTotal = 0;
            m_DeathsByTree = 0;
            m_DeathsByDynamite = 0;
            m_DeathsByOwl = 0;
            m_LongestFlight = 0;
            m_TotalDistanceTraveled = 0;
        }

        protected int TryCatchInt(SerializationInfo info, string name)
        {
            int value = 0;

            try
            {
                value = info.GetInt32(name);
            }
            catch(Exception)
            {
                value = 0;
            }

            return value;
        }

        protected float TryCatchFloat(SerializationInfo info, string name)
        {
            float value = 0;

            try
            {
                value = info.GetSingle(name);
            }
            catch(Exception)
            {
                value = 0;
            }

            return value;
        }
                

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Every name written here must match the name the deserialization constructor reads,
            // or that value loads as 0.
            info.AddValue("version", Version);
            info.AddValue("m_NutsCollected", m_NutsCollected);
            info.AddValue("m_CurrentNuts", m_CurrentNuts);
            info.AddValue("m_LongestFlight", m_LongestFlight);
            info.AddValue("m_TotalDistanceTraveled", m_TotalDistanceTraveled);
            info.AddValue("m_DeathsTotal", m_DeathsTotal);
            info.AddValue("m_DeathsByTree", m_DeathsByTree);
            info.AddValue("m_DeathsByDynamite", m_DeathsByDynamite);
            info.AddValue("m_DeathsByOwl", m_DeathsByOwl);
            for (int nutsType = 0; nutsType < m_NutsCollectedByType.Length; nutsType++)
            {
                info.AddValue("m_NutsCollectedByType" + nutsType, m_NutsCollectedByType[nutsType]);
            }
        }

        public override string ToString()
        {
            // Shows only the nut and distance totals, not the per-type or death counters.
            return string.Format("[TrackedStats] {0} {1} {2} {3}",
                m_NutsCollected, m_CurrentNuts, m_LongestFlight, m_TotalDistanceTraveled);
        }
    }

    /// <summary>
    /// Starts zeroed; ReadStats replaces it with the saved instance when one exists.
    /// </summary>
    TrackedStats m_Stats = new TrackedStats();
	public AudioMix m_GameOverAudioMix;

	void Awake()
	{
		// Set in Awake so the mode type is in place before the base Start runs.
		m_GameModeTypeIndex = GameMode.GameModeEnum.Arcade;
	}

	public override void Start()
	{
        // Saved stats are loaded before the base start logic runs.
        ReadStats();

		base.Start();
	}

	public override void OnEnable()
	{
        Messenger.AddListener(gameObject, "Restart", OnRestart);
        Messenger<float, int>.AddListener(gameObject, "GameOver", OnGameOver);
        Messenger<int, int>.AddListener(gameObject, "GrabbedNut", OnGrabbedNut);
        Messenger.AddListener(gameObject, "HitTree", OnHitTree);
        Messenger.AddListener(gameObject, "HitDynamite", OnHitDynamite);
        Messenger.AddListener(gameObject, "HitOwl", OnHitOwl);
        Messenger<TrackedStats>.AddListener(gameObject, "GetStats", OnGetStats);

		base.OnEnable();
	}

	public override void OnDisable()
	{
        Messenger.RemoveListener(gameObject, "Restart", OnRestart);
        Messenger<float, int>.RemoveListener(gameObject, "GameOver", OnGameOver);
        Messenger<int, int>.RemoveListener(gameObject, "GrabbedNut", OnGrabbedNut);
        Messenger.RemoveListener(gameObject, "HitTree", OnHitTree);
        Messenger.RemoveListener(gameObject, "HitDynamite", OnHitDynamite);
        Messenger.RemoveListener(gameObject, "HitOwl", OnHitOwl);
        Messenger<TrackedStats>.RemoveListener(gameObject, "GetStats", OnGetStats);

		base.OnDisable();
	}

    void OnGetStats(ref TrackedStats Stats)
    {
        
        // TrackedStats is a class, so the caller gets this same instance, and any changes it makes
        // show up in the saved stats.
        Stats = m_Stats;
    }

    void WriteStats()
    {
        Utilities.Save<TrackedStats>("GoingNuts", m_Stats);
    }

    void ReadStats()
    {
        // With no saved entry, the fresh zeroed instance is kept.
        if (PlayerPrefs.HasKey("GoingNuts"))
        {
            m_Stats = Utilities.Load<TrackedStats>("GoingNuts");
        }
    }

    // Handlers for events
    void OnRestart()
    {
        m_Stats.Reset();
        WriteStats();
		// Copied to a local for the ref argument, so a listener that reassigns it cannot change
		// the field.
		AudioMix DeactivateAudioMix = m_GameOverAudioMix;
		Messenger<AudioMix>.Broadcast(AudioMixer.GetAudioMixerGameObject(), "DeactivateAudioMix", ref DeactivateAudioMix, false);
    }

    void OnGameOver(ref float DistanceTraveled, ref int NutsCollected)
    {
        // Game over and restart are the only saves, so counters bumped by the hit handlers are
        // saved here.
        m_Stats.m_DeathsTotal++;
        m_Stats.m_NutsCollected += NutsCollected;
        m_Stats.m_TotalDistanceTraveled += DistanceTraveled;

        // Longest flight keeps the maximum: runs of 120.4 and then 95.0 leave it at 120.4.
        if (DistanceTraveled > m_Stats.m_LongestFlight)
            m_Stats.m_LongestFlight = DistanceTraveled;

        WriteStats();
		Messenger.BroadcastToAllListeners("AudioJukeboxAdvance");
		AudioMix ActivateAudioMix = m_GameOverAudioMix;
		Messenger<AudioMix>.Broadcast(AudioMixer.GetAudioMixerGameObject(), "ActivateAudioMix", ref ActivateAudioMix, false);
        // Metrics log
        Dictionary<string,string> Params=new Dictionary<string, string>();
        Params.Add("Nuts",NutsCollected.ToString());
        // Distance is rounded to a whole number for metrics and scores; for example, 152.7 becomes
        // 153.
        Params.Add("Distance", Mathf.RoundToInt(DistanceTraveled).ToString());
        MetricsInterface.logEventWithParameters("EndLevel", Params);

        // Score report
        GameCenterInterface.ReportScore(Mathf.RoundToInt(DistanceTraveled), "distance");
        GameCenterInterface.ReportScore(NutsCollected, "nuts");
        // The same two scores also go to a second service that uses numeric board ids.
        OpenFeintInterface.ReportScore(Mathf.RoundToInt(DistanceTraveled), "969466"); // distance
        OpenFeintInterface.ReportScore(NutsCollected, "969476"); // nuts
        Debug.Log("Game over total nuts " + m_Stats.m_NutsCollected + " total distance " + m_Stats.m_TotalDistanceTraveled + " (longest distance " + m_Stats.m_LongestFlight + ")");
    }

    void OnGrabbedNut(ref int type, ref int amount)
    {
        // Accepts types from 1 to the array length, while type 0 or 6 only logs a warning. Each
        // grab adds one, whatever the amount.
        if (type > 0 && type <= m_Stats.m_NutsCollectedByType.Length)
            m_Stats.m_NutsCollectedByType[type - 1]++;
        else
            Debug.LogWarning("GameModeFlight: Received unknown nut type (" + type + ") - increase m_NutsCollectedByType array size");
    }

    /// <summary>
    /// Death-cause counters change in memory only until the next save.
    /// </summary>
    void OnHitTree()
    {
        m_Stats.m_DeathsByTree++;
    }

    void OnHitDynamite()
    {
        m_Stats.m_DeathsByDynamite++;
    }

    void OnHitOwl()
    {
        m_Stats.m_DeathsByOwl++;
    }

}
