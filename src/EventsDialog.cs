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

    /// <summary>
    /// Success of a settled event. 50 is the middle of the 0-100 scale: callers give
    /// (success - 50) / 50 * vote, so settling changes no votes in Map and HQ, and gives the city a
    /// 50 percent share in MapFree. Set on the prefab to tune it.
    /// </summary>
    public float settleSuccess = 50f;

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
        success = settleSuccess;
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
