using UnityEngine;

public class ItemButtonHelmet : ItemButtonBase
{


	private void OnUse()
	{
		// Can't use twice before end of run
		bool active = false;
		Messenger<bool>.BroadcastToAllListeners( "IsHelmetActive", ref active );
		// Checked first, so a second tap while the helmet is active uses no item.
		if( active ) return;

		// See if the item is in the inventory
		int count = 0;
		Messenger<int, int>.BroadcastToAllListeners( "GetOptionCount", ref _optionID, ref count );
		if( 0 == count ) return;

		// And that it could actually be used
		bool canUse = false;
		Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref _optionID, ref canUse );
		if( !canUse ) return;

		// Unlike head start and magnet, this passes false.
		UseOption( false );
		Messenger.BroadcastToAllListeners( "ActivateHelmet" );
	}
}
