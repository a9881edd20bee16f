/*
 * Destroys its GameObject on Awake when the serialized m_ExcludeFromPlatforms list contains
 * UNITY_ANDROID.
 */
using UnityEngine;


public class PlatformExcluder : MonoBehaviour
{
    public enum Platforms
    {
        UNITY_EDITOR,
        UNITY_STANDALONE_OSX,
        UNITY_DASHBOARD_WIDGET,
        UNITY_STANDALONE_WIN,
        UNITY_WEBPLAYER,
        UNITY_WII,
        UNITY_IPHONE,
        UNITY_ANDROID,
        UNITY_PS3,
        UNITY_XBOX360,
        
    };    
    
    public Platforms[] m_ExcludeFromPlatforms; 
    
    /// <summary>
    /// Awake this instance.  Remove us on the given platform.
    /// </summary>        
    public void Awake()
    {
        if(m_ExcludeFromPlatforms != null)
        {
            foreach( Platforms platform in m_ExcludeFromPlatforms)
            {
                // Only UNITY_ANDROID is compared, so other listed platforms have no effect, and a
                // null or empty list keeps the object. The loop breaks after the first match since
                // one Destroy is enough.
                if(platform == Platforms.UNITY_ANDROID)
                {
                    Destroy( gameObject );
                    break;
                }               
            }                    
        }        
    }   
}
