/*
 * Starts the object's legacy Animation component playing its default clip when Start runs.
 */
using UnityEngine;


public class IxdadorPlayAnimation : MonoBehaviour 
{	
	void Start()
	{
		animation.Play();		
	}
}
