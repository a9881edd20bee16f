/*
 * Counts magnet activations while the task is active, up to m_Required (one by default), and
 * broadcasts the percentage done through TaskUpdate.
 */
using UnityEngine;

public class TaskUseMagnet : Task
{
	public int m_Required = 1;
	
	private int m_Count;
	
	protected override void Start()
	{
		base.Start();
		
		// Converts the saved percentage back into a count, e.g. 50% of 2 gives 1.
		m_Count = Mathf.RoundToInt( m_Progress * m_Required * 0.01f );
	}
	
	
	private void OnEnable()							{ Messenger.AddListener( gameObject, "ActivateMagnet", new Callback( OnActivateMagnet ) ); }
	private void OnDisable()							{ Messenger.RemoveListener( gameObject, "ActivateMagnet", new Callback( OnActivateMagnet ) ); }
	
	private void OnActivateMagnet()
	{
		if ( !IsActive() || m_Count >= m_Required )
			return;
		
		GoalCountUpdate();
		
		m_Count++;
		// Example: with m_Required 2, the second activation gives 2 * 100 / 2 = 100.
		m_Progress = m_Required > 0 ? (m_Count * 100.0f / m_Required) : 100.0f;
		
		Messenger<int,float>.BroadcastToAllListeners( "TaskUpdate", ref m_Task, ref m_Progress );
	}
}
