/*
 * Counts grabbed nuts toward m_Required. With m_Type 0 any nut counts and adds its value.
 * Otherwise only nuts of the matching type add one each, and with m_Exclusively a nut of another
 * type wipes a nonzero count back to zero. Every change is broadcast as a percentage through
 * TaskUpdate.
 */
using UnityEngine;

public class TaskNutsCollected : Task {
    public int m_Required = 0;

    public int m_Type = 1;
    public bool m_Exclusively = false;
    private int m_Count = 0;

    protected override void Start() {
        base.Start();

        m_Count = Mathf.RoundToInt(m_Progress * m_Required * 0.01f);
    }

    private void OnEnable() {
        Messenger<int, int>.AddListener(gameObject, "GrabbedNut", OnGrabbedNut);
    }

    private void OnDisable() {
        Messenger<int, int>.RemoveListener(gameObject, "GrabbedNut", OnGrabbedNut);
    }

    private void OnGrabbedNut(ref int type, ref int val) {
        if (IsActive() == false) {
            return;
        }

        if (m_Count >= m_Required) {
            return;
        }


        if (m_Type == 0) {
            // Example: with 5 required, 3 counted and a nut worth 4, the count becomes 7 and is
            // capped to 5.
            m_Count += val;
            if (m_Count > m_Required) {
                m_Count = m_Required;
            }
        } else if (type != m_Type) {
            // The reset is broadcast, so progress drops to 0. A wrong-type nut with nothing
            // counted changes nothing and sends nothing.
            if (m_Exclusively && m_Count != 0) {
                m_Count = 0;
            } else {
                return;
            }
        } else {
            GoalCountUpdate();
            m_Count++;
        }

        // Example: 2 of 8 gives 25 percent.
        m_Progress = m_Required > 0 ? m_Count * 100.0f / m_Required : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
