/*
 * Keeps a running count of nuts grabbed from "GrabbedNut" messages and broadcasts it as
 * "CurrentScore" after each grab. "GetNutsGrabbed" lets a caller read the count through its ref
 * argument. Whenever "PauseWorld" arrives with true, RecordNuts broadcasts only the nuts gained
 * since the previous pause as "AddNuts", so repeated pauses never add the same nuts twice.
 */
using UnityEngine;

public class NutCollector : MonoBehaviour 
{
	// ----------------------------------------
	// Privates
	// ----------------------------------------
	#region PRIVATES	
	private int	_numNuts;
	/// <summary>
	/// Count already passed on through "AddNuts"; the difference from _numNuts is what the next
	/// pause sends.
	/// </summary>
	private int	_numRecordedNuts;
	#endregion

	// ----------------------------------------
	// Enabled
	// ----------------------------------------
	#region ENABLED
	private void OnEnable() 
	{
		Messenger<int,int >.AddListener(this.gameObject, 	"GrabbedNut", 		OnGrabbedNut);
		Messenger<int>.AddListener(this.gameObject, 		"GetNutsGrabbed", 	OnGetNutsGrabbed);
		Messenger<bool>.AddListener(this.gameObject, 		"PauseWorld", 		OnPauseWorld);
	}
	#endregion

	// ----------------------------------------
	// Disabled
	// ----------------------------------------
	#region DISABLED
	private void OnDisable() 
	{
		Messenger<int,int >.RemoveListener(this.gameObject, "GrabbedNut", 		OnGrabbedNut);
		Messenger<int>.RemoveListener(this.gameObject, 		"GetNutsGrabbed", 	OnGetNutsGrabbed);
		Messenger<bool>.RemoveListener(this.gameObject, 	"PauseWorld", 		OnPauseWorld);
	}
	#endregion

	// ----------------------------------------
	// Events
	// ----------------------------------------
	#region EVENTS

	// ----------------------------------------
	// OnGrabbedNut
	// ----------------------------------------
	#region ON_GRABBED_NUT
	private void OnGrabbedNut(ref int type, ref int val) 
	{
		// The nut type is ignored; only the value adds to the count.
		_numNuts += val;

		Messenger<int>.BroadcastToAllListeners("CurrentScore", ref _numNuts);
	}
	#endregion

	// ----------------------------------------
	// OnGetNutsGrabbed
	// ----------------------------------------
	#region ON_GET_NUTS_GRABBED
	private void OnGetNutsGrabbed(ref int num) 
	{
		// Answers by writing into the caller's ref variable.
		num = _numNuts;
	}
	#endregion

	// ----------------------------------------
	// OnPauseWorld
	// ----------------------------------------
	#region ON_PAUSE_WORLD
	private void OnPauseWorld(ref bool pauseWorld) 
	{
		// Unpausing records nothing; only a pause flushes the new nuts.
		if (pauseWorld)
		{
			RecordNuts();
		}
	}
	#endregion
	#endregion

	// ----------------------------------------
	// CODE SUPPORT
	// ----------------------------------------
	#region CODE_SUPPORT	

	// ----------------------------------------
	// RecordNuts
	// ----------------------------------------
	#region RECORD_NUTS
	private void RecordNuts() 
	{
		// Example: 12 grabbed and 5 recorded gives diff 7, which is broadcast, and the recorded
		// count becomes 12. A second pause with no grabs gives 0 and sends nothing.
		int diff = _numNuts - _numRecordedNuts;
		if (diff > 0)
		{
			Messenger<int>.BroadcastToAllListeners("AddNuts", ref diff);
		}
		
		// Updated even when nothing is sent, so a non-positive diff is dropped rather than carried
		// over.
		_numRecordedNuts = _numNuts;
	}
	#endregion
	#endregion
}
