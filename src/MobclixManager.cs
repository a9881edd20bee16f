/*
 * Drives one native Android ad from a Unity scene: either a full-screen ad or a banner centred on
 * screen, with optional UI panels shown around it. Start picks the ad size, then either requests
 * the full-screen ad up front or positions, creates and hides the native banner. A
 * "ShowInterstitialAd" message brings in the transition panel, and DoShowAd shows the ad once that
 * panel and m_TransitionPanelDuration have passed. Plugin load, fail and dismiss events, a timeout
 * or a "HideBanner" message then lead through OnFullScreenAdFinished or OnBannerFinished into
 * AdFinished, which dismisses the panel and broadcasts "InterstitialAdComplete". The static flags
 * are shared by every instance, so one native banner and one pending request govern them all.
 */
using UnityEngine;

public class MobclixManager : MonoBehaviour 
{
	// ----------------------------------------
	// Constants
	// ----------------------------------------

	#region CONSTANTS
	public enum AdTypes
	{
		/// <summary>
		/// Start turns each banner value into m_AdWidth and m_AdHeight. CreateBanner makes a native
		/// banner only for 300x250 and 320x50. FULL_SCREEN skips the banner path entirely.
		/// </summary>
		BANNER_300x250 = 0,
		BANNER_320x50,
		BANNER_120x600,
		FULL_SCREEN
	};
	#endregion

	// ----------------------------------------
	// Members
	// ----------------------------------------
	#region MEMBERS
	public float		m_TransitionPanelDuration		= 2.0f;
	/// <summary>
	/// When above zero, DoShowAd schedules OnHideBanner after this many seconds. The default of -1
	/// leaves a shown banner up until a "HideBanner" message or a plugin failure ends it.
	/// </summary>
	public float		m_DefaultInterstitialDuration	= -1.0f;
	public float		m_DelayOnCloseButtonForBanner	= 2.0f;

	/// <summary>
	/// When false, ActivatePanels does nothing, so both panels keep whatever active state the scene
	/// gave them.
	/// </summary>
	public bool			m_ForcePanelsInactiveAtStart	= true;
	public AdTypes		m_AdType						= AdTypes.BANNER_300x250;
	public UIPanel		m_PanelTransitionForFullScreen;
	public UIPanel		m_PanelForBannerFrame;
	/// <summary>
	/// Both offsets are multiplied by m_ScreenDensity and subtracted from the centred position, so
	/// positive values move the banner toward smaller screen coordinates.
	/// </summary>
	public int			m_BannerOffsetPixelsX;
	public int			m_BannerOffsetPixelsY;

	/// <summary>
	/// Seconds DoShowAd waits for a full-screen ad that is not ready before OnFullScreenAdTimeout
	/// ends it.
	/// </summary>
	public float		m_AdTimeout						= 5.0f;
	/// <summary>
	/// Seconds since the last banner load after which OnBannerFinished asks the plugin for a fresh
	/// ad.
	/// </summary>
	public float		m_ForceAdRefresh				= 45.0f;

	/// <summary>
	/// When false, m_ScreenDensity stays 1.0 and the ad sizes and offsets are used as raw pixels.
	/// </summary>
	public bool 		m_UsePixelDensityCalc;

	#endregion

	// ----------------------------------------
	// Privates
	// ----------------------------------------
	#region PRIVATES	
	private int			m_AdWidth;
	private int			m_AdHeight;
	/// <summary>
	/// Top-left position handed to createBanner. CalculateAdPosition computes it once in Start.
	/// </summary>
	private int			m_AdPositionX;
	private int			m_AdPositionY;
	/// <summary>
	/// Set only when Start pre-requests the full-screen ad. DoShowAd then waits for that request
	/// instead of calling requestAndDisplayFullScreenAd.
	/// </summary>
	private bool		m_AdRequested;
	/// <summary>
	/// True while a native ad request is outstanding or a full-screen ad is on screen; shared across
	/// instances because the plugin has a single banner.
	/// </summary>
	private static bool	s_WaitingForAd					= false;
	/// <summary>
	/// Set by the first CreateBanner call whatever the ad type, so no later instance creates a
	/// banner or adds the load handlers again.
	/// </summary>
	private static bool s_BannerCreated					= false;
	/// <summary>
	/// Time.time of the last banner load, compared against m_ForceAdRefresh. It starts at 0, so the
	/// first finish after m_ForceAdRefresh seconds of play can force a refresh.
	/// </summary>
	private static float s_LastAdTime;
	/// <summary>
	/// Left at 1.0 unless m_UsePixelDensityCalc lets CalculateAdPosition read it from the plugin.
	/// </summary>
	private float		m_ScreenDensity					= 1.0f;
	/// <summary>
	/// The frame panel's scale as set in the scene, captured in Start so DoShowAd always scales
	/// from the original and never compounds the density.
	/// </summary>
	private Vector3		m_BannerFrameScale;
	#endregion
	

