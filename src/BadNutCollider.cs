/*
 * Extends the nut trigger: a touching object that reports no invincibility gets a camera
 * field-of-view wobble broadcast to all listeners and, if an effect is set, that effect attached
 * for the same duration. The base nut handling runs either way.
 */
using UnityEngine;

public class BadNutCollider : NutCollider
{
    public BasicEffect m_EffectOnTarget;
    public string m_TargetAttachNodeName = string.Empty;

    public float _fovEffectDuration = 5.0f;
    public float _fovEffectAmplitude = 10.0f;
    public float _fovEffectFrequency = 2.0f;
    public float _fovEffectFrequencyDampen = 2.0f;

    public override void OnTriggerEnter(Collider other)
    {
        bool InvincibleStatus = false;
        // Starts false and is passed by ref, so a listener on the touched object can set it to
        // true.
        Messenger<bool>.Broadcast(other.gameObject, "IsInvincible", ref InvincibleStatus, false);
        if(!InvincibleStatus)
        {
            // Player got hit and will take damage.
            Messenger<float, float, float, float>.BroadcastToAllListeners("PlayFOVEffect", ref _fovEffectDuration, ref _fovEffectAmplitude, ref _fovEffectFrequency, ref _fovEffectFrequencyDampen);
            if(null != m_EffectOnTarget)
            {
                int OnFlag = 0;
                Messenger<BasicEffect, float, int, string>.Broadcast(other.gameObject, "AttachEffect", ref m_EffectOnTarget, ref _fovEffectDuration, ref OnFlag, ref m_TargetAttachNodeName);
            }
        }

        base.OnTriggerEnter(other);
    }
}
