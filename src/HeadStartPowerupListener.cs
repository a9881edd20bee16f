using UnityEngine;

/// <summary>
/// Sits on the player. ActivateHeadStart boosts the level's scrolling and makes the player
/// invincible for the same time.
/// </summary>
public class HeadStartPowerupListener : MonoBehaviour
{
	public float _boostAmount = 3.0f;
	public float _boostDuration = 5.0f;

	void OnEnable()
	{
		Messenger.AddListener(this.gameObject, "ActivateHeadStart", OnActivateHeadStart);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(this.gameObject, "ActivateHeadStart", OnActivateHeadStart);
	}

	void OnActivateHeadStart()
	{
		float amount = _boostAmount;
		float duration = _boostDuration;
		// The level listens for the boost on its own object
		Messenger<float, float>.BroadcastToAllListeners("Boost", ref amount, ref duration);

		bool invincible = true;
		duration = _boostDuration;
		Messenger<bool, float>.Broadcast(this.gameObject, "SetInvincible", ref invincible, ref duration);
	}
}
