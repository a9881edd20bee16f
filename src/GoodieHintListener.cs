using UnityEngine;

// This class only exists to trigger the UI hint when the coin count reaches a certain threshold
public class GoodieHintListener : MonoBehaviour {

	public BasicEffect m_UseGoodiesHintEffect = null;							// The effect to play
	public int CoinsToShowHint = 800;											// How many coins are needed before the effect triggers
	private bool PlayedFXBefore = false;										// Only need to display this once


	// Only kicks off the check, since this class remains dormant for the majority of the game
	void CheckToShowHint() {
		int coins = 0;
		Messenger<int>.BroadcastToAllListeners( "GetNuts", ref coins );
		// Strictly greater: with the default 800 the hint needs 801 coins. The flag is not saved,
		// so it plays once per component instance.
		if( coins > CoinsToShowHint && !PlayedFXBefore && null != m_UseGoodiesHintEffect ) {
			BasicEffect.PlayEffect( gameObject, m_UseGoodiesHintEffect );
			PlayedFXBefore = true;
		}
	}
	void OnEnable() {
		Messenger<int>.AddListener( gameObject, "AddNuts", OnAddCoins );
		Invoke( "CheckToShowHint", 0.001f );
	}
	void OnDisable() {
		Messenger<int>.RemoveListener( gameObject, "AddNuts", OnAddCoins );
	}

	void OnAddCoins( ref int Coins ) {
		// Deferred so the total is read after the AddNuts handlers have applied the change.
		Invoke( "CheckToShowHint", 0.001f );
	}
}
