/*
 * Base for task components that track progress on one task number. Start fetches the full task
 * record through GetTask and copies its progress. A matching TaskNeedsRefresh message reruns Start
 * to reload it, and subclasses check IsActive before counting.
 */
using UnityEngine;

public class Task : MonoBehaviour
{
    public int m_Task;

    protected float m_Progress;
    protected TaskListener.STask m_FullTask;

    protected virtual void Awake()
    {
        Messenger<int>.AddListener(gameObject, "TaskNeedsRefresh", OnTaskNeedsRefresh);
    }
    protected virtual void OnDestroy()
    {
        Messenger<int>.RemoveListener(gameObject, "TaskNeedsRefresh", OnTaskNeedsRefresh);
    }
    protected virtual void Start()
    {
        Messenger<int, TaskListener.STask>.BroadcastToAllListeners("GetTask", ref m_Task, ref m_FullTask);
        m_Progress = m_FullTask.progress;
    }
    protected void OnTaskNeedsRefresh(ref int task)
    {
        if(task == m_Task)
        {
            Start();
        }
    }

    public bool IsActive()
    {
        // Defaults to active, so when no listener answers, the task counts as active.
        bool active = true;
        Messenger<int, bool>.BroadcastToAllListeners("IsTaskActive", ref m_Task, ref active);

        return active;
    }
    protected void GoalCountUpdate()
    {
        if(null != m_FullTask && m_FullTask.type == TaskListener.STask.ETaskType.GOAL)
        {
            Messenger.BroadcastToAllListeners("GoalCountUpdate");
        }
    }
}
