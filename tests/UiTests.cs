// The display and service rules: gauges, Timer, effects, hotkeys, ad hiding, ads, OpenFeint updates.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests : World
{
	/// <summary>
	/// Each effect is built as a prefab, so playing it makes a clone.
	/// </summary>
	static BasicEffect Fx(string name) { return Host.NewPrefab(name).AddComponent<BasicEffect>(); }
	/// <summary>
	/// Counts direct children named the way Unity names a clone, that is, how many copies of that
	/// effect are playing under the object.
	/// </summary>
	static int Played(Component on, string fx) { return on.transform.Cast<Transform>().Count(t => t.name == fx + "(Clone)"); }

	/// <summary>
	/// In cooldown mode the largest unit shows alone and a fraction rounds up, 0.2 s giving :01;
	/// otherwise 3700 s, one hour one minute forty seconds, shows as 01:40.
	/// </summary>
	[Theory]
	[InlineData(45f, true, ":45")]
	[InlineData(0.2f, true, ":01")]
	[InlineData(90f, true, "01m")]
	[InlineData(3700f, true, "01h")]
	[InlineData(90000f, true, "1d")]
	[InlineData(3700f, false, "01:40")]
	public void GaugeTime_ShowsTheLargestUnitInCooldownModeOrMinutesAndSeconds(float seconds, bool cooldown, string text)
	{
		UIGaugeTime gauge = Make<UIGaugeTime>(g => g.m_CooldownMode = cooldown);
		// False starts the timer with its whole length left, where true would start it elapsed.
		gauge.SetTimer(new Timer(seconds, false));
		gauge.RefreshValueFromTimer();
		Assert.Equal(text, gauge.GetComponent<SpriteText>().Text);
		Assert.False(gauge.GetComponent<SpriteText>().IsHidden());
	}

	[Fact]
	public void GaugeTime_CountdownEachWholeSecondCalloutOnceElapseWhenStopped()
	{
		UIGaugeTime gauge = Make<UIGaugeTime>(g =>
		{
			g.gameObject.AddComponent<UIButton>();
			g.m_CountdownEffect = Fx("Tick");
			g.m_ElapseEffect = Fx("Done");
			UIGaugeTime.TimerCallout callout = new UIGaugeTime.TimerCallout();
			callout.m_Time = 2f;
			callout.m_CalloutEffect = Fx("Hurry");
			g.m_TimerCallouts = new[] { callout };
		});
		Timer timer = new Timer(6f, false);
		gauge.SetTimer(timer);
		foreach (float step in new[] { 0f, 1.5f, 0.3f, 0.3f, 0.5f, 1.5f })		// 6, 4.5, 4.2, 3.9, 3.4, 1.9
		{
			timer.Update(step);
			gauge.RefreshValueFromTimer();
		}
		Assert.Equal(3, Played(gauge, "Tick"));		// 4.5, 3.9 and 1.9 crossed a whole second below 5
		// The two-second callout plays once, when 3.4 drops to 1.9.
		Assert.Equal(1, Played(gauge, "Hurry"));
		Assert.Equal(0, Played(gauge, "Done"));
		timer.Update(5f);
		gauge.RefreshValueFromTimer();
		Assert.Equal(1, Played(gauge, "Done"));
		// On elapse the gauge hides its button and its text.
		Assert.True(gauge.GetComponent<UIButton>().IsHidden());
		Assert.True(gauge.GetComponent<SpriteText>().IsHidden());
	}

	[Fact]
	public void GaugeNumber_OneEffectPerWindowEitherWay_MaxAloneRedrawsWithoutEffect()
	{
		UIGaugeNumber gauge = Make<UIGaugeNumber>(g => { g.m_IncreaseEffect = Fx("Up"); g.m_DecreaseEffect = Fx("Down"); g.m_FormatString = "F0"; });
		// A frame first, so the gauge starts before values arrive.
		Host.Frame();
		gauge.SetValue(5);
		gauge.SetValue(2);		// inside the window: no effect
		Assert.Equal("2", gauge.GetComponent<SpriteText>().Text);
		Host.Advance(0.2f);
		// After 0.2 s the window is over, so dropping to 1 plays the decrease effect.
		gauge.SetValue(1);
		// Only the maximum changes here, so no effect plays.
		gauge.SetValue(1f, 9f);
		Assert.Equal(1, Played(gauge, "Up"));
		Assert.Equal(1, Played(gauge, "Down"));
		Assert.Equal(9f, gauge.m_MaxValue);
	}

	[Fact]
	public void Timer_ClampsAtZeroBothWays()
	{
		// A negative length clamps to zero and counts as elapsed.
		Assert.True(new Timer(-3f, false).GetIsElapsed());
		Timer t = new Timer(2f, true);
		// True starts the timer already elapsed.
		Assert.True(t.GetIsElapsed());
		t.Reset();
		t.Update(0.5f);
		Assert.Equal(new[] { 1.5f, 0.5f }, new[] { t.GetRemaining(), t.GetElapsed() });
		t.Update(5f);
		// Remaining stops at 0 and elapsed at the length, 2.
		Assert.Equal(new[] { 0f, 2f }, new[] { t.GetRemaining(), t.GetElapsed() });
		t.SetLength(4f);
		// A new length does not restart an elapsed timer.
		Assert.False(t.GetIsRunning());
		t.Reset();
		t.SetRemaining(-1f);
		Assert.Equal(0f, t.GetRemaining());
		t.SetRemaining(3f);
		Assert.True(t.GetIsRunning());
	}

	[Fact]
	public void Effects_AttachToNamedNodes_UnmanagedStopAllAndPausedTimeDoesNotCount()
	{
		ObjectEffectListener listener = Make<ObjectEffectListener>();
		GameObject hand = new GameObject("Hand");
		hand.transform.parent = listener.transform;
		Action<string, float, int, string> attach = (fx, duration, channel, node) =>
		{
			BasicEffect effect = Fx(fx);
			Messenger<BasicEffect, float, int, string>.Broadcast(listener.gameObject, "AttachEffect", ref effect, ref duration, ref channel, ref node);
		};
		attach("Glow", 0.5f, -1, "Hand");
		// Missing names no node and null names none; both effects land on the listener's own
		// object.
		attach("Spark", 0f, -1, "Missing");
		attach("Smoke", 0f, -1, null);
		Assert.Equal(1, Played(hand.transform, "Glow"));
		Assert.Equal(new[] { 1, 1 }, new[] { Played(listener, "Spark"), Played(listener, "Smoke") });
		Pause(true);
		Host.Advance(1f);
		Assert.Equal(1, Played(hand.transform, "Glow"));		// the world is paused: its time waits
		Pause(false);
		Host.Advance(0.7f);
		// 0.7 unpaused seconds exceed the 0.5 s duration.
		Assert.Equal(0, Played(hand.transform, "Glow"));
		Send("StopAllEffects");
		// Stopped effects are gone only after a frame passes.
		Host.Frame();
		Assert.Equal(0, listener.transform.Cast<Transform>().Count(t => t.name.EndsWith("(Clone)")));
	}

	[Fact]
	public void Effects_OneShotStaysWherePlayedAndOutlivesItsTarget_AnEffectWithoutLifetimeFollows()
	{
		GameObject tree = Make<Transform>().gameObject, player = Make<Transform>().gameObject;
		BasicEffect splinters = Fx("Splinters");
		splinters.m_Lifetime = 1f;
		// A one-shot with a lifetime and an effect without one, both started at the origin.
		BasicEffect shot = BasicEffect.PlayEffect(tree, splinters), trail = BasicEffect.PlayEffect(player, Fx("Trail"));
		UnityEngine.Object.Destroy(tree);
		player.transform.position = new Vector3(3f, 0f, 0f);
		Host.Advance(0.5f);
		// The one-shot stays at the tree's old place though the tree is destroyed.
		Assert.True(null != shot && shot.transform.position == Vector3.zero);
		// The trail follows the player to x = 3.
		Assert.Equal(new Vector3(3f, 0f, 0f), trail.transform.position);
		Host.Advance(0.6f);
		Assert.True(null == shot);		// its lifetime is over
		BasicEffect.StopEffect(ref trail);
		Host.Frame();
		// Stopping takes a frame to remove the clone.
		Assert.Equal(0, Played(player.transform, "Trail"));
	}

	[Fact]
	public void Hotkey_OnlyTheHighestVisibleButtonOfTheKeyFires()
	{
		List<string> pressed = new List<string>();
		// Each button is visible through its MeshRenderer, has a hotkey priority, and calls a
		// listener that sends GoalCompleteButtonPressed.
		Func<int, bool, UIButton> button = (priority, visible) => Make<UIButton>(b =>
		{
			b.gameObject.AddComponent<MeshRenderer>().enabled = visible;
			b.gameObject.AddComponent<ButtonHotkeyListener>().m_PriorityIndex = priority;
			b.scriptWithMethodToInvoke = b.gameObject.AddComponent<GoalCompleteButtonListener>();
			b.methodToInvoke = "OnButton";
		});
		Messenger.AddListener(new GameObject("Ear"), "GoalCompleteButtonPressed", () => pressed.Add("pressed"));
		button(1, true);
		// The highest index, 5, is hidden and is passed over.
		button(5, false);
		button(3, false);		// hidden, with the index of a visible one
		UIButton high = button(3, true);
		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Host.SetKey(KeyCode.Escape, false);
		// Press, then release over two frames: one press, one call.
		Host.Frame();
		Assert.Single(pressed);
		high.Hide(true);		// hidden now: the next one down answers
		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Assert.Equal(2, pressed.Count);
	}

	[Fact]
	public void HideOnInterstitialAd_HidesAndShowsItsObjects_OnlyWhileEnabled()
	{
		GameObject label = new GameObject("Label");
		HideOnInterstitialAd hide = Make<HideOnInterstitialAd>(h => h.m_ObjectsToHide = new[] { label });
		Send("HideOnInterstitialAd");
		Assert.False(label.active);
		Send("ShowAfterInterstitialAd");
		Assert.True(label.active);
		// Disabled, the component leaves its objects as they are.
		hide.enabled = false;
		Send("HideOnInterstitialAd");
		Assert.True(label.active);
	}

	[Fact]
	public void FullScreenAd_ShownAfterTheTransitionPanel_CompletesWhenDismissed()
	{
		int[] done = Hear("InterstitialAdComplete");
		MobclixManager ad = Make<MobclixManager>(m =>
		{
			m.m_AdType = MobclixManager.AdTypes.FULL_SCREEN;
			m.m_TransitionPanelDuration = 0.5f;
			GameObject panel = new GameObject("Ad-Transition");
			panel.transform.parent = m.transform;
			m.m_PanelTransitionForFullScreen = panel.AddComponent<UIPanel>();
		});
		Host.Frame();
		// Nothing is shown until an ad is asked for.
		Assert.False(Shown("Ad-Transition"));
		Send("ShowInterstitialAd");
		Assert.True(Shown("Ad-Transition"));
		Host.Advance(0.6f);
		Assert.False(MobclixAndroid.FullScreenAdShowing);		// the panel first, then the ad
		Host.Advance(0.5f);
		// Between 0.6 s and 1.1 s after the request, the ad itself is up.
		Assert.True(MobclixAndroid.FullScreenAdShowing);
		Host.Advance(1.5f);
		Assert.False(Shown("Ad-Transition"));
		// After the ad the panel is off screen and completion is sent once.
		Assert.Equal(1, done[0]);
		Send("ShowInterstitialAd");
		Host.Advance(1.1f);
		Assert.True(MobclixAndroid.FullScreenAdShowing);
		ad.OnFullScreenAdFailed("lost");		// the ad service reports it could not show it
		Host.Advance(0.4f);		// the panel goes, before the ad would have ended
		// A failed ad completes the request as well, without waiting out the ad.
		Assert.Equal(2, done[0]);
	}

	[Fact]
	public void OpenFeint_SendsWholePercentRisesOnly_NothingAfterUnlockOrForUnknownIds()
	{
		Make<OpenFeintInterface>();
		Make<OpenFeintInterface>();		// a second copy removes itself
		// A short wait lets the copy go and the interface log on.
		Host.Advance(0.1f);
		Assert.Single(Host.SceneObjects, g => g.name == "OpenFeintInterface");
		Assert.True(OpenFeintInterface.IsLoggedOn());
		// 40.9 is still within 40 %, so only 40.2 and then 41 are sent.
		foreach (float p in new[] { 40.2f, 40.9f, 41f }) OpenFeintInterface.UpdateAchievement(1001, p);
		// Id 5 is not a known achievement, so nothing goes out.
		OpenFeintInterface.UpdateAchievement(5, 50f);
		OpenFeintInterface.UnlockAchievement(1001);
		// The repeat unlock and the update after it send nothing.
		OpenFeintInterface.UnlockAchievement(1001);
		OpenFeintInterface.UpdateAchievement(1001, 99f);
		Assert.Equal(new[] { 40.2f, 41f }, OpenFeintFacade.AchievementUpdates.Select(u => u.Value));
		Assert.Equal(new[] { 1001 }, OpenFeintFacade.Unlocks);
	}
}
