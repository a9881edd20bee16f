/*
 * Counts BrushedTree messages toward m_Required while the task is active, and reports progress as
 * a percentage through a TaskUpdate broadcast.
 */
using UnityEngine;

public class TaskTreesBrushed : Task
{
	public int	m_Required;
	
	private int	m_Count;
	
	protected override void Start()
	{
		base.Start();

		// Restores the count from the saved percentage: 50% of 4 rounds to 2.
		m_Count = Mathf.RoundToInt( m_Progress * m_Required * 0.01f );
	}
	
	
	private void OnEnable()							{ Messenger.AddListener( gameObject, "BrushedTree", new Callback( OnBrushedTree ) ); }
	private void OnDisable()							{ Messenger.RemoveListener( gameObject, "BrushedTree", new Callback( OnBrushedTree ) ); }
	
	private void OnBrushedTree()
	{
		// Stops once the count reaches m_Required, so extra brushes never push progress past 100.
		if ( !IsActive() || m_Count >= m_Required )
			return;
		
		GoalCountUpdate();
		
		m_Count++;
		m_Progress = m_Required > 0 ? (m_Count * 100.0f / m_Required) : 100.0f;
		
		Messenger<int,float>.BroadcastToAllListeners( "TaskUpdate", ref m_Task, ref m_Progress );
	}
	
}
