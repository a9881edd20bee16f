using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the shop root. Loads the option catalogue shipped with the game, answers the option
/// queries, and shows the loading panel and the message panels of the shop.
/// </summary>
public class GoodiesManager : MonoBehaviour
{
	public string m_OptionsResource = "Options";					// The option XML, a text asset under Resources
	public string m_PanelLoadingName = "Panel-Loading";
	public string m_MessageLabelName = "Label";						// The SpriteText in a message panel that shows the text argument

	private Dictionary<int, PlayerOptionParser.Option> m_Options = null;
	private UIPanel m_WaitingPanel = null;
	private UIPanel m_MessagePanel = null;
	private MonoBehaviour m_MessageScript = null;
	private string m_MessageFunction = string.Empty;


	// The options are asked for while the shop panel is dismissed too, so the listeners stay for the object's life
	void Awake()
	{
		Messenger<int, PlayerOptionParser.Option>.AddListener( gameObject, "GetOption", OnGetOption );
		Messenger<Dictionary<int, PlayerOptionParser.Option>>.AddListener( gameObject, "GetAllOptions", OnGetAllOptions );
		Messenger<bool>.AddListener( gameObject, "CanPurchase", OnCanPurchase );
		Messenger<bool>.AddListener( gameObject, "ToggleGoodiesLoading", OnToggleGoodiesLoading );
		Messenger<string, MonoBehaviour, string, string>.AddListener( gameObject, "MessageBox", OnMessageBox );
		Messenger<string, MonoBehaviour, string, string, string>.AddListener( gameObject, "MessageBoxCustom", OnMessageBoxCustom );
	}


	void OnDestroy()
	{
		Messenger<int, PlayerOptionParser.Option>.RemoveListener( gameObject, "GetOption", OnGetOption );
		Messenger<Dictionary<int, PlayerOptionParser.Option>>.RemoveListener( gameObject, "GetAllOptions", OnGetAllOptions );
		Messenger<bool>.RemoveListener( gameObject, "CanPurchase", OnCanPurchase );
		Messenger<bool>.RemoveListener( gameObject, "ToggleGoodiesLoading", OnToggleGoodiesLoading );
		Messenger<string, MonoBehaviour, string, string>.RemoveListener( gameObject, "MessageBox", OnMessageBox );
		Messenger<string, MonoBehaviour, string, string, string>.RemoveListener( gameObject, "MessageBoxCustom", OnMessageBoxCustom );
	}


	public IEnumerator GetGameData()
	{
		Dictionary<int, PlayerOptionParser.Option> options = null;
		TextAsset data = Resources.Load( m_OptionsResource ) as TextAsset;
		if( null != data ) {
			try {
				options = PlayerOptionParser.ParseOptions( data.text, false );
			} catch( Exception e ) {
				Debug.LogWarning( "Unable to parse the options: " + e.Message );
			}
		}

		// Without options the store can't work, so there is nothing to go back to
		if( null == options || 0 == options.Count ) {
			string title = "Store Unavailable";
			string body = "The store items could not be loaded.";
			bool final = true;
			Messenger<string, string, bool>.BroadcastToAllListeners( "ShowGoodiesError", ref title, ref body, ref final );
			yield break;
		}

		m_Options = options;
		Messenger.BroadcastToAllListeners( "OptionsLoaded" );
	}


	void OnGetOption( ref int OptionID, ref PlayerOptionParser.Option Option )
	{
		PlayerOptionParser.Option found;
		if( null != m_Options && m_Options.TryGetValue( OptionID, out found ) ) {
			Option = found;
		}
	}


	void OnGetAllOptions( ref Dictionary<int, PlayerOptionParser.Option> Options )
	{
		Options = m_Options;
	}


	void OnCanPurchase( ref bool CanPurchase )
	{
		CanPurchase = IAPInterface.canMakePayments();
	}


	void OnToggleGoodiesLoading( ref bool Loading )
	{
		if( null == m_WaitingPanel ) {
			GameObject panelObj = GameObject.Find( m_PanelLoadingName );
			if( null == panelObj ) {
				Debug.LogWarning( "Unable to find " + m_PanelLoadingName );
				return;
			}
			m_WaitingPanel = panelObj.GetComponent<UIPanel>();
		}

		if( Loading ) {
			m_WaitingPanel.BringIn();
		} else {
			m_WaitingPanel.Dismiss();
		}
	}


	void OnMessageBox( ref string PanelName, ref MonoBehaviour Script, ref string FunctionName, ref string ValueArguments )
	{
		ShowMessageBox( PanelName, Script, FunctionName, null );
	}


	void OnMessageBoxCustom( ref string PanelName, ref MonoBehaviour Script, ref string FunctionName, ref string ValueArguments, ref string TextArguments )
	{
		ShowMessageBox( PanelName, Script, FunctionName, TextArguments );
	}


	// The message panels are found by name below the shop root, shown or not
	void ShowMessageBox( string PanelName, MonoBehaviour Script, string FunctionName, string Text )
	{
		Transform panelTransform = GameObjectHelpers.FindChildRecursive( transform, PanelName );
		UIPanel panel = ( null != panelTransform ) ? panelTransform.GetComponent<UIPanel>() : null;
		if( null == panel ) {
			Debug.LogWarning( "Unable to find message panel " + PanelName );
			return;
		}

		CloseMessageBox();		// Only one message at a time
		m_MessagePanel = panel;
		m_MessageScript = Script;
		m_MessageFunction = FunctionName;

		if( null != Text ) {
			SpriteText label = GameObjectHelpers.GetComponentInSpecificChild<SpriteText>( panel.gameObject, m_MessageLabelName );
			if( null != label ) {
				label.Text = Text;
			}
		}
		panel.BringIn();
	}


	// Called by the confirm button of a message panel
	public void OnMessageBoxConfirm()
	{
		MonoBehaviour script = m_MessageScript;
		string function = m_MessageFunction;
		CloseMessageBox();

		if( null != script && !string.IsNullOrEmpty( function ) ) {
			script.Invoke( function, 0.0f );
		}
	}


	// Called by the cancel button of a message panel
	public void OnMessageBoxCancel()
	{
		CloseMessageBox();
	}


	void CloseMessageBox()
	{
		if( null != m_MessagePanel ) {
			m_MessagePanel.Dismiss();
		}
		m_MessagePanel = null;
		m_MessageScript = null;
		m_MessageFunction = string.Empty;
	}
}
