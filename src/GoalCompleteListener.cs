/*
 * Runs the goal-complete panel. A ShowGoalComplete message fills the title, description, icon,
 * rank and reward from the task and rank queries, rebuilds the progress bar and starts a coroutine
 * that animates it. The coroutine is a state machine timed from _timeAtAnimateStart: it waits for
 * the panel to fly in, fills the bar to its final value or to full on rank-up, lingers on the new
 * rank, then fills to the final value. A GoalCompleteButtonPressed message jumps to the end, and
 * _animateProgressActive keeps one coroutine running across repeated messages and re-enables.
 */
using UnityEngine;
using System.Collections;

public class GoalCompleteListener : MonoBehaviour
{
	public string _ProgressBarHolderName = "Level-Medal-Holder";
	public string _ProgressBarProgressTextName = "progress-text";
	
	/// <summary>
	/// Durations in seconds, compared against the time elapsed in each animation state.
	/// </summary>
	public float _timeForProgressAnimation		= 5.0f;
	public float _timeForLingeringOnRankUp		= 3.5f;
	public float _timeBeforeRewardAnimation		= 1.0f;
	public float _timeForPanelOut 				= 0.5f;
	public float _timeForPanelIn 				= 0.5f;
	
	/// <summary>
	/// Only element 0 is instantiated; a null or empty array leaves no bar.
	/// </summary>
	public UIProgressBar[] _ProgressBarPrefabs;
	private Transform			_ProgressBarHolderTransform;
	private UIProgressBar		_ProgressBar;
	private SpriteText			_ProgressText;
	
	public BasicEffect 	_EffectGoalComplete;
	public BasicEffect 	_EffectLevelUpTitle;
	public BasicEffect 	_EffectLevelUpProgressBar;
    public SpriteText	_Rank;
    public SpriteText	_Title;
    public SpriteText	_Description;
    public SpriteText	_Reward;
    public Transform	_IconHolderTransform;
    private GameObject	_IconPrefab;
    private GameObject	_Icon;
    
    private UIPanel	_Panel;
    
    // Animation states...
	public enum EAnimationStates
	{
		WAIT_FOR_PANEL,
		COUNTING_TO_NEXT_LEVEL,
		CELEBRATING_LEVEL_UP,
		COUNTING_TO_FINAL_POSITION,
		FINISHED_ANIMATING,
	}
	
	/// <summary>
	/// True while AnimateProgress runs. OnShowGoalComplete and OnEnable check it so that a second
	/// coroutine is never started.
	/// </summary>
	private bool 				_animateProgressActive;
	/// <summary>
	/// Start of the current state; every state change resets it to Time.time so that elapsed time
	/// counts from zero.
	/// </summary>
	private float 				_timeAtAnimateStart;
	/// <summary>
	/// Bar values are fractions of a rank's required score, from 0 to 1.
	/// </summary>
	private float				_currentProgressBarVal;
	private float				_desiredProgressBarVal;
	private PlayerRankListener.SRank rankBefore;
	private PlayerRankListener.SRank rankAfter;
	private int					progressIntoBefore;
	private int					progressIntoAfter;
	private EAnimationStates	_animateState;
	
	void OnEnable()
	{
        Messenger<int,int,int,bool>.AddListener( gameObject, "ShowGoalComplete", new Callback<int,int,int,bool>( OnShowGoalComplete ) );
        Messenger.AddListener( gameObject, "GoalCompleteButtonPressed", new Callback( OnGoalCompleteButtonPressed ) );
        // An animation that was running when this went off carries on from its state.
        if ( _animateProgressActive )
        {
			StartCoroutine( AnimateProgress() );
		}
	}
	
	void OnDisable()
	{
        Messenger<int,int,int,bool>.RemoveListener( gameObject, "ShowGoalComplete", new Callback<int,int,int,bool>( OnShowGoalComplete ) );
        Messenger.RemoveListener( gameObject, "GoalCompleteButtonPressed", new Callback( OnGoalCompleteButtonPressed ) );
        // Stopping the coroutine here skips its final line, so _animateProgressActive stays true,
        // and that is what lets OnEnable resume the animation.
        StopAllCoroutines();
	}

