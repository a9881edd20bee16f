using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the root of a scene that is loaded only once: the first copy survives level loads, a
/// later copy of the same scene removes itself at once.
/// </summary>
public class MakeSingleton : MonoBehaviour
{
	public static List<string> _LoadedSingletons = new List<string>();

	/// <summary>
	/// The scene's name as GameManager asks for it; the object's name when left empty.
	/// </summary>
	public string _SceneName;

	void Awake()
	{
		if ( string.IsNullOrEmpty( _SceneName ) )
		{
			_SceneName = gameObject.name;
		}
		if ( _LoadedSingletons.Contains( _SceneName ) )
		{
			DestroyImmediate( gameObject );
			return;
		}
		_LoadedSingletons.Add( _SceneName );
		DontDestroyOnLoad( gameObject );
	}
}
