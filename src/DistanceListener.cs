/*
 * Writes the distance travelled into a SpriteText as whole metres. Inspector flags choose the
 * routes: a polling coroutine every _UpdateRate seconds, a PauseWorld message when pausing, or a
 * GameOver message carrying the final distance. Polling and pausing ask for the distance through
 * the GetDistanceTraveled broadcast.
 */
using UnityEngine;
using System.Collections;

public class DistanceListener : MonoBehaviour
{
	public bool _UpdateEveryFrame 		= false;
	public bool _UpdateOnPause 			= false;
	public bool _UpdateOnGameOver 		= true;
	
	SpriteText _Text;
	float _UpdateRate = 0.1f; // seconds per update
	
	void Awake()
	{
		_Text = GetComponent<SpriteText>();
	}
	
	void OnEnable()
	{
		// Checked at each enable, since switching the object off stops the polling loop.
		if ( _UpdateEveryFrame )
		{
			StartCoroutine( UpdateDistanceRoutine() );
		}

        if ( _UpdateOnPause ) 	{ Messenger<bool>.AddListener( gameObject, "PauseWorld", new Callback<bool>( OnPauseWorld ) ); }
        if ( _UpdateOnGameOver ){ Messenger<float,int>.AddListener( gameObject, "GameOver", new Callback<float,int>( OnGameOver ) ); }
	}
	
	void OnDisable()
	{
		if ( _UpdateOnPause )	{ Messenger<bool>.RemoveListener( gameObject, "PauseWorld", new Callback<bool>( OnPauseWorld ) ); }
        if ( _UpdateOnGameOver ){ Messenger<float,int>.RemoveListener( gameObject, "GameOver", new Callback<float,int>( OnGameOver ) ); }
		// The polling coroutine ends here, and OnEnable starts it again.
		StopAllCoroutines();
	}
	
	void OnPauseWorld( ref bool Pause )
	{
		if ( Pause )
		{
			UpdateText( GetDistance() );
		}
	}
	
	void OnGameOver( ref float Distance, ref int Nuts )
	{
		// The cast truncates, so 1234.9 shows as 1,234m, using the culture's group separator from
		// N0.
		UpdateText( (int)Distance );
	}
	
	void UpdateText( int Distance )
	{
		string NewText = Distance.ToString("N0") + "m";
		// Skips assignment when the text is unchanged, since polling calls this every 0.1 s.
		if ( _Text.text != NewText )
		{
			_Text.Text = NewText;
		}
	}
	
	IEnumerator UpdateDistanceRoutine()
    {
        while (true)
        {
       		UpdateText( GetDistance() );
			
            yield return new WaitForSeconds(_UpdateRate);
        }
    }

	int GetDistance()
	{
		float Distance = 0;
		Messenger<float>.BroadcastToAllListeners( "GetDistanceTraveled", ref Distance );
		return (int)Distance;
	}
}
