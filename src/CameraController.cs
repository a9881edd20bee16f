/*
 * Positions the camera relative to a player object and plays a decaying field-of-view wobble on
 * request. Awake caches components, records the starting offset and default field of view, and
 * picks a follow mode by platform. Full follow parents the camera to the player; position follow
 * copies the player position plus the offset each Update. The PlayFOVEffect message stores the
 * wobble settings, and Update advances the wobble until its time runs out. Nothing in Update runs
 * until a PauseWorld message with false arrives, because the camera starts paused.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public enum FollowPlayerType
	{
		NO_FOLLOW,
		FOLLOW_PLAYER_FULL,
		FOLLOW_PLAYER_POS
	}
	
	// State/Tracking Data
	FollowPlayerType _followPlayer; // Whether to follow the player or be located independently

	float _fovDefault = 60.0f;
	float _fovEffectDuration;
	float _fovEffectRemaining;
	float _fovEffectFrequency = 2.0f;
	float _fovEffectAmplitude = 10.0f;
	float _fovEffectFreqDampen = 2.0f;
	float _fovEffectMinFreq = 1.55f; // Minimum frequency (radians/sec)

	// Configuration Data
	public GameObject _playerObject;
	public FollowPlayerType _followPlayerPhone = FollowPlayerType.FOLLOW_PLAYER_FULL;
	public FollowPlayerType _followPlayerOther = FollowPlayerType.FOLLOW_PLAYER_POS;
	Vector3 _positionOffset = Vector3.zero;
	bool _paused = true;
	
	// Component cache
	Transform  _playerTransform;
	Transform  _transform;
	Camera	   _camera;
	
	// Private methods
 	void Awake()
	{
		_transform = GetComponent<Transform>();
		if(null != _playerObject)
		{
			_playerTransform = _playerObject.GetComponent<Transform>();
			_positionOffset = _transform.position - _playerTransform.position;
			if( (Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))
			{
				_followPlayer = _followPlayerPhone;
			}
			else
			{
				_followPlayer = _followPlayerOther;
			}
			if(_followPlayer == FollowPlayerType.FOLLOW_PLAYER_FULL)
			{
				_transform.parent = _playerTransform;
			}
		}
		
		_camera = GetComponent<Camera>();
		if(null != _camera)
		{
			_fovDefault = _camera.fov;
		}
	}
	
	void OnEnable()
	{
		Messenger<float, float, float, float>.AddListener(gameObject, "PlayFOVEffect", OnPlayFOVEffect);
		Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
	}
	
	void OnDisable()
	{
		Messenger<float, float, float, float>.RemoveListener(gameObject, "PlayFOVEffect", OnPlayFOVEffect);
		Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
	}
	
	void OnPlayFOVEffect(ref float duration, ref float amplitude, ref float frequency, ref float freqDampen)
	{
		_fovEffectRemaining = _fovEffectDuration = duration;
		_fovEffectAmplitude = amplitude;
		// Converts cycles per second to radians per second, so a frequency of 2 becomes about
		// 12.57.
		_fovEffectFrequency = frequency * Mathf.PI * 2.0f;
		_fovEffectFreqDampen = freqDampen;
	}
	
	void OnPauseWorld(ref bool pause)
	{
		_paused = pause;
	}
	
	void Update()
	{
		if(_paused)
		{
			return;
		}

		if(null != _playerTransform)
		{
			if(_followPlayer == FollowPlayerType.FOLLOW_PLAYER_POS)
			{
				_transform.position = _playerTransform.position + _positionOffset;
			}
		}
		if(null != _camera)
		{
			if(_fovEffectRemaining > float.Epsilon)
			{
				_fovEffectRemaining -= Time.deltaTime;
				if(_fovEffectRemaining <= float.Epsilon)
				{
					_fovEffectRemaining = _fovEffectDuration = 0.0f;
					_camera.fov = _fovDefault;
				}
				else
				{
					// Elapsed time times frequency gives the sine phase: default 60, amplitude 10
					// and 12.57 rad/s at 0.125 s elapsed give sin(1.57) = 1, so 70, before damping
					// lowers the frequency.
					_camera.fov = _fovDefault + Mathf.Sin((_fovEffectDuration - _fovEffectRemaining) * _fovEffectFrequency) * _fovEffectAmplitude;
					if(_fovEffectFreqDampen > float.Epsilon)
					{
						// Each frame eases the frequency toward the 1.55 rad/s floor by a factor
						// built from deltaTime times the damping, so the wobble slows over the
						// effect.
						_fovEffectFrequency = Mathf.SmoothStep(_fovEffectFrequency, _fovEffectMinFreq, Time.deltaTime * _fovEffectFreqDampen);
					}
				}
			}
		}
	}
}
