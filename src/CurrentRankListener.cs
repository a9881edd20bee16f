/*
 * Shows the name of the player's next rank in a SpriteText, refreshed at start and on each
 * GameOver message. It asks for the total goal score by broadcast, then feeds that score to the
 * GetNextRank query.
 */
using UnityEngine;

public class CurrentRankListener : MonoBehaviour
{
	private SpriteText _text;
	
	void Awake()
	{
		_text = GetComponent<SpriteText>();
	}
	
	void Start()
	{
		UpdateRank();
	}
	
	void OnEnable()					{ Messenger<float,int>.AddListener( gameObject, "GameOver", new Callback<float,int>( OnGameOver ) ); }
	void OnDisable()				{ Messenger<float,int>.RemoveListener( gameObject, "GameOver", new Callback<float,int>( OnGameOver ) ); }
	
	void OnGameOver( ref float Distance, ref int Nuts )
	{
		UpdateRank();
	}
	
	void UpdateRank()
	{
		if ( null != _text )
		{
			int score = 0;
			Messenger<int>.BroadcastToAllListeners( "GetTotalGoalScore", ref score );
			
			PlayerRankListener.SRank nextRank = new PlayerRankListener.SRank();
			int progressIntoNext = 0;
			// Only the rank's name is used; the progress into it is discarded.
			Messenger<int,PlayerRankListener.SRank,int>.BroadcastToAllListeners( "GetNextRank", ref score, ref nextRank, ref progressIntoNext );
			
			if ( _text.Text != nextRank.name )
			{
				_text.Text = nextRank.name;
			}
		}
	}
}
