/*
 * Broadcasts a god-ray message to all listeners whenever anything enters this trigger.
 */
using UnityEngine;

public class GodRayCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Messenger.BroadcastToAllListeners("TouchedGodRay");
    }
}
