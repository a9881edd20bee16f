using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses instances of one prefab: returned objects are deactivated and handed out again.
/// </summary>
public class GameObjectPool
{
	private GameObject m_Prefab;
	private List<GameObject> m_Free = new List<GameObject>();

	public GameObjectPool( GameObject Prefab )
	{
		m_Prefab = Prefab;
	}

	public void Preallocate( int Count )
	{
		for ( int i = 0; i < Count; ++i )
		{
			GameObject Obj = GameObject.Instantiate( m_Prefab ) as GameObject;
			Obj.SetActiveRecursively( false );
			m_Free.Add( Obj );
		}
	}

	/// <summary>
	/// A free instance, or a new one when none is left, placed and activated with its children.
	/// </summary>
	public GameObject Fetch( Vector3 Position, Quaternion Rotation )
	{
		GameObject Obj = null;
		// Instances destroyed elsewhere after their return are skipped
		while ( null == Obj && m_Free.Count > 0 )
		{
			Obj = m_Free[m_Free.Count - 1];
			m_Free.RemoveAt( m_Free.Count - 1 );
		}
		if ( null == Obj )
		{
			Obj = GameObject.Instantiate( m_Prefab ) as GameObject;
		}
		Obj.transform.position = Position;
		Obj.transform.rotation = Rotation;
		Obj.SetActiveRecursively( true );
		return Obj;
	}

	public void Return( GameObject Obj )
	{
		Obj.SetActiveRecursively( false );
		m_Free.Add( Obj );
	}
}
