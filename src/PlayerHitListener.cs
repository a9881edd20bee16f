/*
 * Ends a run when the player hits a tree, dynamite or an owl, then steps through the end-of-round
 * screens. DoPlayerDeath pauses the world, plays a crash animation or hides the model, and
 * schedules BringUpGameOver after the animation length. BringUpGameOver reports the final distance
 * and nut count, then shows queued goal completions one per button press, followed by an
 * interstitial ad and finally the end-of-round panel. m_CompletedGoals, filled by GoalComplete
 * messages during the run, and _showingAd carry this sequence across calls.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PlayerHitListener : MonoBehaviour {

	public string m_TreeCrashAnimation = "Tree Crash";
	public string m_DynamiteCrashAnimation = string.Empty;
	public string m_OwlCrashAnimation = string.Empty;
	public BasicEffect m_EffectTreeCollide = null;
	public BasicEffect m_EffectDynamiteCollide = null;
	public BasicEffect m_EffectOwlCollide = null;

	private int _treesHit;
	private int _dynamiteHit;
	private int _owlHit;

	private class SCompletedGoal {
		public int id;
		public int scoreBeforeComplete;
		public int scoreAfterComplete;

		public SCompletedGoal() {}
	}

	/// <summary>
	/// Queue of goals completed this run, emptied on each enable and shown in the order they were
	/// completed.
	/// </summary>
	private Queue<SCompletedGoal> m_CompletedGoals = new Queue<SCompletedGoal>();

	/// <summary>
	/// Guards ShowInterstitialAd so that a second request while an ad is up is ignored.
	/// </summary>
	private bool _showingAd = false;

	void OnEnable()
	{
		m_CompletedGoals.Clear();

		Messenger.AddListener(gameObject, "HitTree", OnHitTree);
		Messenger.AddListener(gameObject, "HitDynamite", OnHitDynamite);
		Messenger.AddListener(gameObject, "HitOwl", OnHitOwl);
		Messenger<int,int,int>.AddListener(gameObject, "GoalComplete", OnGoalComplete);
		Messenger.AddListener(gameObject, "GoalCompleteButtonPressed", OnGoalCompleteButtonPressed);
		Messenger.AddListener(gameObject, "InterstitialAdComplete", OnInterstitialAdComplete);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(gameObject, "HitTree", OnHitTree);
		Messenger.RemoveListener(gameObject, "HitDynamite", OnHitDynamite);
		Messenger.RemoveListener(gameObject, "HitOwl", OnHitOwl);
		Messenger<int,int,int>.RemoveListener(gameObject, "GoalComplete", OnGoalComplete);
		Messenger.RemoveListener(gameObject, "GoalCompleteButtonPressed", OnGoalCompleteButtonPressed);
		Messenger.RemoveListener(gameObject, "InterstitialAdComplete", OnInterstitialAdComplete);
	}

	void OnHitTree()
	{
		++_treesHit;
		DoPlayerDeath(m_TreeCrashAnimation, m_EffectTreeCollide);
	}

	void OnHitDynamite()
	{
		++_dynamiteHit;
		DoPlayerDeath(m_DynamiteCrashAnimation, m_EffectDynamiteCollide);
	}

	void OnHitOwl()
	{
		++_owlHit;
		DoPlayerDeath(m_OwlCrashAnimation, m_EffectOwlCollide);
	}

	void OnGoalComplete(ref int GoalID, ref int ScoreBeforeGoal, ref int ScoreAfterGoal) {
		SCompletedGoal goal = new SCompletedGoal();
		goal.id = GoalID;
		goal.scoreBeforeComplete = ScoreBeforeGoal;
		goal.scoreAfterComplete = ScoreAfterGoal;

		m_CompletedGoals.Enqueue(goal);
	}

	void OnGoalCompleteButtonPressed() {
		StartCoroutine(HandleNextGoal());
	}

	protected void OnInterstitialAdComplete()
	{
		_showingAd = false;
		
		BringInEndOfRoundPanel();
	}
	
	/// <summary>
	/// Pauses the world, queues two sample goal completions and runs BringUpGameOver directly,
	/// without a crash animation.
	/// </summary>
	void TestLevelUp()
	{
		bool pause = true;
		Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref pause);
		
		SCompletedGoal goal1 = new SCompletedGoal();
		goal1.id = 1;
		goal1.scoreBeforeComplete = 1;
		goal1.scoreAfterComplete = 2;
		m_CompletedGoals.Enqueue(goal1);
		
		SCompletedGoal goal2 = new SCompletedGoal();
		goal2.id = 2;
		goal2.scoreBeforeComplete = 2;
		goal2.scoreAfterComplete = 3;
		m_CompletedGoals.Enqueue(goal2);
		
		BringUpGameOver();
	}
	
	void DoPlayerDeath(string animation, BasicEffect effect)
	{
		bool pause = true;
		Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref pause);

		// Forcibly shut off magnet if currently active
		Messenger.BroadcastToAllListeners("DeactivateMagnet");
		
		// Stop any popup effects
		Messenger.Broadcast(gameObject, "StopAllEffects");

		// Stays 0 when no crash clip plays, so BringUpGameOver is invoked with no delay.
		float animationLength = 0;

		bool hide = true;
		Animation animator = gameObject.GetComponentInChildren<Animation>();
		if (null != animator) 
		{
			// When no named crash clip can be found and played, every child renderer is hidden
			// instead.
			if (animation != null && animation.Length > 0)
			{
				AnimationState ani = animator[animation];
				if (null != ani)
				{
					animationLength = ani.length;
					animator.Play(ani.name);
					hide = false;
				}
			}
		}
		if (hide)
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = false;
			}
		}

		if (null != effect)
		{
			BasicEffect.PlayEffect(gameObject, effect);
		}
		
		Messenger.BroadcastToAllListeners("HideOnInterstitialAd");

		// Invoking by name delays the game-over flow until the crash clip has played once.
		Invoke("BringUpGameOver", animationLength);
	}
	
	void BringUpGameOver()
	{
		float distTraveled = 0;
		// Distance and nut count come back through ref parameters filled by whichever listeners
		// answer, and stay 0 if none do.
		Messenger<float>.BroadcastToAllListeners("GetDistanceTraveled", ref distTraveled);
		int nutsGrabbed = 0;
		Messenger<int>.BroadcastToAllListeners("GetNutsGrabbed", ref nutsGrabbed);
		Messenger<float, int>.BroadcastToAllListeners("GameOver", ref distTraveled, ref nutsGrabbed);



		// The first queued goal is shown with waitForPanel true because the goal panel is brought
		// in during this same call; later goals shown from HandleNextGoal pass false.
		if(m_CompletedGoals.Count > 0)
		{
			BringInGoalCompletePanel();
			
			SCompletedGoal goal = m_CompletedGoals.Dequeue();
			bool waitForPanel = true;
			Messenger<int, int, int, bool>.BroadcastToAllListeners("ShowGoalComplete", ref goal.id, ref goal.scoreBeforeComplete, ref goal.scoreAfterComplete, ref waitForPanel);
		}
		else
		{
			ShowInterstitialAd();
		}
	}
	
	UIPanelManager GetMainPanelManager()
	{
		// Uses the same name as PlayerController's default _UiPanelManagerName, but fixed here
		// rather than configurable.
		GameObject obj = GameObject.Find("Panel-Manager");
		if (null != obj)
		{
			UIPanelManager panelManager = obj.GetComponent<UIPanelManager>();
			if (null != panelManager)
			{
				return panelManager;
			}
		}
		return null;
	}

	void ShowInterstitialAd()
	{
		if(false == _showingAd)
		{
			_showingAd = true;
			
			// When the broadcast returns false, the ad step is skipped and the end-of-round panel
			// appears at once; otherwise OnInterstitialAdComplete brings it in later.
			if(false == Messenger.BroadcastToAllListeners("ShowInterstitialAd"))
			{
				_showingAd = false;
				BringInEndOfRoundPanel();
			}
		}
	}
	
	void BringInEndOfRoundPanel()
	{
		UIPanelManager panelManager = GetMainPanelManager();
		if (null != panelManager)
		{
			panelManager.BringIn("End-of-Round-Panel", UIPanelManager.MENU_DIRECTION.NONE);
		}
	}
	
	void BringInGoalCompletePanel()
	{
		UIPanelManager panelManager = GetMainPanelManager();
		if (null != panelManager)
		{
			panelManager.BringIn("Goal-Complete-Panel", UIPanelManager.MENU_DIRECTION.NONE);
		}
	}

	IEnumerator HandleNextGoal()
	{
		// Waits one frame before showing the next goal or, once the queue is empty, moving on to
		// the ad.
		yield return null;

		if (m_CompletedGoals.Count > 0)
		{
			SCompletedGoal goal = m_CompletedGoals.Dequeue();
			bool waitForPanel = false;
			Messenger<int, int, int, bool>.BroadcastToAllListeners("ShowGoalComplete", ref goal.id, ref goal.scoreBeforeComplete, ref goal.scoreAfterComplete, ref waitForPanel);
		}
		else
		{
			ShowInterstitialAd();
		}
	}
}
