/*
 * Holds the game's save state as static properties backed by SecuredPlayerPrefs, with most keys
 * ending in prefSuffix so each bus and game mode keeps its own save, and each getter storing a
 * default the first time its key is missing. The vote map (turkiye) and the poll map
 * (turkiyeSurvey) are JSON objects cached in static fields and written back to prefs after each
 * change. The caches are not keyed by the suffix, so setPrivateTurkeyNull clears them for a
 * reload. Vote changes go through addVotes, which either shifts the player's share and rescales
 * the rivals or spreads random shares, while makeSurvey derives noisy poll copies from the true
 * shares. nextDay, randomEvent, nextVotesPeriod and resetGame drive the day, event and term cycle
 * on top of this state, and several setters also push their values into UI Text objects found by
 * name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Common
{
    public static string SITE_ROOT = "https://secim.ralsaren.net/";

    public static int sentButce;
    /// <summary>
    /// Raised by the daysLeft setter whenever the day count changes and cleared by randomEvent, so
    /// at most one event roll happens per day change.
    /// </summary>
    public static bool willRandomEvent;
    /// <summary>
    /// Lazy cache of the owned-items JSON for the current save; prepareOwnedItems fills it and
    /// resetGame clears it.
    /// </summary>
    private static JSONObject ownedItems;
    public static int selectedLevel;
    /// <summary>
    /// Cached vote map behind turkiye, saved under "turkiye2018" plus prefSuffix; null means the
    /// next access reloads it.
    /// </summary>
    private static JSONObject m_turkiye;
    /// <summary>
    /// Cached poll map behind turkiyeSurvey, saved under "turkiyeSurvey" plus prefSuffix.
    /// </summary>
    private static JSONObject m_turkiyeSurvey;

    /// <summary>
    /// Like the other settings below, reading a missing key first stores the default (0 here), so
    /// after the first read the key exists. This key has no prefSuffix and is shared by all saves.
    /// </summary>
    public static int controllerType {
        get {
            if(!SecuredPlayerPrefs.HasKey("controllerType"))
            {
                SecuredPlayerPrefs.SetInt("controllerType", 0);
            }
            return SecuredPlayerPrefs.GetInt("controllerType");
        }
        set {
            SecuredPlayerPrefs.SetInt("controllerType", value);
        }
    }

    public static int selectedGameMode {
        get {
            if(!SecuredPlayerPrefs.HasKey("selectedGameMode"))
            {
                SecuredPlayerPrefs.SetInt("selectedGameMode", 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedGameMode");
        }
        set {
            SecuredPlayerPrefs.SetInt("selectedGameMode", value);
        }
    }

    /// <summary>
    /// Stored as int 1 or 0; any stored value other than 1 reads as false. Global because the key
    /// has no prefSuffix.
    /// </summary>
    public static bool hasStarted {
        get {
            if(!SecuredPlayerPrefs.HasKey("hasStarted"))
            {
                SecuredPlayerPrefs.SetInt("hasStarted", 0);
            }
            return SecuredPlayerPrefs.GetInt("hasStarted") == 1 ? true : false;
        }
        set {
            SecuredPlayerPrefs.SetInt("hasStarted", value == true ? 1 : 0);
        }
    }

    /// <summary>
    /// -1 means not yet loaded; the first read fills it from prefs and later reads return the cache
    /// without touching prefs.
    /// </summary>
    private static int m_selectedBus = -1;
    public static int selectedBus {
        get {
            int _gameMode = selectedGameMode;
            // TEST mode reads the mode 0 key, so test runs share the casual bus choice. The setter
            // updates the cache and stores under the raw selectedGameMode number.
            if(selectedGameMode == GameMode.TEST)
                _gameMode = 0;
            if(m_selectedBus == -1)
            {
                if(!SecuredPlayerPrefs.HasKey("selectedBus_" + _gameMode))
                {
                    SecuredPlayerPrefs.SetInt("selectedBus_" + _gameMode, 0);
                }
                m_selectedBus = SecuredPlayerPrefs.GetInt("selectedBus_" + _gameMode);
            }
            return m_selectedBus;
        }
        set {
            m_selectedBus = value;
            SecuredPlayerPrefs.SetInt("selectedBus_" + selectedGameMode, value);
        }
    }

    //casualsa her party icin, ayri savemiz varsa "_party.id" eklenebilir. (diger oyun modlari icin gerekmiyor)
    //casual: 0, story: 1, 2&3 diger mod'lar(login required)
    public static string prefSuffix {
        // Example: bus 3 in mode 1 gives "_3_1"; in TEST mode the mode part is forced to 0, giving
        // "_3_0". Every per-save key appends this, so changing bus or mode switches to another
        // save.
        get {
            if(selectedGameMode == GameMode.TEST)
                return "_" + selectedBus + "_0";

            return "_" + selectedBus + "_" + selectedGameMode;
        }
    }

    public static int createGameId()
    {
        // Unity's int Range excludes the upper bound, so ids run from 1000000 to 9999998 and
        // always have seven digits.
        return UnityEngine.Random.Range(1000000, 9999999);
    }

    public static bool iAmTheRuler {
        get {
            if(!SecuredPlayerPrefs.HasKey("iAmTheRuler" + prefSuffix))
            {
                // Defaults to true only for mode 0 with bus 0; every other bus or mode starts out
                // not ruling. resetGame deletes the key so this default is worked out again.
                if(selectedGameMode == 0 && selectedBus == 0) //casual
                {
                    SecuredPlayerPrefs.SetInt("iAmTheRuler" + prefSuffix, 1);
                }
                else 
                {
                    SecuredPlayerPrefs.SetInt("iAmTheRuler" + prefSuffix, 0);
                }
            }
            return SecuredPlayerPrefs.GetInt("iAmTheRuler" + prefSuffix) == 1 ? true : false;
        }
        set {
            SecuredPlayerPrefs.SetInt("iAmTheRuler" + prefSuffix, value == true ? 1 : 0);
        }
    }

    public static int theRulerPartyId {
        get {
            if(!SecuredPlayerPrefs.HasKey("theRulerPartyId" + prefSuffix))
            {
                // Defaults to 0 in mode 0 and -1 otherwise; randomEvent lets a ruling party open
                // buildings only when this is above -1.
                if(selectedGameMode == 0) //casual
                {
                    SecuredPlayerPrefs.SetInt("theRulerPartyId" + prefSuffix, 0);
                }
                else 
                {
                    SecuredPlayerPrefs.SetInt("theRulerPartyId" + prefSuffix, -1);
                }
            }
            return SecuredPlayerPrefs.GetInt("theRulerPartyId" + prefSuffix);
        }
        set {
            SecuredPlayerPrefs.SetInt("theRulerPartyId" + prefSuffix, value);
        }
    }

    public static float previousVotes {
        get {
            if(!SecuredPlayerPrefs.HasKey("previousVotes" + prefSuffix))
            {
                // The first read stores the current national share from getVotesForTurkiye as the
                // baseline that getDifficultyForGames compares against.
                SecuredPlayerPrefs.SetFloat("previousVotes" + prefSuffix, Common.getVotesForTurkiye());
            }
            return SecuredPlayerPrefs.GetFloat("previousVotes" + prefSuffix);
        }
        set {
            SecuredPlayerPrefs.SetFloat("previousVotes" + prefSuffix, value);
        }
    }

    public static int votesYear
    {
        get {
            if(!SecuredPlayerPrefs.HasKey("votesYear" + prefSuffix))
            {
                // Starts at 2018 and resetGame writes 2018 back.
                SecuredPlayerPrefs.SetInt("votesYear" + prefSuffix, 2018);
            }
            return SecuredPlayerPrefs.GetInt("votesYear" + prefSuffix);
        }
        set {
            SecuredPlayerPrefs.SetInt("votesYear" + prefSuffix, value);
        }
    }

    public static bool resultShown {
        get {
            // Global key with no prefSuffix, cleared by nextVotesPeriod and resetGame.
            if(!SecuredPlayerPrefs.HasKey("resultShown"))
            {
                SecuredPlayerPrefs.SetInt("resultShown", 0);
            }
            return SecuredPlayerPrefs.GetInt("resultShown") == 1 ? true : false;
        }
        set {
            SecuredPlayerPrefs.SetInt("resultShown", value == true ? 1 : 0);
        }
    }

    public static int      gameId            {
        get {
            if(!SecuredPlayerPrefs.HasKey("gameId" + prefSuffix))
            {
                // -1 marks no game id; resetGame writes -1 back.
                SecuredPlayerPrefs.SetInt("gameId" + prefSuffix, -1);
            }
            return SecuredPlayerPrefs.GetInt("gameId" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("gameId" + prefSuffix, value);
        }
    }

    public static int      selectedSkin            {
        get {
            if(!SecuredPlayerPrefs.HasKey("selectedSkin" + prefSuffix))
            {
                SecuredPlayerPrefs.SetInt("selectedSkin" + prefSuffix, 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedSkin" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("selectedSkin" + prefSuffix, value);
        }
    }

    public static int      selectedSong            {
        get {
            if(!SecuredPlayerPrefs.HasKey("selectedSong" + prefSuffix))
            {
                SecuredPlayerPrefs.SetInt("selectedSong" + prefSuffix, 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedSong" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("selectedSong" + prefSuffix, value);
        }
    }

    public static int      selectedLeader            {
        get {
            if(!SecuredPlayerPrefs.HasKey("selectedLeader" + prefSuffix))
            {
                // -1 means no leader chosen yet; resetGame writes -1 back.
                SecuredPlayerPrefs.SetInt("selectedLeader" + prefSuffix, -1);
            }
            return SecuredPlayerPrefs.GetInt("selectedLeader" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("selectedLeader" + prefSuffix, value);
        }
    }

    public static string      selectedLeaderName            {
        get {
            if(!SecuredPlayerPrefs.HasKey("selectedLeaderName" + prefSuffix))
            {
                SecuredPlayerPrefs.SetString("selectedLeaderName" + prefSuffix, string.Empty);
            }
            return SecuredPlayerPrefs.GetString("selectedLeaderName" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetString("selectedLeaderName" + prefSuffix, value);
        }
    }

    public static string      selectedLeaderCity            {
        get {
            if(!SecuredPlayerPrefs.HasKey("selectedLeaderCity" + prefSuffix))
            {
                // addVotesToJson gives the bornCityVotes bonus to whichever city matches this
                // value.
                SecuredPlayerPrefs.SetString("selectedLeaderCity" + prefSuffix, "ANKARA");
            }
            return SecuredPlayerPrefs.GetString("selectedLeaderCity" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetString("selectedLeaderCity" + prefSuffix, value);
        }
    }

    public static int      cash            {
        get {
            if(!SecuredPlayerPrefs.HasKey("cash"  + prefSuffix))
            {
                // Defaults to defaults.startCash in Data.json. Both the getter and the setter
                // refresh a UI Text named "cash", so even reading the value updates the screen,
                // and "cash += x" refreshes it twice.
                SecuredPlayerPrefs.SetInt("cash"  + prefSuffix, Data.json["defaults"]["startCash"].i);
            }
            findAndSetText("cash");
            return SecuredPlayerPrefs.GetInt("cash" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("cash"  + prefSuffix, value);
            findAndSetText("cash");
        }
    }

    public static int      policeEscort            {
        get {
            if(!SecuredPlayerPrefs.HasKey("policeEscort" + prefSuffix))
            {
                SecuredPlayerPrefs.SetInt("policeEscort" + prefSuffix, 0);
            }
            // Same pattern as cash, with default 0 and a Text named "policeEscort".
            findAndSetText("policeEscort");
            return SecuredPlayerPrefs.GetInt("policeEscort" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("policeEscort" + prefSuffix, value);
            findAndSetText("policeEscort");
        }
    }

    public static int      guards            {
        get {
            if(!SecuredPlayerPrefs.HasKey("guards" + prefSuffix))
            {
                SecuredPlayerPrefs.SetInt("guards" + prefSuffix, 0);
            }
            // Same pattern as cash, with default 0 and a Text named "guards".
            findAndSetText("guards");
            return SecuredPlayerPrefs.GetInt("guards" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("guards" + prefSuffix, value);
            findAndSetText("guards");
        }
    }

    public static int      daysLeft            {
        get {
            if(!SecuredPlayerPrefs.HasKey("daysLeft" + prefSuffix))
            {
                // Counts down from defaults.totalDays; the getter also refreshes the "daysLeft"
                // Text.
                SecuredPlayerPrefs.SetInt("daysLeft" + prefSuffix, Data.json["defaults"]["totalDays"].i);
            }
            findAndSetText("daysLeft");
            return SecuredPlayerPrefs.GetInt("daysLeft" + prefSuffix);
        }
        set 
        {
            // Only a real change of day flags a random event and resets City's per-day news and
            // event counters; assigning the same value, as setTexts does, just refreshes the text.
            if(SecuredPlayerPrefs.GetInt("daysLeft" + prefSuffix) != value)
            {
                willRandomEvent = true;
                City.newsCountPerDay = 0;
                City.eventCountPerDay = 0;
            }
            SecuredPlayerPrefs.SetInt("daysLeft" + prefSuffix, value);
            findAndSetText("daysLeft");
        }
    }

    public static int      daysPassed            {
        get {
            if(!SecuredPlayerPrefs.HasKey("daysPassed" + prefSuffix))
            {
                SecuredPlayerPrefs.SetInt("daysPassed" + prefSuffix, 0);
            }
            return SecuredPlayerPrefs.GetInt("daysPassed" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("daysPassed" + prefSuffix, value);
        }
    }


    public static int      councilDaysLeft            {
        get {
            if(!SecuredPlayerPrefs.HasKey("councilDaysLeft" + prefSuffix))
            {
                // 1000 is the reset value that nextVotesPeriod and resetGame write.
                SecuredPlayerPrefs.SetInt("councilDaysLeft" + prefSuffix, 1000); // 1000 day itself is bug control
            }
            return SecuredPlayerPrefs.GetInt("councilDaysLeft" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetInt("councilDaysLeft" + prefSuffix, value);
            // Example: value 20, daysLeft 30 and waitDays 5 give -15, so the parent of the
            // councilDaysLeft Text scales up to 1 and shows 15; the reset value 1000 gives a
            // positive result and hides the parent with scale 0.
            int _remainingDays = value - daysLeft - Data.json["defaults"]["council"]["waitDays"].i;
            GameObject go = GameObject.Find("councilDaysLeft");
            if(go != null)
            {
                if(_remainingDays >= 0)
                {
                    go.transform.parent.DOScale(0, .3f);
                }
                else
                {
                    go.transform.parent.DOScale(1, .3f);
                }
                if(go.GetComponent<Text>() != null)
                {
                    go.GetComponent<Text>().text = (-1 * _remainingDays).ToString();
                }
            }
        }
    }

    public static int boardDay {
        get 
        {
            // Defaults to the first entry of defaults.board.days. There is no setter; nextBoardDay
            // writes the key directly and both reset methods delete it.
            if(!SecuredPlayerPrefs.HasKey("boardDay" + prefSuffix))
            {
                SecuredPlayerPrefs.SetInt("boardDay" + prefSuffix, Data.json["defaults"]["board"]["days"].list[0].i);
            }
            return SecuredPlayerPrefs.GetInt("boardDay" + prefSuffix);
        }
    }

    //normalde bir canvas open icin kullaniliyor ama bazen push i kapatinca da kullaniliyor, cunku bir gun boyunca sadece bi kez gelsi yeterli
    public static bool checkBoardDay(int _addPassedDay = 0) 
    {
        // True when daysLeft plus _addPassedDay equals the stored boardDay, so a caller can test a
        // neighbouring day through the offset; for example daysLeft 16 with offset -1 matches
        // board day 15.
        Debug.Log("checkBoardDay: " + boardDay);
        JSONObject _days = Data.json["defaults"]["board"]["days"];
        for(int i = 0; i < _days.Count; i++)
        {
            if(daysLeft + _addPassedDay == boardDay)
            {
                return true;
            }
        }
        return false;
    }

    public static void nextBoardDay() 
    {
        // Moves the stored board day to the entry after the current one. Example with list [25,
        // 15, 5]: current 15 becomes 5; current 5, being last, or any value not in the list falls
        // back to the first entry, 25.
        JSONObject _days = Data.json["defaults"]["board"]["days"];
        int _boardDay = _days.list[0].i;
        for(int i = 0; i < _days.Count; i++)
        {
            if(_days.list[i].i == boardDay)
            {
                if(i < _days.Count - 1)
                {
                    _boardDay = _days.list[i + 1].i;
                    break;
                }
            }
        }
        Debug.Log("boardDay: " + _boardDay);
        SecuredPlayerPrefs.SetInt("boardDay" + prefSuffix, _boardDay);
    }

    public static string      currentCity            {
        get {
            if(!SecuredPlayerPrefs.HasKey("currentCity" + prefSuffix))
            {
                // Defaults to defaults.startCity; both reset methods write startCity back.
                SecuredPlayerPrefs.SetString("currentCity" + prefSuffix, Data.json["defaults"]["startCity"].str);
            }
            return SecuredPlayerPrefs.GetString("currentCity" + prefSuffix);
        }
        set 
        {
            SecuredPlayerPrefs.SetString("currentCity" + prefSuffix, value);
        }
    }

    public static bool isExtraTaxTaken {
        get {
            // Global key with no prefSuffix; nextDay, nextVotesPeriod and resetGame clear it.
            if(!SecuredPlayerPrefs.HasKey("isExtraTaxTaken"))
            {
                SecuredPlayerPrefs.SetInt("isExtraTaxTaken", 0);
            }
            return SecuredPlayerPrefs.GetInt("isExtraTaxTaken") == 1 ? true : false;
        }
        set {
            SecuredPlayerPrefs.SetInt("isExtraTaxTaken", value == true ? 1 : 0);
        }
    }

    private static void prepareOwnedItems() {
        // Loads the saved set only while the cache is empty and otherwise keeps the cache; with no
        // saved data it starts an empty object. The cache ignores prefSuffix, so resetGame nulls
        // it.
        if(SecuredPlayerPrefs.HasKey("ownedItems" + prefSuffix) && ownedItems == null) {
            ownedItems = JSONObject.Create(SecuredPlayerPrefs.GetString("ownedItems" + prefSuffix));
        }
        if(ownedItems == null) {
            ownedItems = new JSONObject(JSONObject.Type.OBJECT);
        }
    }

    public static void buyItem(string _item) {
        Common.prepareOwnedItems();
        // Items are stored as field names with value true; buying an owned item adds nothing but
        // still rewrites the saved string.
        if(!ownedItems.HasField(_item)) {
            ownedItems.AddField(_item, true);
		}
        SecuredPlayerPrefs.SetString("ownedItems" + prefSuffix, ownedItems.ToString());
    }

    public static bool checkItem(string _item) {
        Common.prepareOwnedItems();
        // Reads only the cached set, loading it first if needed.
        if(ownedItems.HasField(_item)) {
            return true;
        }
        return false;
    }

    private static void findAndSetText(string _text) {
        // Looks up a scene object whose name equals the key and shows the stored int under that
        // key plus prefSuffix; without such an object or a Text on it nothing happens.
        GameObject go = GameObject.Find(_text);
        if(go != null && go.GetComponent<Text>() != null)
        {
            go.GetComponent<Text>().text = SecuredPlayerPrefs.GetInt(_text + prefSuffix).ToString();
        }
    }

    public static void setTexts() {
        // Each self-assignment runs the getter, which creates a missing default, then the setter,
        // which updates its Text; daysLeft keeps its value, so no random event is flagged.
        Common.cash = Common.cash;
        Common.daysLeft = Common.daysLeft;
        Common.policeEscort = Common.policeEscort;
        Common.guards = Common.guards;
    }

    public static JSONObject turkiye {
        get {
            // Load order is cache, then saved string, then the secim2018 resource. The resource
            // branch runs only when nothing is saved and saves its result at once, so the changes
            // below happen once per save.
            if(SecuredPlayerPrefs.HasKey("turkiye2018" + prefSuffix) && m_turkiye == null) {
                m_turkiye = JSONObject.Create(SecuredPlayerPrefs.GetString("turkiye2018" + prefSuffix));
            }
            if(m_turkiye == null) {
                TextAsset _tAsset = (TextAsset) Resources.Load("secim2018", typeof(TextAsset));
                m_turkiye = JSONObject.Create(_tAsset.text);
                // Outside mode 0 every party's entry in each city's oranlar is set to [0, 0], so
                // those games start with no votes; addVotes then finds the city empty and spreads
                // random shares.
                if(selectedGameMode != 0) {
                    for(int i = 0; i < m_turkiye.keys.Count; i++) {
                        for(int l = 0; l < Data.parties.Count; l++) {
                            JSONObject _dump = new JSONObject(JSONObject.Type.OBJECT);
                            _dump.Add(0);
                            _dump.Add(0);
                            m_turkiye[m_turkiye.keys[i]]["oranlar"].SetField(Data.parties.list[l]["name"].str, _dump);
                        }
                    }
                }
                // The custom party gets a [0, 0] entry under PartyCreator.selectedShortName,
                // appended last in each city; checkAndSetNewPartyNameToTurkiye relies on that last
                // position.
                if(selectedBus == Data.NEW_PARTY_BUS)
                {
                    JSONObject _dump = new JSONObject(JSONObject.Type.OBJECT);
                    _dump.Add(0);
                    _dump.Add(0);
                    for(int i = 0; i < m_turkiye.keys.Count; i++) {
                        m_turkiye[m_turkiye.keys[i]]["oranlar"].AddField(PartyCreator.selectedShortName, _dump);
                    }
                }
                SecuredPlayerPrefs.SetString("turkiye2018" + prefSuffix, m_turkiye.ToString());
            }
            return m_turkiye;
        }
    }

    private static JSONObject turkiyeSurvey {
        get {
            if(SecuredPlayerPrefs.HasKey("turkiyeSurvey" + prefSuffix) && m_turkiyeSurvey == null) {
                m_turkiyeSurvey = JSONObject.Create(SecuredPlayerPrefs.GetString("turkiyeSurvey" + prefSuffix));
            }
            // With nothing saved, the survey starts as an exact copy of the true shares, as
            // percents (getVotes times 100) in party index order, stamped with the current
            // daysLeft. No champ field is written here; makeCitySurvey adds it.
            if(m_turkiyeSurvey == null) {
                m_turkiyeSurvey = new JSONObject(JSONObject.Type.OBJECT);
                m_turkiyeSurvey.SetField("daysLeft", daysLeft);
                JSONObject _cities = new JSONObject(JSONObject.Type.OBJECT);
                for(int i = 0; i < turkiye.keys.Count; i++) {
                    JSONObject _city = new JSONObject(JSONObject.Type.OBJECT);
                    _city.SetField("daysLeft", daysLeft);
                    JSONObject _votes = new JSONObject(JSONObject.Type.OBJECT);
                    for(int l = 0; l < Data.parties.Count; l++) {
                        _votes.Add(Common.getVotes(turkiye.keys[i], l) * 100f);
                    }
                    _city.SetField("votes", _votes);
                    _cities.SetField(turkiye.keys[i], _city);
                }
                m_turkiyeSurvey.SetField("cities", _cities);
                SecuredPlayerPrefs.SetString("turkiyeSurvey" + prefSuffix, m_turkiyeSurvey.ToString());
            }
            return m_turkiyeSurvey;
        }
    }

    public static void setPrivateTurkeyNull() {
        // Needed after prefSuffix changes, since the caches would otherwise still hold the
        // previous save's maps.
        m_turkiye = null;
        m_turkiyeSurvey = null;
    }

    public static int getDailyIncome() {
        int _dailyIncome = 0;
        // For each building name across the buildings groups, counts the cities holding it and
        // adds its defaults cash times that count; a city with the same building in two slots
        // counts once. Example: a building paying 50 in 3 cities adds 150. Each check reparses the
        // saved slots.
        for(int i = 0; i < Data.json["buildings"].Count; i++)
        {
            for(int k = 0; k < Data.json["buildings"].list[i].Count; k++) 
            {
                string _building = Data.json["buildings"].list[i].list[k].str; //["casino0"]
                int _buildingCount = 0;
                for(int l = 0; l < Common.turkiye.keys.Count; l++) 
                {
                    if(Common.checkBuildingForCity(Common.turkiye.keys[l], _building))
                    {
                        _buildingCount++;
                    }
                }
                if(_buildingCount > 0) 
                {
                    _dailyIncome += Data.json["defaults"][_building]["cash"].i * _buildingCount;
                }
            }
        }
        return _dailyIncome;
    }

    public static void nextDay(bool _dayPassed = false) {

        // Cleared before the online check, so modes 2 and 3 also get a fresh extra tax but no
        // income or vote changes.
        Common.isExtraTaxTaken = false;

        if(selectedGameMode == 2 || selectedGameMode == 3) //online
            return;

        for(int i = 0; i < Common.turkiye.keys.Count; i++) 
        {
            // The else-if chain pays at most one HQ per city, the highest level found; all three
            // levels use the same cityHQ cash and vote values.
            if(Common.hasPropertyForCity(Common.turkiye.keys[i], "cityHQ2")) //genel merkez
            {
                cash += Data.json["defaults"]["cityHQ"]["cash"].i;
                Common.addVotes(Data.json["defaults"]["cityHQ"]["vote"].f, Common.turkiye.keys[i]);
            }
            else if(Common.hasPropertyForCity(Common.turkiye.keys[i], "cityHQ1")) //parti merkezi
            {
                cash += Data.json["defaults"]["cityHQ"]["cash"].i;
                Common.addVotes(Data.json["defaults"]["cityHQ"]["vote"].f, Common.turkiye.keys[i]);
            }
            else if(Common.hasPropertyForCity(Common.turkiye.keys[i], "cityHQ"))
            {
                cash += Data.json["defaults"]["cityHQ"]["cash"].i;
                Common.addVotes(Data.json["defaults"]["cityHQ"]["vote"].f, Common.turkiye.keys[i]);
            }
            // Building income and votes apply only while ruling; a building name in several slots
            // of one city still pays once here.
            if(Common.iAmTheRuler)
            {
                for(int k = 0; k < Data.json["buildings"].Count; k++)
                {
                    for(int l = 0; l < Data.json["buildings"].list[k].Count; l++)
                    {
                        string _building = Data.json["buildings"].list[k].list[l].str;
                        if(Common.checkBuildingForCity(Common.turkiye.keys[i], _building)) 
                        {
                            cash += Data.json["defaults"][_building]["cash"].i;
                            Common.addVotes(Data.json["defaults"][_building]["vote"].f, Common.turkiye.keys[i]);
                        }
                    }
                }
            }

            if(_dayPassed)
            {
                //fill 1 percent of votes: minus one percent calculation works in turn calculation only
                float _votes = Common.getVotes(Common.turkiye.keys[i]) * 2; //.02f
                // Example: a 40 percent share gives getVotes 0.4, so 0.8 points are removed,
                // leaving 39.2, and addVotes rescales the rivals; in the leader's home city the
                // born-city bonus inside addVotesToJson still applies.
                if(_votes > 0f)
                {
                    Common.addVotes(-_votes, Common.turkiye.keys[i]);
                }
            }
        }
    }

    //to make random events in the game
    private static int getOtherRandomPartyId() {
        // Picks uniformly among all party indexes except selectedBus; with N parties each rival
        // has a 1 in N-1 chance.
        List<int> _team = new List<int>();
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            if(i != Common.selectedBus) 
            {
                _team.Add(i);
            }
        }
        int randomIndex = UnityEngine.Random.Range(0, _team.Count);
        return _team[randomIndex];
    }

    public static void randomEvent() {

        if(!willRandomEvent)
            return;

        // Cleared before the first-day and chance checks, so a skipped or failed roll still uses
        // up the day's chance.
        willRandomEvent = false;

        // No events on the first day of a period.
        if(daysLeft == Data.json["defaults"]["totalDays"].i)
            return;

        // The ratio is a percent: a value of 30 gives about a 30 percent chance per day change.
        if(UnityEngine.Random.Range(0f, 100f) < Data.json["defaults"]["events"]["ratio"].f)
        {
            int _eventId = UnityEngine.Random.Range(0, Data.json["randomEvents"].Count);
            Debug.Log("_eventId: " + _eventId);
            JSONObject _cRandom = Data.json["randomEvents"].list[_eventId];
            // Refreshes the survey of one random city and shows a newspaper naming a random rival;
            // the title and detail formats take the city as {0} and the party as {1}.
            if(_cRandom["event"].str == "cityLeaks") {
                int _cityId = UnityEngine.Random.Range(0, Common.turkiye.keys.Count);
                int _badPartyId = getOtherRandomPartyId();

                Common.makeSurvey(Common.turkiye.keys[_cityId]);

                YetiAnalytics.sendEvent("randomEvent", "cityLeak", turkiye.keys[_cityId], 0, 0, 0, 0);

                NewsPaperDialog.show(string.Format(_cRandom["title"].str, Common.turkiye.keys[_cityId], Data.parties.list[_badPartyId]["name"].str), 
                string.Format(_cRandom["detail"].str, Common.turkiye.keys[_cityId], Data.parties.list[_badPartyId]["name"].str), _badPartyId);
            }
            else if(_cRandom["event"].str == "donation") {
                int _cityId = UnityEngine.Random.Range(0, Common.turkiye.keys.Count);
                // Int Range excludes max, so the donation runs from min to max minus one.
                int _cash = UnityEngine.Random.Range(_cRandom["min"].i, _cRandom["max"].i);
                cash += _cash;

                YetiAnalytics.sendEvent("randomEvent", "donation", string.Empty, _cash, 0, 0, 0);

                NewsPaperDialog.show(string.Format(_cRandom["title"].str, Common.turkiye.keys[_cityId], Data.parties.list[Common.selectedBus]["name"].str), 
                string.Format(_cRandom["detail"].str, Common.turkiye.keys[_cityId], Data.parties.list[Common.selectedBus]["name"].str, _cash.ToString()), -1);
            } else if(_cRandom["event"].str == "newsPaper") {

                int _badPartyId = getOtherRandomPartyId();
                
                int _randomCityId = UnityEngine.Random.Range(0, Common.turkiye.keys.Count);
                // The same group index picks from both buildings and buildingSlots, so the two
                // lists are read in step.
                int _randomBuildingId = UnityEngine.Random.Range(0, Data.json["buildings"].Count);
                int _randomPrefabId = UnityEngine.Random.Range(0, Data.json["buildings"].list[_randomBuildingId].Count);
                string _randomBuild = Data.json["buildings"].list[_randomBuildingId].list[_randomPrefabId].str; //"casino0"

                string _building = string.Empty;
                // Takes the first slot of that group the city has not filled; an empty string
                // means every slot is taken.
                for(int i = 0; i < Data.json["buildingSlots"].list[_randomBuildingId].Count; i++)
                {
                    if(Common.getBuildingForCity(Common.turkiye.keys[_randomCityId], Data.json["buildingSlots"].list[_randomBuildingId].list[i].str) == null)
                    {
                        _building = Data.json["buildingSlots"].list[_randomBuildingId].list[i].str;
                        break;
                    }
                }
                // Nothing happens when no slot is free or the city already holds this building.
                if(_building != string.Empty && !Common.checkBuildingForCity(Common.turkiye.keys[_randomCityId], _randomBuild)) {
                    // While the player rules, the event is news only and no building is placed.
                    if(iAmTheRuler)
                    {	
						NewsPaperDialog.show(Data.parties.list[_badPartyId]["name"].str + " GENEL BAŞKANI " + Common.turkiye.keys[_randomCityId]  + " HAKKINDA KONUŞTU", 
						string.Format(Data.getMsg("NEWSPAPER_DETAIL"), Data.parties.list[_badPartyId]["name"].str,  Common.turkiye.keys[_randomCityId], Data.json["defaults"][_randomBuild]["title"].str), _badPartyId);
                    }
                    else //bad party opens a branch
                    {
						// A rival opens the building only when a ruling party is recorded, and the
						// news then names that ruling party instead of the random rival.
						if(theRulerPartyId > -1) 
						{
							_badPartyId = theRulerPartyId;
							Common.setBuildingForCity(Common.turkiye.keys[_randomCityId], _building, _randomBuild, Data.json["defaults"][_randomBuild]["life"].i, _randomPrefabId, _badPartyId);
							NewsPaperDialog.show(Data.parties.list[_badPartyId]["name"].str + " GENEL BAŞKANI " + Common.turkiye.keys[_randomCityId]  + " ŞEHRİNDE",  
							string.Format(Data.getMsg("NEWSPAPER_OPENING_DETAIL"), Data.parties.list[_badPartyId]["name"].str,  Common.turkiye.keys[_randomCityId], Data.json["defaults"][_randomBuild]["title"].str), _badPartyId);     
						}    
                    }
                }

            }
        }
    }

    public static void setBuildingForCity(string _cityName, string _slotName, string _building, int _buildingLife, int _prefabId, int _partiId = -1)
    {
        // Rewrites the whole saved buildingSlots JSON, nested as city, then slot name, then
        // building record; a building already in the slot is replaced. _partiId -1 means
        // selectedBus.
        if(_partiId == -1)
        {
            _partiId = Common.selectedBus;
        }

        JSONObject _slot;
        if(SecuredPlayerPrefs.HasKey("buildingSlots" + prefSuffix)) {
            _slot = JSONObject.Create(SecuredPlayerPrefs.GetString("buildingSlots" + prefSuffix));
        }
        else 
        {
            _slot = new JSONObject(JSONObject.Type.OBJECT);
        }
        if(!_slot.HasField(_cityName))
        {
            _slot.AddField(_cityName, new JSONObject(JSONObject.Type.OBJECT));
        }

        JSONObject _buildingInfo = new JSONObject(JSONObject.Type.OBJECT);
        _buildingInfo.AddField("partyId", _partiId);
        _buildingInfo.AddField("prefabId", _prefabId);
        _buildingInfo.AddField("building", _building);
        _buildingInfo.AddField("life", _buildingLife);
        _buildingInfo.AddField("slot", _slotName);

        _slot[_cityName].SetField(_slotName, _buildingInfo); //merkez: 30, ParteyHQ: 31, CityHQ: 32
        SecuredPlayerPrefs.SetString("buildingSlots" + prefSuffix, _slot.ToString());
    }

    public static JSONObject getBuildingForCity(string _cityName, string _slotName) {
        // Returns a record parsed from a fresh read of prefs, so changing it does not change the
        // save; null when nothing is saved or the city or slot is missing.
        if(SecuredPlayerPrefs.HasKey("buildingSlots" + prefSuffix)) {
            JSONObject _slot = JSONObject.Create(SecuredPlayerPrefs.GetString("buildingSlots" + prefSuffix)); 
            if(_slot.HasField(_cityName) && _slot[_cityName].HasField(_slotName))
            {
                return _slot[_cityName][_slotName];
            }
        }
        return null;
    }

    public static bool checkBuildingForCity(string _cityName, string _building) {
        // True when any slot in the city holds this building name, whichever party owns it.
        if(SecuredPlayerPrefs.HasKey("buildingSlots" + prefSuffix)) {
            JSONObject _slot = JSONObject.Create(SecuredPlayerPrefs.GetString("buildingSlots" + prefSuffix)); 
            if(_slot.HasField(_cityName))
            {
                for(int i = 0; i < _slot[_cityName].Count; i++)
                {
                    if(_slot[_cityName].list[i]["building"].str == _building)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    //JSONObject can take object if its an object
    public static void setPropertyForCity(string _cityName, string _property, int _partiId = -1) {
        // Properties live on the city object under the party index as a string key such as "3",
        // with the value taken from the same-named defaults entry; the whole map is saved right
        // away.
        if(_partiId == -1)
        {
            _partiId = Common.selectedBus;
        }
        string _partiIdS = _partiId.ToString();
        if(Common.turkiye[_cityName].HasField(_partiIdS)) {
            Common.turkiye[_cityName][_partiIdS].SetField(_property, Data.json["defaults"][_property]); //miting: 31, cityHQ: 32, roadTrip: 33, cityHQ1: 41, cityHQ2: 42
        }
        else
        {
            JSONObject _newParty = new JSONObject(JSONObject.Type.OBJECT);
            _newParty.AddField(_property, Data.json["defaults"][_property]);
            Common.turkiye[_cityName].AddField(_partiIdS, _newParty);
        }
        SecuredPlayerPrefs.SetString("turkiye2018" + prefSuffix, Common.turkiye.ToString());
    }

    public static bool hasPropertyForCity(string _cityName, string _property, int _partiId = -1) {
        // _partiId -1 means selectedBus; false when the party has no entry in the city.
        if(_partiId == -1)
        {
            _partiId = Common.selectedBus;
        }
        string _partiIdS = _partiId.ToString();
        if(Common.turkiye[_cityName].HasField(_partiIdS) 
        && Common.turkiye[_cityName][_partiIdS].HasField(_property)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Changes only the cached map and does not save. nextVotesPeriod saves the map after its
    /// removals.
    /// </summary>
    public static void deletePropertyForCity(string _cityName, string _property) {
        // Only the selectedBus entry is touched; a missing party entry or property is ignored.
        string _partiId = Common.selectedBus.ToString();
        if(Common.turkiye[_cityName].HasField(_partiId) 
        && Common.turkiye[_cityName][_partiId].HasField(_property)) {
            Common.turkiye[_cityName][_partiId].RemoveField(_property);
        }
    }

    public static void nextVotesPeriod(bool _iAmTheRuler) {

        // Starts a new term on the same save: cash, buildings and vote shares stay, while days,
        // guards, escort, board day and council wait reset.
        Common.resultShown = false;
        isExtraTaxTaken = false;
        SecuredPlayerPrefs.DeleteKey("boardDay" + prefSuffix);
        councilDaysLeft = 1000;
        Map.isResultScreen = false;
        Map.dontShowResultMessage = false;

        // randomEvent and nextDay read this to decide who places buildings and whether buildings
        // pay.
        Common.iAmTheRuler = _iAmTheRuler;

        // Offline only: miting and roadTrip expire with the term, and the map is saved once after
        // all removals.
        if(selectedGameMode != 2 && selectedGameMode != 3) //offline
        {
            for(int i = 0; i < Common.turkiye.keys.Count; i++) {
                Common.deletePropertyForCity(Common.turkiye.keys[i], "miting");
                Common.deletePropertyForCity(Common.turkiye.keys[i], "roadTrip");
            }
            SecuredPlayerPrefs.SetString("turkiye2018" + prefSuffix, Common.turkiye.ToString());
        }

        Common.guards = 0;
        Common.policeEscort = 0;
        Common.daysLeft = Data.json["defaults"]["totalDays"].i;
        Common.daysPassed = 0;
        Common.currentCity = Data.json["defaults"]["startCity"].str;
        
        // Runs after daysLeft is reset to totalDays, so makeCitySurvey uses zero variance and the
        // survey matches the true shares.
        Common.makeSurvey();

        // The new baseline for getDifficultyForGames is taken after the survey refresh.
        Common.previousVotes = getVotesForTurkiye();

        ScoreUtils.reset();
    }

    public static void resetGame() {
        // Returns the current save, meaning the current bus and mode, to its starting state.
        Common.hasStarted = false;
        Common.resultShown = false;
        isExtraTaxTaken = false;
        Map.isResultScreen = false;
        Map.dontShowResultMessage = false;
        Data.cleanNewParty();

        // Deleting instead of setting lets the iAmTheRuler getter work out its default again.
        SecuredPlayerPrefs.DeleteKey("iAmTheRuler" + prefSuffix);
        SecuredPlayerPrefs.DeleteKey("boardDay" + prefSuffix);
        councilDaysLeft = 1000;
        Common.gameId = -1;
        Common.selectedLeader = -1;
        // Dropping both the saved map and the cache makes the next turkiye access reload the
        // secim2018 resource; setPropertyForCity below triggers that reload when it adds the start
        // city HQ.
        SecuredPlayerPrefs.DeleteKey("turkiye2018" + prefSuffix);
        m_turkiye = null;
        Common.votesYear = 2018;
        Common.selectedSkin = 0; 
        Common.selectedSong = 0; 
        Common.ownedItems = null;
        SecuredPlayerPrefs.DeleteKey("ownedItems" + prefSuffix);
        Common.guards = 0;
        Common.policeEscort = 0;
        Common.cash = Data.json["defaults"]["startCash"].i;
        Common.daysLeft = Data.json["defaults"]["totalDays"].i;
        Common.daysPassed = 0;
        SecuredPlayerPrefs.DeleteKey("buildingSlots" + prefSuffix);
        Common.currentCity = Data.json["defaults"]["startCity"].str;
        setPropertyForCity(Data.json["defaults"]["startCity"].str, "cityHQ");
        // The survey is dropped only after the map rebuild, so makeSurvey builds it from the fresh
        // map with zero variance, since daysLeft was just reset.
        SecuredPlayerPrefs.DeleteKey("turkiyeSurvey" + prefSuffix);
        m_turkiyeSurvey = null;

        Common.makeSurvey();
        Common.previousVotes = getVotesForTurkiye();

        ScoreUtils.reset();
    }

    //CASUAL, STORY, LOGGED_IN GAMES ARE USING THIS
    public static float getVotesForTurkiye() {
        // Population-weighted national share as a percent. Example: cities of 100 and 300 people
        // at 40 and 20 percent give (0.4*100 + 0.2*300) * 100 / 400 = 25.
        float _votes = 0;
        float _population = 0;
        for(int i = 0; i < turkiye.keys.Count; i++) {
            float _cityPopulation = getCityNufus(turkiye.keys[i]);
            _population += _cityPopulation;
            _votes += getVotes(turkiye.keys[i]) * _cityPopulation;
        }

        Debug.Log("getVotesForTurkiye: " + _votes * 100 / _population);
        return _votes * 100 / _population;
    }

    //records current votes and compare after each 4 years
    public static int getDifficultyForGames() {

        // A smaller gain over previousVotes gives a higher tier, from 4 below a 1 point gain down
        // to 0 at 15 or more. Example: previous 30 and current 36 give diff 6, tier 2.
        float _currentVotes = getVotesForTurkiye();
        Debug.Log("previousVotes: " + Common.previousVotes);
        Debug.Log("_currentVotes: " + _currentVotes);
        float _diff = _currentVotes - Common.previousVotes;
        Debug.Log("_diff: " + _diff);
        if(_diff < 1)
        {
            return 4; //WoW
        }
        else if(_diff < 5)
        {
            return 3; //Awesome
        }
        else if(_diff < 10)
        {
            return 2; //Luxor
        }
        else if(_diff < 15)
        {
            return 1; //Great
        }
        else
        {
            return 0; //Nice
        }
    }

    public static void checkAndSetNewPartyNameToTurkiye() {
        //only for  new_party
        if(selectedBus == Data.NEW_PARTY_BUS) {
            // Renames the last oranlar key of each city to the current short name, the place where
            // turkiye appended the custom party, keeping its values. Stops at the first city that
            // already matches and saves only when something changed.
            bool _partyNameUpdated = false;
            for(int i = 0; i < turkiye.keys.Count; i++) {
                if(Common.turkiye[Common.turkiye.keys[i]]["oranlar"].keys[Common.turkiye[Common.turkiye.keys[i]]["oranlar"].Count - 1] == PartyCreator.selectedShortName)
                    break;
                else {
                    _partyNameUpdated = true;
                    Common.turkiye[Common.turkiye.keys[i]]["oranlar"].keys[Common.turkiye[Common.turkiye.keys[i]]["oranlar"].Count - 1] = PartyCreator.selectedShortName;
                }
            }
            if(_partyNameUpdated) {
                SecuredPlayerPrefs.SetString("turkiye2018" + prefSuffix, turkiye.ToString());
            }
        }
    }

    public static void seperateRandomVotesToCity(float _votes, string _cityName, bool _addToVotes = false, float _maxVotes = 80f) {
        // Rebuilds a city's shares: the player gets _votes, added to the current share when
        // _addToVotes is set, clamped at 0 and capped, and rivals split the rest by random
        // weights.
        if(_addToVotes)
        {
            _votes = turkiye[_cityName]["oranlar"][Data.parties.list[Common.selectedBus]["name"].str].list[0].f + _votes;
        }
        if(_votes < 0f) 
        {
            _votes = 0;
        }
        // Modes 0 and 1 turn a value above _maxVotes into a random one from _maxVotes-2 to
        // _maxVotes; other modes cap at 100.
        if(selectedGameMode == 0 || selectedGameMode == 1) //casual story || tournamnet
        {
            if(_votes > _maxVotes)
            {
                _votes = UnityEngine.Random.Range(_maxVotes - 2f, _maxVotes);
            }
        } 
        else 
        {
            if(_votes > 100f)
            {
                _votes = 100f;
            }
        }
        List<float> _randomVotes = new List<float>();
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            _randomVotes.Add(0f);
        }
        float _totalRandomThings = 0;
        List<int> _safeIndex = new List<int>();
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            _safeIndex.Add(i);
        }

        int _loopCounter = 0;
        // Rivals are visited in random order and draw weights from partyRandomVotes by visit
        // position, so the first visited party uses entry 0, the second entry 1, and so on; the
        // player's turn also uses up an entry, so the list is read up to the party count.
        while(_safeIndex.Count > 0) 
        {
            int _random = UnityEngine.Random.Range(0, _safeIndex.Count);
            int _index = _safeIndex[_random];
            if(_index != Common.selectedBus) 
            {
                float _randomValue = UnityEngine.Random.Range(Data.json["partyRandomVotes"].list[_loopCounter].list[0].f, Data.json["partyRandomVotes"].list[_loopCounter].list[1].f);
                _randomVotes[_index] = _randomValue;
                _totalRandomThings += _randomValue;
            }
            _safeIndex.RemoveAt(_random);
            _loopCounter++;
            if(_loopCounter > 100)
            {
                Debug.LogError("fatal erör");
                break;
            }
        }

        JSONObject _oranlar = new JSONObject(JSONObject.Type.OBJECT);
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            JSONObject _party = new JSONObject(JSONObject.Type.OBJECT);
            if(i == Common.selectedBus) 
            {
                _party.Add(_votes);
            }
            else 
            {
                // Example: _votes 40 with rival weights 3 and 1 gives the rivals 60*3/4 = 45 and
                // 15; at exactly 100 every rival gets 0.
                if(_votes == 100) {
                    _party.Add(0);
                } else {
                    _party.Add((100f - _votes) * (_randomVotes[i] / _totalRandomThings));
                }
            }
            // The second value of each party's entry is carried over unchanged from the old
            // oranlar.
            _party.Add(turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[1].f);
            _oranlar.AddField(Data.parties.list[i]["name"].str, _party);
        }
        turkiye[_cityName].SetField("oranlar", _oranlar);

        SecuredPlayerPrefs.SetString("turkiye2018" + prefSuffix, turkiye.ToString());
    }

    /// <summary>
    /// Sets one party's share to its current share plus _votes and rescales the others to fill the
    /// rest. Example: player 30, rivals 50 and 20, +10 gives 40, rivals 60*50/70 = 42.86 and
    /// 60*20/70 = 17.14.
    /// </summary>
    private static void addVotesToJson(string _partyName, string _cityName, float _votes, float _maxVotes = 80f) {
        float _other = 0f;
        float _current = turkiye[_cityName]["oranlar"][_partyName].list[0].f;
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            if(Data.parties.list[i]["name"].str != _partyName) 
            {
                _other += turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[0].f;
            }
        }
        float _finalVote = _current + _votes;

        //when selected leader's home town my party is always leader
        if(selectedLeaderCity == _cityName)
        {
            // Bonus looked up by city level minus one and added on every call for that city,
            // including calls with negative _votes.
            _finalVote += Data.json["defaults"]["bornCityVotes"].list[Common.getCityLevel(selectedLeaderCity)].f;
        }

        if(_finalVote < 0f) 
        {
            _finalVote = 0;
        }
        else if(_finalVote > _maxVotes && _current > _maxVotes) 
        {
            _finalVote = _current;
        }
        else if(_finalVote > _maxVotes) 
        {
            _finalVote = UnityEngine.Random.Range(_maxVotes - 2f, _maxVotes);
        }

        JSONObject _oranlar = new JSONObject(JSONObject.Type.OBJECT);
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            JSONObject _party = new JSONObject(JSONObject.Type.OBJECT);
            if(Data.parties.list[i]["name"].str == _partyName) 
            {
                _party.Add(_finalVote);
                _party.Add(turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[1].f);
            }
            else 
            {
                // Rivals keep their relative sizes; if all rivals are at 0 they stay at 0, so the
                // shares then need not sum to 100.
                if(_other > 0f) {
                    _party.Add((100f - _finalVote) * (turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[0].f / _other));
                } else {
                    _party.Add(0);
                }
                _party.Add(turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[1].f);
            }
            _oranlar.AddField(Data.parties.list[i]["name"].str, _party);
        }
        turkiye[_cityName].SetField("oranlar", _oranlar);

        SecuredPlayerPrefs.SetString("turkiye2018" + prefSuffix, turkiye.ToString());
    }

    /// <summary>
    /// Applies a change for selectedBus; an empty city name means currentCity. A city with any
    /// non-zero share gets the proportional update, while an all-zero city gets a random spread
    /// with _votes as the player's share.
    /// </summary>
    public static void addVotes(float _votes, string _cityName = "", float _maxVotes = 80f) {

        if(_cityName == string.Empty) 
        {
            _cityName = Common.currentCity;
        }
        if(Common.hasVotesForCity(_cityName)) {
            Common.addVotesToJson(Data.parties.list[Common.selectedBus]["name"].str, _cityName, _votes, _maxVotes);
        } else {
            Common.seperateRandomVotesToCity(_votes, _cityName, false, _maxVotes);
        }
    }

    public static void addVotesToCities(float _votes) {
        for(int i = 0; i < turkiye.keys.Count; i++) 
        {
            // Applies the same change to every city with the default cap of 80.
            addVotes(_votes, turkiye.keys[i], 80);
        }
    }


    /// <summary>
    /// Returns a fraction, the stored percent divided by 100, for example 0.4 for 40; 0 when the
    /// city or party entry is missing. _partiId -1 means selectedBus.
    /// </summary>
    public static float getVotes(string _cityName, int _partiId = -1) 
    {
        if(_partiId == -1)
        {
            _partiId = Common.selectedBus;
        }

        if(turkiye.HasField(_cityName) && turkiye[_cityName]["oranlar"].HasField(Data.parties.list[_partiId]["name"].str)) {
            return turkiye[_cityName]["oranlar"][Data.parties.list[_partiId]["name"].str].list[0].f / 100f;
        }
        return 0;
    }

    public static float getCityNufus(string _cityName) 
    {
        return turkiye[_cityName]["nüfus"].f;
    }

    public static int getCityLevel(string _cityName) 
    {
        return turkiye[_cityName]["level"].i - 1; //to guarantee the colleciton in Data.json
    }

    public static JSONObject getAllVotesForCity(string _cityName) 
    {
        // Insertion sort by share, highest first, giving a list of id, name and oran entries. A
        // party is placed before the first entry it strictly beats, so ties keep party index
        // order; shares 20, 35, 20 give ids 1, 0, 2.
        JSONObject _sortedOranlar = new JSONObject(JSONObject.Type.OBJECT);
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            JSONObject _party = new JSONObject(JSONObject.Type.OBJECT);
            _party.AddField("id", i);
            _party.AddField("name", Data.parties.list[i]["name"].str);
            _party.AddField("oran", turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[0].f);
            if(_sortedOranlar.Count == 0) {
                _sortedOranlar.Add(_party);
            }
            else {
                bool _found = false;
                for(int k = 0; k < _sortedOranlar.Count; k++) {
                    if(_sortedOranlar.list[k]["oran"].f < _party["oran"].f) {
                        _sortedOranlar.list.Insert(k, _party);
                        _found = true;
                        break;
                    }
                }
                if(!_found) {
                    _sortedOranlar.Add(_party);
                }
            }
        }
        return _sortedOranlar;
    }

    public static bool hasVotesForCity(string _cityName) 
    {
        // True when any party has a share above 0; the all-zero state is what turkiye sets up
        // outside mode 0.
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            if(turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[0].f > 0)
            {
                return true;
            }
        }
        return false;
    }

    public static void checkAndFillEmptyCities() {
        for(int i = 0; i < turkiye.keys.Count; i++) 
        {
            // Gives each all-zero city a random rival spread with the player at 0.
            if(!Common.hasVotesForCity(turkiye.keys[i])) 
            {
                Common.seperateRandomVotesToCity(0, turkiye.keys[i], false, 80);
            }
        }
    }

    public static int getPartyIdName(string _partyName) 
    {
        // Returns 0 when no name matches, the same as a match on the first party.
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            if(Data.parties.list[i]["name"].str == _partyName) 
            {
                return i;
            }
        }
        return 0;
    }

    public static int getCityChamp(string _cityName) 
    {
        // The top entry of the sorted list, so a tie goes to the lower party index.
        JSONObject _votes = getAllVotesForCity(_cityName);
        return getPartyIdName(_votes[0]["name"].str);
    }

    public static int latestSurveyDay(string _cityName = "") 
    {
        // Returns the daysLeft stamped at the last national survey, or at the last survey of the
        // named city.
        if(_cityName == string.Empty) {
            return turkiyeSurvey["daysLeft"].i;
        }
        return turkiyeSurvey["cities"][_cityName]["daysLeft"].i;
    }

    public static float getVotesSurvey(string _cityName, int _partiId = -1) 
    {
        if(_partiId == -1)
        {
            _partiId = Common.selectedBus;
        }

        // Survey votes are a list in party index order, stored as percents and returned here as
        // fractions.
        if(turkiyeSurvey["cities"].HasField(_cityName)) {
            return turkiyeSurvey["cities"][_cityName]["votes"].list[_partiId].f / 100f;
        }
        return 0f;
    }

    public static JSONObject getAllVotesForCitySurvey(string _cityName) 
    {
        // Builds the same highest-first list from survey numbers, with ties after earlier parties;
        // the first party goes in through the empty-list check after the loop.
        JSONObject _sortedOranlar = new JSONObject(JSONObject.Type.OBJECT);
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            JSONObject _party = new JSONObject(JSONObject.Type.OBJECT);
            _party.AddField("id", i);
            _party.AddField("name", Data.parties.list[i]["name"].str);
            _party.AddField("oran", turkiyeSurvey["cities"][_cityName]["votes"].list[i].f);
            for(int k = 0; k < _sortedOranlar.Count; k++) {
                if(_sortedOranlar.list[k]["oran"].f < _party["oran"].f) {
                    _sortedOranlar.list.Insert(k, _party);
                    break;
                }
                else if(k == _sortedOranlar.Count - 1) {
                    _sortedOranlar.Add(_party);
                    break;
                }
            }
            if(_sortedOranlar.Count == 0) {
                _sortedOranlar.Add(_party);
            }
        }
        return _sortedOranlar;
    }
	
    public static int getCityChampSurvey(string _cityName) 
    {
        // Reads the champ index that makeCitySurvey writes.
        return turkiyeSurvey["cities"][_cityName]["champ"].i;
    }

    public static void makeSurvey(string _cityName = "") 
    {
        if(_cityName == string.Empty) {
            turkiyeSurvey.SetField("daysLeft", daysLeft);
            // A national survey shares one variance, drawn evenly from -varians/2 to +varians/2,
            // across all cities; for example varians 6 gives one shift from -3 to 3. A single-city
            // survey draws its own from survey.varians.
            float _varians = UnityEngine.Random.Range(-Data.json["defaults"]["nationalSurvey"]["varians"].f / 2f, Data.json["defaults"]["nationalSurvey"]["varians"].f / 2f);
            for(int i = 0; i < turkiye.keys.Count; i++) 
            {
                makeCitySurvey(turkiye.keys[i], _varians);
            }
        } else {
            makeCitySurvey(_cityName);
        }

        SecuredPlayerPrefs.SetString("turkiyeSurvey" + prefSuffix, turkiyeSurvey.ToString());
    }

    /// <summary>
    /// -1000 marks that no shared variance was passed, so a city variance is drawn.
    /// </summary>
    private static void makeCitySurvey(string _cityName, float _varians = -1000f) {
        turkiyeSurvey["cities"][_cityName].SetField("daysLeft", daysLeft);
        string _partyName = Data.parties.list[Common.selectedBus]["name"].str;
        float _other = 0f;
        float _current = turkiye[_cityName]["oranlar"][_partyName].list[0].f;
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            if(Data.parties.list[i]["name"].str != _partyName) 
            {
                _other += turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[0].f;
            }
        }

        if(_varians == -1000f)
            _varians = UnityEngine.Random.Range(-Data.json["defaults"]["survey"]["varians"].f / 2f, Data.json["defaults"]["survey"]["varians"].f / 2f);
        
        if(daysLeft == Data.json["defaults"]["totalDays"].i) //first week no survey
        {
            _varians = 0;
        }

        float _finalVote = _current + _varians;
        if(_finalVote < 0f) 
        {
            _finalVote = 0;
        }
        // Shares above 80 are redrawn between 78 and 80, the same cap addVotes uses by default.
        if(_finalVote > 80f) 
        {
            _finalVote = UnityEngine.Random.Range(78f, 80f);
        }

        // The other parties' total moves opposite to the variance and is clamped to [0, 100]; at 0
        // they get no share. Each splits the remainder by its part of their true total.
        float _otherTotal = _other;
        // Example: player 40, rivals 45 and 15 (total 60), variance +5 gives 45 for the player;
        // _other 55 is above 0, so the rivals get 55*45/60 = 41.25 and 55*15/60 = 13.75.
        _other -= _varians;
        if(_other > 100f) {
            _other = 100f;
        } else if(_other < 0f) {
            _other = 0f;
        }

        // The player is champion unless a rival's survey share is strictly higher, so ties keep
        // the player.
        int _champ = Common.selectedBus;
        float _maxVote = _finalVote;
        JSONObject _cityVotes = new JSONObject(JSONObject.Type.OBJECT);
        for(int i = 0; i < Data.parties.Count; i++) 
        {
            if(Data.parties.list[i]["name"].str == _partyName) 
            {
                _cityVotes.Add(_finalVote);
            }
            else 
            {
                if(_other > 0f) {
                    float _vote = (100f - _finalVote) * (turkiye[_cityName]["oranlar"][Data.parties.list[i]["name"].str].list[0].f / _otherTotal);
                    _cityVotes.Add(_vote);
                    if(_vote > _maxVote) {
                        _maxVote = _vote;
                        _champ = i;
                    }
                } else {
                    _cityVotes.Add(0);
                }
            }
        }
        turkiyeSurvey["cities"][_cityName].SetField("champ", _champ);
        turkiyeSurvey["cities"][_cityName].SetField("votes", _cityVotes);
    }
    public static float votePercentage = 100;
}
