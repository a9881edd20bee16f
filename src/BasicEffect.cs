using UnityEngine;

/// <summary>
/// Sits on an effect prefab. Playing an effect makes an instance at the target. A one-shot effect (one
/// with a lifetime) stays where it was played, so it outlives a target that is removed at once; one
/// without a lifetime is attached to the target and follows it until it is stopped.
/// </summary>
public class BasicEffect : MonoBehaviour
{
	/// <summary>
	/// Seconds before a played instance removes itself; zero or less keeps it until StopEffect.
	/// </summary>
	public float m_Lifetime = 0.0f;

	void Start()
	{
		if ( m_Lifetime > 0.0f )
		{
			Invoke( "OnLifetimeOver", m_Lifetime );
		}
	}

	void OnLifetimeOver()
	{
		Destroy( gameObject );
	}

	/// <summary>
	/// The played instance, or null when there is no effect to play.
	/// </summary>
	public static BasicEffect PlayEffect( GameObject Target, BasicEffect Effect )
	{
		if ( null == Effect || null == Target )
		{
			return null;
		}
		Transform TargetTransform = Target.transform;
		BasicEffect Instance = GameObject.Instantiate( Effect, TargetTransform.position, TargetTransform.rotation ) as BasicEffect;
		if ( Effect.m_Lifetime <= 0.0f )
		{
			Instance.transform.parent = TargetTransform;
		}
		return Instance;
	}

	/// <summary>
	/// Removes a played instance and clears the caller's reference; a null reference is allowed.
	/// </summary>
	public static void StopEffect( ref BasicEffect EffectInstance )
	{
		if ( null != EffectInstance )
		{
			Destroy( EffectInstance.gameObject );
		}
		EffectInstance = null;
	}
}
