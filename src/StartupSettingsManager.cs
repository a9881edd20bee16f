/*
 * Sets up screen and keyboard rotation and the metrics service, and keeps a single persistent copy
 * across scenes. Awake's static flag keeps the first instance and destroys later ones. Start
 * applies the rotation settings and starts metrics when a key is set. Each frame, Update turns the
 * screen to match the device when that orientation is allowed. Pause and quit save metrics, and
 * resume starts them again.
 */
using UnityEngine;

public class StartupSettingsManager : MonoBehaviour
{
    public bool m_iPhoneAllowKeyboardAutoRotate;
    public string m_FlurryAPIKey;
    public bool m_AllowAutoRotatePortrait;
    public bool m_AllowAutoRotatePortraitUpsideDown;
    public bool m_AllowAutoRotateLandscapeRight = true;
    public bool m_AllowAutoRotateLandscapeLeft = true;

    static bool m_Init = false;

    void Start()
    {
        // The keyboard gets the allowed orientations while all screen autorotation is turned off,
        // so screen turns come from the checks in Update.
        if (!m_iPhoneAllowKeyboardAutoRotate)
        {
            TouchScreenKeyboard.autorotateToPortrait = m_AllowAutoRotatePortrait;
            TouchScreenKeyboard.autorotateToPortraitUpsideDown = m_AllowAutoRotatePortraitUpsideDown;
            TouchScreenKeyboard.autorotateToLandscapeRight = m_AllowAutoRotateLandscapeRight;
            TouchScreenKeyboard.autorotateToLandscapeLeft = m_AllowAutoRotateLandscapeLeft;

            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToLandscapeLeft = false;
        }

        if (!string.IsNullOrEmpty(m_FlurryAPIKey))
        {
            MetricsInterface.init(m_FlurryAPIKey);
        }

    }
    void Awake()
    {
        if (!m_Init)
        {
            DontDestroyOnLoad(this.gameObject);
            m_Init = true;
        }
        else
        {
            // DestroyImmediate removes the duplicate at once, before its Start can run and apply
            // settings or start metrics again.
            DestroyImmediate(this.gameObject);
        }
    }
	
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {			
            // Saving on pause keeps recorded metrics even if the app is ended while in the
            // background.
            MetricsInterface.save();
        } 
        else if (!string.IsNullOrEmpty(m_FlurryAPIKey))
        {
            MetricsInterface.init(m_FlurryAPIKey);	
        }
    }
	
    void OnApplicationQuit()
    {
        MetricsInterface.save();
    }

    void Update()
    {
        // Face up, face down and unknown orientations match no case and leave the screen as it is.
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
                if (m_AllowAutoRotateLandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                break;
            case DeviceOrientation.LandscapeRight:
                if (m_AllowAutoRotateLandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
                {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
                break;
            case DeviceOrientation.Portrait:
                if (m_AllowAutoRotatePortrait && Screen.orientation != ScreenOrientation.Portrait)
                {
                    Screen.orientation = ScreenOrientation.Portrait;
                }
                break;
            case DeviceOrientation.PortraitUpsideDown:
                if (m_AllowAutoRotatePortraitUpsideDown && Screen.orientation != ScreenOrientation.PortraitUpsideDown)
                {
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                }
                break;
        }		
    }
	
}
