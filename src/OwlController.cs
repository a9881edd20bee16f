/*
 * Runs an owl's attack as a timed three-state sequence. Awake lifts the owl to _owlInitialY and
 * remembers its placed height. In APPEAR, and in READY when allowed, FixedUpdate eases the owl
 * down over _owlTimeForDescent and then slides its x toward the player. A single countdown drives
 * the states: after _owlTimeToCharge, OwlCharge switches to READY, and after
 * _owlTimeFromChargeToDash more, OwlDash switches to DASH and broadcasts "OwlDash", after which
 * this script moves the owl no further. "PauseWorld" freezes all of it.
 */
using UnityEngine;

public class OwlController : MonoBehaviour 
{
	// ----------------------------------------
	// Constants
	// ----------------------------------------
	#region CONSTANTS
	private enum OwlState
	{
		APPEAR,
		READY,
		DASH
	}
	#endregion

	// ----------------------------------------
	// Members
	// ----------------------------------------
	#region MEMBERS	
	public float	_owlDashSpeed						= 3.0f;
	public float	_owlTimeToCharge					= 2.5f;
	/// <summary>
	/// Seconds the owl stays in READY before dashing.
	/// </summary>
	public float	_owlTimeFromChargeToDash			= 0.7f;
	public float	_owlInitialY						= 40.0f;
	public float	_owlTimeForDescent					= 1.0f;
	public float	_owlLateralVelocity					= 6.0f;
	public bool		_owlCanTrackWhilePreparingToCharge	= true;
	#endregion
	
	// ----------------------------------------
	// Privates
	// ----------------------------------------
	#region PRIVATES
	private Animation	_animation;
	private Transform	_transform;
	#endregion
	
	public BasicEffect _owlEffectOnSpawn;
	public BasicEffect _owlEffectOnHeadShake;
	public BasicEffect _owlEffectOnCharge;
		
	// ----------------------------------------
	// Privates
	// ----------------------------------------
	#region PRIVATES
	private float		_owlTimeSinceInitialSpawn;
	/// <summary>
	/// Countdown for the current state, reloaded by Start and OwlCharge.
	/// </summary>
	private float	_owlSpawnTime;
	/// <summary>
	/// The placed height the owl descends back to after Awake lifts it.
	/// </summary>
	private float	_owlSpawnY;

	private bool	_paused;

	private OwlState		_owlState;
	#endregion

	// ----------------------------------------
	// MonoBehaviour code
	// ----------------------------------------
	#region MONOBEHAVIOUR_CODE
	private void Awake() 
	{
		_animation		= GetComponentInChildren<Animation>();
		_transform		= transform;

		Vector3 pos		= _transform.position;
		// Read before the lift, or the descent target would be _owlInitialY itself.
		_owlSpawnY			= pos.y;
		pos.y			= _owlInitialY;
		_transform.position	= pos;
	}
	#endregion

	// ----------------------------------------
	// Start
	// ----------------------------------------
	#region START
	private void Start() 
	{
		if (null != _owlEffectOnSpawn)
		{
			BasicEffect.PlayEffect(this.gameObject, _owlEffectOnSpawn);
		}
		
		_owlTimeSinceInitialSpawn	= 0;
		_owlState					= OwlState.APPEAR;
		// The first countdown is the time until charging.
		_owlSpawnTime			= _owlTimeToCharge;
	}
	#endregion

	// ----------------------------------------
	// Enabled
	// ----------------------------------------
	#region ENABLED
	private void OnEnable() 
	{
		Messenger<bool>.AddListener(this.gameObject, "PauseWorld", OnPauseWorld);
	}
	#endregion

	// ----------------------------------------
	// Disabled
	// ----------------------------------------
	#region DISABLED
	private void OnDisable() 
	{
		Messenger<bool>.RemoveListener(this.gameObject, "PauseWorld", OnPauseWorld);
	}
	#endregion

