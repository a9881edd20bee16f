/*
 * Counts tree hits for an active task and reports progress toward the target in percent.
 */
using UnityEngine;

public class TaskCollidedWithTree : Task
{
    private int m_TreesHitSoFar;
   
    public int m_TreesToHit = 5;
    
    protected override void Start()
    {
        base.Start();
        // Saved percent maps back to hits: 50 percent of 5 gives 2.5, which RoundToInt rounds to
        // 2.
        m_TreesHitSoFar = Mathf.RoundToInt(m_Progress * m_TreesToHit * 0.01f);
    }

    private void OnEnable()
    {
        
        Messenger.AddListener(gameObject, "HitTree", OnHitTree);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "HitTree", OnHitTree);
    }

    private void OnHitTree()
    {
        if (m_TreesHitSoFar >= m_TreesToHit || false == IsActive())
        {
            return;
        }
        ++m_TreesHitSoFar;
        // Each counted hit adds 100 divided by the target, which is 20 per hit for a target of 5.
        m_Progress = m_TreesToHit > 0 ? m_TreesHitSoFar * 100.0f / m_TreesToHit : 100f;

        Messenger<int, float>.BroadcastToAllListeners("TaskUpdate", ref m_Task, ref m_Progress);
    }
}
