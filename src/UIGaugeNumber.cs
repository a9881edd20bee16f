/*
 * Shows a numeric value in a SpriteText and reacts to changes. Set compares the new value and
 * maximum with the stored ones, plays an increase or decrease effect rate-limited by a short
 * timer, and redraws. With m_HideWhenStatic on, the text starts hidden and transparent and appears
 * on each change or while the mouse is over its collider. It then stays fully visible for
 * m_StaticTimeThreshold seconds, fades out over m_StaticFadeTime, and hides. Update drives the
 * mouse check, the static and fade timers, and the effect timer each frame; subclasses override
 * UpdateDisplay and UpdateDisplayText.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class UIGaugeNumber : MonoBehaviour
{
    public string m_FormatString = "F1";
    public float m_Value = 0.0f;
    public float m_MaxValue = 0.0f;

    public bool m_HideWhenStatic = false;
    public float m_StaticTimeThreshold = 1.0f;
    public float m_StaticFadeTime = 1.0f;

    public float m_EffectSpazTime = 0.1f; //potentially temporary while we use the coin burst effect

    public BasicEffect m_IncreaseEffect;
    public BasicEffect m_DecreaseEffect;

    protected SpriteText m_SpriteText;
    float m_SpriteTextNativeAlpha;

    Timer m_StaticTimer;
    Timer m_StaticFadeTimer;
    Timer m_EffectSpazTimer;

    public virtual void Awake()
    {
        m_SpriteText = gameObject.GetComponent<SpriteText>();
        // Captures the authored alpha, so fades scale relative to it rather than to 1.
        m_SpriteTextNativeAlpha = m_SpriteText.color.a;

        // Clamped above zero because the fade length is later used as a divisor in
        // UpdateHideWhenStatic.
        m_StaticTimeThreshold = Mathf.Max(m_StaticTimeThreshold, 0.0001f);
        m_StaticFadeTime = Mathf.Max(m_StaticFadeTime, 0.0001f);
        if(m_HideWhenStatic)
        {
            m_StaticTimer = new Timer(m_StaticTimeThreshold, true);
            m_StaticFadeTimer = new Timer(m_StaticFadeTime, true);
            Hide(true); //begin hidden; will be shown on first change
            SetSpriteTextAlphaScalar(0.0f); //set to transparent when hidden for one-frame amounts transparency bs
        }

        m_EffectSpazTime = Mathf.Max(m_EffectSpazTime, 0.0001f);
        // Created whether or not m_HideWhenStatic is on, so OnValueIncreased and OnValueDecreased
        // can always consult it.
        m_EffectSpazTimer = new Timer(m_EffectSpazTime, true);
    }

    public virtual void Start()
    {
        UpdateDisplay();
    }

    public virtual void Update()
    {
        CheckForMouseOver();

        UpdateHideWhenStatic();
        UpdateEffectSpazTimer();
    }

    public virtual void SetValue(float Value, float Total)
    {
        Set(Value, Total);
    }

    public virtual void SetValue(int Value) //don't override; specializing on just int pulls the int in through unity serialized param passing
    {
        Set(Value, m_MaxValue);
    }

    public virtual void Hide(bool Hide)
    {
        m_SpriteText.Hide(Hide);
    }

    protected virtual void UpdateDisplay()
    {
        UpdateDisplayText();
    }

    protected virtual void UpdateDisplayText()
    {
        m_SpriteText.Text = m_Value.ToString(m_FormatString);
    }

    void SetSpriteTextAlphaScalar(float AlphaScalar)
    {
        Color c = m_SpriteText.color;
        // For example, a native alpha of 0.8 with a scalar of 0.5 gives 0.4.
        c.a = m_SpriteTextNativeAlpha * AlphaScalar;
        m_SpriteText.SetColor(c);
    }

    void UpdateHideWhenStatic()
    {
        if(m_HideWhenStatic)
        {
            // Phase one counts down the fully visible period. The frame it elapses restarts the
            // fade timer, which starts phase two below.
            if (!m_StaticTimer.GetIsElapsed())
            {
                m_StaticTimer.Update(Time.deltaTime);
                if (m_StaticTimer.GetIsElapsed())
                {
                    m_StaticFadeTimer.Reset();
                }
            }

            if (!m_StaticFadeTimer.GetIsElapsed())
            {
                m_StaticFadeTimer.Update(Time.deltaTime);
                // Alpha follows remaining over length. With a fade time of 1 and 0.25 s left,
                // alpha is 25% of native.
                SetSpriteTextAlphaScalar(m_StaticFadeTimer.GetRemaining() / m_StaticFadeTimer.GetLength());
                if (m_StaticFadeTimer.GetIsElapsed())
                {
                    Hide(true);
                }
            }
        }
    }

    void UpdateEffectSpazTimer()
    {
        if (m_EffectSpazTimer != null)
        {
            m_EffectSpazTimer.Update(Time.deltaTime);
        }
    }

    void ShowIfHideWhenStatic()
    {
        if(m_HideWhenStatic)
        {
            m_StaticTimer.Reset();
            // Elapsing the fade timer cancels any fade in progress, so the restarted static timer
            // alone controls visibility again.
            m_StaticFadeTimer.Elapse();
            Hide(false);
            SetSpriteTextAlphaScalar(1.0f);
        }
    }


    void OnChanged()
    {
        ShowIfHideWhenStatic();
        UpdateDisplay();
    }

    protected void OnValueIncreased()
    {
        // Effects play at most once per m_EffectSpazTime. Changes inside that window still update
        // the value, but without an effect.
        if (m_EffectSpazTimer.GetIsElapsed())
        {
            BasicEffect.PlayEffect(gameObject, m_IncreaseEffect);
            m_EffectSpazTimer.Reset();
        }
    }

    protected void OnValueDecreased()
    {
        if (m_EffectSpazTimer.GetIsElapsed())
        {
            BasicEffect.PlayEffect(gameObject, m_DecreaseEffect);
            m_EffectSpazTimer.Reset();
        }
    }

    protected void Set(float NewValue, float NewMaxValue)
    {
        float OldValue = m_Value;

        // Utilities.AreFloatsEqual decides what counts as changed. A change to the maximum alone
        // redraws and shows the text but plays no effect.
        bool ValueChanged = !Utilities.AreFloatsEqual(NewValue, m_Value);
        bool Changed = ValueChanged || !Utilities.AreFloatsEqual(NewMaxValue, m_MaxValue);

        m_Value = NewValue;
        m_MaxValue = NewMaxValue;
        
        if (ValueChanged)
        {
            // Any value change that is not an increase is treated as a decrease.
            if (m_Value > OldValue)
            {
                OnValueIncreased();
            }
            else
            {
                OnValueDecreased();
            }
        }

        if (Changed)
        {
            OnChanged();
        }
    }

    void CheckForMouseOver()
    {
        // Runs only in hide-when-static mode when both a collider and the render camera exist. A
        // hit resets the static timer every frame while hovering, keeping the text visible.
        if (m_HideWhenStatic && null != collider && null != m_SpriteText.RenderCamera)
        {
            Ray r = m_SpriteText.RenderCamera.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (collider.Raycast(r, out hit, float.PositiveInfinity))
            {
                ShowIfHideWhenStatic();
            }
        }
    }
}
