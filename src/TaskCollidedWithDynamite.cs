/*
 * Counts dynamite hits for an active task and reports progress as a percentage of the target.
 */
using UnityEngine;

public class TaskCollidedWithDynamite : Task
{
    private int m_DynamiteHitSoFar;
   
    public int m_DynamiteToHit = 5;
    
    protected override void Start()
    {
        base.Start();
        // Turns the saved percentage back into a count: 60 percent of 5 gives 3 hits.
        m_DynamiteHitSoFar = Mathf.RoundToInt(m_Progress * m_DynamiteToHit * 0.01f);
    }

    private void OnEnable()
    {
        Messenger.AddListener(gameObject, "HitDynamite", OnHitDynamite);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "HitDynamite", OnHitDynamite);
    }

    private void OnHitDynamite()
    {
        if (m_DynamiteHitSoFar >= m_DynamiteToHit || false == IsActive())
        {
            return;
        }
        ++m_DynamiteHitSoFar;
        // A target of zero or less reports full progress; with a target of 5, the third hit
        // reports 60.
        m_Progress = m_DynamiteToHit > 0 ? m_DynamiteHitSoFar * 100.0f / m_DynamiteToHit : 100f;

        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
