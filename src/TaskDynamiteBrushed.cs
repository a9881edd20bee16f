/*
 * Counts BrushedDynamite events while the task is active, up to m_Required, and reports each new
 * count as a percentage through TaskUpdate.
 */
using UnityEngine;

public class TaskDynamiteBrushed : Task {
    public int m_Required = 0;
    private int m_Count = 0;

    protected override void Start() {
        base.Start();
        // Rebuilds the count from the saved percentage, rounded to a whole number; e.g. 60 percent
        // of 5 gives 3.
        m_Count = Mathf.RoundToInt(m_Progress * m_Required * 0.01f);
    }

    private void OnEnable() {
        Messenger.AddListener(gameObject, "BrushedDynamite", OnBrushedDynamite);
    }

    private void OnDisable() {
        Messenger.RemoveListener(gameObject, "BrushedDynamite", OnBrushedDynamite);
    }

    private void OnBrushedDynamite() {
        if (IsActive() == false) {
            return;
        }

        if (m_Count >= m_Required) {
            return;
        }

        GoalCountUpdate();
        m_Count++;

        // Example: 3 of 4 gives 75 percent. Reaching m_Required gives exactly 100, which
        // TaskListener treats as complete.
        m_Progress = m_Required > 0 ? m_Count * 100.0f / m_Required : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
