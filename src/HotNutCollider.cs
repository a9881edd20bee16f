/*
 * Extends the nut trigger. If the entering object does not report itself invincible, it broadcasts
 * a global "Boost" and, when an effect is set, attaches that effect to the target for the boost
 * duration. The base trigger handling then runs in every case.
 */
using UnityEngine;

public class HotNutCollider : NutCollider
{
	public BasicEffect m_EffectOnTarget;
	public string m_TargetAttachNodeName = string.Empty;

    public float _boostAmount = 2;
    public float _boostDuration = 2;

    public override void OnTriggerEnter(Collider other)
    {
		bool targetInvincible = false;
		// targetInvincible starts false and is passed by ref, so a listener on the target can set
		// it to true.
		Messenger<bool>.Broadcast(other.gameObject, "IsInvincible", ref targetInvincible, false);

		// if the target is doing a penalty because it handled a powerup, don't reset their boost
		if( !targetInvincible )
		{
			// This goes to all listeners, not just the target, with amount and duration passed by
			// ref.
			Messenger<float, float>.BroadcastToAllListeners("Boost", ref _boostAmount, ref _boostDuration);
		
			if( null != m_EffectOnTarget )
			{
				int attachNode = 0;
		        Messenger<BasicEffect, float, int, string>.Broadcast(other.gameObject, "AttachEffect", ref m_EffectOnTarget, ref _boostDuration, ref attachNode, ref m_TargetAttachNodeName);
			}
		}

        base.OnTriggerEnter(other);
    }
}
