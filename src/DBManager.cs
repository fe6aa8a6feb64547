/*
 * Sends game data to a web server and returns the replies through callbacks. Static entry points
 * check connectivity, then the lazily created persistent instance builds a JSON payload of device
 * fields plus call-specific fields, encrypts it into one form field and posts it from a coroutine.
 * The coroutine turns the decrypted response into a ServerResult for the caller. Analytics events
 * are cached, and the next event sent while online flushes the cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class DBManager : MonoBehaviour {

	private static DBManager mInstance;

	/// <summary>
	/// Creates a "DBManager" GameObject on first use; DontDestroyOnLoad keeps it, so running
	/// request coroutines survive scene changes.
	/// </summary>
	private static DBManager getInstance()
	{
		if(mInstance == null)
		{
			GameObject container = new GameObject("DBManager");
			mInstance = container.AddComponent<DBManager>();
			DontDestroyOnLoad(mInstance);
		}
		
		return mInstance;
	}
	
    public static void sendYetiAnalytics(JSONObject _jsonData)
    {
        // Every event enters the cache; offline events are marked onlineState 1 and online ones 0,
        // and only an online event triggers a send.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            _jsonData.AddField("onlineState", 1);
            YetiAnalytics.addToCache(_jsonData);
            return;
        }
        else
        {

            _jsonData.AddField("onlineState", 0);
            YetiAnalytics.addToCache(_jsonData);
            getInstance().sendYetiAnalyticsClass();
        }
    }
    #region DB MANAGER FUNCITONS

    public delegate void ResultAction(ServerResult _result);

    /// <summary>
    /// Each entry point follows one pattern: when offline, checkInternet reports the failure
    /// synchronously and no request is built.
    /// </summary>
    public static void login(ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().loginClass(_action);
	}

	public static void startGame(ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().startGameClass(_action);
	}

	public static void sendScore(int _score, float _votesRatio, ResultAction _action)
	{
		if(getInstance().checkInternet(_action))
        {
            // The score goes to GameCenterManager only when online, before the server request is
            // started.
            GameCenterManager.ReportScore(_score);
            getInstance().sendScoreClass(_score, _votesRatio, _action);
        }
	}

	public static void leaderboard(int _gameMode, int _type, ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().leaderboardClass(_gameMode, _type, _action);
	}

	public static void offers(ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().offersClass(_action);
	}

	public static void validateOffer(string _validateLink, ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().validateOfferClass(_validateLink, _action);
	}
	public static void checkServer(ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().checkServerClass(_action);
	}


	public static void validatePurchase(JSONObject _extraData, ResultAction _action)
	{
		if(getInstance().checkInternet(_action)) getInstance().validatePurchaseClass(_extraData, _action);
	}
    #endregion

    #region Actual Function Wrappers
    public void sendYetiAnalyticsClass()
    {
        JSONObject formJson = new JSONObject(JSONObject.Type.OBJECT);
        // The whole cache, including the event just added, goes out in one request and the cache
        // is then cleared; no callback is passed, so the reply is not read.
        formJson.AddField("cache", YetiAnalytics.cache.Copy());
        YetiAnalytics.clearCache();
        StartCoroutine(sendDataToServer("yetiAnalytics.php", encryptedForm(formJson), null));
    }

    private JSONObject prepareJsonToSend()
    {
        JSONObject formJson = new JSONObject(JSONObject.Type.OBJECT);
        // Base fields sent with every request except the analytics flush.
        formJson.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        formJson.AddField("platform", Application.platform.ToString());
        formJson.AddField("appVersion", Application.version);
        formJson.AddField("deviceName", SystemInfo.deviceName);
        formJson.AddField("debugState", Data.json["debugMode"].b ? 1 : 0);
        return formJson;
    }
    public void loginClass(ResultAction _action)
	{
        JSONObject formJson = prepareJsonToSend();
        StartCoroutine(sendDataToServer("login.php", encryptedForm(formJson), _action));
	}

	public void startGameClass(ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();
		formJson.AddField("gameMode", Common.selectedGameMode);
		formJson.AddField("gameId", Common.gameId);
		string partyInfo = string.Empty;
		// Only a newly created party sends its design, five values joined by "|", e.g.
		// "red|3|blue|ABC|Alpha"; otherwise partyData is empty and partyId alone identifies the
		// chosen bus.
		if(Common.selectedBus == Data.NEW_PARTY_BUS)
		{
			partyInfo += PartyCreator.selectedColor1;
			partyInfo += "|" + PartyCreator.selectedLogo;
			partyInfo += "|" + PartyCreator.selectedLogoColor;
			partyInfo += "|" + PartyCreator.selectedShortName;
			partyInfo += "|" + PartyCreator.selectedLongName;
		}
		formJson.AddField("partyData", partyInfo);
		formJson.AddField("partyId", Common.selectedBus);
		formJson.AddField("leaderName", Common.selectedLeaderName);
		formJson.AddField("leaderCity", Common.selectedLeaderCity);

		StartCoroutine(sendDataToServer("startGame.php", encryptedForm(formJson), _action));
	}

	public void sendScoreClass(int _score, float _votesRatio, ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();
		formJson.AddField("gameMode", Common.selectedGameMode);
		formJson.AddField("gameId", Common.gameId);
		formJson.AddField("score", _score);
		formJson.AddField("votesRatio", _votesRatio);

		string partyInfo = string.Empty;
		// Same party encoding as startGameClass.
		if(Common.selectedBus == Data.NEW_PARTY_BUS)
		{
			partyInfo += PartyCreator.selectedColor1;
			partyInfo += "|" + PartyCreator.selectedLogo;
			partyInfo += "|" + PartyCreator.selectedLogoColor;
			partyInfo += "|" + PartyCreator.selectedShortName;
			partyInfo += "|" + PartyCreator.selectedLongName;
		}
		formJson.AddField("partyData", partyInfo);
		formJson.AddField("partyId", Common.selectedBus);
		formJson.AddField("leaderName", Common.selectedLeaderName);
		formJson.AddField("leaderCity", Common.selectedLeaderCity);

		StartCoroutine(sendDataToServer("sendScore.php", encryptedForm(formJson), _action));
	}

	public void leaderboardClass(int _gameMode, int _type, ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();
		formJson.AddField("gameMode", _gameMode);
		formJson.AddField("type", _type);

		StartCoroutine(sendDataToServer("leaderboard.php", encryptedForm(formJson), _action));
	}

	public void offersClass(ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();

		StartCoroutine(sendDataToServer("offers.php", encryptedForm(formJson), _action));
	}

	public void validateOfferClass(string _validateLink, ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();

		// The link is passed on unchanged; sendDataToServer uses it as-is when it contains "://".
		StartCoroutine(sendDataToServer(_validateLink, encryptedForm(formJson), _action));
	}

	public void checkServerClass(ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();

		StartCoroutine(sendDataToServer("checkServer.php", encryptedForm(formJson), _action));
	}

	public void validatePurchaseClass(JSONObject _extraData, ResultAction _action)
	{
		JSONObject formJson = prepareJsonToSend();
		// The extra fields are merged onto the base device fields, so the server receives both in
		// one object.
		formJson.Merge(_extraData);

        Debug.Log("formJson: " + formJson);

		StartCoroutine(sendDataToServer("validatePurchase.php", encryptedForm(formJson), _action));
	}

    #endregion

    #region Networking
    public WWWForm encryptedForm(JSONObject _json)
	{
		WWWForm form = new WWWForm();
		// The whole payload is serialized, encrypted and sent as the single "data" field.
		form.AddField("data", Encryption.Encrypt(_json.ToString()));
		return form;
	}

	public bool checkInternet(ResultAction _action)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			// This callback runs before checkInternet returns, unlike server replies, which arrive
			// later from the coroutine.
			_action(new ServerResult(false, "no_internet"));
			return false;
		}

		return true;
	}

	IEnumerator sendDataToServer(string _phpFile, WWWForm _form, ResultAction _action)
	{
		// Example: "login.php" becomes Common.SITE_ROOT + "login.php", while an address containing
		// "://" is used unchanged.
		WWW www = new WWW(_phpFile.IndexOf("://") != -1 ? _phpFile : Common.SITE_ROOT + _phpFile, _form);

		// Suspends the coroutine until the request finishes, successfully or not.
		yield return www;

		if(_action != null)
		{
			// Transport errors pass the error text through with success false.
			if(!string.IsNullOrEmpty(www.error))
			{
				_action(new ServerResult(false, www.error));
			}
			else
			{
				string result = Regex.Unescape(Encryption.Decrypt(www.text));
				// A decrypted "null" or empty body counts as failure and hands the caller "{}", an
				// empty JSON object, as data.
				if(result == "null" || result == string.Empty)
				{
					_action(new ServerResult(false, "{}"));
				}
				else
				{
					_action(new ServerResult(true, result));
				}
			}
		}
		// Runs whether or not a callback was given, releasing the request.
		www.Dispose();
	}
    #endregion
}
