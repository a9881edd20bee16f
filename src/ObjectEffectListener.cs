/*
 * Plays BasicEffect instances on this object or a named descendant in response to Messenger events
 * sent to its own GameObject, and stops them again. Listeners are added in OnEnable and removed in
 * OnDisable. Each attached effect gets a rising id and is stored either under its channel, which
 * holds one effect at a time, or in a list of unchanneled effects. A positive duration starts a
 * coroutine that counts down only while unpaused, then cancels the effect by id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class ObjectEffectListener : MonoBehaviour
{
    class SEffect
    {
        public int id;
        public BasicEffect effect;
        public float duration;
        public int channel;
        public string node;

        public GameObject attach;
        public BasicEffect instance;
    }

    /// <summary>
    /// Pre-incremented, so the first id is 1. Ids let a timed cancel find its own effect even after
    /// the channel has been reused.
    /// </summary>
    int _EffectIDCounter = 0;
    bool _Paused = false;
    Dictionary<int, SEffect> _EffectsByChannel = new Dictionary<int, SEffect>( );
    List<SEffect> _EffectsWithoutChannel = new List<SEffect>( );

    void OnEnable( ) {
        Messenger<bool>.AddListener( gameObject, "PauseWorld", OnPauseWorld );
        Messenger<BasicEffect, float, int, string>.AddListener( gameObject, "AttachEffect", OnAttachEffect );
        Messenger<int>.AddListener( gameObject, "StopEffectChannel", OnStopEffectChannel );
        Messenger.AddListener( gameObject, "StopAllEffects", OnStopAllEffects );
    }
    void OnDisable( ) {
        Messenger<bool>.RemoveListener( gameObject, "PauseWorld", OnPauseWorld );
        Messenger<BasicEffect, float, int, string>.RemoveListener( gameObject, "AttachEffect", OnAttachEffect );
        Messenger<int>.RemoveListener( gameObject, "StopEffectChannel", OnStopEffectChannel );
        Messenger.RemoveListener( gameObject, "StopAllEffects", OnStopAllEffects );
    }
    void OnPauseWorld( ref bool pause ) {
        _Paused = pause;
    }

    void OnAttachEffect( ref BasicEffect effect, ref float duration, ref int channel, ref string node ) {
        SEffect temp = new SEffect( );
        temp.id = ++_EffectIDCounter;
        temp.effect = effect;
        temp.duration = duration;
        temp.channel = channel;
        temp.node = node;
        temp.attach = gameObject;

        // A null or empty node, or a name with no matching descendant, leaves the effect attached
        // to this GameObject.
        if( node != null && node.Length > 0 ) {
            Transform child = GameObjectHelpers.FindChildRecursive( transform, node );
            if( null != child ) {
                temp.attach = child.gameObject;
            }
        }

        temp.instance = BasicEffect.PlayEffect( temp.attach, effect );
        // -1 means no channel; any other value, including other negatives, is a channel key. The
        // old effect on the channel is stopped and removed first because Dictionary.Add throws on
        // an existing key.
        if( channel != -1 ) {
            CancelEffectsByChannel( channel );
            _EffectsByChannel.Add( channel, temp );
        } else {
            _EffectsWithoutChannel.Add( temp );
        }

        // A duration of zero or less sets no timer, so the effect runs until its channel is
        // stopped or reused, or until StopAllEffects arrives.
        if( duration > 0 ) {
            StartCoroutine( CancelEffectAfterDuration( temp.id, temp.duration ) );
        }
    }

    void OnStopEffectChannel( ref int channel ) {
        CancelEffectsByChannel( channel );
    }

    void OnStopAllEffects( ) {
        foreach( KeyValuePair< int, SEffect > effect in _EffectsByChannel ) {
            if( null != effect.Value.instance ) {
                BasicEffect.StopEffect( ref effect.Value.instance );
            }
        }
        // Clearing after each loop, rather than removing inside it, avoids changing a collection
        // while it is enumerated, which throws InvalidOperationException.
        _EffectsByChannel.Clear( );

        foreach( SEffect effect in _EffectsWithoutChannel ) {
            if( null != effect.instance ) {
                BasicEffect.StopEffect( ref effect.instance );
            }
        }
        _EffectsWithoutChannel.Clear( );
    }

    void CancelEffectsByChannel( int channel ) {
        SEffect effect;
        if( _EffectsByChannel.TryGetValue( channel, out effect ) ) {
            if( null != effect.instance ) {
                BasicEffect.StopEffect( ref effect.instance );
            }
            _EffectsByChannel.Remove( channel );
        }
    }

    void CancelEffectByID( int id ) {
        foreach( KeyValuePair< int, SEffect > kvp in _EffectsByChannel ) {
            if( kvp.Value.id == id ) {
                if( null != kvp.Value.instance ) {
                    BasicEffect.StopEffect( ref kvp.Value.instance );
                }
                // Returning straight after Remove is required, because continuing the foreach over
                // the changed dictionary would throw.
                _EffectsByChannel.Remove( kvp.Key );
                return;
            }
        }
        foreach( SEffect effect in _EffectsWithoutChannel ) {
            if( effect.id == id ) {
                if( null != effect.instance ) {
                    BasicEffect.StopEffect( ref effect.instance );
                }
                _EffectsWithoutChannel.Remove( effect );
                return;
            }
        }
    }

    /// <summary>
    /// Counts down in steps of at most 0.1 seconds and subtracts a step only when not paused, yet
    /// still waits while paused. Example: 0.25 runs as 0.1, 0.1, 0.05. If the effect was already
    /// replaced or stopped, its id is gone and CancelEffectByID does nothing.
    /// </summary>
    IEnumerator CancelEffectAfterDuration( int id, float duration ) {
        while( duration > 0.0f ) {
            float amountToWait = Mathf.Min( 0.1f, duration );
            if( !_Paused ) {
                duration -= amountToWait;
            }
            yield return new WaitForSeconds( amountToWait );
        }
        CancelEffectByID( id );
    }
}
