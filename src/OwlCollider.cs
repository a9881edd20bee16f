/*
 * Decides the outcome when something enters the owl's trigger. It asks the entering object,
 * through "IsInvincible" and then "CheckHelmetOwl", whether it survives. If either sets the flag,
 * it broadcasts "DestroyedOwl", plays the break-through effect and destroys the whole owl.
 * Otherwise it broadcasts "HitOwl".
 */
using UnityEngine;

public class OwlCollider : MonoBehaviour 
{
	// ----------------------------------------
	// Members
	// ----------------------------------------
	#region MEMBERS
	public BasicEffect m_EffectBreakThrough;
	#endregion
			
	// ----------------------------------------
	// MonoBehaviour code
	// ----------------------------------------
	#region MONOBEHAVIOUR_CODE	
	private void OnTriggerEnter(Collider other) 
	{
		// check to see if the player has the pot helmet on
		bool invincible = false;
		Messenger<bool>.Broadcast(other.gameObject, "IsInvincible", ref invincible, false);

		if (!invincible)
		{
			// The helmet is asked only when the first check left the flag false.
			Messenger<bool>.Broadcast(other.gameObject, "CheckHelmetOwl", ref invincible, false);
		}	
		
		if (invincible)
		{
			Messenger.BroadcastToAllListeners("DestroyedOwl");

			if (null != m_EffectBreakThrough)
			{
				BasicEffect.PlayEffect(this.gameObject, m_EffectBreakThrough);
			}

			// Destroys the root, so the entire owl hierarchy goes, not just this collider.
			Destroy(this.transform.root.gameObject);
		}
		else
		{
			Messenger.BroadcastToAllListeners("HitOwl");
		}
	}
	#endregion
}
