/*
 * Plays m_EffectToPlay on this GameObject each time the component is enabled, and stops that
 * instance when it is disabled.
 */
using UnityEngine;


public class PlayBasicEffect : MonoBehaviour
{
    public BasicEffect m_EffectToPlay;
    private BasicEffect m_EffectToPlayInstance;

    public void OnEnable( )
    {
        if( null != m_EffectToPlay )
        {
            m_EffectToPlayInstance = BasicEffect.PlayEffect( gameObject, m_EffectToPlay );
        }
    }

    public void OnDisable( )
    {
        BasicEffect.StopEffect( ref m_EffectToPlayInstance );
    }
}