	// ----------------------------------------
	// OnPauseWorld
	// ----------------------------------------
	#region ON_PAUSE_WORLD
	private void OnPauseWorld(ref bool pause) 
	{
		_paused = pause;
	}
	#endregion

	// ----------------------------------------
	// MonoBehaviour code
	// ----------------------------------------
	#region MONOBEHAVIOUR_CODE	
	private void FixedUpdate() 
	{
		if (_paused)
		{
			return;
		}
		
		// Unpaused time since spawn, which drives the descent.
		_owlTimeSinceInitialSpawn += Time.fixedDeltaTime;
		
		if (_owlState != OwlState.DASH)
		{
			_owlSpawnTime -= Time.fixedDeltaTime;
		
			// Zero or negative counts as expired. With 2.5 seconds and 0.02-second steps, it fires
			// after about 125 steps.
			if (_owlSpawnTime < float.Epsilon)
			{			
				switch (_owlState)
				{
				case OwlState.APPEAR:
				{
					OwlCharge();
					break;
				}
				case OwlState.READY:
				{
					OwlDash();
					break;
				}
				}
			}
		}
				
		// check to see if we can track the player - if so, then track!
		if ((_owlState == OwlState.APPEAR) ||
			(_owlCanTrackWhilePreparingToCharge && (_owlState == OwlState.READY)))
		{
			Vector3 pos = _transform.position;
			
			// Example: with a 1-second descent from 40 to a spawn height of 0, after 0.5 seconds
			// lerpPercent is 0.5 and SmoothStep puts y at 20. Tracking starts once y equals the
			// spawn height.
			if (!Utilities.AreFloatsEqual(pos.y, _owlSpawnY))
			{
				// still settling, so just lerp Y positions			
				float lerpPercent	= Mathf.Min(_owlTimeSinceInitialSpawn, _owlTimeForDescent) / _owlTimeForDescent;
				pos.y				= Mathf.SmoothStep(_owlInitialY, _owlSpawnY, lerpPercent);
			}
			else
			{
				// final spawned location, so just track!
				Vector3 playerPosition = Vector3.zero;
				Messenger<Vector3>.BroadcastToAllListeners("GetPlayerPosition", ref playerPosition);
				
				// SmoothStep with t = fixedDeltaTime * _owlLateralVelocity, for example 0.02*6 =
				// 0.12. This eases to about 0.04, so the owl closes roughly 4% of the x gap per
				// step.
				pos.x				= Mathf.SmoothStep(pos.x, playerPosition.x, Time.fixedDeltaTime * _owlLateralVelocity);
				// Pinned to the spawn height while tracking.
				pos.y				= _owlSpawnY;
			}
			
			_transform.position = pos;
		}
	}
	#endregion
	
	// ----------------------------------------
	// Code Support
	// ----------------------------------------
	#region CODE_SUPPORT
	private void OwlCharge() 
	{
		_owlState		= OwlState.READY;
		
		if (null != _animation)
		{
			AnimationState animState = _animation["Charge"];
			if (null != animState)
			{
				// Plays "Charge" only if the owl's animation has such a state.
				_animation.Play(animState.name);
			}
		}	
		
		// Now let the owl shake his head
		if (null != _owlEffectOnHeadShake)
		{	
			BasicEffect.PlayEffect(this.gameObject, _owlEffectOnHeadShake);
		}
		
		// Reloads the countdown so READY lasts _owlTimeFromChargeToDash.
		_owlSpawnTime	= _owlTimeFromChargeToDash;
	}
	
	private void OwlDash() 
	{
		_owlState = OwlState.DASH;
		
		if (null != _owlEffectOnCharge)
		{	
			BasicEffect.PlayEffect(this.gameObject, _owlEffectOnCharge);
		}
		
		GameObject thisObject = this.gameObject;
		// Passes the owl and its dash speed by ref; the dash movement is left to the listeners.
		Messenger<GameObject,float >.BroadcastToAllListeners("OwlDash", ref thisObject, ref _owlDashSpeed);
	}
	#endregion
}
