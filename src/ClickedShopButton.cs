/*
 * Broadcasts a store-open message to all listeners when OnClickedShop is called.
 */
using UnityEngine;

public class ClickedShopButton : MonoBehaviour
{
    private void OnClickedShop()
    {
        Messenger.BroadcastToAllListeners("StoreOpen");
    }
}
