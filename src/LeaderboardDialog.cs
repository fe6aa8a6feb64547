using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Shows the game server's leaderboard of a game mode. Each score is a copy of rowTemplate, whose
/// children 0-3 hold the Texts for rank, leader name, party and score. Without a connection the
/// dialog closes and says so.
/// </summary>
public class LeaderboardDialog : MonoBehaviour
{

    private static LeaderboardDialog m_instance; // that singleton propperty must be recalled for every scene switches

    public RectTransform insideBgr;
    public RectTransform rowTemplate;

    //

    private static LeaderboardDialog getInstance()
    {
        if (m_instance == null)
        {
            LeaderboardDialog _lbd = Instantiate(PrefabsCache.instance.leaderboardDialogPrefab, GameObject.Find("Canvas").transform);
            _lbd.name = "LeaderboardDialog";
            m_instance = _lbd; // save us:
        }
        return m_instance;
    }

    public static void show(int _gameMode)
    {
        getInstance().showClass(_gameMode);
    }

    //

    public void showClass(int _gameMode)
    {
        rowTemplate.gameObject.SetActive(false);

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack);

        ActivityIndicator.show();
        // Type 0: the overall list of the mode.
        DBManager.leaderboard(_gameMode, 0, delegate (ServerResult _result) {
            ActivityIndicator.hide();
            if (this == null)
            {
                return; // closed while waiting
            }
            if (_result.state)
            {
                fillRows(_result.json["scores"]);
            }
            else
            {
                Destroy(gameObject); // nothing to show: closed at once, the message takes its place
                MessageDialog.show(Data.getMsg("CHECK_CONNECTIVITY"), null, "HATA", false);
            }
        });
    }

    private void fillRows(JSONObject _scores)
    {
        if (_scores == null)
        {
            return;
        }
        for (int i = 0; i < _scores.Count; i++)
        {
            RectTransform _row = Instantiate(rowTemplate, rowTemplate.parent);
            _row.gameObject.SetActive(true);
            _row.GetChild(0).GetComponent<Text>().text = (i + 1).ToString();
            _row.GetChild(1).GetComponent<Text>().text = _scores.list[i]["name"].str;
            // The server names only a player-made party; the others are known by their bus id.
            string _party = _scores.list[i]["party"].str;
            _row.GetChild(2).GetComponent<Text>().text = _party != "" ? _party : Data.json["parties"].list[_scores.list[i]["partyId"].i]["name"].str;
            _row.GetChild(3).GetComponent<Text>().text = _scores.list[i]["score"].i.ToString();
        }
    }

    //

    public void onNativeLeaderboardClick()
    {
        GameCenterManager.ShowLeaderboard();
    }

    public void onCloseClick()
    {
        hideClass();
    }

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
        }
        );
    }
}