	void Start()
	{
		// got panel reference ref for auto bring in
		_Panel = GetComponent<UIPanel>();
		if ( null == _Panel )
		{
			// Falls back to the nearest UIPanel among the parents when this object has none.
			_Panel = GameObjectHelpers.GetComponentInParentRecursive<UIPanel>(gameObject);
		}
		
		// find the progress bar holder
		GameObject ProgressBarHolderObj = GameObject.Find(_ProgressBarHolderName);
		if(null != ProgressBarHolderObj)
		{
			// Without the named holder no progress bar is built when a goal is shown.
			_ProgressBarHolderTransform = ProgressBarHolderObj.transform;
		}
	}

	void OnShowGoalComplete( ref int id, ref int scoreBeforeComplete, ref int scoreAfterComplete, ref bool waitForPanel )
	{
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
			// The icon is rebuilt only when the prefab differs, so showing the same task twice
			// keeps its icon instance.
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
		
		// before and after ranks...
		rankBefore = new PlayerRankListener.SRank();
		progressIntoBefore = 0;
		// GetNextRank is asked twice, once at the score before completion and once at the score
		// after, giving the next rank and the progress into it at each score.
		Messenger<int,PlayerRankListener.SRank,int>.BroadcastToAllListeners( "GetNextRank", ref scoreBeforeComplete, ref rankBefore, ref progressIntoBefore );
		
		rankAfter = new PlayerRankListener.SRank();
		progressIntoAfter = 0;
		Messenger<int,PlayerRankListener.SRank,int>.BroadcastToAllListeners( "GetNextRank", ref scoreAfterComplete, ref rankAfter, ref progressIntoAfter );
		
		// update progress bar...
        _currentProgressBarVal = (rankBefore.requiredScore > 0) ? (float)progressIntoBefore / rankBefore.requiredScore : 0.0f;
        // Example: 30 into a rank needing 50 gives 0.6. A requiredScore of 0 gives 0 instead of
        // dividing by zero.
        _desiredProgressBarVal = (rankAfter.requiredScore > 0) ? (float)progressIntoAfter / rankAfter.requiredScore : 0.0f;
        
        // A rank-up is detected by name alone.
        bool leveledUp = rankBefore.name != rankAfter.name;
        
        // the prefab that we're replacing is different, let's delete old and load new...
		if ( null != _ProgressBarHolderTransform && _ProgressBarPrefabs != null && _ProgressBarPrefabs.Length > 0)
		{
			// Cleared first, so a new bar without the named text child leaves no reference to the
			// destroyed bar's text.
			_ProgressText = null;
			if ( null != _ProgressBar )
			{
				GameObject.Destroy(_ProgressBar.gameObject);
			}
			// The bar is rebuilt from the first prefab on each message and starts at the before
			// value.
			_ProgressBar = GameObject.Instantiate(_ProgressBarPrefabs[0], _ProgressBarHolderTransform.position, _ProgressBarHolderTransform.rotation) as UIProgressBar;
			_ProgressBar.transform.parent = _ProgressBarHolderTransform;
			_ProgressBar.Value = _currentProgressBarVal;
			
			Transform textTransform = _ProgressBar.transform.Find(_ProgressBarProgressTextName);
			if(null != textTransform)
			{
				_ProgressText = textTransform.gameObject.GetComponent<SpriteText>();
			}
			if ( null != _ProgressText )
			{
				// On a rank-up the text shows the old rank as full, e.g. 50/50, until the
				// animation moves on; otherwise it shows the final count over the same rank, e.g.
				// 40/50.
				int progressIntoNumber = leveledUp ? rankBefore.requiredScore : progressIntoAfter;
				_ProgressText.Text = progressIntoNumber.ToString() + "/" + rankBefore.requiredScore.ToString();
			}
		}

        // update rank...
        if ( null != _Rank && _Rank.Text != rankBefore.name )
		{
			// The label starts on the rank before completion; the animation or the skip button
			// swaps it on a rank-up.
			_Rank.Text = rankBefore.name;
		}
		
		// update reward...
		if ( null != _Reward )
		{
			// The reward shown is that of the next rank as of the score before completion.
			string rewardBefore = GetRewardTextFromRank(rankBefore);
			if ( _Reward.Text != rewardBefore )
			{
				_Reward.Text = rewardBefore;
			}
		}

        // Each message restarts the state machine from WAIT_FOR_PANEL, so a coroutine that is
        // already running picks up the new values on its next tick.
        _animateState = EAnimationStates.WAIT_FOR_PANEL;
        _timeAtAnimateStart = Time.time;
        
        if(!waitForPanel)
        {
        	// Backdating the start by the fly-in time lets the wait state end on the next tick.
        	_timeAtAnimateStart -= _timeForPanelIn;
        }
        
        if (! _animateProgressActive)
        {
			StartCoroutine( AnimateProgress() );
		}
	}
	
