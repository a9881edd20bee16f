using UnityEngine;

public class DynamiteCollider : MonoBehaviour
{
    public BasicEffect m_EffectBreakThrough;
    public GameObject m_ObjToHideOnCollide;

    /// <summary>
    /// Invincibility and a helmet check both feed one flag; either one turns a hit into a
    /// break-through.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // Is the player invincible?
        bool InvincibleStatus=false;
        Messenger<bool>.Broadcast(other.gameObject, "IsInvincible", ref InvincibleStatus, false);
        if(!InvincibleStatus)
        {
            // Check to see if the player has broken through the dynamite, rather than hitting it
            Messenger<bool>.Broadcast(other.gameObject, "CheckHelmetDynamite", ref InvincibleStatus, false);
        }

        if(InvincibleStatus)
        {
            // Player has broken through the dynamite.
            if(null != m_EffectBreakThrough)
            {
                BasicEffect.PlayEffect(this.gameObject, m_EffectBreakThrough);
            }
            // With an object to hide, only that part disappears and this object remains; without
            // one the whole dynamite is destroyed.
            if(null != m_ObjToHideOnCollide)
            {
                m_ObjToHideOnCollide.SetActiveRecursively(false);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            // Player got hit and will take damage.
            Messenger.BroadcastToAllListeners("HitDynamite");
            // The visual part is hidden on a hit too, but this object survives.
            if(null != m_ObjToHideOnCollide)
            {
                m_ObjToHideOnCollide.SetActiveRecursively(false);
            }
        }
    }
}
