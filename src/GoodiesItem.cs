/*
 * Drives one shop entry for a player option. It fetches the option's data over the messenger and
 * keeps the cost, equipped, count, frame, title and description displays in step with ownership
 * and the current skin. A purchase starts in OnBuy, which either switches an owned outfit or opens
 * a confirmation box. OnBuyConfirmed, named as that box's callback, then either charges nuts or
 * starts a store purchase. Every store outcome (success, failure or cancel) ends by clearing the
 * callbacks and the loading display.
 */
using System;
using UnityEngine;

public class GoodiesItem : MonoBehaviour
{
	/// <summary>
	/// Option this entry shows; while it is -1, OnUpdateItems does nothing.
	/// </summary>
	public int m_OptionID = -1;
	public SpriteText m_CostText = null;
	public SpriteText m_Description = null;
	public SpriteText m_Title = null;
	public SpriteText m_Equipped = null;
	public SpriteText m_CountText = null;
	public GameObject m_CostIcon = null;
	public GameObject m_StateFrame = null;
	public BasicEffect m_FXBuySuccess = null;
	public BasicEffect m_FXBuyFail = null;

	/// <summary>
	/// Treated as owned, and as equipped when the current skin is 0; choosing it sets the skin to
	/// 0.
	/// </summary>
	private int m_DefaultOutfitOption = 204; // The carrot and minion default outfit


	/// <summary>
	/// Store product ID made by appending the option ID to a fixed prefix; purchase callbacks and
	/// product data are matched against it.
	/// </summary>
	public string m_IapId
	{
		get { return "goingnuts.option" + m_OptionID.ToString(); }
	}


	void OnEnable()
	{
		Messenger.AddListener( gameObject, "UpdateItems", OnUpdateItems );
		Messenger<int>.AddListener( gameObject, "UpdateItem", OnUpdateItem );
		Messenger<int, int>.AddListener( gameObject, "AddOption", OnAddOption );
		Messenger<int>.AddListener( gameObject, "DisableOption", OnDisableOption );

		Invoke( "OnUpdateItems", 0.001f );		// Really want 0, but that doesn't wait long enough
	}


	void OnDisable()
	{
		Messenger.RemoveListener( gameObject, "UpdateItems", OnUpdateItems );
		Messenger<int>.RemoveListener( gameObject, "UpdateItem", OnUpdateItem );
		Messenger<int, int>.RemoveListener( gameObject, "AddOption", OnAddOption );
		Messenger<int>.RemoveListener( gameObject, "DisableOption", OnDisableOption );
	}


	void OnAddOption( ref int Option, ref int Count )
	{
	}


	void OnDisableOption( ref int OptionID )
	{
	}


	void OnUpdateItems()
	{
		// Refreshes only while enabled and assigned to an option.
		if( !enabled || -1 == m_OptionID ) return;

		PlayerOptionParser.Option po = null;
		// GetOption fills po through the ref; if no listener sets it, po stays null and nothing is
		// updated.
		Messenger<int, PlayerOptionParser.Option>.BroadcastToAllListeners( "GetOption", ref m_OptionID, ref po );
		if( null != po ) {
			UpdateItem( po );
		}
	}


	void OnUpdateItem( ref int OptionID )
	{
		// Every item receives this broadcast, and only the item whose option ID matches refreshes.
		if( m_OptionID != OptionID ) return;
		OnUpdateItems();
	}


	void DisableItem()
	{}


	void UpdateItem( PlayerOptionParser.Option Option )
	{
		if( null == Option ) return;  

		// The cost text comes from Cost when it is positive, otherwise from CostBang, and
		// otherwise stays empty.
		if( null != m_CostText || null != m_CostIcon ) {
			bool costsNuts = false;		// This is for displaying  the icon
			string text = string.Empty;
			if( 0 < Option.Cost ) {
				costsNuts = true;
				// Cost is in hundredths and shown as currency: Cost 99 gives 0.99, formatted by
				// the current culture, for example $0.99 under en-US.
				text = ( Option.Cost * 0.01f ).ToString( "C2" );
			} else if( 0 < Option.CostBang ) {
				text = Option.CostBang.ToString();
			}

			// Owned non-repeatable items and the default outfit show no price, and costsNuts is
			// set so the cost icon hides too.
			if( !Option.IsRepeatable ) {
				bool purchased = false;
				Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref m_OptionID, ref purchased );
				if( purchased || Option.OptionID == m_DefaultOutfitOption ) {
					text = string.Empty;
					costsNuts = true;
				}
			}

			if( null != m_CostText && m_CostText.Text != text ) {
				m_CostText.Text = text;
			}
			// Toggles only on a mismatch, leaving the icon active exactly when costsNuts is false:
			// a CostBang price or a blank unowned price shows it, while a Cost price or an owned
			// item hides it.
			if( null != m_CostIcon && m_CostIcon.active == costsNuts ) {
				m_CostIcon.SetActiveRecursively( !costsNuts );
			}
		}

