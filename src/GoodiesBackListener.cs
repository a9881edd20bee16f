/*
 * When the back action fires, dismisses the loading panel and then the goodies parent panel, each
 * looked up by name in the scene; either step is skipped if no object has that name.
 */
using UnityEngine;


public class GoodiesBackListener : MonoBehaviour
{
	public UIPanel m_GoodiesPanel = null;
	public UIPanelManager m_TabPanel = null;
	public string m_WaitingPanelName = "Panel-Loading";
	public string m_ParentPanelName = "Goodies-Select-Panel";

	void OnBack()
	{
		GameObject waitingPanelForTransition = GameObject.Find(m_WaitingPanelName);
		if(null != waitingPanelForTransition)
		{
			UIPanel currentPanel = waitingPanelForTransition.GetComponent<UIPanel>();
			if( null != currentPanel ){
				currentPanel.Dismiss();
			}
		}

		GameObject newParent = GameObject.Find(m_ParentPanelName);
		if(null != newParent)
		{
			newParent.GetComponent<UIPanel>().Dismiss();
		}
	}
}
