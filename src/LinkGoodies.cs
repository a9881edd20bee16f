/*
 * Once goodies report ready, moves the goodies manager under the scene's panel manager, registers
 * it as a panel child and starts its game-data coroutine. If the panel manager is not found yet,
 * the link is retried every 0.01 seconds. While a level loads, the goodies manager is moved under
 * this object's root.
 */
using UnityEngine;


public class LinkGoodies : MonoBehaviour
{	
	public GoodiesManager m_GoodiesObject = null;
	public string m_PanelManagerName = "Panel-Manager";


	void Awake()
	{
		Messenger.AddListener( gameObject, "GoodiesReady", OnDoneLoading );
	}


	void OnDisable()
	{
		CancelInvoke();
	}


	void Update()
	{
		if( Application.isLoadingLevel ) {
			m_GoodiesObject.transform.parent = transform.root;
		}
	}


	void OnDoneLoading() {
		if( !IsInvoking() ) {
			LinkPanel();
		}
	}


	void LinkPanel()
	{
		GameObject panelManagerObj = GameObject.Find( m_PanelManagerName );
		if( null == panelManagerObj ) {
			Debug.LogWarning( "Unable to link panel" );
			Invoke( "LinkPanel", 0.01f );
			return;
		}
		GoodiesManager goodiesObj = m_GoodiesObject;
			
		if( goodiesObj.transform.parent != panelManagerObj.transform )
		{
			goodiesObj.transform.parent = panelManagerObj.transform;
			UIPanelManager panelManager = panelManagerObj.GetComponent<UIPanelManager>();
			panelManager.AddChild( goodiesObj.gameObject );
			StartCoroutine( goodiesObj.GetGameData() );
		} else {
			Debug.LogWarning( "Panel Already Linked" );
		}
	}
}
