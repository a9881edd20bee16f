/*
 * When an object leaves this trigger, broadcasts a near-miss message and plays the optional
 * effect.
 */
using UnityEngine;

public class DynamiteProximityCollider : MonoBehaviour
{
    public BasicEffect m_EffectNearMiss;

    void OnTriggerExit(Collider other)
    {
        Messenger.BroadcastToAllListeners("BrushedDynamite");
        if(null != m_EffectNearMiss)
        {
            BasicEffect.PlayEffect(this.gameObject, m_EffectNearMiss);
        }
    }
}
