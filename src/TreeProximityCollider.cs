/*
 * Broadcasts BrushedTree and plays a near-miss effect whenever any collider leaves this trigger.
 */
using UnityEngine;

public class TreeProximityCollider : MonoBehaviour
{
	public BasicEffect m_EffectNearMiss;	// the near-miss effect
	
	void OnTriggerExit( Collider other )
	{
		Messenger.BroadcastToAllListeners( "BrushedTree" );
		
		if ( null != m_EffectNearMiss )
		{
			BasicEffect.PlayEffect( gameObject, m_EffectNearMiss );
		}
	}
}
