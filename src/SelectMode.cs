/*
 * Drives the game-mode carousel: the selected mode lives in the shared Common.selectedGameMode,
 * the arrow handlers step it within 0..3, and changeItem slides gamemodesRoot so the matching page
 * is in view, enabling the select button unless the mode is 4. Start shows the two debug buttons
 * from the debugMode config flag, drops the remove-ads button once that purchase is recorded, and
 * resets modes TEST and 4 to 0 before the first slide. Confirming a mode loads the SelectBus
 * scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SelectMode : MonoBehaviour {
    public RectTransform gamemodesRoot;
    public Button selectButton;
    public GameObject removeAdsButton;
    public GameObject particeButton;
    public GameObject deleteAllDataButton;

    /// <summary>
    /// Kept so changeItem can kill a slide still running before starting the next one; otherwise
    /// two tweens would drive the same position.
    /// </summary>
    private Tweener itemTweener;

    private void Start() {
        NetChecker.init();
        particeButton.SetActive(Data.json["debugMode"].b);
        deleteAllDataButton.SetActive(Data.json["debugMode"].b);

        if (AdManager.removeAdsPurchased) {
            Destroy(removeAdsButton);
        }

        if (Common.selectedGameMode == GameMode.TEST) {
            Common.selectedGameMode = 0;
        }

        if (Common.selectedGameMode == 4) {
            Common.selectedGameMode = 0;
        }

        changeItem();
    }

    /// <summary>
    /// -1 keeps the current carousel mode and only moves on to the next scene.
    /// </summary>
    public void onSelectModeClick(int _selectedMode) {
        if (_selectedMode != -1) {
            Common.selectedGameMode = _selectedMode;
        }
        SceneTransition.load("SelectBus", 3, true);
    }

    public void changeItem() {
        if (itemTweener != null) {
            itemTweener.Kill();
        }

        if (Common.selectedGameMode == 4) {
            selectButton.interactable = false;
        }
        else {
            selectButton.interactable = true;
        }

        // Pages are 800 units apart: mode 2 slides the root to x = -1600 over half a second.
        itemTweener = gamemodesRoot.DOAnchorPosX(-Common.selectedGameMode * 800, 0.5f);
    }

    public void onLeftClick() {
        if (Common.selectedGameMode > 0) {
            Common.selectedGameMode--;
            changeItem();
        }
    }

    public void onRightClick() {
        if (Common.selectedGameMode < 3) {
            Common.selectedGameMode++;
            changeItem();
        }
    }

    public void onSettingsClick() {
        SettingsDialog.show(false);
    }

    public void onPracticeClick() {
        PracticeDialog.show(false);
    }

    public void onLeaderboardClick() {
        LeaderboardDialog.show(Common.selectedGameMode);
    }

    public void onTestSendScoreToLeaderboard() {
    }

    private static MessageDialog.ResultAction aas;
    
    public void onDeleteAllDataClick() {
        MessageDialog.show("Tüm datalar sıfırlanacak", delegate (bool _result) {
                if (_result) {
                    SecuredPlayerPrefs.DeleteAll();
                }
            }, 
        "DEBUG MODE ONLY",
        true);
    }

    public void onRemoveAdsClick() {
        RemoveAdsDialog.show(() => {
                if (AdManager.removeAdsPurchased) {
                    Destroy(removeAdsButton);
                }
            }
        );
    }
}
