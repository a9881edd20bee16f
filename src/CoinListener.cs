using UnityEngine;

public class CoinListener : MonoBehaviour
{
	private SpriteText m_Coins;
	
	void Awake()
	{
		m_Coins = GetComponent<SpriteText>();
	}
	
	void Start()
	{
		UpdateCoins();
	}
	
	void UpdateCoins()
	{
		int Coins = 0;
		// The value is whatever the listeners write into the zero-initialised count; with no
		// listener it shows 0.
		Messenger<int>.BroadcastToAllListeners( "GetNuts", ref Coins );
		m_Coins.Text = Coins.ToString();
	}
	
	void OnEnable()					{ Messenger<int>.AddListener( gameObject, "AddNuts", new Callback<int>( OnAddCoins ) ); }
	void OnDisable()				{ Messenger<int>.RemoveListener( gameObject, "AddNuts", new Callback<int>( OnAddCoins ) ); }
	
	void OnAddCoins( ref int Coins )
	{
		// do this later, otherwise we get the number of coins before they have actually been added
		Invoke( "UpdateCoins", 0.001f );
	}
}
