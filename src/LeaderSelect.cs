using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Dialog where the player picks the party leader (model 0 or 1), types the leader's name and picks
/// the home city. OK stores them in Common and calls back.
/// </summary>
public class LeaderSelect : MonoBehaviour
{

    private static LeaderSelect m_instance; // that singleton propperty must be recalled for every scene switches

    public delegate void ResultAction();
    public ResultAction resultAction;

    public RectTransform insideBgr;
    public Image[] leaderImages;
    public InputField nameField;
    public Text cityText;

    private int selectedLeader = 0;
    private int selectedCity = 0;

    //

    private static LeaderSelect getInstance()
    {
        if (m_instance == null)
        {
            LeaderSelect _ls = Instantiate(PrefabsCache.instance.leaderSelectPrefab, GameObject.Find("Canvas").transform);
            _ls.name = "LeaderSelect";
            m_instance = _ls; // save us:
        }
        return m_instance;
    }

    public static void show(ResultAction _resultAction)
    {
        getInstance().showClass(_resultAction);
    }

    //

    public void showClass(ResultAction _resultAction)
    {
        resultAction = _resultAction;

        // A stored choice is offered again (a saved game that lacks only the name).
        selectedLeader = Common.selectedLeader == 1 ? 1 : 0;
        nameField.text = Common.selectedLeaderName;
        selectedCity = Common.turkiye.keys.IndexOf(Common.selectedLeaderCity);
        if (selectedCity == -1)
        {
            selectedCity = 0;
        }
        refresh();

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    private void refresh()
    {
        for (int i = 0; i < leaderImages.Length; i++)
        {
            leaderImages[i].transform.localScale = (i == selectedLeader) ? Vector3.one : new Vector3(0.8f, 0.8f, 0.8f);
        }
        cityText.text = Common.turkiye.keys[selectedCity];
    }

    //

    public void onLeaderClick(int _leader)
    {
        selectedLeader = _leader;
        refresh();
    }

    public void onNextCityClick()
    {
        selectedCity = (selectedCity + 1) % Common.turkiye.keys.Count;
        refresh();
    }

    public void onPrevCityClick()
    {
        selectedCity = (selectedCity - 1 + Common.turkiye.keys.Count) % Common.turkiye.keys.Count;
        refresh();
    }

    public void onOkClick()
    {
        string _name = nameField.text.Replace("\"", string.Empty).Replace("\\", string.Empty).Trim();
        if (_name == string.Empty)
        {
            nameField.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 3, 1);
            return;
        }
        string _city = Common.turkiye.keys[selectedCity];

        // No leader yet means no game for this party and mode: set up a new one first. resetGame
        // clears the leader and the started flag, so it runs before the choice is stored.
        if (Common.selectedLeader == -1)
        {
            bool _hasStarted = Common.hasStarted;
            Common.resetGame();
            Common.hasStarted = _hasStarted;
        }

        Common.selectedLeader = selectedLeader;
        Common.selectedLeaderName = _name;
        Common.selectedLeaderCity = _city;

        hideClass();
    }

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (resultAction != null)
            {
                resultAction();
                resultAction = null; // empty it
            }
            Destroy(gameObject);
        }
        );
    }
}
