/*
 * Counts owl hits for an active task and reports each one as a percentage of the target.
 */
using UnityEngine;

public class TaskCollidedWithOwl : Task
{
    private int m_OwlsHitSoFar;
   
    public int m_OwlsToHit = 5;
    
    protected override void Start()
    {
        base.Start();
        // Rebuilds the count from saved progress: 40 percent of 5 gives 2 hits.
        m_OwlsHitSoFar = Mathf.RoundToInt(m_Progress * m_OwlsToHit * 0.01f);
    }

    private void OnEnable()
    {
        
        Messenger.AddListener(gameObject, "HitOwl", OnHitOwl);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "HitOwl", OnHitOwl);
    }

    private void OnHitOwl()
    {
        // Hits past the target are ignored, so progress stops at 100.
        if (m_OwlsHitSoFar >= m_OwlsToHit || false == IsActive())
        {
            return;
        }
        ++m_OwlsHitSoFar;
        m_Progress = m_OwlsToHit > 0 ? m_OwlsHitSoFar * 100.0f / m_OwlsToHit : 100f;

        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
