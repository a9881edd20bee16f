/*
 * Counts head start activations while the task is active, up to m_Required (one by default), and
 * reports progress as a percentage through a TaskUpdate broadcast.
 */
using UnityEngine;

public class TaskUseHeadStart : Task
{
	public int m_Required = 1;
	
	private int m_Count;
	
	protected override void Start()
	{
		base.Start();
		
		// The saved percentage maps back to a count: 100% of 1 gives 1, so a finished task stays
		// finished.
		m_Count = Mathf.RoundToInt( m_Progress * m_Required * 0.01f );
	}
	
	
	private void OnEnable()							{ Messenger.AddListener( gameObject, "ActivateHeadStart", new Callback( OnActivateHeadStart ) ); }
	private void OnDisable()							{ Messenger.RemoveListener( gameObject, "ActivateHeadStart", new Callback( OnActivateHeadStart ) ); }
	
	private void OnActivateHeadStart()
	{
		if ( !IsActive() || m_Count >= m_Required )
			return;
		
		GoalCountUpdate();
		
		m_Count++;
		// Example: the first activation with m_Required 1 gives 100.
		m_Progress = m_Required > 0 ? (m_Count * 100.0f / m_Required) : 100.0f;
		
		Messenger<int,float>.BroadcastToAllListeners( "TaskUpdate", ref m_Task, ref m_Progress );
	}
}
