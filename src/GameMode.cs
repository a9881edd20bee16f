using UnityEngine;

/// <summary>
/// Base of the game modes; a mode sets its type in Awake.
/// </summary>
public class GameMode : MonoBehaviour
{
	public enum GameModeEnum
	{
		Arcade
	}

	public GameModeEnum m_GameModeTypeIndex;

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}
}
