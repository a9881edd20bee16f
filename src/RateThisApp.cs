/*
 * Keeps one persistent object that counts launches and asks the player to rate the app on Android.
 * A static flag lets the first instance survive scene loads and destroys any later copy. Start
 * waits one frame, then CheckPopup runs. When auto popup is on, it bumps the stored launch counter
 * and, once the counter reaches the threshold, shows a native alert. Choosing the rate button
 * opens the store page and stores the rating version, so later checks skip the alert.
 */
using UnityEngine;
using System.Collections;

public class RateThisApp : MonoBehaviour
{
    public string m_AppID = string.Empty;
    public string m_RateUrl = "http://www.studio.example/mobileapi/rate/%s?device=%s";
    public string m_AndroidURI = "market://details?id=com.example.bounce";
    public string m_AmazonURL = "http://www.amazon.com/gp/mas/dl/android?p=com.example.bounce";
    public string m_MessageTitle = "Enjoying this game?";
    public string m_Message = "If so, please rate our app with 5 stars to share the love!";
    public int m_LaunchesBeforePopup = 15;
    public float m_TimeBeforePopup = 86400;
    public int m_RatingVersion = 1;
    public bool m_AutoPopupOnLaunchCounter;

    protected int m_CurrentLaunchCounter;

    public bool m_DEBUGForceAlwaysRating;
    public bool m_DEBUGDeletePlayerPrefs;

    static bool m_Init = false;

    void Awake()
    {
        if (!m_Init)
        {
            if (m_DEBUGDeletePlayerPrefs)
            {
                PlayerPrefs.DeleteKey("CurrentLaunchCounter"); 
                PlayerPrefs.DeleteKey("RatedApp");
                PlayerPrefs.Save(); 
            }
            // This class is most like in the first scene, so we need to DDOL
            DontDestroyOnLoad(gameObject);
            m_Init = true;
            Messenger.AddListener(gameObject, "PopupRateThisApp", OnPopupRateThisApp);
        }
        else 
        {
            // Almost for sure we just played through this instance of the game and just came back from the first scene
            DestroyImmediate(gameObject);
        }
    }

    public IEnumerator Start()
    {
        yield return null;
        CheckPopup();
    }

    private void CheckPopup()
    {
        // Unsubscribing first keeps the handler from being added twice, since this runs on every
        // resume as well as at start.
        EtceteraAndroidManager.alertButtonClickedEvent -= OnRateApp;
        EtceteraAndroidManager.alertButtonClickedEvent += OnRateApp;

        m_CurrentLaunchCounter = PlayerPrefs.GetInt("CurrentLaunchCounter", 0);

        if (m_AutoPopupOnLaunchCounter)
        {
            ++m_CurrentLaunchCounter;
            PlayerPrefs.SetInt("CurrentLaunchCounter", m_CurrentLaunchCounter);
            PlayerPrefs.Save();
            // With a threshold of 15, launch 15 and every later launch reach this check, because
            // showing the alert does not reset the counter; the stored rating version is what
            // stops it.
            if (m_CurrentLaunchCounter >= m_LaunchesBeforePopup || m_DEBUGForceAlwaysRating)
            {
                OnPopupRateThisApp();
            }
        }            
    }

    private void OnApplicationPause(bool Paused)
    {
        if (!Paused)
        {
            CheckPopup();
        }
    }
	
    // via messenger system bound to events, so we have total control over when it happens
    private void OnPopupRateThisApp()
    {
        if (m_DEBUGForceAlwaysRating)
        {
            if (PlatformExtraInfo.IsAmazonStore())
                Application.OpenURL(m_AmazonURL);
            else
                Application.OpenURL(m_AndroidURI);
        }
        else
        {
            // A stored version below m_RatingVersion counts as not rated, so raising that field
            // asks players again.
            bool RatedApp = PlayerPrefs.GetInt("RatedApp", 0) >= m_RatingVersion;
            if (!RatedApp)
            {       
                EtceteraAndroid.showAlert(m_MessageTitle, m_Message, "Rate Now!", "Later");                
            }
        }
    }

    // Etcetera native Android popup OnClick
    private void OnRateApp(string BtnText)
    {        
        // Only the rate button matters; any other button text, such as Later, does nothing, and
        // the next check may ask again.
        if ("Rate Now!" == BtnText)
        {
            if (PlatformExtraInfo.IsAmazonStore())
                Application.OpenURL(m_AmazonURL);
            else
                Application.OpenURL(m_AndroidURI);
            
            PlayerPrefs.SetInt("RatedApp", m_RatingVersion);
            PlayerPrefs.Save();
        }
    }
}
