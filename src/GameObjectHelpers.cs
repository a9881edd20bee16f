using UnityEngine;

/// <summary>
/// Component and child look-ups along the hierarchy.
/// </summary>
public static class GameObjectHelpers
{
	/// <summary>
	/// The first T on the object or, going up, on one of its parents; null when none has one.
	/// </summary>
	public static T GetComponentInParentRecursive<T>( GameObject Obj ) where T : Component
	{
		for ( Transform Current = Obj.transform; null != Current; Current = Current.parent )
		{
			T Found = Current.GetComponent<T>();
			if ( null != Found )
			{
				return Found;
			}
		}
		return null;
	}

	/// <summary>
	/// The T on the descendant with that name; null when there is no such child or it has no T.
	/// </summary>
	public static T GetComponentInSpecificChild<T>( GameObject Obj, string ChildName ) where T : Component
	{
		Transform Child = FindChildRecursive( Obj.transform, ChildName );
		if ( null == Child )
		{
			return null;
		}
		return Child.GetComponent<T>();
	}

	/// <summary>
	/// Depth first search of the descendants by name; null when none matches.
	/// </summary>
	public static Transform FindChildRecursive( Transform Parent, string Name )
	{
		foreach ( Transform Child in Parent )
		{
			if ( Child.name == Name )
			{
				return Child;
			}
			Transform Found = FindChildRecursive( Child, Name );
			if ( null != Found )
			{
				return Found;
			}
		}
		return null;
	}
}
