using UnityEngine;

/// <summary>
/// Trigger around the owl that reports a near miss when anything leaves it.
/// </summary>
public class OwlProximityCollider : MonoBehaviour 
{
	// ----------------------------------------
	// Members
	// ----------------------------------------
	#region MEMBERS
	public BasicEffect m_EffectNearMiss;	
	#endregion
	
	// ----------------------------------------
	// MonoBehaviour code
	// ----------------------------------------
	#region MONOBEHAVIOUR_CODE	
	private void OnTriggerExit(Collider other) 
	{
		// used to determine if you brushed the owl on attack
		// no longer charging, dashed :)
		Messenger.BroadcastToAllListeners("BrushedOwl");

		if (null != m_EffectNearMiss)
		{
			BasicEffect.PlayEffect(this.gameObject, m_EffectNearMiss);
		}
	}
	#endregion
}
