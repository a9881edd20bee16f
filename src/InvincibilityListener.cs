/*
 * Keeps a per-object invincibility flag with a countdown, driven by messages sent to its
 * GameObject. "SetInvincible" sets the flag and duration, "IsInvincible" writes the flag back
 * through its ref argument, and "PauseWorld" freezes or resumes the countdown.
 */
using UnityEngine;

public class InvincibilityListener : MonoBehaviour
{
    private bool _invincibilityActive = false;
    private float _invincibilityRemaining = 0.0f;

    /// <summary>
    /// Starts paused, so the countdown does not run until a PauseWorld message with false arrives.
    /// </summary>
    private bool _paused = true;

    // Use this for initialization
    void OnEnable()
    {
        Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
        Messenger<bool, float>.AddListener(gameObject, "SetInvincible", OnSetInvincible);
        Messenger<bool>.AddListener(gameObject, "IsInvincible", OnIsInvincible);
    }

    void OnDisable()
    {
        Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
        Messenger<bool, float>.RemoveListener(gameObject, "SetInvincible", OnSetInvincible);
        Messenger<bool>.RemoveListener(gameObject, "IsInvincible", OnIsInvincible);
    }

    // Update is called once per frame
    void Update()
    {
        if (_paused || !_invincibilityActive)
        {
            return;
        }

        // Counts down in scaled frame time. For example, a duration of 2 at 60 fps clears the flag
        // after about 120 unpaused frames.
        _invincibilityRemaining -= Time.deltaTime;
        if (_invincibilityRemaining <= float.Epsilon)
        {
            _invincibilityActive = false;
        }
    }

    void OnPauseWorld(ref bool pause)
    {
        _paused = pause;
    }

    /// <summary>
    /// A new message replaces any running countdown. Setting false with a duration leaves the flag
    /// off, and Update then ignores the remaining time.
    /// </summary>
    void OnSetInvincible(ref bool invincible, ref float duration)
    {
        _invincibilityActive = invincible;
        _invincibilityRemaining = duration;
    }

    void OnIsInvincible(ref bool invincible)
    {
        // Writes into the caller's ref variable. This is how callers such as HotNutCollider read
        // the state.
        invincible = _invincibilityActive;
    }
}
