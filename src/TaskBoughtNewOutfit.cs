/*
 * Marks its task fully done, at progress 100, on any outfit purchase while the task is active.
 */
using UnityEngine;

public class TaskBoughtNewOutfit : Task
{
    private void OnEnable()
    {
        Messenger.AddListener(gameObject, "BoughtOutfit", OnBoughtOutfit);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "BoughtOutfit", OnBoughtOutfit);
    }

    private void OnBoughtOutfit()
    {
        if(false == IsActive())
        {
            return;
        }
        // A single purchase completes the task.
        m_Progress = 100f;
        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
