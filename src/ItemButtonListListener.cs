using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof( UIScrollList ) )]
public class ItemButtonListListener : MonoBehaviour {

	public GameObject[] _buttonPrefabs = null;
	public SpriteText _tapToUseText = null;
	public string _buttonCountTextName = "Count";
	public float _distanceBeforeHeadStartVanishes = 150.0f;
	public int _headStartOptionID = 110;
	public int _usesBeforeTapTextHidden = 3;
	public bool _tapTextHiddenPermanently = true;

	private List<int> _excludedOptionIDs = new List<int>();

	private UIScrollList _scrollList;
	private Dictionary<IUIListObject, Item> _items = new Dictionary<IUIListObject, Item>();

	/// <summary>
	/// Static, so it is shared by every instance and survives scene loads; when
	/// _tapTextHiddenPermanently is set it is also stored in PlayerPrefs.
	/// </summary>
	private static int _tapToUseCount = 0;	// This value is static but actually saved so that the tap to use won't keep resppearing.
	private int _initialTapCount;


	private void Awake() {
		_scrollList = GetComponent<UIScrollList>();

		// Load the value once
		if( _tapTextHiddenPermanently && PlayerPrefs.HasKey( "TapToUseCount" ) ) {
			_tapToUseCount = PlayerPrefs.GetInt( "TapToUseCount" );
		}
		// Snapshot so the hint hides as soon as any use happens after Awake.
		_initialTapCount = _tapToUseCount;
	}

	// This is still here, but no longer does anything interesting.
	private void Start() {
	}

	void OnEnable() {
		Messenger<int, bool>.AddListener( gameObject, "UseOption", OnUseOption );
		Messenger.AddListener( gameObject, "GoodiesReady", OnGoodiesReady );
	}

	void OnDisable() {
		Messenger<int, bool>.RemoveListener( gameObject, "UseOption", OnUseOption );
		Messenger.RemoveListener( gameObject, "GoodiesReady", OnGoodiesReady );
	}
	

	void OnUseOption( ref int OptionID, ref bool OneTimeUse ) {
		// Stops at _usesBeforeTapTextHidden, so the saved count never exceeds it (3 by default).
		if( _tapToUseCount < _usesBeforeTapTextHidden ) {
			++_tapToUseCount;
			if( _tapTextHiddenPermanently ) {
				PlayerPrefs.SetInt( "TapToUseCount", _tapToUseCount );
			}
		}

		// Update the list after the information is updated
		Invoke( "CreateList", 0.001f );
	}


	void OnGoodiesReady()
	{
		CreateList();

		// And set the coroutine to monitor when the headstart disappears
		if( _distanceBeforeHeadStartVanishes > float.Epsilon ) {
			StartCoroutine( CheckDistance() );
		}
	}	

	void CreateList() {
		// The whole list is rebuilt each time, with _items cleared alongside it.
		_scrollList.ClearList( true );
		_items.Clear();

		// Iterate the items in the prefab list, create an entry for each available option
		for( int index = 0; index < _buttonPrefabs.Length; ++index ) {
			ItemButtonBase script = _buttonPrefabs[index].GetComponent<ItemButtonBase>();
			if( null == script ) {
				Debug.LogError( "Can't create item button that isn't an ItemButtonBase (" + _buttonPrefabs[index].name + ")" );
				continue;
			}

			// Can't show options that are not available
			int id = script._optionID;
			// Excluded IDs stay excluded for the component's lifetime, so a removed head start
			// stays gone on later rebuilds.
			if( _excludedOptionIDs.Contains( id ) ) continue;
			int count = 0;
			Messenger<int, int>.BroadcastToAllListeners( "GetOptionCount", ref id, ref count );
			if( 0 == count ) continue;

			// See if the player has purchased this option yet
			bool canUse = false;
			Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref id, ref canUse );
			if( !canUse ) continue;

			IUIListObject obj = _scrollList.CreateItem( _buttonPrefabs[index] );

			Item item = new Item();
			item.button = obj.gameObject.GetComponent<ItemButtonBase>();
			item.optionID = item.button._optionID;
			item.count = GameObjectHelpers.GetComponentInSpecificChild<SpriteText>( obj.gameObject, _buttonCountTextName );
			if( null != item.count ) {
				item.count.Text = count.ToString();
			}
			_items.Add( obj, item );
		}

		// The hint hides on an empty list, once the limit is reached, or after any use since
		// Awake. E.g. a start count of 1 with limit 3 shows it only until the next use.
		if( null != _tapToUseText ) {
			// The tutorial should only show up for very new players
			_tapToUseText.Hide( 0 == _items.Count || _tapToUseCount >= _usesBeforeTapTextHidden || _tapToUseCount != _initialTapCount );
		}
	}


	// Waits for the player to move a particular distance, and then removes the headstart on the list
	// and triggers updates
	private IEnumerator CheckDistance() {
		float distance = 0.0f;
		while( true ) {
			Messenger<float>.BroadcastToAllListeners( "GetDistanceTraveled", ref distance );
			// Polled every 0.1 s until the distance passes the threshold, then the head start is
			// removed once and the loop ends.
			if( distance > _distanceBeforeHeadStartVanishes ) {
				RemoveEntry( _headStartOptionID );
				break;
			}
			yield return new WaitForSeconds( 0.1f );
		}
	}


	private void RemoveEntry( int optionID ) {
		// The guard prevents duplicate IDs and a needless rebuild.
		if( !_excludedOptionIDs.Contains( optionID ) ) {
			_excludedOptionIDs.Add( optionID );
			CreateList();
		}
	}


	public class Item {
		public ItemButtonBase button;
		public int optionID;
		public SpriteText count;
	}
}
