/*
 * Fans each analytics call out to up to three sinks, each gated by its own static flag: a JSON
 * payload sent through DBManager, the Unity path through AnalyticSystem, and Firebase user
 * properties and events. Payloads combine device details from SystemInfo with game state read from
 * Common and Data at the moment of the call, so that state must already be set. A JSON cache kept
 * in memory and mirrored to SecuredPlayerPrefs is held apart, and none of the send methods here
 * read or write it.
 */
using UnityEngine;

/// <summary>
/// Unity ve Firebase analitiklerini kullanir
/// </summary>
public class YetiAnalytics {
	public static bool sendYetiAnalytics = false;
	public static bool sendUnityAnalytics = true;
	public static bool sendFirebaseAnalytics = true;

	/// <summary>
	/// Backing field, null until the cache getter first runs; clearCache empties it but leaves it
	/// non-null.
	/// </summary>
	public static JSONObject m_cache;

	/// <summary>
	/// Get or set cache to the JSONObject in the memory
	/// </summary>
	/// <value>The cache.</value>
	public static JSONObject cache{
		// Loads lazily: the first read parses the stored string if the key exists, else starts an
		// empty JSON object, and later reads return that same object until it is set again.
		get{
			if(m_cache == null) {
				if(SecuredPlayerPrefs.HasKey("yetiAnalyticsCache")) {
					m_cache = JSONObject.Create(SecuredPlayerPrefs.GetString("yetiAnalyticsCache"));
				} else {
					m_cache = new JSONObject(JSONObject.Type.OBJECT);
				}
			}
			return m_cache;
		}
		set{
			// Setting replaces the object and rewrites the stored string at once.
			m_cache = value;
			SecuredPlayerPrefs.SetString("yetiAnalyticsCache", m_cache.ToString());
		}
	}

	/// <summary>
	/// Adds the json object to the local cache
	/// </summary>
	/// <param name="_json">Json.</param>
	public static void addToCache(JSONObject _json) {
		// Goes through the getter so the stored cache is loaded first, then rewrites the whole
		// serialized cache on every add.
		cache.Add(_json);
		SecuredPlayerPrefs.SetString("yetiAnalyticsCache", cache.ToString());
	}

	/// <summary>
	/// Clears the local cache
	/// </summary>
	public static void clearCache() {
		// An unloaded cache has nothing in memory to clear; the key is deleted either way, and
		// afterwards the getter returns the cleared object rather than reloading.
		if(m_cache != null) {
			m_cache.Clear();
		}
		SecuredPlayerPrefs.DeleteKey("yetiAnalyticsCache");
	}

	/// <summary>
	/// Sends the property to Firebase
	/// </summary>
	/// <param name="_propertyTag">Property tag.</param>
	/// <param name="_property">Property.</param>
	public static void sendProperty(string _propertyTag, string _property) {
		// Values are sent as strings, so the caller converts numbers first, as start does for
		// installCount.
		if(sendFirebaseAnalytics) {
			Firebase.Analytics.FirebaseAnalytics.SetUserProperty(
				_propertyTag,
				_property);
		}
	}

	/// <summary>
	/// Send to all registered analitics
	/// </summary>
	public static void start(int _installAdd = 0, string _version = "-1", string _deviceId = "") {
		// The JSON payload takes its device id from SystemInfo, while the Firebase deviceId
		// property uses the _deviceId argument, which defaults to an empty string.
		if(sendYetiAnalytics) {
			JSONObject _json = new JSONObject(JSONObject.Type.OBJECT);
			_json.AddField("type", "device");
			_json.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
			_json.AddField("installCount", _installAdd);
			_json.AddField("platform", Application.platform.ToString());
			_json.AddField("operatingSystem", SystemInfo.operatingSystem);
			_json.AddField("operatingSystemFamily", SystemInfo.operatingSystemFamily.ToString());
			_json.AddField("deviceModel", SystemInfo.deviceModel);
			_json.AddField("deviceName", SystemInfo.deviceName);
			_json.AddField("graphicsMemorySize", SystemInfo.graphicsMemorySize);
			_json.AddField("processorCount", SystemInfo.processorCount);
			_json.AddField("supportsShadows", SystemInfo.supportsShadows ? 1 : 0);
			_json.AddField("systemMemorySize", SystemInfo.systemMemorySize);
			_json.AddField("appVersion", Application.version);

			DBManager.sendYetiAnalytics(_json);
		}

		if(sendUnityAnalytics) {
			AnalyticSystem.sendStart();
		}

		if(sendFirebaseAnalytics) {
			// With default arguments these properties become 0, -1 and an empty string.
			sendProperty("installCount", _installAdd.ToString());
			sendProperty("appVersion", _version);
			sendProperty("deviceId", _deviceId);
		}
	}

