/*
 * Drives the coin-purchase panels through the UIPanelManager on this object. A PromptToBuyNuts
 * message records the current panel's index and brings in the prompt panel. The two public methods
 * then either return to the recorded panel or go to the coin panel and select its tab.
 */
using UnityEngine;

public class CoinPromptListener : MonoBehaviour
{
	public UIPanelTab	m_CoinsTab;
	public UIPanelTab	m_CharactersTab;
	public UIPanelTab	m_ExtrasTab;
	public int			m_CoinPanelIndex		= 2;
	public int			m_CoinPromptPanelIndex	= 4;
	
	private UIPanelManager	m_MyPanelManager;
	/// <summary>
	/// -1 means no panel is recorded. OnGotoPreviousPanel passes it to BringIn as it stands if no
	/// prompt came first.
	/// </summary>
	private int				m_PreviousPanelIndex = -1;
	
	void Awake()
	{
		m_MyPanelManager = GetComponent<UIPanelManager>();
	}
	
	void OnEnable()					{ Messenger.AddListener( gameObject, "PromptToBuyNuts", new Callback( OnPromptToBuyCoins ) ); }
	void OnDisable()				{ Messenger.RemoveListener( gameObject, "PromptToBuyNuts", new Callback( OnPromptToBuyCoins ) ); }
	
	public void OnGotoPreviousPanel()
	{
		if ( null != m_MyPanelManager )
		{
			m_MyPanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
			m_MyPanelManager.BringIn(m_PreviousPanelIndex);
			// Cleared after returning, so each prompt records a fresh index.
			m_PreviousPanelIndex = -1;
		}
	}
	
	public void OnGotoCoinsPanel()
	{
		if ( null != m_MyPanelManager )
		{
			m_MyPanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
			m_MyPanelManager.BringIn(m_CoinPanelIndex);
			if ( null != m_CoinsTab )
			{
				m_CoinsTab.Value = true;
			}
		}
	}
	
	public void OnPromptToBuyCoins()
	{
		if ( null != m_MyPanelManager )
		{
			m_PreviousPanelIndex = m_MyPanelManager.CurrentPanel.index;
			m_MyPanelManager.BringIn(m_CoinPromptPanelIndex);
		}
	}
}
