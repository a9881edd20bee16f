/*
 * Counts StoreOpen events while the task is active, up to m_TimesToOpen, and broadcasts the
 * percentage as TaskUpdate. The saved percentage restores the count at Start.
 */
using UnityEngine;

public class TaskOpenandCloseStore : Task {
    private int m_TimesOpenedSoFar = 0;
    public int m_TimesToOpen = 10;


    protected override void Start() {
        base.Start();
        // E.g. 30 percent of 10 opens restores 3.
        m_TimesOpenedSoFar = Mathf.RoundToInt(m_Progress * m_TimesToOpen * 0.01f);
    }

    private void OnEnable() {
        Messenger.AddListener(gameObject, "StoreOpen", OnStoreOpen);
    }

    private void OnDisable() {
        Messenger.RemoveListener(gameObject, "StoreOpen", OnStoreOpen);
    }

    private void OnStoreOpen() {

        // Once the target is met, further opens send nothing.
        if (m_TimesOpenedSoFar >= m_TimesToOpen) {
            return;
        }

        if (IsActive() == false) {
            return;
        }

        m_TimesOpenedSoFar++;
        // Example: 7 of 10 opens gives 70 percent.
        m_Progress = m_TimesToOpen > 0 ? m_TimesOpenedSoFar * 100.0f / m_TimesToOpen : 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