		if( null != m_Equipped ) {
			bool equipped = false;
			// Outfits count as equipped by the current skin, other non-repeatable options by
			// ownership; repeatable non-outfits never show as equipped.
			if( Option.Type == "outfit" ) {
				int curSkin = 0;
				Messenger<int>.BroadcastToAllListeners( "GetSkin", ref curSkin );
				// Skin 0 stands for the default outfit, which matches OnBuy setting 0 when the
				// default is chosen.
				if( curSkin == Option.OptionID || ( 0 == curSkin && Option.OptionID == m_DefaultOutfitOption ) ) {
					equipped = true;
				}
			} else if( !Option.IsRepeatable ) {
				bool purchased = false;
				Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref m_OptionID, ref purchased );
				if( purchased ) {
					equipped = true;
				}
			}

			// Change the state when they differ
			if( m_Equipped.gameObject.active != equipped ) {
				m_Equipped.gameObject.SetActiveRecursively( equipped );
			}
		}

		// Update the count if visible and displayed
		if( null != m_CountText ) {
			bool displayCount = false;
			// Only repeatable options priced in CostBang show a stock count, for example x3 when
			// three are held; all others hide the count.
			if( Option.IsRepeatable && 0 < Option.CostBang ) {
				int count = 0;
				Messenger<int, int>.BroadcastToAllListeners( "GetOptionCount", ref m_OptionID, ref count );
				string text = "x" + count.ToString();
				if( m_CountText.Text != text ) {
					m_CountText.Text = text;
				}
				displayCount = true;
			}
			if( m_CountText.gameObject.active != displayCount ) {
				m_CountText.gameObject.SetActiveRecursively( displayCount );
			}
		}

		// The state frame is visible after being equipped or bought in a very specific way
		if( null != m_StateFrame ) {
			bool displayState = false;
			// Reads the equipped and cost-text states set earlier in this same call, so those
			// blocks must run first. The frame is set to the inverse of displayState: it is hidden
			// when the item is unequipped with an empty price, and shown otherwise.
			if( null != m_Equipped && !m_Equipped.gameObject.active &&			// Not equipped
				null != m_CostText && m_CostText.Text.Length == 0 ) {			// And bought, not just rented
				displayState = true;
			}
			if( m_StateFrame.active == displayState ) {
				m_StateFrame.SetActiveRecursively( !displayState );
			}
		}

		// Collect this information from the item, in case it has been localized after the fact
		if( null != m_Title && m_Title.Text != Option.Title ) {
			m_Title.Text = Option.Title;
		}
		if( null != m_Description && m_Description.Text != Option.Description ) {
			m_Description.Text = Option.Description;
		}
	}


	void UpdateTimer()
	{}


	void EnableUseButton()
	{}
	

	void EnableSingleButton( GameObject Button )
	{}

	
	public void OnBuy()
	{
		PlayerOptionParser.Option option = new PlayerOptionParser.Option();
		Messenger<int, PlayerOptionParser.Option>.BroadcastToAllListeners( "GetOption", ref m_OptionID, ref option );

		// Want to see if this is an outfit that has been purchased, the user wants to change back to default
		if( option.Type == "outfit" ) {
			// Owned outfits and the default outfit are worn instead of bought: the skin becomes 0
			// for the default or the option ID otherwise, and every item then refreshes its
			// equipped marker.
			bool purchased = false;
			Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref m_OptionID, ref purchased );
			if( purchased || m_OptionID == m_DefaultOutfitOption ) {
				int newSkin = m_OptionID == m_DefaultOutfitOption ? 0 : m_OptionID; 
				Messenger<int>.BroadcastToAllListeners( "SetSkin", ref newSkin );
				Messenger.BroadcastToAllListeners( "UpdateItems" );
				return;
			}
		}
		
		// An owned non-repeatable option stops here and opens no dialog.
		if( !option.IsRepeatable ) {
			bool purchased = false;
			Messenger<int, bool>.BroadcastToAllListeners( "CanPlayerUse", ref m_OptionID, ref purchased );
			if( purchased ) {
				return;		// This has already been purchased
			}
		}

		// Display the confirmation window
		MonoBehaviour myScript = this;
		string panelName;
		string functionName = "OnBuyConfirmed";
		string valueArguments = string.Empty;
		string textArguments;
		int userNuts = 0;
		Messenger<int>.BroadcastToAllListeners( "GetNuts", ref userNuts );
		// Real-money options confirm regardless of balance. CostBang options confirm only if the
		// balance covers them; for example, 300 nuts against a cost of 500 leads to the need-nuts
		// box instead.
		if( 0 < option.Cost ) {
			panelName = "Purchase-Confirm-Nuts";
			textArguments = ( option.Cost * 0.01f ).ToString( "C2" );
			// The box receives this script and the name OnBuyConfirmed as its callback target.
			Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners( "MessageBoxCustom", ref panelName, ref myScript, ref functionName, ref valueArguments, ref textArguments );
		} else if( userNuts >= option.CostBang ) {
			panelName = "Purchase-Confirm-Other";
			textArguments = option.CostBang.ToString();
			Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners( "MessageBoxCustom", ref panelName, ref myScript, ref functionName, ref valueArguments, ref textArguments );
		} else {
			panelName = "Need-Nuts";
			functionName = "GoToNutsPage";
			bool canPurchase = false;
			// The need-nuts box, whose callback is GoToNutsPage, appears only when CanPurchase
			// reports true; otherwise the tap does nothing.
			Messenger<bool>.BroadcastToAllListeners( "CanPurchase", ref canPurchase );
			if( canPurchase ) {
				Messenger<string, MonoBehaviour, string, string>.BroadcastToAllListeners( "MessageBox", ref panelName, ref myScript, ref functionName, ref valueArguments );
			}
		}
	}


	public void OnBuyConfirmed()
	{
		// The balance and the option are fetched again rather than reused from OnBuy, so the
		// checks reflect their state at confirmation time.
		int totalNuts = 0;
		Messenger<int>.BroadcastToAllListeners( "GetNuts", ref totalNuts );

		PlayerOptionParser.Option option = new PlayerOptionParser.Option();
		Messenger<int, PlayerOptionParser.Option>.BroadcastToAllListeners( "GetOption", ref m_OptionID, ref option );

		if( 0 < option.Cost ) {		// Buying with real money
			// On iOS and Android the store flow runs asynchronously, and the loading display stays
			// on until a callback reaches StoreKitStopListening; on other platforms RewardBang is
			// granted at once.
			if( RuntimePlatform.IPhonePlayer == Application.platform
				|| RuntimePlatform.Android == Application.platform ) {
				bool loading = true;
				Messenger<bool>.BroadcastToAllListeners( "ToggleGoodiesLoading", ref loading );
				IAPInterface.purchaseProduct( m_IapId, OnPurchaseSuccess, OnPurchaseFailed, OnPurchaseCancelled ); 
			} else {
				Messenger<int>.BroadcastToAllListeners( "AddNuts", ref option.RewardBang );
				if( null != m_FXBuySuccess ) {
					BasicEffect.PlayEffect( gameObject, m_FXBuySuccess );
				}
			}
		} else if( totalNuts >= option.CostBang ) {
			if( null != m_FXBuySuccess ) {
				BasicEffect.PlayEffect( gameObject, m_FXBuySuccess );
			}

			// Negated cost, for example CostBang 500 gives -500, which AddNuts deducts and the
			// metrics event records.
			int nutChange = option.CostBang * -1;
			Messenger<int>.BroadcastToAllListeners( "AddNuts", ref nutChange );			// Charge the user
			int optionChange = 1;
			// Adds one unit of the option to the player's stock before the display refresh below
			// reads it.
			Messenger<int, int>.BroadcastToAllListeners( "AddOption", ref m_OptionID, ref optionChange );

			// This is a powerup, so this list must be updated
			UpdateItem( option );

			// The head start needs to update the panel count
			if( option.Type == "gear" ) {
				Messenger.BroadcastToAllListeners( "BoughtUpgrade" );
			}

			// The outfit display may need to change now
			if( option.Type == "outfit" ) {
				Messenger.BroadcastToAllListeners( "BoughtOutfit" );
			}

			// Track an item
			var parameterDictionary = new System.Collections.Generic.Dictionary<string, string>();
			parameterDictionary.Add( "Nuts", nutChange.ToString() );
			parameterDictionary.Add( "OptionID", m_OptionID.ToString() );
			parameterDictionary.Add( "Option", option.Title );
			MetricsInterface.logEventWithParameters( "BuyItem", parameterDictionary );
		} else {
			if( null != m_FXBuyFail ) {
				BasicEffect.PlayEffect( gameObject, m_FXBuyFail );
			}
			Messenger.BroadcastToAllListeners( "PromptToBuyNuts" );
		}
	}


	public void GoToNutsPage()
	{
		GameObject panelManagerObj = GameObject.Find( "Panel-Manager" );
		if( null != panelManagerObj )
		{
			UIPanelManager panelManager = panelManagerObj.GetComponent<UIPanelManager>();
			panelManager.BringIn( "Shop-Panel" );
		}

		// Each step is skipped when its object is not found; the store manager opens the more-nuts
		// page, and that page's list is scrolled to its top.
		GameObject storePanelObj = GameObject.Find( "Store-Panel-Manager" );
		if( null != storePanelObj )
		{
			UIPanelManager storePanelManager = storePanelObj.GetComponent<UIPanelManager>();
			storePanelManager.BringIn( "Panel-MoreNuts", UIPanelManager.MENU_DIRECTION.Forwards );

			GameObject nutsPanelObj = GameObject.Find( "Panel-MoreNuts" );
			if(null != nutsPanelObj)
			{
				nutsPanelObj.GetComponentInChildren<UIScrollList> ().ScrollListTo (0.0f);  // scroll list to first item on list
			}
		}
	}

	
	public void OnConditionalUse()
	{}


	public void OnUse()
	{}


	void OnProductData( System.Collections.Generic.List<StoreKitProduct> productList )
	{
		foreach( StoreKitProduct product in productList ) {
			// For a matching product, the product-data listener is removed and the cost text takes
			// the store's currency symbol and price.
			if( product.productIdentifier == m_IapId ) {
				IAPInterface.clearListeners( null, null, null, OnProductData );
				m_CostText.Text = product.currencySymbol + product.price;
			}
		}
	}


	// Confirm purchase
	void OnPurchaseSuccess( string productIdentifier )
	{
		// Only a callback for this item's product grants RewardBang; the listeners are cleared in
		// either case.
		if( productIdentifier == m_IapId )
		{
			if( null != m_FXBuySuccess ) {
				BasicEffect.PlayEffect( gameObject, m_FXBuySuccess );
			}

			PlayerOptionParser.Option option = new PlayerOptionParser.Option();
			Messenger<int, PlayerOptionParser.Option>.BroadcastToAllListeners( "GetOption", ref m_OptionID, ref option );

			int nutsOwnedBeforePurchase = 0;
			// Read before AddNuts so the metrics record the balance as it was before the reward.
			Messenger<int>.BroadcastToAllListeners( "GetNuts", ref nutsOwnedBeforePurchase );

			Messenger<int>.BroadcastToAllListeners( "AddNuts", ref option.RewardBang );

			// Track the purchase
			var parameterDictionary = new System.Collections.Generic.Dictionary<string, string>();
			parameterDictionary.Add ("NutsHad", nutsOwnedBeforePurchase.ToString ());
			parameterDictionary.Add ("NutsBought", option.RewardBang.ToString ());
			MetricsInterface.logEventWithParameters ("BuyNutPack", parameterDictionary);
		}
		
		StoreKitStopListening();
	}


	void OnPurchaseFailed( string error )
	{
		Debug.Log( "====== IAP FAILED: " + error );

		if( null != m_FXBuyFail ) {
			BasicEffect.PlayEffect( gameObject, m_FXBuyFail );
		}
		
		MonoBehaviour myScript = this;
		string functionName = string.Empty;
		string valueArguments = string.Empty;

		// Every failure is reported with the same not-connected box, which has no callback
		// function.
		string panelName = "Not-Connected"; 
		Messenger<string, MonoBehaviour, string, string>.BroadcastToAllListeners( "MessageBox", ref panelName, ref myScript, ref functionName, ref valueArguments );

		StoreKitStopListening();
	}


	void OnPurchaseCancelled( string error )
	{
		StoreKitStopListening();
	}


	void StoreKitStopListening()
	{
		// Clears the three purchase callbacks passed to purchaseProduct and hides the loading
		// display turned on in OnBuyConfirmed; every purchase outcome passes through here.
		IAPInterface.clearListeners( OnPurchaseSuccess, OnPurchaseFailed, OnPurchaseCancelled, null );

		bool loading = false;
		Messenger<bool>.BroadcastToAllListeners( "ToggleGoodiesLoading", ref loading );
	}
}
