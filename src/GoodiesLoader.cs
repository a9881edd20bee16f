using UnityEngine;


public class GoodiesLoader : MonoBehaviour
{
	private UIPanel		m_WaitingPanel = null;											// This will display loading while the menu adjusts
	public string		m_PanelLoadingName = "Panel-Loading";							// The loading is always the same panel, so this is statically loaded
	private string		m_GoodiesUI = "Goodies-Select-Panel";
	
	
	/// <summary>
	/// Runs when the loading panel's transition completes, then shows the goodies panel. It
	/// requires a "Panel-Manager" object with a UIPanelManager.
	/// </summary>
	public void LoadSceneDelegate( UIPanelBase panel, EZTransition trans )
	{
		GameObject panelManagerObj = GameObject.Find( "Panel-Manager" );
		UIPanelManager panelManager = panelManagerObj.GetComponent<UIPanelManager>();

		panelManager.BringIn( m_GoodiesUI );
	}


	// ..............................................................
	// Local handlers

	
	void OnPress()
	{
		if( null == m_WaitingPanel ) {
			// Looked up once and cached; the loading panel must exist at the first press.
			m_WaitingPanel = GameObject.Find( m_PanelLoadingName ).GetComponent<UIPanel>();
		}
		// The delegate is added again on every press.
		m_WaitingPanel.AddTempTransitionDelegate( LoadSceneDelegate );
		m_WaitingPanel.BringIn();
	}
}