	/// <summary>
	/// Sends new game
	/// </summary>
	public static void game() {
		// Common.selectedBus indexes Data.parties.list directly, so it must be a valid index
		// whenever the JSON or Firebase sink is on.
		if(sendYetiAnalytics) {
			JSONObject _json = new JSONObject(JSONObject.Type.OBJECT);
			_json.AddField("type", "game");
			_json.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
			_json.AddField("gameId", Common.gameId);
			_json.AddField("partyId", Common.selectedBus);
			_json.AddField("partyName", Data.parties.list[Common.selectedBus]["name"].str);
			_json.AddField("leaderId", Common.selectedLeader);

			DBManager.sendYetiAnalytics(_json);
		}

		if(sendUnityAnalytics) {
			AnalyticSystem.sendNewGame();
		}

		if(sendFirebaseAnalytics) {
			// Sets the party name as a user property in addition to logging the game event, which
			// also carries gameMode, unlike the JSON payload.
			sendProperty("parti", Data.parties.list[Common.selectedBus]["name"].str);

			Firebase.Analytics.FirebaseAnalytics.LogEvent ("game", new Firebase.Analytics.Parameter[] { 
				new Firebase.Analytics.Parameter ("deviceId", SystemInfo.deviceUniqueIdentifier),
				new Firebase.Analytics.Parameter ("gameId", Common.gameId),
				new Firebase.Analytics.Parameter ("gameMode", Common.selectedGameMode), 
				new Firebase.Analytics.Parameter ("partyId", Common.selectedBus),
				new Firebase.Analytics.Parameter ("partyName", Data.parties.list[Common.selectedBus]["name"].str),
				new Firebase.Analytics.Parameter ("leaderId", Common.selectedLeader),
			});
		}
	}

	/// <summary>
	/// Sends new event
	/// </summary>
	/// <param name="_event">Event.</param>
	/// <param name="_action">Action.</param>
	/// <param name="_str_val">Str value.</param>
	/// <param name="_float_val1">Float value1.</param>
	/// <param name="_float_val2">Float value2.</param>
	/// <param name="_float_val3">Float value3.</param>
	/// <param name="_fps_avg">Fps avg.</param>
	public static void sendEvent(string _event, string _action, string _str_val = "", float _float_val1 = 0, float _float_val2 = 0, float _float_val3 = 0, float _fps_avg = 0) {
		if(sendYetiAnalytics) {
			JSONObject _json = new JSONObject(JSONObject.Type.OBJECT);
			_json.AddField("type", "event");
			_json.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
			_json.AddField("scene", SceneTransition.getCurrentScene());
			_json.AddField("cash", Common.cash);
			// days counts elapsed days as totalDays minus daysLeft: with totalDays 30 and daysLeft
			// 12 it records 18.
			_json.AddField("days", Data.json["defaults"]["totalDays"].i - Common.daysLeft);
			_json.AddField("escorts", Common.policeEscort);
			_json.AddField("guards", Common.guards);
			_json.AddField("city", Common.currentCity);
			_json.AddField("level", Common.selectedLevel);

			_json.AddField("event", _event);
			_json.AddField("action", _action);
			_json.AddField("str_val", _str_val);
			_json.AddField("float_val1", _float_val1);
			_json.AddField("float_val2", _float_val2);
			_json.AddField("float_val3", _float_val3);
			_json.AddField("fps_avg", _fps_avg);

			DBManager.sendYetiAnalytics(_json);
		}

		if(sendUnityAnalytics) {
			AnalyticSystem.sendEvent(_event, _action, _str_val, _float_val1, _float_val2, _float_val3, _fps_avg);
		}

		// Firebase receives the standard select-content event name with gameMode added, but
		// without deviceId or fps_avg, so the two payloads differ.
		if(sendFirebaseAnalytics) {
			Firebase.Analytics.FirebaseAnalytics.LogEvent (
				Firebase.Analytics.FirebaseAnalytics.EventSelectContent, new Firebase.Analytics.Parameter[] { 
				new Firebase.Analytics.Parameter ("gameMode", Common.selectedGameMode), 
				new Firebase.Analytics.Parameter ("scene", SceneTransition.getCurrentScene()),
				new Firebase.Analytics.Parameter ("cash", Common.cash),
				new Firebase.Analytics.Parameter ("days", Data.json["defaults"]["totalDays"].i - Common.daysLeft),
				new Firebase.Analytics.Parameter ("escorts", Common.policeEscort),
				new Firebase.Analytics.Parameter ("guards", Common.guards),
				new Firebase.Analytics.Parameter ("city", Common.currentCity),
				new Firebase.Analytics.Parameter ("level", Common.selectedLevel),
				new Firebase.Analytics.Parameter ("event", _event),
				new Firebase.Analytics.Parameter ("action", _action),
				new Firebase.Analytics.Parameter ("str_val", _str_val),
				new Firebase.Analytics.Parameter ("float_val1", _float_val1),
				new Firebase.Analytics.Parameter ("float_val2", _float_val2),
				new Firebase.Analytics.Parameter ("float_val3", _float_val3),
			});
		}
	}
}
