/*
 * Controller picker with three options, indexed 0 tilt, 1 buttons and 2 steer, as set by the
 * select handlers. showClass marks the saved Common.controllerType by dimming every other option;
 * each select handler only changes the pending selectedType and the highlight, and nothing is
 * saved until onSelectlick. Closing by either button animates out, then reports to the optional
 * callback whether the choice was confirmed and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsMenu : MonoBehaviour {
    private static SettingsMenu m_instance;

    public delegate void ControllerSelectAction(bool _result);
    /// <summary>
    /// Kept only when show passes one, so a later show without a callback leaves an earlier one in
    /// place on a live instance.
    /// </summary>
    public ControllerSelectAction controllerSelectAction;

    public RectTransform insideBgr;
    public Image[] selectionImages;

    /// <summary>
    /// Pending choice; starts as the saved type and is written back only on confirm.
    /// </summary>
    private int selectedType;
    private bool isSelectionConfirmed;

    private static SettingsMenu getInstance() {
        if (m_instance == null) {
            SettingsMenu _menu;
            _menu = Instantiate(PrefabsCache.instance.settingsMenuPrefab, GameObject.Find("Canvas").transform);
            _menu.name = "SettingsMenu";
            m_instance = _menu;
        }
        return m_instance;
    }

    public static void show(ControllerSelectAction _action = null) {
        getInstance().showClass(_action);
    }

    public void showClass(ControllerSelectAction _action) {
        if (_action != null) {
            controllerSelectAction = _action;
        }

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);

        // Only options other than the saved one are dimmed.
        selectedType = Common.controllerType;
        for (int i = 0; i < selectionImages.Length; i++) {
            if (Common.controllerType != i) {
                // The dimmed look is 0.8 scale with alpha 0.7, the same values the select handlers
                // tween to.
                selectionImages[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                selectionImages[i].color = new Color(selectionImages[i].color.r, selectionImages[i].color.g, selectionImages[i].color.b, 0.7f);
            }
        }
    }

    /// <summary>
    /// Each select handler brings its own image to full size and alpha and tweens the other two
    /// down; the handlers assume selectionImages has at least three entries.
    /// </summary>
    public void onSteerSelect() {
        selectedType = 2;

        selectionImages[2].transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        selectionImages[2].DOFade(1, 0.2f);

        selectionImages[0].transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack);
        selectionImages[0].DOFade(0.7f, 0.2f);

        selectionImages[1].transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack);
        selectionImages[1].DOFade(0.7f, 0.2f);
    }

    public void onTiltSelect() {
        selectedType = 0;

        selectionImages[0].transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        selectionImages[0].DOFade(1, 0.2f);

        selectionImages[1].transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack);
        selectionImages[1].DOFade(0.7f, 0.2f);

        selectionImages[2].transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack);
        selectionImages[2].DOFade(0.7f, 0.2f);
    }

    public void onButtonsSelect() {
        selectedType = 1;

        selectionImages[1].transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        selectionImages[1].DOFade(1, 0.2f);

        selectionImages[0].transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack);
        selectionImages[0].DOFade(0.7f, 0.2f);

        selectionImages[2].transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack);
        selectionImages[2].DOFade(0.7f, 0.2f);
    }

    public void onSelectlick() {
        // Stores a flag that a controller has been chosen, separate from the chosen type itself.
        SecuredPlayerPrefs.SetInt("controllerTypeSelected", 1);
        isSelectionConfirmed = true;
        Common.controllerType = selectedType;
        // During a race the bus player's controller is reconfigured at once; it is cast to
        // TouchController for this.
        if (GameManager.instance != null) {
            (GameManager.instance.busPlayer.controller as TouchController).setController();
        }
        YetiAnalytics.sendEvent("controller", "selected", Common.controllerType.ToString(), Common.controllerType, 0, 0, 0);
        hideClass();
    }

    public void onCancelClick() {
        isSelectionConfirmed = false;
        hideClass();
    }

    public void hideClass() {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() => {
            if(controllerSelectAction != null) {
                controllerSelectAction(isSelectionConfirmed);
            }
            Destroy(gameObject);
        });
    }
}
