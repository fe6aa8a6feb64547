using UnityEngine;

/// <summary>
/// The game's configuration, read once from Resources/Data.json, and the tables derived from it:
/// the party list (with the player-made party while bus 11 is selected), the messages, the race
/// levels and the traffic lanes.
/// </summary>
public static class Data
{
    /// <summary>
    /// Resource name of the configuration (Resources/Data.json).
    /// </summary>
    private const string DATA_RESOURCE = "Data";

    /// <summary>
    /// The bus of the player-made party. Its entry comes after the configured parties.
    /// </summary>
    public const int NEW_PARTY_BUS = 11;

    private static JSONObject m_json;
    private static JSONObject m_partiesWithNew;
    private static string m_partiesWithNewKey;

    /// <summary>
    /// The whole configuration, loaded on first use.
    /// </summary>
    public static JSONObject json {
        get {
            if(m_json == null)
            {
                m_json = JSONObject.Create(((TextAsset)Resources.Load(DATA_RESOURCE, typeof(TextAsset))).text);
            }
            return m_json;
        }
    }

    /// <summary>
    /// The configured parties (0 to 10). While bus 11 is selected, the player-made party is added
    /// as entry 11, with the name, long name and colour chosen in PartyCreator. That list is kept
    /// under the prefs key "partiesWithNew_" + game mode (the key Splash migrates) and is rebuilt
    /// whenever the stored entry no longer matches the PartyCreator values.
    /// </summary>
    public static JSONObject parties {
        get {
            JSONObject _parties = json["parties"];
            if(Common.selectedBus != NEW_PARTY_BUS)
            {
                return _parties;
            }
            return partiesWithNew(_parties);
        }
    }

    private static string partiesWithNewKey {
        get {
            return "partiesWithNew_" + Common.selectedGameMode;
        }
    }

    private static JSONObject partiesWithNew(JSONObject _parties)
    {
        string _key = partiesWithNewKey;

        // The cache belongs to one game mode, and only while its prefs key is still there.
        if(m_partiesWithNew != null && (m_partiesWithNewKey != _key || !SecuredPlayerPrefs.HasKey(_key)))
        {
            m_partiesWithNew = null;
        }

        if(m_partiesWithNew == null && SecuredPlayerPrefs.HasKey(_key))
        {
            JSONObject _stored = JSONObject.Create(SecuredPlayerPrefs.GetString(_key));
            if(isPartiesWithNew(_stored, _parties))
            {
                m_partiesWithNew = _stored;
            }
        }

        if(m_partiesWithNew == null || !isCreatorParty(m_partiesWithNew.list[_parties.Count]))
        {
            m_partiesWithNew = _parties.Copy();
            m_partiesWithNew.Add(makeNewParty());
            SecuredPlayerPrefs.SetString(_key, m_partiesWithNew.ToString());
        }
        m_partiesWithNewKey = _key;
        return m_partiesWithNew;
    }

    /// <summary>
    /// A stored list is used only when it holds the configured parties as they are now, plus one.
    /// </summary>
    private static bool isPartiesWithNew(JSONObject _stored, JSONObject _parties)
    {
        if(_stored == null || _stored.type != JSONObject.Type.ARRAY || _stored.Count != _parties.Count + 1)
        {
            return false;
        }
        for(int i = 0; i < _parties.Count; i++)
        {
            if(_stored.list[i].ToString() != _parties.list[i].ToString())
            {
                return false;
            }
        }
        JSONObject _newParty = _stored.list[_parties.Count];
        return _newParty.type == JSONObject.Type.OBJECT && _newParty["name"] != null && _newParty["title"] != null && _newParty["color"] != null;
    }

    private static bool isCreatorParty(JSONObject _party)
    {
        return _party["name"].str == PartyCreator.selectedShortName
            && _party["title"].str == PartyCreator.selectedLongName
            && _party["color"].str == newPartyColor;
    }

    private static JSONObject makeNewParty()
    {
        JSONObject _party = new JSONObject(JSONObject.Type.OBJECT);
        _party.AddField("name", PartyCreator.selectedShortName);
        _party.AddField("title", PartyCreator.selectedLongName);
        _party.AddField("color", newPartyColor);
        return _party;
    }

    /// <summary>
    /// The player's first colour (PartyCreator.selectedColor1) from partyCreator.colors.
    /// </summary>
    private static string newPartyColor {
        get {
            return json["partyCreator"]["colors"].list[PartyCreator.selectedColor1].str;
        }
    }

    /// <summary>
    /// Drops the stored and cached player-made party, so the next read builds it again from the
    /// current PartyCreator values. Does nothing when there is none.
    /// </summary>
    public static void cleanNewParty()
    {
        m_partiesWithNew = null;
        m_partiesWithNewKey = null;
        string _key = partiesWithNewKey;
        if(SecuredPlayerPrefs.HasKey(_key))
        {
            SecuredPlayerPrefs.DeleteKey(_key);
        }
    }

    /// <summary>
    /// True when one of the configured parties already has this short name. Case and the spaces
    /// around it are not counted (Turkish i and ı handled by hand, as SelectBusMenu does).
    /// </summary>
    public static bool checkPartyName(string _name)
    {
        string _wanted = comparableName(_name);
        JSONObject _parties = json["parties"];
        for(int i = 0; i < _parties.Count; i++)
        {
            if(comparableName(_parties.list[i]["name"].str) == _wanted)
            {
                return true;
            }
        }
        return false;
    }

    private static string comparableName(string _name)
    {
        return _name.Trim().Normalize().Replace("ı", "I").Replace("i", "İ").ToUpperInvariant();
    }

    /// <summary>
    /// The message text of a key (messages in Data.json).
    /// </summary>
    public static string getMsg(string _key)
    {
        return json["messages"][_key].str;
    }

    /// <summary>
    /// The value of a key for the current race / rally level (levels[Common.selectedLevel]).
    /// </summary>
    public static JSONObject levelsJson(string _key)
    {
        return json["levels"].list[Common.selectedLevel][_key];
    }

    /// <summary>
    /// One row of cars for the race: 4 lanes, 1 = a car in that lane, picked at random from the
    /// rows of this traffic value (lanes[traffic]).
    /// </summary>
    public static JSONObject getLanes(int _traffic)
    {
        JSONObject _rows = json["lanes"].list[_traffic];
        return _rows.list[UnityEngine.Random.Range(0, _rows.Count)];
    }
}
