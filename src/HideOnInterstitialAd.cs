/*
 * Hides the objects in m_ObjectsToHide, with all their children, when this GameObject receives
 * "HideOnInterstitialAd", and reactivates them on "ShowAfterInterstitialAd". Both listeners exist
 * only while the component is enabled.
 */
using UnityEngine;

public class HideOnInterstitialAd : MonoBehaviour {

    public GameObject[] m_ObjectsToHide;

    public void OnEnable()
    {
        Messenger.AddListener(gameObject, "HideOnInterstitialAd", OnHideOnInterstitialAd);
        Messenger.AddListener(gameObject, "ShowAfterInterstitialAd", OnShowAfterInterstitialAd);
    }

    public void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "HideOnInterstitialAd", OnHideOnInterstitialAd);
        Messenger.RemoveListener(gameObject, "ShowAfterInterstitialAd", OnShowAfterInterstitialAd);
    }

    public void OnHideOnInterstitialAd()
    {
        foreach (GameObject obj in m_ObjectsToHide)
        {
            // A null entry in the array would throw here.
            obj.SetActiveRecursively(false);
        }
    }

    public void OnShowAfterInterstitialAd()
    {
        foreach (GameObject obj in m_ObjectsToHide)
        {
            obj.SetActiveRecursively(true);
        }
    }

}
