/*
 * Counts BrushedOwl events while the task is active, up to m_Required, and reports each new count
 * as a percentage through TaskUpdate.
 */
using UnityEngine;

public class TaskOwlsBrushed : Task {
    public int m_Required = 0;
    private int m_Count = 0;

    protected override void Start() {
        base.Start();
        // Restores the count from the saved percentage; e.g. 50 percent of 4 gives 2.
        m_Count = Mathf.RoundToInt(m_Progress * m_Required * 0.01f);
    }

    private void OnEnable() {
        Messenger.AddListener(gameObject, "BrushedOwl", OnBrushedOwl);
    }

    private void OnDisable() {
        Messenger.RemoveListener(gameObject, "BrushedOwl", OnBrushedOwl);
    }

    private void OnBrushedOwl() {
        if (IsActive() == false) {
            return;
        }

        // A full count ignores later brushes, so 100 is sent only once.
        if (m_Count >= m_Required) {
            return;
        }

        GoalCountUpdate();
        m_Count++;

        // Example: 1 of 4 gives 25 percent.
        m_Progress = m_Required > 0 ? m_Count * 100.0f / m_Required : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
