/*
 * Counts TouchedGodRay events while the task is active, up to m_Required, and reports each new
 * count as a percentage through TaskUpdate.
 */
using UnityEngine;

public class TaskGodRaysTouched : Task {
    public int m_Required = 0;
    private int m_Count = 0;

    protected override void Start() {
        base.Start();
        // Restores the count from the saved percentage; e.g. 20 percent of 10 gives 2.
        m_Count = Mathf.RoundToInt(m_Progress * m_Required * 0.01f);
    }

    private void OnEnable() {
        Messenger.AddListener(gameObject, "TouchedGodRay", OnTouchedGodRay);
    }

    private void OnDisable() {
        Messenger.RemoveListener(gameObject, "TouchedGodRay", OnTouchedGodRay);
    }

    private void OnTouchedGodRay() {
        if (IsActive() == false) {
            return;
        }

        // Once the count is full, further touches send nothing, so 100 is broadcast only once.
        if (m_Count >= m_Required) {
            return;
        }

        GoalCountUpdate();
        m_Count++;

        // Example: 5 of 10 touches gives 50 percent.
        m_Progress = m_Required > 0 ? m_Count * 100.0f / m_Required : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
