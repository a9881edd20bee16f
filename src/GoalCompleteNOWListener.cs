/*
 * Pops up a banner panel when a GoalComplete message arrives during play. It fills the title,
 * description and icon from the GetTask query, plays an effect and brings the panel in, and a
 * timed Invoke dismisses it after _SecondsForDisplay with its own effect. Goals that arrive while
 * the world is paused are ignored, which is tracked through PauseWorld messages.
 */
using UnityEngine;

public class GoalCompleteNOWListener : MonoBehaviour
{
	public SpriteText	_Title;
    public SpriteText	_Description;
    public Transform	_IconHolderTransform;
    public float 		_SecondsForDisplay = 3.5f;
	public BasicEffect 	_EffectOnBringIn;
	public BasicEffect 	_EffectOnDismiss;
    
    private GameObject	_IconPrefab;
    private GameObject	_Icon;
    private UIPanel		_Panel;
    
    /// <summary>
    /// Starts true, so goals are ignored until a PauseWorld message with false arrives.
    /// </summary>
    private bool		_Paused = true;
    
    void Awake()
    {
    	_Panel = GetComponent<UIPanel>();
    }
    
	void OnEnable()
	{
        Messenger<int,int,int>.AddListener( gameObject, "GoalComplete", new Callback<int,int,int>( OnGoalComplete ) );
        Messenger<bool>.AddListener( gameObject, "PauseWorld", new Callback<bool>( OnPauseWorld ) );
	}
	
	void OnDisable()
	{
        Messenger<int,int,int>.RemoveListener( gameObject, "GoalComplete", new Callback<int,int,int>( OnGoalComplete ) );
         Messenger<bool>.RemoveListener( gameObject, "PauseWorld", new Callback<bool>( OnPauseWorld ) );
	}

    void OnPauseWorld( ref bool pause )
    {
    	_Paused = pause;
    }
    
	void OnGoalComplete( ref int id, ref int scoreBeforeComplete, ref int scoreAfterComplete )
	{
		if(_Paused)
		{
			return;
		}
		
		TaskListener.STask Task = new TaskListener.STask();
		// GetTask fills Task by reference with the task that has this id.
		Messenger<int,TaskListener.STask>.BroadcastToAllListeners( "GetTask", ref id, ref Task );
		
		// update the text labels...
		if ( null != _Title && _Title.Text != Task.name )
		{
			_Title.Text = Task.name;
		}
		if ( null != _Description && _Description.Text != Task.description )
		{
			_Description.Text = Task.description;
		}
		
		// the prefab that we're replacing is different, let's delete old and load new...
		if ( null != _IconHolderTransform && _IconPrefab != Task.iconPrefab )
		{
			// The icon is rebuilt only when the task's prefab differs from the last one shown.
			_IconPrefab = Task.iconPrefab;
			if ( null != _Icon )
			{
				GameObject.Destroy(_Icon);
				_Icon = null;
			}
			if(null != _IconPrefab)
			{
				_Icon = GameObject.Instantiate(_IconPrefab, _IconHolderTransform.position, _IconHolderTransform.rotation) as GameObject;
				_Icon.transform.parent = _IconHolderTransform;
			}
		}
		
		// get panel back in
		if(null != _Panel)
		{
			if(null != _EffectOnBringIn)
			{
				BasicEffect.PlayEffect(_Panel.gameObject, _EffectOnBringIn);
			}
			
			// The panel is brought in even if the banner is already showing, and the dismiss timer
			// restarts below.
			_Panel.BringIn();
			

			// A newer goal drops the earlier goal's dismiss, so each banner stays its full time.
			CancelInvoke();
			Invoke("OnDismiss", _SecondsForDisplay);
		}
	}
	
	/// <summary>
	/// Reached only through the Invoke in OnGoalComplete.
	/// </summary>
	void OnDismiss()
	{
		if(null != _Panel)
		{
			if(null != _EffectOnDismiss)
			{
				BasicEffect.PlayEffect(_Panel.gameObject, _EffectOnDismiss);
			}
			
			_Panel.Dismiss();
		}
	}
}
