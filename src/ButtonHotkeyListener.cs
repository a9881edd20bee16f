using UnityEngine;

public class ButtonHotkeyListener : MonoBehaviour
{
	public KeyCode	m_HotKey 			= KeyCode.Escape;	// the hotkey for activating a button
	/// <summary>
	/// Among buttons sharing a key, only the one with the highest index activates.
	/// </summary>
	public int		m_PriorityIndex;						// if we have two buttons with the same hotkey, give the higher index priority so only the first button activates in this case
	
	protected UIButton 	m_MyButton;							// a reference to our button
	/// <summary>
	/// Reset to -1 every LateUpdate, so the comparison only covers attempts made this frame.
	/// </summary>
	protected int		m_HighestPriority 	= -1;			// the highest priority activate attempt during a frame (each hotkey pressed broadcasts to all game objects)
	
	void Awake()
	{
		m_MyButton = GetComponent<UIButton>();				// look up button's component
	}
	
	void OnEnable()
	{
		Messenger<KeyCode,int>.AddListener( gameObject, "HotKeyAttempted", new Callback<KeyCode,int>( OnHotKeyAttempted ) );
	}
	
	void OnDisable()
	{
		Messenger<KeyCode,int>.RemoveListener( gameObject, "HotKeyAttempted", new Callback<KeyCode,int>( OnHotKeyAttempted ) );
	}
	
	void Update()
	{
		CheckForHotkeyAttempt();
	}
	
	void LateUpdate()
	{
		// Runs after every button's Update has broadcast, so all competing indices are known
		// before one button fires.
		if ( m_HighestPriority == m_PriorityIndex )
		{
			ActivateButton();
		}
		m_HighestPriority = -1;
	}
	
	void OnHotKeyAttempted( ref KeyCode Key, ref int PriorityIndex )
	{
		// A hidden button hears the broadcast too, but takes no part, so it can't match an index.
		if ( Key == m_HotKey && PriorityIndex > m_HighestPriority && null != renderer && renderer.isVisible )
		{
			m_HighestPriority = PriorityIndex;
		}
	}
	
	void CheckForHotkeyAttempt()
	{
		// Hidden buttons never compete, and a button skips its broadcast once a higher index has
		// already claimed the key this frame.
		if ( null != renderer && renderer.isVisible && Input.GetKeyDown( m_HotKey ) && m_HighestPriority < m_PriorityIndex )
		{
			Messenger<KeyCode,int>.BroadcastToAllListeners( "HotKeyAttempted", ref m_HotKey, ref m_PriorityIndex );
		}
	}
	
	void ActivateButton()
	{
		if ( null != m_MyButton )
		{
			// Fakes a touch tap so the button runs its normal click handling.
			POINTER_INFO InputInfo = new POINTER_INFO();
			InputInfo.evt = POINTER_INFO.INPUT_EVENT.TAP;
			InputInfo.type = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			m_MyButton.OnInput( InputInfo );
		}
	}
}