	/// <summary>
	/// Example: 20 nuts and an option titled Hat gives "+20 Nuts and Hat x1!"; nuts alone give "+20
	/// Nuts!"; the option alone gives "+Hat x1!"; neither gives an empty string.
	/// </summary>
	private string GetRewardTextFromRank(PlayerRankListener.SRank rank)
	{
		string returnVal = string.Empty;
        if ( rank.rewardNuts > 0 )
			returnVal += "+" + rank.rewardNuts.ToString() + " Nuts";
		
		if ( rank.rewardOptionID > 0 )
		{
			PlayerOptionParser.Option option = null;
			// A null option adds nothing, so only the nuts part, if any, remains.
			Messenger<int,PlayerOptionParser.Option>.BroadcastToAllListeners( "GetOption", ref rank.rewardOptionID, ref option );
			if ( null != option )
			{
				// could eventually get reward count from player options too, not used ATM
				if(returnVal.Length > 0)
				{
					returnVal += " and ";
				}
				else
				{
					returnVal += "+";
				}
				int rewardCount = 1;
				returnVal += option.Title + " x" + rewardCount;
			}
		}
		
		if ( returnVal.Length > 0 )
			returnVal += "!";
		
		return returnVal;
	}
	
	void OnGoalCompleteButtonPressed()
	{
		// Skips to the end: the bar, rank and progress text take the values the animation ends on.
		if ( _animateProgressActive )
		{
			// Applies the same end values the animation would reach.
			bool leveledUp = rankBefore.name != rankAfter.name;
			if ( leveledUp && null != _Rank )
			{
				_Rank.Text = rankAfter.name;
			}
			// The new rank's count is shown only when the bar ends partway into it; with zero
			// progress the bar ends full and the old rank's full count stays.
			if ( leveledUp && _desiredProgressBarVal > 0.0f && null != _ProgressText )
			{
				_ProgressText.Text = progressIntoAfter.ToString() + "/" + rankAfter.requiredScore.ToString();
			}
			// A rank-up with zero final progress ends at a full bar, matching the celebrating
			// state that finishes at 1.
			_currentProgressBarVal = ( leveledUp && _desiredProgressBarVal <= 0.0f ) ? 1.0f : _desiredProgressBarVal;
			if ( null != _ProgressBar )
			{
				_ProgressBar.Value = _currentProgressBarVal;
			}
		}
		// Set even when no animation runs; the next ShowGoalComplete resets it to WAIT_FOR_PANEL.
		_animateState = EAnimationStates.FINISHED_ANIMATING;
	}

