using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Dialog that offers a day's event (race, rally, TV show, council, party congress) in three ways:
/// play its mini-game (result 2), settle it at once (result 1 with a success value from 0 to 100)
/// or cancel (result 0, nothing happens).
/// </summary>
public class EventsDialog : MonoBehaviour
{

    private static EventsDialog m_instance; // that singleton propperty must be recalled for every scene switches

    public delegate void ResultAction(int _result, float _success);
    public ResultAction resultAction;

    public RectTransform insideBgr;
    public Text titleText;
    public Text messageText;
    public GameObject cancelButton;

    private int result = 0;
    private float success = 0f;

    //

    private static EventsDialog getInstance()
    {
        if (m_instance == null)
        {
            EventsDialog _ed = Instantiate(PrefabsCache.instance.eventsDialogPrefabs, GameObject.Find("Canvas").transform);
            _ed.name = "EventsDialog";
            m_instance = _ed; // save us:
        }
        return m_instance;
    }

    public static void show(string _title, string _message, ResultAction _resultAction)
    {
        m_instance = null; // every event gets its own dialog

        getInstance().showClass(_title, _message, _resultAction);
    }

    /// <summary>
    /// Hides the cancel button of the dialog shown last (the party congress cannot be skipped).
    /// </summary>
    public static void hideCancel()
    {
        if (m_instance != null)
        {
            m_instance.cancelButton.SetActive(false);
        }
    }

    //

    public void showClass(string _title, string _message, ResultAction _resultAction)
    {
        cancelButton.SetActive(true);

        titleText.text = _title.Replace("/n", "\n");
        messageText.text = _message.Replace("/n", "\n");

        resultAction = _resultAction;

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    //

    public void onPlayClick()
    {
        result = 2;
        success = 0f;
        hideClass();
    }

    public void onSettleClick()
    {
        result = 1;
        success = Random.Range(0, 101); // played out at once: an outcome from 0 to 100, both included
        hideClass();
    }

    public void onCancelClick()
    {
        result = 0;
        success = 0f;
        hideClass();
    }

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (resultAction != null)
            {
                resultAction(result, success);
                resultAction = null; // empty it
            }
            Destroy(gameObject);
        }
        );
    }
}