	// ----------------------------------------
	// Start
	// ----------------------------------------
	#region START
	public void Start() 
	{
		// Ensure everything is set to in active
		ActivatePanels(false);
		// Full screen only requests and sets no size. Each banner type sets its own size, and any
		// other value falls through to 300x250.
		switch (m_AdType)
		{
		case MobclixManager.AdTypes.FULL_SCREEN:
			{
				// Request the full screen ad up front
				MobclixAndroid.requestFullScreenAd();	
				m_AdRequested = true;
				break;
			}
		case MobclixManager.AdTypes.BANNER_120x600:
			{
				m_AdWidth		= 120;
				m_AdHeight		= 600;
				
				break;
			}
		case MobclixManager.AdTypes.BANNER_320x50:								
			{		
				m_AdWidth		= 320;
				m_AdHeight		= 50;

				break;
			}
		case MobclixManager.AdTypes.BANNER_300x250:
		default:
			{
				m_AdWidth		= 300;
				m_AdHeight		= 250;
				
				break;
			}
		}
		
		// The frame scale and position must be set before CreateBanner, because createBanner takes
		// m_AdPositionX/Y. The banner is then hidden until DoShowAd reveals it.
		if (m_AdType != MobclixManager.AdTypes.FULL_SCREEN)
		{
			if (null != m_PanelForBannerFrame)
			{
				m_BannerFrameScale = m_PanelForBannerFrame.transform.localScale;
			}
			CalculateAdPosition();
			CreateBanner();
			MobclixAndroid.hideBanner(true);			
		}
	}
	#endregion

	// ----------------------------------------
	// Enabled
	// ----------------------------------------
	#region ENABLED
	public void OnEnable() 
	{
		// Listeners are registered on this GameObject. "ShowInterstitialAd" starts the show
		// sequence and "HideBanner" ends a banner early.
		Messenger.AddListener(this.gameObject, 	"ShowInterstitialAd", 		OnShowInterstitialAd);
		Messenger.AddListener(this.gameObject, 	"HideBanner", 				OnHideBanner);
	}
	#endregion

	// ----------------------------------------
	// Disabled
	// ----------------------------------------
	#region DISABLED
	public void OnDisable() 
	{
		// Mirrors OnEnable so a disabled manager receives neither message.
		Messenger.RemoveListener(this.gameObject, 	"ShowInterstitialAd", 		OnShowInterstitialAd);
		Messenger.RemoveListener(this.gameObject, 	"HideBanner", 				OnHideBanner);
	}
	#endregion

	// ----------------------------------------
	// OnShowInterstitialAd
	// ----------------------------------------
	#region ON_SHOW_INTERSTITIAL_AD
	public void OnShowInterstitialAd() 
	{
		// With a transition panel, the ad is shown only after the panel's bring-in transition
		// completes and m_TransitionPanelDuration then elapses. Without one, it is shown at once.
		if (null != m_PanelTransitionForFullScreen)
		{			
			m_PanelTransitionForFullScreen.BringIn();
			m_PanelTransitionForFullScreen.AddTempTransitionDelegate(OnPanelTransitionBringInComplete);
		}
		else
		{
			DoShowAd();
		}
	}	

	// ----------------------------------------
	// OnPanelTransitionBringInComplete
	// ----------------------------------------
	#region ON_PANEL_TRANSITION_BRING_IN_COMPLETE
	protected virtual void OnPanelTransitionBringInComplete(UIPanelBase panel, EZTransition transition) 
	{
		// Invoked by name so that AdFinished's CancelInvoke can still cancel a DoShowAd that is
		// pending. With the default of 2, the ad appears two seconds after the panel arrives.
		Invoke("DoShowAd",m_TransitionPanelDuration);
	}
	#endregion
	
	// ----------------------------------------
	// OnPanelTransitionDismissComplete
	// ----------------------------------------
	#region ON_PANEL_TRANSITION_DISMISS_COMPLETE
	protected virtual void OnPanelTransitionDismissComplete(UIPanelBase panel, EZTransition transition) 
	{
		// Fires once the panel has finished dismissing, so listeners resume only after it is gone.
		Messenger.BroadcastToAllListeners("InterstitialAdComplete");
	}
	#endregion
	#endregion

