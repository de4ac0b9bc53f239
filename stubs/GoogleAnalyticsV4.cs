// Stand-in for Google Analytics v4 (GoogleAnalyticsV4), an analytics service: a small working replacement, not
// its code. Each hit is written out as one log line.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log(string.Format("Analytics event: {0} / {1} / {2} / {3}", eventCategory, eventAction, eventLabel, value));
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Debug.Log(string.Format("Analytics timing: {0} / {1} ms / {2} / {3}", timingCategory, timingInterval, timingName, timingLabel));
	}
}