	IEnumerator AnimateProgress()
	{
		// Cleared only when the loop exits normally, not when OnDisable stops the coroutine.
		_animateProgressActive = true;
		
		// wait until our animation state is finished
		while ( true )
		{
			// how much time has elapsed
			float timeElapsed = (Time.time - _timeAtAnimateStart);
			
			// (exit condition)
			if(_animateState == EAnimationStates.FINISHED_ANIMATING)
			{
				break;
			}
			if(_animateState == EAnimationStates.WAIT_FOR_PANEL)
			{
				// wait for fly ins
				if(timeElapsed > _timeForPanelIn)
				{
					// play the goal complete effect
					if(null != _EffectGoalComplete && null != _IconHolderTransform)
					{
						BasicEffect.PlayEffect(_IconHolderTransform.gameObject, _EffectGoalComplete);
					}
					
					// Without a rank-up the bar goes straight to its final value.
					bool leveledUp = rankBefore.name != rankAfter.name;
					_animateState = leveledUp ? EAnimationStates.COUNTING_TO_NEXT_LEVEL : EAnimationStates.COUNTING_TO_FINAL_POSITION;
					_timeAtAnimateStart = Time.time;
				}
			}
			else if(_animateState == EAnimationStates.CELEBRATING_LEVEL_UP)
			{
				// linger on rank up time elapsed
				if(timeElapsed > _timeForLingeringOnRankUp)
				{
					// When the final progress into the new rank is zero, the bar stays full and
					// the animation ends here.
					if(_desiredProgressBarVal > 0.0f)
					{
						// change state to counting to final position
						_currentProgressBarVal = 0.0f;
						if ( null != _ProgressText )
						{	
							_ProgressText.Text = progressIntoAfter.ToString() + "/" + rankAfter.requiredScore.ToString();
						}
						
						// The bar has just been reset to 0 and the text switched to the new rank,
						// so it fills from empty.
						_animateState = EAnimationStates.COUNTING_TO_FINAL_POSITION;
					}
					else
					{
						_animateState = EAnimationStates.FINISHED_ANIMATING;
					}
				
					_timeAtAnimateStart = Time.time;
				}
			}
			else // if animating to final position or animating to next level
			{
				// how far we are eased in normalized form for progress anim
				float timeElapsedNormalized = timeElapsed / _timeForProgressAnimation;
				
				if(_animateState == EAnimationStates.COUNTING_TO_NEXT_LEVEL)
				{
					// The start value is the bar's own value from the previous tick, so the easing
					// compounds and speeds up. By the time elapsed reaches
					// _timeForProgressAnimation, SmoothStep clamps to 1.
					_currentProgressBarVal = Mathf.SmoothStep(_currentProgressBarVal, 1.0f, timeElapsedNormalized);
					// Snapping at 0.975 ends the fill without waiting for the last small steps
					// toward 1.
					if(_currentProgressBarVal >= 0.975f || Mathf.Approximately(_currentProgressBarVal, 1.0f))
					{
						// make it perfectly 1.0f
						_currentProgressBarVal = 1.0f;
						
						// Play level up effects
						if ( null != _EffectLevelUpTitle && null != _Rank )
						{
							BasicEffect.PlayEffect( _Rank.gameObject, _EffectLevelUpTitle );
						}
						if ( null != _EffectLevelUpProgressBar && null != _ProgressBar )
						{
							BasicEffect.PlayEffect( _ProgressBar.gameObject, _EffectLevelUpProgressBar );
						}
						
						// change rank
						if ( null != _Rank && _Rank.Text != rankAfter.name )
						{
							_Rank.Text = rankAfter.name;
						}
						
						// The reward animation runs by Invoke, independent of the coroutine,
						// _timeBeforeRewardAnimation seconds after the rank-up.
						Invoke("AnimateReward", _timeBeforeRewardAnimation);
						_animateState = EAnimationStates.CELEBRATING_LEVEL_UP;
						_timeAtAnimateStart = Time.time;
					}
					
				}
					
				else if(_animateState == EAnimationStates.COUNTING_TO_FINAL_POSITION)
				{
					_currentProgressBarVal = Mathf.SmoothStep(_currentProgressBarVal, _desiredProgressBarVal, timeElapsedNormalized);
					// The >= test also ends the state at once if the bar already sits at or above
					// the target.
					if(_currentProgressBarVal >= _desiredProgressBarVal || Mathf.Approximately(_currentProgressBarVal, _desiredProgressBarVal))
					{
						_currentProgressBarVal = _desiredProgressBarVal;
						_animateState = EAnimationStates.FINISHED_ANIMATING;
					}
				}

				// update animating state	
				if(null != _ProgressBar)
					_ProgressBar.Value = _currentProgressBarVal;
			}
			
			// Ticks about 30 times a second; elapsed time, not the tick count, drives each state.
			yield return new WaitForSeconds(0.0333f);
		}
		
		_animateProgressActive = false;
	}
	
	/// <summary>
	/// Called by Invoke after a rank-up; plays the reward label's Animation if it has one.
	/// </summary>
	private void AnimateReward()
	{
		if(null != _Reward)
		{
			Animation foundAnim = _Reward.GetComponent<Animation>();
			if(null != foundAnim)
			{
				foundAnim.Play();
			}
		}
	}
}