	// ----------------------------------------
	// AD CALLBACKS
	// ----------------------------------------
	#region AD_CALLBACKS

	// ----------------------------------------
	// OnAdWasClickedEvent
	// ----------------------------------------
	#region ON_AD_CLICKED
	public void OnAdWasClickedEvent() 
	{
		Debug.LogWarning("OnAdDidFailEvent");
	}
	#endregion

	// ----------------------------------------
	// OnAdDidLoadEvent
	// ----------------------------------------
	#region ON_AD_LOADED
	public void OnAdDidLoadEvent() 
	{
		Debug.Log ("Added loaded:" + s_WaitingForAd);
		// A banner that loads while still awaited is hidden, whether it is the first load after
		// CreateBanner or a forced refresh. It stays hidden until DoShowAd reveals it.
		if (s_WaitingForAd)
		{
			MobclixAndroid.hideBanner(true);
		}

		// Recorded for OnBannerFinished's refresh check.
		s_LastAdTime = Time.time;

		s_WaitingForAd = false;
	}
	#endregion

	// ----------------------------------------
	// OnFullScreenAdFailed
	// ----------------------------------------
	#region ON_FULL_SCREEN_AD_FAILED
	public void OnFullScreenAdFailed(string error) 
	{
		Debug.LogWarning("Mobclix Ad Failed, error: " + error);

		// Only ends the ad while it is still awaited, so a failure after a timeout does not finish
		// it twice.
		if (s_WaitingForAd)
		{
			OnFullScreenAdFinished();
		}
	}
	#endregion

	// ----------------------------------------
	// OnBannerFailed
	// ----------------------------------------
	#region ON_BANNER_FAILED
	public void OnBannerFailed(string error) 
	{
		Debug.LogWarning("Mobclix Ad Failed, error: " + error);

		// adDidFailEvent has two handlers here. OnBannerLoadFailed stays hooked from CreateBanner,
		// while this one is added by DoShowAd and removed in OnBannerFinished, so a failure while
		// a banner is shown also ends that showing.
		OnBannerFinished();
	}
	#endregion

	// ----------------------------------------
	// OnBannerLoadFailed
	// ----------------------------------------
	#region ON_BANNER_LOAD_FAILED
	public void OnBannerLoadFailed(string error) 
	{
		// A failed load is no longer pending, so later shows and forced refreshes go ahead.
		s_WaitingForAd = false;
	}
	#endregion

	// ----------------------------------------
	// OnFullAdScreenLoaded
	// ----------------------------------------
	#region ON_FULL_SCREEN_AD_LOADED
	public void OnFullScreenAdLoaded() 
	{
		// A full-screen ad is displayed only while still awaited. One that loads after the timeout
		// or finish is not shown.
		if (s_WaitingForAd)
		{
			MobclixAndroid.displayFullScreenAd();
		}
	}
	#endregion

	// ----------------------------------------
	// OnFullScreenAdFinished
	// ----------------------------------------
	#region ON_FULL_SCREEN_AD_FINISHED
	public void OnFullScreenAdFinished() 
	{
		// Removes the handlers DoShowAd added. Each show adds them again, so skipping this would
		// run the finish logic once per earlier show.
		MobclixAndroidManager.fullScreenAdDismissedEvent 	-= OnFullScreenAdFinished;
		MobclixAndroidManager.fullScreenAdDidFailEvent	 	-= OnFullScreenAdFailed;

		AdFinished();

		// Cleared after AdFinished, so the wait flag covers the whole display, including the panel
		// dismissal it starts.
		s_WaitingForAd = false;
	}
	#endregion

	// ----------------------------------------
	// OnBannerFinished
	// ----------------------------------------
	#region ON_BANNER_FINISHED
	private void OnBannerFinished() 
	{		
		MobclixAndroidManager.adDidFailEvent				-= OnBannerFailed;

		AdFinished();

		// Example: last load at t=10, m_ForceAdRefresh 45, finish at t=60 gives 50 > 45, so getAd
		// runs. s_WaitingForAd then makes the next DoShowAd skip until OnAdDidLoadEvent or
		// OnBannerLoadFailed clears it.
		if (!s_WaitingForAd && ((Time.time - s_LastAdTime) > m_ForceAdRefresh))
		{
			s_WaitingForAd = true;
			
			Debug.Log ("Force ad refresh");

			MobclixAndroid.getAd();
		}

		// Hides the banner whether it ended by timer, message or failure, or was skipped without
		// being shown.
		MobclixAndroid.hideBanner(true);

		// Broadcast in addition to the "InterstitialAdComplete" from AdFinished. With a panel,
		// that message comes only later, after the dismiss transition.
		Messenger.BroadcastToAllListeners("ShowAfterInterstitialAd");
	}
	#endregion
	#endregion
			
