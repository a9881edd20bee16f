/*
 * Completes in one step: a BoughtUpgrade event while the task is active sets progress to 100 and
 * broadcasts it as TaskUpdate.
 */
using UnityEngine;

public class TaskPurchasedUpgrade : Task {
    private void OnEnable() {
        Messenger.AddListener(gameObject, "BoughtUpgrade", OnBoughtUpgrade);
    }

    private void OnDisable() {
        Messenger.RemoveListener(gameObject, "BoughtUpgrade", OnBoughtUpgrade);
    }

    private void OnBoughtUpgrade() {
        if (IsActive() == false) {
            return;
        }


        // Every purchase made while the task is still active sends 100 again.
        m_Progress = 100.0f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
