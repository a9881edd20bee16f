using UnityEngine;


/// <summary>
/// Prefab pointer.
/// It would be nice if gameobjects could refer to their own prefab path
/// If you copy this GO in editor this will not be invalidated which is crazy good
/// Similarly if you want to test specifically for a given prefab, just attach this component to an object in the game
/// and you can ask a gameobject what it's prefab is and compare it (pointer match) to any arbitrary game object's
/// prefabpointer value set in the code
/// </summary>
public class PrefabPointer : MonoBehaviour
{
	public GameObject m_Prefab;
	
	public void SetPrefab( GameObject Prefab )
	{
		m_Prefab = Prefab;
	}
	
	public int GetPrefabInstanceID()
	{
		// Throws if m_Prefab was never set.
		return m_Prefab.GetInstanceID();
	}
	
	public string GetPrefabName()
	{
	    return m_Prefab.name;	
	}
	
	/// <summary>
	/// Match is by the prefab's instance ID, not by name, so prefabs that share a name stay
	/// distinct.
	/// </summary>
	public bool Is( PrefabPointer TestPrefabPointer )
	{
		return ( GetPrefabInstanceID() == TestPrefabPointer.GetPrefabInstanceID() );
	}
}
