/*
 * Shows a modal result dialog, created from a cached prefab under the Canvas object on first use.
 * show fills in the texts, hides each button whose action is null, stores the rest, saves and
 * stops the time scale, and pops the panel in. Each button clears the other two actions and calls
 * hideClass. hideClass shrinks the panel, restores the time scale, runs whichever action is left,
 * resumes sound effects and destroys the dialog.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads.
    /// </summary>
    public static bool hasRevived;

    /// <summary>
    /// After Destroy, Unity's null comparison treats this as null, so the next show builds a new
    /// dialog.
    /// </summary>
    private static GameOver m_instance;

    public delegate void ResultAction();

    public ResultAction homeAction;
    public ResultAction reviveAction;
    public ResultAction continueAction;

    public RectTransform insideBgr;
    public RectTransform homeRect;
    public RectTransform reviveRect;
    public RectTransform continueRect;

    public Text titleText;
    public Text messageText;
    public Text homeButtonText;
    public Text reviveButtonText;
    public Text continueButtonText;

    float mTimeScale;

    static GameOver getInstance()
    {
        if (m_instance == null)
        {
            GameOver dialog = Instantiate(PrefabsCache.instance.gameOverPrefab, GameObject.Find("Canvas").transform);
            dialog.name = "GameOver";

            m_instance = dialog;
        }
        return m_instance;
    }

    public static void show(ResultAction _homeAction, ResultAction _reviveAction, ResultAction _continueAction, string _msg,string _title,string _reviveText,bool _hasRevive = true)
    {
        getInstance().showClass(_homeAction, _reviveAction, _continueAction, _msg, _title,_reviveText,_hasRevive);
    }

    public void showClass(ResultAction _homeAction, ResultAction _reviveAction, ResultAction _continueAction, string _msg, string _title, string _reviveText,bool _hasRevive)
    {
        titleText.text = _title;
        messageText.text = _msg;
        // Revive is hidden when there is no action, no rewarded ad is ready, or the caller passes
        // false.
        if (_reviveAction == null || AdManager.isRewardedReady() == false || _hasRevive == false)
        {
            reviveRect.gameObject.SetActive(false);
        }
        else
        {
            reviveButtonText.text = _reviveText;
            reviveAction = _reviveAction;
        }
        if (_continueAction==null)
        {
            continueRect.gameObject.SetActive(false);
        }
        else
        {
            continueAction = _continueAction;
        }
        if (_homeAction==null)
        {
            homeRect.gameObject.SetActive(false);
        }
        else
        {
            homeAction = _homeAction;
        }

        Sounds.pauseAllFx(true,true);
        // Saved so that hideClass can restore the caller's time scale.
        mTimeScale = Time.timeScale;
        Time.timeScale = 0;
        insideBgr.localScale = Vector3.zero;
        // Tweens on a time-scale-0 frame play on because their update ignores the time scale.
        insideBgr.DOScale(1f, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
    }


    public void onHomeClick()
    {
        continueAction = null;
        reviveAction = null;

        hideClass();
    }
    public void onReviveClick()
    {
        YetiAnalytics.sendEvent("rewarded", "revive");
        // The revive counts only when the video reports success; otherwise the dialog stays open
        // with all actions.
        AdManager.showRewardedVideo(new AdManager.RewardedResultAction((bool _result) => {

            if (_result)
            {
                continueAction = null;
                homeAction = null;

                hideClass();
            }

        }));
    }
    public void onContinueClick()
    {
        homeAction = null;
        reviveAction = null;

        hideClass();
    }

    public void hideClass()
    {
        insideBgr.DOScale(0f, 0.5f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() => {
            // Time is restored before the actions run, so scene loads and tweens they start run at
            // normal speed.
            Time.timeScale = mTimeScale;
            if (homeAction != null) homeAction();
            if (reviveAction != null) reviveAction();
            if (continueAction != null) continueAction();

            homeAction = null;
            reviveAction = null;
            continueAction = null;
            Sounds.pauseAllFx(false, true);
            Destroy(this.gameObject);
        });
    }
}
