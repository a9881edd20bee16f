/*
 * Specializes the number gauge to display a Timer owned by the caller. RefreshValueFromTimer
 * copies the remaining time and length into the base value fields, plays countdown, callout and
 * elapse effects, and redraws. Display is split into an optional circular fill driven by a
 * material cutoff, and text formatted either as the single largest time unit or as
 * minutes:seconds.
 */
using System;
using UnityEngine;

public class UIGaugeTime : UIGaugeNumber
{
    public bool m_CooldownMode = true; //toggle the format
    public bool m_ShowText = true;

    public bool m_CircularGraphicalTimer = false;
    public float m_MinimumTimerToDisplay = 1.0f;

    public float m_CountdownStartsAt = 5f; //default value; using an effect to countdown the time
    public BasicEffect m_CountdownEffect;
    public BasicEffect m_ElapseEffect;

    [Serializable]
    public class TimerCallout
    {
        public float m_Time; // Timer value in seconds for which the callout will play each time
        public BasicEffect m_CalloutEffect;
    }
    public TimerCallout[] m_TimerCallouts;

    protected Timer m_Timer;
    private UIButton m_UIButton;

    public override void Awake()
    {
        m_UIButton = GetComponent<UIButton>();

        //default formatting (for base class as well here)
        m_FormatString = "D2"; //minimum of 2 places shown (because of time xx:xx:xx)

        // m_FormatString is set before base.Awake so the base class also uses D2, which pads
        // integers to two digits (5 becomes 05).
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public virtual void SetTimer(Timer ValueTimer)
    {
        //Timers can be shared. Caller is responsable for controlling the Timer (running, reset, etc...). This class simply displays it when asked
        if (m_Timer != ValueTimer)
        {
            m_Timer = ValueTimer;
        }
    }

    public virtual void RefreshValueFromTimer()
    {
        if (null != m_Timer && m_Timer.GetIsRunning())
        {
            float OldValue = m_Value;
            // Writes the fields directly instead of calling Set, so the base change effects and
            // show-on-change logic are bypassed.
            m_Value = m_Timer.GetRemaining();
            m_MaxValue = m_Timer.GetLength();
            
            if (null != m_UIButton)
            {
                m_UIButton.Hide(false);
            }

            // Fires within m_CountdownStartsAt when the value rose (timer restarted) or dropped
            // below the previous whole second. Old 3.2 and new 2.9 plays, since 2.9 < 3; old 2.9
            // and new 2.5 does not.
            if (m_Value <= m_CountdownStartsAt && (OldValue < m_Value || m_Value < Mathf.Floor(OldValue)) )
            {
                BasicEffect.PlayEffect(gameObject, m_CountdownEffect);
            }

            if(null != m_TimerCallouts)
            {
                foreach (TimerCallout timerCallout in m_TimerCallouts)
                {
                    // A callout plays only on the refresh that crosses its threshold downward. A
                    // callout at 10 plays for old 10.0 and new 9.98; later refreshes below 10 do
                    // not replay it.
                    if (m_Value < OldValue && m_Value < timerCallout.m_Time && OldValue >= timerCallout.m_Time)
                    {
                        BasicEffect.PlayEffect(gameObject, timerCallout.m_CalloutEffect);
                    }
                }
            }
        }
        else
        {
            // A missing or stopped timer zeroes the gauge, hides the button and plays the elapse
            // effect on every such refresh.
            m_Value = 0.0f;
            m_MaxValue = 0.0f;
            if (null != m_UIButton)
            {
                m_UIButton.Hide(true);
            }
            BasicEffect.PlayEffect(gameObject, m_ElapseEffect);
        }
        
        UpdateDisplay();
    }

    protected override void UpdateDisplay()
    {
        UpdateDisplayGraphics();
        UpdateDisplayText();
    }

    protected virtual void UpdateDisplayGraphics()
    {
        if(m_CircularGraphicalTimer)
        {
            // InverseLerp(max, 0, value) maps a full timer to 0 and an empty one to 1. For
            // example, max 10 with value 2.5 gives 0.75.
            renderer.material.SetFloat("_Cutoff", Mathf.InverseLerp(m_MaxValue, 0.0f, m_Value));
            UIButton uiButton = GetComponent<UIButton>();
            if(null != uiButton)
            {
                // The button hides below 0.1 s remaining, or when the timer's length is shorter
                // than m_MinimumTimerToDisplay.
                if (m_Value < 0.1f || m_MaxValue < m_MinimumTimerToDisplay)
                {
                    uiButton.Hide(true);
                }
                else
                {
                    uiButton.Hide(false);
                }
            }
        }
    }

    protected override void UpdateDisplayText()
    {
        if (m_ShowText && null != m_SpriteText)
        {
            // Rounded up, so 0.2 s still shows as 1 second and the text hides only at zero.
            int TotalTime = Mathf.CeilToInt(m_Value);
            TimeSpan RemainingTime = new TimeSpan(0, 0, TotalTime);

            if(TotalTime > 0)
            {
                m_SpriteText.Hide(false);
                if (m_CooldownMode)
                {
                    // Cooldown mode shows only the largest unit: 90 s shows as 01m, 3700 s as 01h,
                    // and 90000 s as 1d.
                    if (RemainingTime.TotalMinutes < 1)
                    {
                        m_SpriteText.Text = String.Format(":{0:" + m_FormatString + "}", RemainingTime.Seconds);
                    }
                    else if (RemainingTime.TotalHours < 1)
                    {
                        m_SpriteText.Text = String.Format("{0:" + m_FormatString + "}m", RemainingTime.Minutes);
                    }
                    else if (RemainingTime.TotalDays < 1)
                    {
                        m_SpriteText.Text = String.Format("{0:" + m_FormatString + "}h", RemainingTime.Hours);
                    }
                    else
                    {
                        m_SpriteText.Text = String.Format("{0}d", RemainingTime.Days);
                    }
                }
                else
                {
                    // Shows only the minutes component, so hours and days are dropped; for
                    // example, 3700 s shows as 01:40.
                    m_SpriteText.Text = String.Format("{0:" + m_FormatString + "}:{1:" + m_FormatString + "}", RemainingTime.Minutes, RemainingTime.Seconds);
                }
            }
            else
            {
                m_SpriteText.Hide(true);
            }
        }
    }
}
