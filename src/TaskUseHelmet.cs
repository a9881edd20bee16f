/*
 * Counts helmet activations while the task is active, up to m_Required (one by default), and
 * broadcasts the percentage done through TaskUpdate.
 */
using UnityEngine;

public class TaskUseHelmet : Task
{
	public int m_Required = 1;
	
	private int m_Count;
	
	protected override void Start()
	{
		base.Start();
		
		// Converts the saved percentage back into a count, e.g. 0% of 1 gives 0.
		m_Count = Mathf.RoundToInt( m_Progress * m_Required * 0.01f );
	}
	
	
	private void OnEnable()							{ Messenger.AddListener( gameObject, "ActivateHelmet", new Callback( OnActivateHelmet ) ); }
	private void OnDisable()							{ Messenger.RemoveListener( gameObject, "ActivateHelmet", new Callback( OnActivateHelmet ) ); }
	
	private void OnActivateHelmet()
	{
		// Activations past m_Required are ignored, so progress stops at 100.
		if ( !IsActive() || m_Count >= m_Required )
			return;
		
		GoalCountUpdate();
		
		m_Count++;
		m_Progress = m_Required > 0 ? (m_Count * 100.0f / m_Required) : 100.0f;
		
		Messenger<int,float>.BroadcastToAllListeners( "TaskUpdate", ref m_Task, ref m_Progress );
	}
}
