/*
 * Acts as a nut pickup trigger. Entering a collider on the "Magnet" layer starts MagnetEffect,
 * unless a "DoesMagnetSupportNutType" listener clears the flag. MagnetEffect halts the object's
 * level scrolling and falling and pulls it toward the player each step. Any other trigger grabs
 * the nut: it broadcasts "GrabbedNut" with type and value, plays the pickup effect, deactivates
 * the object, stops the pull and asks for removal through "RemoveLevelObject".
 */
using UnityEngine;
using System.Collections;

public class NutCollider : MonoBehaviour 
{
	// ----------------------------------------
	// Members
	// ----------------------------------------
	#region MEMBERS

	public int		m_Type			= 1;
	/// <summary>
	/// Sent by ref in "GrabbedNut"; NutCollector adds it to the count, while m_Type is only used
	/// for the magnet check.
	/// </summary>
	public int		m_Value			= 1;
	public BasicEffect m_EffectPickUp;
	#endregion

	// ----------------------------------------
	// Privates
	// ----------------------------------------
	#region PRIVATES	
	private bool				magnetActive;

	#endregion

	// ----------------------------------------
	// MonoBehaviour code
	// ----------------------------------------
	#region MONOBEHAVIOUR_CODE
	public virtual void OnTriggerEnter(Collider other) 
	{		
		if (other.gameObject.layer == LayerMask.NameToLayer("Magnet"))
		{
			// Defaults to true, so with no listener every nut type follows the magnet.
			bool supportsMagnet = true;
			Messenger<int,bool>.BroadcastToAllListeners("DoesMagnetSupportNutType", ref m_Type, ref supportsMagnet);
			if (supportsMagnet)
			{
				StartCoroutine(MagnetEffect());
			}
		}
		else
		{
			Messenger<int,int >.BroadcastToAllListeners("GrabbedNut", ref m_Type, ref m_Value);
			
			if (null != m_EffectPickUp)
			{
				BasicEffect.PlayEffect(this.gameObject, m_EffectPickUp);
			}

			GameObject owner = this.gameObject;
			owner.SetActiveRecursively(false);
			// Clears the flag whose value keeps MagnetEffect's loop running.
			magnetActive = false;

			Messenger<GameObject>.BroadcastToAllListeners("RemoveLevelObject", ref owner);
		}
	}	
	#endregion

	#region CODE_SUPPORT
	IEnumerator MagnetEffect() 
	{
		magnetActive = true;

		float zeroSpeed			= 0;
		GameObject thisObject	= this.gameObject;
		
		// Zero scroll and fall speeds stop level movement from fighting the pull toward the
		// player.
		Messenger<GameObject,float>.BroadcastToAllListeners("SetLevelObjectScrollSpeed", ref thisObject, ref zeroSpeed);
		Messenger<GameObject,float>.BroadcastToAllListeners("SetLevelObjectFallSpeed", ref thisObject, ref zeroSpeed);

		float lastTime			= Time.time;
		float curTime			= lastTime;
		float deltaTime			= 0.0f;

		Transform _transform	= this.transform;

		Vector3 playerPos = Vector3.zero;

		while (magnetActive)
		{
			curTime				= Time.time;
			// Uses the real time since the previous step rather than the requested wait, so speed
			// holds even when frames run long.
			deltaTime			= curTime - lastTime;
			lastTime			= curTime;

			Messenger<Vector3>.BroadcastToAllListeners("GetPlayerPosition", ref playerPos);
	
			Vector3 diff				= playerPos - _transform.position;
			diff.Normalize();
			// Moves along the unit direction at 10 units per second of elapsed time; for example,
			// 0.02 seconds moves 0.2 units. At the player's exact position, the direction
			// normalises to zero and the nut stays put.
			_transform.position	= _transform.position + (diff * deltaTime * 10.0f);

			// wait 
			yield return new WaitForSeconds(0.0167f);
		}
	}
	#endregion
}
