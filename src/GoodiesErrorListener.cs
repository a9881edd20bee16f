/*
 * Shows a goodies error panel through the panel manager on this object, then returns to the
 * earlier panel. OnError saves the current panel index before bringing in the error panel.
 * OnGotoPreviousPanel brings that index back and resets it to -1, so it depends on OnError having
 * run first.
 */
using UnityEngine;

public class GoodiesErrorListener : MonoBehaviour
{
	public UIPanel			m_ErrorPanel = null;

	private UIPanelManager  m_MyPanelManager;
	private int				m_PreviousPanelIndex = -1;				// Previous index, used to return back to that screen after the callout is closed.


	void Awake()
	{
		m_MyPanelManager = GetComponent<UIPanelManager>();
	}


	void OnEnable()
	{
		Messenger<string, string, bool>.AddListener( gameObject, "ShowGoodiesError", OnError );
	}
	
	void OnDisable()
	{
		Messenger<string, string, bool>.RemoveListener( gameObject, "ShowGoodiesError", OnError );
	}


	public void OnGotoPreviousPanel()
	{
		if( null != m_MyPanelManager )
		{
			m_MyPanelManager.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
			m_MyPanelManager.BringIn(m_PreviousPanelIndex);
			m_PreviousPanelIndex = -1;
		}
	}


	public void OnError( ref string Title, ref string Body, ref bool Final  )
	{
		if( null != m_MyPanelManager && null != m_ErrorPanel )
		{
			m_PreviousPanelIndex = m_MyPanelManager.CurrentPanel.index;
			
			m_MyPanelManager.BringIn( m_ErrorPanel.index );
			
			// The panel's first two SpriteText children get the title and body in that order; a
			// Final error hides and disables the button.
			SpriteText[] textObjects = m_ErrorPanel.GetComponentsInChildren<SpriteText>();
			textObjects[0].Text = Title;
			textObjects[1].Text = Body;

			UIButton button = m_ErrorPanel.GetComponentInChildren<UIButton>();
			button.renderer.enabled = !Final;
			button.controlIsEnabled = !Final;
		}
	}
}
