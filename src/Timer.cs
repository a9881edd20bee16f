/*
 * Counts down from a length: Update subtracts time until the remaining amount reaches zero, which
 * marks the timer elapsed. The constructor clamps a negative length to zero and starts either full
 * or already elapsed.
 */
using UnityEngine;


/// <summary>
/// This is a basic timer class
/// </summary>
public class Timer
{
    private float m_Length;
    private float m_Remaining;

    public Timer( float Length, bool BeginElapsed  )
    {
        m_Length = Mathf.Max( Length, 0.0f );
        if( BeginElapsed )
        {
            Elapse();
        }
        else
        {
            Reset();
        }
    }

    public float GetLength()
    {
        return m_Length;
    }

    public void SetLength( float Length )
    {
        // Not clamped, and the remaining time is left as is; call Reset to count down from the new
        // length.
        m_Length = Length;
    }

    public float GetRemaining()
    {
        return m_Remaining;
    }

    public float GetElapsed()
    {
        return m_Length - m_Remaining;
    }

    public void SetRemaining( float Remaining )
    {
        m_Remaining = Mathf.Max( Remaining, 0.0f );
    }

    public bool GetIsElapsed()
    {
        return m_Remaining <= 0.0f;
    }

    public bool GetIsRunning()
    {
        return !GetIsElapsed();
    }

    public void Reset()
    {
        m_Remaining = m_Length;
    }

    public void Elapse()
    {
        m_Remaining = 0.0f;
    }

    public void Update( float Delta )
    {
        if( !GetIsElapsed() )
        {
            // Clamped at zero: with 0.3 left and a delta of 0.5, remaining becomes 0 rather than
            // -0.2.
            m_Remaining = Mathf.Max( m_Remaining - Delta, 0.0f );
        }
    }
}
