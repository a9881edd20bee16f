/*
 * Plays TaskUpdateEffect on this object each time a GoalCountUpdate message arrives, giving goal
 * progress a visual cue; with no effect assigned nothing happens.
 */
using UnityEngine;

public class TaskUpdateListener : MonoBehaviour
{
	public BasicEffect	TaskUpdateEffect;
	
	private void OnEnable()				{ Messenger.AddListener( gameObject, "GoalCountUpdate", new Callback( OnGoalCountUpdate ) ); }
	private void OnDisable()			{ Messenger.RemoveListener( gameObject, "GoalCountUpdate", new Callback( OnGoalCountUpdate ) ); }
	
	private void OnGoalCountUpdate()
	{
		if ( null != TaskUpdateEffect )
		{
			BasicEffect.PlayEffect( gameObject, TaskUpdateEffect );
		}
	}
}