	// ----------------------------------------
	// CODE SUPPORT
	// ----------------------------------------
	#region CODE_SUPPORT	

	// ----------------------------------------
	// AdFinished
	// ----------------------------------------
	#region AD_FINISHED
	public void AdFinished() 
	{
		// Cancels every pending Invoke on this behaviour, including DoShowAd,
		// OnFullScreenAdTimeout and OnHideBanner, so no timer fires after the ad has ended.
		CancelInvoke();

		if (null != m_PanelTransitionForFullScreen)
		{
			m_PanelTransitionForFullScreen.Dismiss();
			m_PanelTransitionForFullScreen.AddTempTransitionDelegate(OnPanelTransitionDismissComplete);
		}
		else
		{
			Messenger.BroadcastToAllListeners("InterstitialAdComplete");
		}
	}
	#endregion
		
	// ----------------------------------------
	// OnHideBanner
	// ----------------------------------------
	#region ON_HIDE_BANNER
	public void OnHideBanner() 
	{
		// Dismisses the frame first, then runs the shared banner finish, which also hides the
		// native banner.
		if (null != m_PanelForBannerFrame)
		{
			m_PanelForBannerFrame.Dismiss();
		}
		
		OnBannerFinished();		
	}
	#endregion

	// ----------------------------------------
	// DoShowAd
	// ----------------------------------------
	#region DO_SHOW_AD
	public void DoShowAd() 
	{
		// Full screen takes one of three paths: show a ready ad, request and show one with a
		// timeout, or wait with a timeout for the request made in Start. Any banner type takes the
		// default branch.
		switch (m_AdType)
		{
		case MobclixManager.AdTypes.FULL_SCREEN:
			{
				Debug.Log("Showing Ad");
				
				// hook up the delegate
				MobclixAndroidManager.fullScreenAdDismissedEvent 	+= OnFullScreenAdFinished;
				MobclixAndroidManager.fullScreenAdDidFailEvent		+= OnFullScreenAdFailed;
				
				if (MobclixAndroid.isFullScreenAdReady())
				{
					// Waiting until the ad is dismissed, so a failure to display it also ends it.
					s_WaitingForAd = true;
					MobclixAndroid.displayFullScreenAd();
				}
				else if (!m_AdRequested) 
				{
					// The request is sent before the flag is set, so a load callback that arrives
					// during this call would find the ad still not awaited.
					MobclixAndroid.requestAndDisplayFullScreenAd();
					s_WaitingForAd = true;
					
					Invoke("OnFullScreenAdTimeout",m_AdTimeout);
				}
				else
				{
					// The ad requested in Start is not ready yet: wait for it as for a new request,
					// with the same timeout.
					s_WaitingForAd = true;
					Invoke("OnFullScreenAdTimeout",m_AdTimeout);
				}
				
				break;
			}
		default:
			{
				// s_WaitingForAd is still set while the first banner load or a forced refresh is
				// pending, and then the show is skipped.
				if (!s_WaitingForAd)
				{
					// hook up the delegate
					MobclixAndroidManager.adDidFailEvent				+= OnBannerFailed;
					
					// Without a frame panel, the scale is unused and only the native banner is
					// shown.
					Vector3 scale = Vector3.one;
					if (null != m_PanelForBannerFrame)
					{
						// Scales the frame's scale from the scene, so showing again gives the same size.
						scale = m_BannerFrameScale;
						scale.x *= m_ScreenDensity;
						scale.y *= m_ScreenDensity;
						m_PanelForBannerFrame.transform.localScale = scale;
						m_PanelForBannerFrame.BringIn();
					}
					
					// Scheduled with Invoke so AdFinished can cancel it if the banner ends sooner.
					if (m_DefaultInterstitialDuration > 0.0f)
					{
						Invoke("OnHideBanner", m_DefaultInterstitialDuration);
					}
					
					// Passing false reveals the banner that Start and each finish leave hidden.
					MobclixAndroid.hideBanner(false);
				}
				else
				{
					Debug.Log("Skipping ad - wasn't ready");
					
					// skip - still waiting for ad
					OnBannerFinished();
				}
				break;
			}
		}
	}
	#endregion
		
