// Stand-ins for outside services that are not rebuilt (Flurry analytics, Mobclix ads, Etcetera alert):
// plain replacements that print what the service would do and answer the way the game expects.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	/// <summary>Host/test record: every logged event as "name" or "name {key=value, ...}".</summary>
	public static readonly List<string> Events = new List<string>();

	internal static void Reset() { Events.Clear(); }

	public static void onStartSession(string apiKey) { Debug.Log("Flurry: session started"); }

	public static void onEndSession() { Debug.Log("Flurry: session ended"); }

	public static void logEvent(string eventName) { logEvent(eventName, null); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		string line = eventName;
		if (null != parameters)
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> p in parameters) pairs.Add(p.Key + "=" + p.Value);
			line += " {" + string.Join(", ", pairs) + "}";
		}
		Events.Add(line);
		Debug.Log("Flurry event: " + line);
	}
}

public enum MobclixAndroidAd { BANNER, MEDIUM_RECTANGLE }

public static class MobclixAndroidManager
{
	public static event Action adDidLoadEvent;
	public static event Action<string> adDidFailEvent;
	public static event Action fullScreenAdDismissedEvent;
	public static event Action<string> fullScreenAdDidFailEvent;

	internal static void Reset()
	{
		adDidLoadEvent = null;
		adDidFailEvent = null;
		fullScreenAdDismissedEvent = null;
		fullScreenAdDidFailEvent = null;
	}

	internal static void AdLoaded() { if (null != adDidLoadEvent) adDidLoadEvent(); }
	internal static void FullScreenDismissed() { if (null != fullScreenAdDismissedEvent) fullScreenAdDismissedEvent(); }
	internal static void FullScreenFailed(string error) { if (null != fullScreenAdDidFailEvent) fullScreenAdDidFailEvent(error); }
}

// Once requested, a full-screen ad stays ready; one shown is dismissed 1 s later. A banner loads at once.
public static class MobclixAndroid
{
	const float FullScreenAdTime = 1.0f;
	static bool s_FullScreenRequested;

	/// <summary>Host/test state: a full-screen ad is on screen.</summary>
	public static bool FullScreenAdShowing { get; private set; }
	/// <summary>Host/test state: a banner exists and is not hidden.</summary>
	public static bool BannerShowing { get { return s_Banner && !s_BannerHidden; } }
	static bool s_Banner;
	static bool s_BannerHidden;

	internal static void Reset()
	{
		MobclixAndroidManager.Reset();
		s_FullScreenRequested = FullScreenAdShowing = s_Banner = s_BannerHidden = false;
	}

	public static float getScreenDensity() { return 1.0f; }

	public static void requestFullScreenAd() { s_FullScreenRequested = true; }

	public static bool isFullScreenAdReady() { return s_FullScreenRequested && !FullScreenAdShowing; }

	public static void requestAndDisplayFullScreenAd()
	{
		requestFullScreenAd();
		displayFullScreenAd();
	}

	public static void displayFullScreenAd()
	{
		if (!isFullScreenAdReady())
		{
			PluginClock.After(0.0f, () => MobclixAndroidManager.FullScreenFailed("no full screen ad ready"));
			return;
		}
		FullScreenAdShowing = true;
		Debug.Log("Mobclix: full screen ad shown");
		PluginClock.After(FullScreenAdTime, () =>
		{
			FullScreenAdShowing = false;
			Debug.Log("Mobclix: full screen ad dismissed");
			MobclixAndroidManager.FullScreenDismissed();
		});
	}

	public static void createBanner(MobclixAndroidAd adType, int x, int y)
	{
		s_Banner = true;
		Debug.Log("Mobclix: banner " + adType + " created at " + x + "," + y);
		getAd();
	}

	public static void getAd() { PluginClock.After(0.0f, MobclixAndroidManager.AdLoaded); }

	public static void hideBanner(bool shouldHide)
	{
		s_BannerHidden = shouldHide;
		Debug.Log("Mobclix: banner " + (shouldHide ? "hidden" : "shown"));
	}

	public static void destroyBanner()
	{
		s_Banner = false;
		Debug.Log("Mobclix: banner destroyed");
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void Reset() { alertButtonClickedEvent = null; }

	internal static void Clicked(string button) { if (null != alertButtonClickedEvent) alertButtonClickedEvent(button); }
}

// The alert is printed; the host answers it with AnswerAlert.
public static class EtceteraAndroid
{
	/// <summary>Host/test state: the open alert as { title, message, positive, negative }, or null.</summary>
	public static string[] OpenAlert { get; private set; }

	internal static void Reset()
	{
		EtceteraAndroidManager.Reset();
		OpenAlert = null;
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		OpenAlert = new string[] { title, message, positiveButton, negativeButton };
		Debug.Log("Alert: " + title + " - " + message + " [" + positiveButton + "] [" + negativeButton + "]");
	}

	/// <summary>Host call: clicks a button of the open alert (raises alertButtonClickedEvent); false if none is open.</summary>
	public static bool AnswerAlert(string buttonText)
	{
		if (null == OpenAlert) return false;
		OpenAlert = null;
		Debug.Log("Alert answered: " + buttonText);
		EtceteraAndroidManager.Clicked(buttonText);
		return true;
	}
}
