using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/*
*	A dynamic dialog can find on the scene by this script .
*	show(MSGS.SAMPLE_MESSAGE, resultAction, "SALE_OFFER_MESSAGE", false, true);
*/

public class MessageDialog : MonoBehaviour
{

    private static MessageDialog m_instance; // that singleton propperty must be recalled for every scene switches

    public delegate void ResultAction(bool _result);
    public ResultAction resultAction;

    public GameObject cancelButton;

    public RectTransform insideBgr;
    public Text titleText;
    public Text messageText;

    public GameObject[] defaultButtons;
    public GameObject[] otherButtons;

    private bool resultState = false;
    private float mTimeScale;

    //

    private static MessageDialog getInstance()
    {
        if (m_instance == null)
        {
            // Needs a scene object named "Canvas" to parent the dialog.
            MessageDialog _msg = Instantiate(PrefabsCache.instance.messageDialogPrefab, GameObject.Find("Canvas").transform);
            _msg.name = "MessageDialog";
            m_instance = _msg; // save us:
        }
        return m_instance;
    }

    /// <summary>
    /// Always builds a new dialog. An open one is only dropped from m_instance; it stays on screen
    /// and still closes through its own buttons.
    /// </summary>
    public static void show(string _message, ResultAction _resultAction = null, string _title="", bool _hasCancel=true, bool _mitingButtons=false)
    {
        if (m_instance != null)
        {
            m_instance = null; // reset prev. message dialog!
        }

        getInstance().showClass(_message, _resultAction, _title, _hasCancel, _mitingButtons);
    }

    //

    public void showClass(string _message, ResultAction _resultAction, string _title, bool _hasCancel, bool _mitingButtons)
    {
        // Cancel option? Check buttons, that you can choose OK or YES-option NO-option.
        cancelButton.SetActive(_hasCancel);

        // With _mitingButtons the other pair replaces both default buttons, and _hasCancel then
        // only affects cancelButton. Both arrays need at least two entries.
        if (_mitingButtons)
        {
            defaultButtons[0].SetActive(false);
            defaultButtons[1].SetActive(false);

            otherButtons[0].SetActive(true);
            otherButtons[1].SetActive(true);
        }
        else
        {
            defaultButtons[0].SetActive(_hasCancel);
            defaultButtons[1].SetActive(true);

            otherButtons[0].SetActive(false);
            otherButtons[1].SetActive(false);
        }
        //
        titleText.text = _title.Replace("/n", "\n");
        messageText.text = _message.Replace("/n", "\n");

        resultAction = _resultAction;

        // Saved before pausing. A dialog opened over another one saves 0, and the older dialog
        // hands its own saved value over when it closes.
        mTimeScale = Time.timeScale;
        Time.timeScale = 0f; // dialog is showing, pause game.

        insideBgr.localScale = Vector3.zero;
        // SetUpdate(true) runs the tween on unscaled time; at timeScale 0 it would never play.
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    //

    public void oOkClick()
    {
        resultState = true;
        hideClass();
    }

    public void onCancelClick()
    {
        resultState = false;
        hideClass();
    }

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() =>
        {
            // A destroyed newer dialog compares equal to null here, so the last dialog open falls
            // through to the restore below.
            if (m_instance != null && m_instance != this)
            {
                m_instance.mTimeScale = mTimeScale; // a newer dialog is open: it restores the scale from before this one
            }
            else if (mTimeScale == 0f)
            {
                Time.timeScale = 0f; // disabled the pausing case
            }
            else
            {
                // Any nonzero saved scale comes back as 1, not as its own value.
                Time.timeScale = 1f; // start playing game
            }

            // Runs before Destroy and only once, since it is cleared. resultState stays false
            // unless OK was pressed.
            if (resultAction != null)
            {
                resultAction(resultState);
                resultAction = null; // empty it
            }
            Destroy(gameObject);
        }
        );
    }
}