	// ----------------------------------------
	// OnFullScreenAdTimeout
	// ----------------------------------------
	#region ON_FULL_SCREEN_AD_TIMEOUT
	protected void OnFullScreenAdTimeout() 
	{
		// Runs m_AdTimeout seconds after a wait began. The guard does nothing if the ad already
		// finished and cleared the flag.
		if (s_WaitingForAd)
		{
			Debug.LogWarning("Mobclix Ad Timeout expired.");
			OnFullScreenAdFinished();
		}
	}
	#endregion

	// ----------------------------------------
	// CreateBanner
	// ----------------------------------------
	#region CREATE_BANNER
	protected void CreateBanner() 
	{
		// Only the first instance creates the native banner and hooks the load and fail events;
		// later ones reuse it.
		if (!s_BannerCreated)
		{
			MobclixAndroidManager.adDidLoadEvent 	+= OnAdDidLoadEvent;
			MobclixAndroidManager.adDidFailEvent 	+= OnBannerLoadFailed;
	
			// Stays true until the first load or load failure, so a DoShowAd call before then
			// skips the banner.
			s_WaitingForAd = true;

			switch (m_AdType)
			{
			case MobclixManager.AdTypes.BANNER_300x250:
				{
					MobclixAndroid.createBanner(MobclixAndroidAd.MEDIUM_RECTANGLE,m_AdPositionX,m_AdPositionY);
					break;
				}
			case MobclixManager.AdTypes.BANNER_320x50:
				{
					MobclixAndroid.createBanner(MobclixAndroidAd.BANNER,m_AdPositionX,m_AdPositionY);
					break;
				}
			default:
				{
					// BANNER_120x600 reaches this branch, so no native banner is created for it.
					Debug.LogError("m_AdType: " + m_AdType + " not supported by plugin currently.");
					break;
				}
			}
		}

		s_BannerCreated = true;
	}
	#endregion

	// ----------------------------------------
	// DestroyBanner
	// ----------------------------------------
	#region DESTROY_BANNER	
	protected void DestroyBanner() 
	{
		MobclixAndroid.destroyBanner();		
	}
	#endregion
	
	// ----------------------------------------
	// CalculateAdPosition
	// ----------------------------------------
	#region CALCULATE_AD_POSITION
	protected void CalculateAdPosition() 
	{
		// Example: an 800x480 screen at density 1.5 with a 320x50 ad and no offsets gives centre
		// 400,240. The half sizes are 160*1.5=240 and 25*1.5=37.5, so the position is 400-240=160
		// and 240-37=203.
		int screenCenterX		= Screen.width / 2;
		int screenCenterY		= Screen.height / 2;
		
		if (m_UsePixelDensityCalc)
		{
			m_ScreenDensity = MobclixAndroid.getScreenDensity();
			Debug.Log ("ScreenDensity = " + m_ScreenDensity);
		}
		
		// The halving is integer division before the density multiply, so an odd width would lose
		// half a unit.
		float adPixelCenterX	= m_AdWidth / 2 * m_ScreenDensity;
		float adPixelCenterY	= m_AdHeight / 2 * m_ScreenDensity;
		m_AdPositionX			= screenCenterX - (int)(adPixelCenterX + (m_BannerOffsetPixelsX * m_ScreenDensity));
		m_AdPositionY			= screenCenterY - (int)(adPixelCenterY + (m_BannerOffsetPixelsY * m_ScreenDensity));
	}
	#endregion
		
	// ----------------------------------------
	// ActivatePanels
	// ----------------------------------------
	#region ACTIVATE_PANELS
	protected void ActivatePanels(bool Activate) 
	{
		// Called with false from Start, and only acts when m_ForcePanelsInactiveAtStart is set.
		// Each panel is skipped when it is unassigned.
		if (m_ForcePanelsInactiveAtStart)
		{
			if (null != m_PanelTransitionForFullScreen)
			{
				m_PanelTransitionForFullScreen.gameObject.SetActiveRecursively(Activate);
			}
			
			if (null != m_PanelForBannerFrame)
			{
				m_PanelForBannerFrame.gameObject.SetActiveRecursively(Activate);
			}		
		}
	}
	#endregion
	#endregion
}
