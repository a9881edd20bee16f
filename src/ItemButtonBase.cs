using UnityEngine;

// Optional base class for items that use specific id
public class ItemButtonBase : MonoBehaviour
{
	public int _optionID;


	// Single use will stay in the ui until a new game is loaded
	public void UseOption( bool disable )
	{
		// disable goes to every UseOption listener; head start and magnet pass true, the helmet
		// false. The metric is logged whatever the listeners do.
		Messenger<int, bool>.BroadcastToAllListeners( "UseOption", ref _optionID, ref disable );

		// Track an item's use
		var parameterDictionary = new System.Collections.Generic.Dictionary<string, string>();
		parameterDictionary.Add( "OptionID", _optionID.ToString() );
		MetricsInterface.logEventWithParameters( "UseItem", parameterDictionary );
	}
}
