using UnityEngine;

public class ItemButtonMagnet : ItemButtonBase
{


	private void OnUse()
	{
		// See if the item is in the inventory
		int count = 0;
		Messenger<int, int>.BroadcastToAllListeners( "GetOptionCount", ref _optionID, ref count );
		if( 0 == count ) return;

		// And that it could actually be used
		bool canUse = false;
		Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref _optionID, ref canUse );
		if( !canUse ) return;

		UseOption( true );
		Messenger.BroadcastToAllListeners( "ActivateMagnet" );
	}
}
