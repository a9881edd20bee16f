/*
 * Counts nuts spent, taken from negative AddNuts amounts, toward m_NutsToSpend while the task is
 * active. The total is capped at the target and broadcast as a percentage through TaskUpdate.
 */
using UnityEngine;

public class TaskSpendNuts : Task {
    private int m_NutsSpentSoFar = 0;
    public int m_NutsToSpend = 5;


    protected override void Start() {
        base.Start();
        // E.g. a saved 60 percent of 5 restores 3 nuts spent.
        m_NutsSpentSoFar = Mathf.RoundToInt(m_Progress * m_NutsToSpend * 0.01f);
    }

    private void OnEnable() {
        Messenger<int>.AddListener(gameObject, "AddNuts", OnSpentNuts);
    }

    private void OnDisable() {
        Messenger<int>.RemoveListener(gameObject, "AddNuts", OnSpentNuts);
    }

    private void OnSpentNuts(ref int NutsSpent) {
        if (NutsSpent >= 0) {
            return; // gaining fresh nuts: don't care!
        }

        if (m_NutsSpentSoFar >= m_NutsToSpend) {
            return;
        }

        if (IsActive() == false) {
            return;
        }

        // NutsSpent is negative, so subtracting it adds the amount spent. E.g. spending 3 with 4
        // of 5 counted gives 7, capped to 5, which is 100 percent.
        m_NutsSpentSoFar -= NutsSpent;
        if (m_NutsSpentSoFar > m_NutsToSpend) {
            m_NutsSpentSoFar = m_NutsToSpend;
        }
        m_Progress = m_NutsToSpend > 0 ? m_NutsSpentSoFar * 100.0f / m_NutsToSpend : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
