/*
 * Static wrappers that forward to the FlurryAndroid class: init opens a session with the given
 * key, save ends it, and the two log methods record an event with or without string parameters.
 */
using UnityEngine;
using System.Collections.Generic;


public class MetricsInterface : MonoBehaviour
{
    public static void logEventWithParameters( string metricEvent, Dictionary<string, string> parameters  )
    {
        FlurryAndroid.logEvent( metricEvent, parameters );
    }

    public static void logEvent( string metricEvent )
    {
        FlurryAndroid.logEvent( metricEvent );
    }

    public static void init( string key)
    {
        FlurryAndroid.onStartSession( key );
    }

    public static void save()
    {
        FlurryAndroid.onEndSession();
    }
}
