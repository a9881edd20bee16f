/*
 * Relays a button press as a global GoalCompleteButtonPressed message, which makes the goal
 * animation skip to its end.
 */
using UnityEngine;

public class GoalCompleteButtonListener : MonoBehaviour
{
	private void OnButton()
	{
		Messenger.BroadcastToAllListeners( "GoalCompleteButtonPressed" );		
	}
}
