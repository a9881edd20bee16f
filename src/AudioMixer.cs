using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the mixes that are in force. Mixes are applied and removed with ActivateAudioMix and
/// DeactivateAudioMix sent to the mixer's object; no sound is played here.
/// </summary>
public class AudioMixer : MonoBehaviour
{
	public List<AudioMix> m_ActiveMixes = new List<AudioMix>();

	private static AudioMixer s_Instance;

	/// <summary>
	/// The mixer's object; a mixer is made when the scene has none.
	/// </summary>
	public static GameObject GetAudioMixerGameObject()
	{
		if ( null == s_Instance )
		{
			GameObject MixerObj = new GameObject( "AudioMixer" );
			s_Instance = MixerObj.AddComponent( typeof( AudioMixer ) ) as AudioMixer;
		}
		return s_Instance.gameObject;
	}

	void Awake()
	{
		s_Instance = this;
	}

	void OnEnable()
	{
		Messenger<AudioMix>.AddListener( gameObject, "ActivateAudioMix", OnActivateAudioMix );
		Messenger<AudioMix>.AddListener( gameObject, "DeactivateAudioMix", OnDeactivateAudioMix );
	}

	void OnDisable()
	{
		Messenger<AudioMix>.RemoveListener( gameObject, "ActivateAudioMix", OnActivateAudioMix );
		Messenger<AudioMix>.RemoveListener( gameObject, "DeactivateAudioMix", OnDeactivateAudioMix );
	}

	void OnActivateAudioMix( ref AudioMix Mix )
	{
		// A mix already in force is not applied twice
		if ( null != Mix && !m_ActiveMixes.Contains( Mix ) )
		{
			m_ActiveMixes.Add( Mix );
		}
	}

	void OnDeactivateAudioMix( ref AudioMix Mix )
	{
		m_ActiveMixes.Remove( Mix );
	}
}
