using UnityEngine;

public class TreeCollider : MonoBehaviour
{
	public BasicEffect m_EffectBreakThrough;
	
	void OnTriggerEnter( Collider other )
	{
		// attempt to break through the tree
		bool bBreakThrough = false;
		// Invincibility is asked first; the helmet is only checked when that fails.
		Messenger<bool>.Broadcast( other.gameObject, "IsInvincible", ref bBreakThrough, false );
		
		if ( !bBreakThrough )
			Messenger<bool>.Broadcast( other.gameObject, "CheckHelmet", ref bBreakThrough, false );
		
		if ( bBreakThrough )
		{
			// play effect
			if ( null != m_EffectBreakThrough )
			{
				BasicEffect.PlayEffect( gameObject, m_EffectBreakThrough );
			}
			// just destroy the tree
			Destroy( transform.root.gameObject ); // the tree gets added as a child of a game object, so get that thing and destroy it instead of the tree alone
		}
		else // not invincible, hit tree = bad
		{
			// Only reached when neither invincibility nor the helmet lets the player through.
			Messenger.BroadcastToAllListeners( "HitTree" );
		}
	}
}
