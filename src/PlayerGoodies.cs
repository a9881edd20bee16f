/*
 * Keeps the player's nut total, rank, selected skin and per-option counts, answers messenger
 * queries about them, and saves after each change. OnEnable loads once from the "PlayerData" save
 * and PlayerPrefs, then registers handlers. Each mutating handler ends in SaveOptions, which
 * writes a SavedData snapshot through Utilities.Save. SavedData flattens the option dictionary
 * into indexed keys for ISerializable and rebuilds it on load, defaulting entries that are absent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

public class PlayerGoodies : MonoBehaviour 
{
	/// <summary>
	/// Serialized snapshot of the player data; option i is stored as "Dic"+i with optional "DicV"+i
	/// and "DicC"+i values, indexed in dictionary enumeration order.
	/// </summary>
	[Serializable]
	public class SavedData : ISerializable
	{
		private const Int32 Version = 0x0000;
		public Int32 m_Nuts;
		public Int32 m_Rank;
		public Dictionary<int, CurrentOption> m_Options;

		public SavedData(int Nuts, int Rank, Dictionary<int, CurrentOption> Options)
		{
			m_Nuts = Nuts;
			m_Rank = Rank;
			m_Options = Options;
		}

		/// <summary>
		/// Deserialization constructor. Rank and each option's last-used time and count fall back
		/// to 0 when absent, because SerializationInfo throws for unknown names and the writer
		/// omits zero values. Disabled is not stored, so it comes back false.
		/// </summary>
		public SavedData(SerializationInfo info, StreamingContext ctxt)
		{
			m_Nuts = info.GetInt32("Nuts");
			try
			{
				m_Rank = info.GetInt32("Rank");
			}
			catch (Exception)
			{
				m_Rank = 0;
			}
			// OptionCount bounds the index loop and, like Nuts, is read without a fallback.
			int Count = info.GetInt32("OptionCount");
			m_Options = new Dictionary<int, CurrentOption>();
			for (int i = 0; i < Count; i++)
			{
				int Key = info.GetInt32("Dic" + i);
				int TimeUsed = 0;
				try
				{
					TimeUsed = info.GetInt32("DicV" + i);
				}
				catch (Exception)
				{
				}
				int CurrentCount = 0;
				try
				{
					CurrentCount = info.GetInt32("DicC" + i);
				}
				catch (Exception)
				{
				}
				m_Options.Add(Key, new CurrentOption(TimeUsed, CurrentCount));
			}

			// A save written on another device is discarded
			string device = string.Empty;
			try
			{
				device = info.GetString("Device");
			}
			catch (Exception)
			{
			}
			if (device != SystemInfo.deviceUniqueIdentifier)
			{
				m_Options = new Dictionary<int, CurrentOption>();
				m_Nuts = 0;
				Debug.LogWarning("Detected different device save");
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("version", Version);

			info.AddValue("Nuts", m_Nuts);
			info.AddValue("Rank", m_Rank);
			info.AddValue("Device", SystemInfo.deviceUniqueIdentifier);

			info.AddValue("OptionCount", m_Options.Count);
			int i = 0;
			foreach (var Option in m_Options)
			{
				info.AddValue("Dic" + i, Option.Key);
				// Zero values are not written: option 5 with last-used 100 and count 0 writes only
				// Dic0 = 5 and DicV0 = 100, and the reader restores the count as 0.
				if (Option.Value.LastTimeUsed > 0)
				{
 					info.AddValue("DicV" + i, Option.Value.LastTimeUsed);
				}
				if (Option.Value.CurrentCount > 0)
				{
					info.AddValue("DicC" + i, Option.Value.CurrentCount);
				}
				++i;
			}
		}
	}

	/// <summary>
	/// Per-option state; Disabled exists only in memory and is never written to the save.
	/// </summary>
	public struct CurrentOption
	{
		public Int32 LastTimeUsed;
		public Int32 CurrentCount;
		public bool Disabled;

		public CurrentOption(Int32 TimeUsed, int Count)
		{
			LastTimeUsed = TimeUsed;
			CurrentCount = Count;
			Disabled = false;
		}
	}
	// Nuts
	private Int32 m_Nuts;

	// Various player upgrades
	Dictionary<int, CurrentOption> m_Options = new Dictionary<int, CurrentOption>();

	private Int32 m_Rank;

	private Int32 m_SelectedSkin;

	private bool m_Registered = false;

	void Start() 
	{
	}

	void OnEnable() 
	{
		// Loading happens only on the first enable; later enables keep the in-memory values.
		if (!m_Registered)
		{
			LoadOptions();
		}

		Messenger<int, bool>.AddListener(gameObject, "CanPlayerUse", OnCanPlayerUse);
		Messenger<int, Int32>.AddListener(gameObject, "GetOptionCount", OnGetOptionCount);
		Messenger<int, Int32>.AddListener(gameObject, "GetOptionLastTimeUsed", OnGetOptionLastTimeUsed);
		Messenger<int, Int32>.AddListener(gameObject, "AddOption", OnAddOption);
		Messenger<int, bool>.AddListener(gameObject, "UseOption", OnUseOption);
		Messenger<Int32>.AddListener(gameObject, "AddNuts", OnAddNuts);
		Messenger<Int32>.AddListener(gameObject, "GetNuts", OnGetNuts);
		Messenger<Int32>.AddListener(gameObject, "SetSavedRank", OnSetSavedRank);
		Messenger<Int32>.AddListener(gameObject, "GetSavedRank", OnGetSavedRank);
		Messenger<Int32>.AddListener(gameObject, "GetSkin", OnGetSkin);
		Messenger<Int32>.AddListener(gameObject, "SetSkin", OnSetSkin);
		
		m_Registered = true;
	}

	void OnDisable() 
	{
		if (m_Registered)
		{
			Messenger<int, bool>.RemoveListener(gameObject, "CanPlayerUse", OnCanPlayerUse);
			Messenger<int, Int32>.RemoveListener(gameObject, "GetOptionCount", OnGetOptionCount);
			Messenger<int, Int32>.RemoveListener(gameObject, "GetOptionLastTimeUsed", OnGetOptionLastTimeUsed);
			Messenger<int, Int32>.RemoveListener(gameObject, "AddOption", OnAddOption);
			Messenger<int, bool>.RemoveListener(gameObject, "UseOption", OnUseOption);
			Messenger<Int32>.RemoveListener(gameObject, "AddNuts", OnAddNuts);
			Messenger<Int32>.RemoveListener(gameObject, "GetNuts", OnGetNuts);
			Messenger<Int32>.RemoveListener(gameObject, "SetSavedRank", OnSetSavedRank);
			Messenger<Int32>.RemoveListener(gameObject, "GetSavedRank", OnGetSavedRank);
			Messenger<Int32>.RemoveListener(gameObject, "GetSkin", OnGetSkin);
			Messenger<Int32>.RemoveListener(gameObject, "SetSkin", OnSetSkin);
		} 
	}

	void OnGetSkin(ref Int32 Value)
	{
		Value = m_SelectedSkin;
	}

	void OnSetSkin(ref Int32 Value)
	{
		if (m_SelectedSkin != Value)
		{
			m_SelectedSkin = Value;
			SaveOptions();
		}
	}

	void OnGetNuts(ref Int32 Nuts)
	{
		Nuts = m_Nuts;
	}

	void OnCanPlayerUse(ref int Option, ref bool CanUse)
	{
		// Unknown options are never usable; owned ones stay usable until a one-time use sets
		// Disabled.
		CurrentOption Val = new CurrentOption();
		if (m_Options.TryGetValue(Option, out Val))
		{
			CanUse = !Val.Disabled;
		}
		else
		{
			CanUse = false;
		}
	}

	void OnGetOptionLastTimeUsed(ref int Option, ref Int32 LastTimeUsed)
	{
		// -1 marks an option the player does not own.
		LastTimeUsed = -1;
		CurrentOption Count = new CurrentOption();
		if (m_Options.TryGetValue(Option, out Count))
		{
			LastTimeUsed = Count.LastTimeUsed;
		}
	}

	void OnGetOptionCount(ref int Option, ref Int32 Count)
	{
		CurrentOption Val = new CurrentOption();
		if (m_Options.TryGetValue(Option, out Val))
		{
			Count = Val.CurrentCount;
		}
		else
		{
			Count = 0;
		}
	}

	void OnAddOption(ref int Option, ref Int32 OptionCount)
	{
		CurrentOption Val = new CurrentOption();
		if (m_Options.TryGetValue(Option, out Val))
		{
			// CurrentOption is a struct, so the copy from TryGetValue must be written back for the
			// new count to take effect.
			Val.CurrentCount += OptionCount;
			m_Options[Option] = Val;
		}
		else
		{
			// A first purchase creates the entry with no last-used time.
			m_Options.Add(Option, new CurrentOption(0, OptionCount));
		}
		SaveOptions();
	}

	void OnUseOption(ref int Option, ref bool OneTimeUse)
	{
		CurrentOption Val = new CurrentOption();
		if (m_Options.TryGetValue(Option, out Val))
		{
			// Only an owned option can be used; it is activated even when its count is already
			// zero, and the count never goes below zero.
			Messenger<int>.BroadcastToAllListeners("ActivateExtra", ref Option);
			Val.LastTimeUsed = Utilities.GetSeconds();
			if (Val.CurrentCount > 0)
			{
				Val.CurrentCount--;
			}
			// A one-time use makes OnCanPlayerUse answer false for this option; OnAddOption keeps
			// the flag as it is.
			Val.Disabled = OneTimeUse;
			m_Options[Option] = Val;
			SaveOptions();
		}
	}

	void OnAddNuts(ref Int32 Nuts)
	{
		// Negative amounts spend nuts, and the total floors at zero, so 10 plus -15 leaves 0.
		m_Nuts += Nuts;
		if (m_Nuts < 0)
		{
			m_Nuts = 0;
		}
		SaveOptions();
	}

	void OnSetSavedRank(ref Int32 Rank)
	{
		// An unchanged rank returns early without saving.
		if (m_Rank == Rank)
		{
			return;
		}
		m_Rank = Rank;
		SaveOptions();
	}

	void OnGetSavedRank(ref Int32 Rank)
	{
		Rank = m_Rank;
	}
	
	void  LoadOptions()
	{
		SavedData Data = Utilities.Load<SavedData>("PlayerData");
		if (Data != null)
		{
			m_Nuts = Data.m_Nuts;
			m_Rank = Data.m_Rank;
			m_Options = Data.m_Options;
		}

		// Load selected skin
		Int32 SelectedSkin = PlayerPrefs.GetInt("SelectedSkin");
		// PlayerPrefs.GetInt returns 0 for a missing key. The stored skin is kept only if it is
		// non-zero and an owned option key; otherwise m_SelectedSkin stays 0.
		if (SelectedSkin != 0 && m_Options.ContainsKey(SelectedSkin))
		{
			m_SelectedSkin = SelectedSkin;
		}
	}

	void SaveOptions()
	{
		SavedData Data = new SavedData(m_Nuts, m_Rank, m_Options);
		// The skin goes to PlayerPrefs, separately from the SavedData file.
		Utilities.Save("PlayerData", Data);

		// Save selected skin
		PlayerPrefs.SetInt("SelectedSkin", m_SelectedSkin);
	}
}
