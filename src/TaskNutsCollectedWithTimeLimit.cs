/*
 * Counts grabbed nuts like the plain collection task. When m_TimeLimitForEach is positive, each
 * grab that leaves the goal unmet refills a countdown, and if the countdown runs out before the
 * next grab the count drops to zero. One coroutine runs the countdown; m_CheckingTimeLimit makes
 * later grabs only refill the timer instead of starting a second loop. PauseWorld freezes the
 * countdown, and disabling the object stops it.
 */
using UnityEngine;
using System.Collections;

public class TaskNutsCollectedWithTimeLimit : Task {
    public int m_Required = 0;
    public float m_TimeLimitForEach = 0;
        
    public int m_Type = 1;
    public bool m_Exclusively = false;

    private int m_Count = 0;
    /// <summary>
    /// Seconds left to grab the next nut before the count is lost.
    /// </summary>
    private float m_TimeRemainingToCollect = 0.0f;
    /// <summary>
    /// True from the coroutine's first line until it leaves its loop. StopAllCoroutines in
    /// OnDisable leaves it set, which is what OnEnable checks.
    /// </summary>
    private bool m_CheckingTimeLimit = false;
    /// <summary>
    /// Set by PauseWorld; while true the loop keeps polling but subtracts no time.
    /// </summary>
    private bool m_Paused = false;

    protected override void Start() {
        base.Start();

        m_Count = Mathf.RoundToInt(m_Progress * m_Required * 0.01f);
    }

    private void OnEnable() {
        Messenger<int, int>.AddListener(gameObject, "GrabbedNut", OnGrabbedNut);
        Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
        // A time limit that was counting when this went off counts on from where it was.
        if (m_CheckingTimeLimit) {
            StartCoroutine(CheckTimeLimit());
        }
    }

    private void OnDisable() {
        Messenger<int, int>.RemoveListener(gameObject, "GrabbedNut", OnGrabbedNut);
        Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
        StopAllCoroutines();
    }

    private void OnGrabbedNut(ref int type, ref int val) {
        if (IsActive() == false) {
            return;
        }

        if (m_Count >= m_Required) {
            return;
        }


        // With m_Type 0 the value is added without a GoalCountUpdate call; e.g. 3 counted plus a
        // nut worth 4 with 5 required caps at 5.
        if (m_Type == 0) {
            m_Count += val;
            if (m_Count > m_Required) {
                m_Count = m_Required;
            }
        } else if (type != m_Type) {
            if (m_Exclusively && m_Count != 0) {
                m_Count = 0;
            } else {
                return;
            }
        } else {
            GoalCountUpdate();
            m_Count++;
        }

        // see if we need to wait for more nuts within time limit
        if (m_Count < m_Required && m_TimeLimitForEach > 0.0f) {
            // Each grab gives the full window again; e.g. with a 2-second limit, a grab with 0.5
            // seconds left refills it to 2.
            m_TimeRemainingToCollect = m_TimeLimitForEach;

            if (m_CheckingTimeLimit == false) {
                StartCoroutine(CheckTimeLimit());
            }
        }

        // The percentage is sent even after an exclusive reset, so a reset shows as 0.
        m_Progress = m_Required > 0 ? m_Count * 100.0f / m_Required : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }


    IEnumerator CheckTimeLimit() {
        m_CheckingTimeLimit = true;
        // The real gap between resumes is measured with Time.time rather than assumed to be 0.033
        // seconds.
        float lastTime = Time.time;

        // counting down! we need another nut soon!
        while (IsActive() && m_Count < m_Required) {
            float curTime = Time.time;
            float deltaTime = curTime - lastTime;
            lastTime = curTime;

            // lastTime still advances while paused, so paused time is never subtracted after
            // resuming.
            if (m_Paused == false) {
                m_TimeRemainingToCollect -= deltaTime;
                if (m_TimeRemainingToCollect < float.Epsilon) {
                    // The zeroed count is not broadcast here; the reported progress keeps its old
                    // value until the next grab sends a new one.
                    m_Count = 0;
                    // failed! we starting over..
                    break;
                }
            }

            yield return new WaitForSeconds(0.033f);
        }

        m_CheckingTimeLimit = false;
    }

    private void OnPauseWorld(ref bool pause) {
        m_Paused = pause;
    }
}
