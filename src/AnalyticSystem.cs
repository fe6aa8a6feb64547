/*
 * Sends Unity Analytics custom events through static helpers. sendEvent builds each event name
 * from its two parts and attaches a snapshot of the current game state read from shared static
 * game data, alongside the caller's string, three floats and average frame rate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class AnalyticSystem : MonoBehaviour {
	
	public static void sendStart ()
	{
		// The version is part of the event name, so version "1.2" sends "firstStartV1.2" and each
		// version is counted separately.
		Analytics.CustomEvent("firstStartV" + Application.version);
	}

	public static void sendNewGame ()
	{
		Analytics.CustomEvent("newGame");
    }
	
	public static void sendEvent(string _event, string _action, string _str_val, float _float_val1, float _float_val2, float _float_val3, float _fps_avg)
	{
		// Example: _event "shop" with _action "buy" gives "event_shop_buy".
		string tmpCustomEventName = "event_" + _event + "_" + _action;

		Dictionary<string, object> tmpAnalyticsDict = new Dictionary<string, object>();
		tmpAnalyticsDict.Add("event", _event);
		tmpAnalyticsDict.Add("action", _action);
		tmpAnalyticsDict.Add("gameMode", Common.selectedGameMode);
		tmpAnalyticsDict.Add("scene", SceneTransition.getCurrentScene());
		tmpAnalyticsDict.Add("cash", Common.cash);
		// Records days elapsed, not days left: totalDays 30 with 12 left records 18.
		tmpAnalyticsDict.Add("days", (Data.json["defaults"]["totalDays"].i - Common.daysLeft));
		tmpAnalyticsDict.Add("escorts", Common.policeEscort);
		tmpAnalyticsDict.Add("guards", Common.guards);
		tmpAnalyticsDict.Add("city", Common.currentCity);
		tmpAnalyticsDict.Add("level", Common.selectedLevel);
		tmpAnalyticsDict.Add("str_val", _str_val);
		tmpAnalyticsDict.Add("float_val1", _float_val1);
		tmpAnalyticsDict.Add("float_val2", _float_val2);
		tmpAnalyticsDict.Add("float_val3", _float_val3);
		tmpAnalyticsDict.Add("fps_avg", _fps_avg);

		Analytics.CustomEvent(tmpCustomEventName, tmpAnalyticsDict);
	}
}
