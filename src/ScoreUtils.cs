/*
 * Keeps a per-profile JSON object of player data in SecuredPlayerPrefs under "playerData" plus
 * Common.prefSuffix. The object is loaded lazily and rewritten in full after every change. reset
 * clears the stored entry and records fresh startVotes, and addData accumulates integer counters
 * by tag.
 */
using UnityEngine;

public class ScoreUtils
{
    public static float votesTotal = 0f;
    public static float scoreTotal = 0f;

    static JSONObject m_playerData;

    public static JSONObject playerData
    {
        get
        {
            // The object is loaded only once. Later edits go to the cached object, so each change
            // must be saved explicitly, as setStartVotes and addData do.
            if (m_playerData == null)
            {
                if (SecuredPlayerPrefs.HasKey("playerData" + Common.prefSuffix))
                {
                    m_playerData = JSONObject.Create(SecuredPlayerPrefs.GetString("playerData" + Common.prefSuffix));
                }
                else
                {
                    m_playerData = new JSONObject(JSONObject.Type.OBJECT);
                }
            }

            return m_playerData;
        }
        set {

            m_playerData = value;
            if (value == null)
            {
                SecuredPlayerPrefs.DeleteKey("playerData" + Common.prefSuffix);
            }
            else
            {
                SecuredPlayerPrefs.SetString("playerData" + Common.prefSuffix, m_playerData.ToString());
            }
        }
    }

    public static void reset()
    {
        // Assigning null deletes the saved key, and the next read then builds an empty object for
        // setStartVotes to fill.
        playerData = null;
        setStartVotes();
    }

    public static void setStartVotes()
    {

        float _startVotes = Common.getVotesForTurkiye();

        Debug.Log("start votes: " + _startVotes);
        // A negative or zero vote count is stored as 0.
        playerData.SetField("startVotes", _startVotes > 0 ? _startVotes : 0);
        SecuredPlayerPrefs.SetString("playerData" + Common.prefSuffix, playerData.ToString());
    }

    public static void addData(string _tag, int _level)
    {
        // A new tag starts at _level, and an existing tag adds _level to its integer value; for
        // example, adding 3 and then 2 gives 5.
        playerData.SetField(_tag, !playerData.HasField(_tag) ? _level : playerData[_tag].i + _level);
        SecuredPlayerPrefs.SetString("playerData" + Common.prefSuffix, playerData.ToString());
        Debug.Log("playerData: " + playerData);
    }

}
