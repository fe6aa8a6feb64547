/*
 * Pause-menu dialog opened through the static show, which builds one instance under the Canvas on
 * demand. showClass records the current time scale and sets it to 0, so its open and close tweens
 * run unscaled. The music and effects toggles flip the Sounds flags and swap their sprites, and
 * the home button asks for confirmation, then applies the exit penalty for the current scene and
 * game mode and loads a menu scene. hideClass restores the recorded time scale, runs the callback
 * once and destroys the object, after which Unity's null check on the static field lets the next
 * show build a fresh one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SettingsDialog : MonoBehaviour {
    private static SettingsDialog m_instance;

    public delegate void ResultAction();
    /// <summary>
    /// Set on every show, so a show without a callback clears an earlier one; run at most once,
    /// when the close animation ends.
    /// </summary>
    public ResultAction resultAction;

    public GameObject homeButton;
    public RectTransform insideBgr;
    public Image musicImage;
    public Image soundFxImage;
    public Sprite[] musicSprites;
    public Sprite[] fxSprites;

    private float mTimeScale;

    private static SettingsDialog getInstance() {
        if (m_instance == null) {
            SettingsDialog _dialog;
            // Needs a GameObject named Canvas in the loaded scene; the dialog is parented to it.
            _dialog = Instantiate(PrefabsCache.instance.settingsDialogPrefab, GameObject.Find("Canvas").transform);
            _dialog.name = "SettingsDialog";
            m_instance = _dialog;
        }
        return m_instance;
    }

    public static void show(bool _showHome = false, ResultAction _resultAction = null) {
        getInstance().showClass(_showHome, _resultAction);
    }

    public void showClass(bool _showHome, ResultAction _resultAction) {
        resultAction = _resultAction;
        homeButton.SetActive(_showHome);
        // Sprite index 1 is shown when the flag is on and 0 when off, so each array needs at least
        // two entries.
        musicImage.sprite = musicSprites[Sounds.musicState ? 1 : 0];
        soundFxImage.sprite = fxSprites[Sounds.fxState ? 1 : 0];

        // While a Miting manager exists, the music toggle's parent row is hidden.
        if(MitingManager.instance != null) {
            musicImage.transform.parent.gameObject.SetActive(false);
        }

        // Recorded before pausing so hideClass can restore a value other than 1, for example a
        // scene running at 0.5.
        mTimeScale = Time.timeScale;
        Time.timeScale = 0;

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    public void oBackClick() {
        hideClass();
    }

    public void onControllerClick() {
        SettingsMenu.show();
    }

    public void onMusicClick() {
        Sounds.musicState = !Sounds.musicState;
        musicImage.sprite = musicSprites[Sounds.musicState ? 1 : 0];
        // The analytics value is 1 for on and 0 for off.
        YetiAnalytics.sendEvent("music", "music", Sounds.musicState.ToString(), Sounds.musicState ? 1 : 0, 0, 0, 0);
    }

    public void onSoundFxClick() {
        Sounds.fxState = !Sounds.fxState;
        soundFxImage.sprite = fxSprites[Sounds.fxState ? 1 : 0];
        YetiAnalytics.sendEvent("soundFx", "soundFx", Sounds.fxState.ToString(), Sounds.fxState ? 1 : 0, 0, 0, 0);
    }

    /// <summary>
    /// Only the Game, Miting, TVShow, Board and Council scenes react; in any other scene the button
    /// does nothing.
    /// </summary>
    public void onHomeClick() {
        if(SceneTransition.getCurrentScene() == "Game") {
            MessageDialog.show(Data.getMsg("EXIT_GOTO_CITY_MESSAGE"), delegate (bool _result) {
                if(_result) {
                    YetiAnalytics.sendEvent("race", "cancel", string.Empty, GameManager.instance.sandik, GameManager.instance.health, GameManager.instance.mitingTime, 0);
                    // In TEST mode the run ends without changes; mode 2 returns to MapFree; other
                    // modes advance the day before going to Map.
                    if (Common.selectedGameMode == GameMode.TEST) {
                        backToMain("SelectMode");
                    }
                    else if(Common.selectedGameMode == 2) {
                        backToMain("MapFree");
                    }
                    else {
                        Common.nextDay(false);
                        backToMain("Map");
                    }
                }
            }, 
            "UYARI",
            true);
        }
        else if(SceneTransition.getCurrentScene() == "Miting") {
            MessageDialog.show(Data.getMsg("EXIT_MITING_MESSAGE"), delegate (bool _result) {
                if (_result) {
                    YetiAnalytics.sendEvent("miting", "cancel", string.Empty, MitingManager.instance.health, MitingManager.instance.totalItemCount, MitingManager.instance.trueItemCount, 0);
                    // In the Miting scene mode 3, not 2, is the one that returns to MapFree; other
                    // non-test modes mark the miting done and penalise the current city.
                    if (Common.selectedGameMode == GameMode.TEST) {
                        backToMain("SelectMode");
                    }
                    else if (Common.selectedGameMode == 3) {
                        backToMain("MapFree");
                    }
                    else {
                        Map.mitingDone = true;
                        // The vote change is the negated configured miting vote (-50 * v / 50 is
                        // -v, so v = 20 gives -20) plus Common.guards, applied to the current
                        // city.
                        Common.addVotes((-50 * Data.json["defaults"]["miting"]["vote"].f / 50) + Common.guards, Common.currentCity, 80);
                        Common.setPropertyForCity(Common.currentCity, "miting", -1);
                        backToMain("Map");
                    }
                }
            }, 
            "UYARI",
            true);
        }
        else if (SceneTransition.getCurrentScene() == "TVShow") {
            MessageDialog.show(Data.getMsg("EXIT_TVSHOW_MESSAGE"), delegate (bool _result) {
                if (_result) {
                    YetiAnalytics.sendEvent("TV", "cancel", string.Empty, TV.instance.health, TV.instance.showTime, TV.instance.adShown ? 1 : 0, 0);
                    if (Common.selectedGameMode == GameMode.TEST) {
                        backToMain("SelectMode");
                    }
                    else {
                        Common.addVotesToCities(-50 * Data.json["defaults"]["TVShow"]["vote"].f / 50);
                        Common.nextDay(false);
                        backToMain("HQ");
                    }
                }
            }, 
            "UYARI",
            true);
        }
        else if (SceneTransition.getCurrentScene() == "Board") {
            MessageDialog.show(Data.getMsg("EXIT_BOARD"), delegate (bool _result) {
                if (_result) {
                    YetiAnalytics.sendEvent("Board", "cancel", string.Empty, Board.instance.health, Board.instance.showTime, 0, 0);
                    if (Common.selectedGameMode == GameMode.TEST) {
                        backToMain("SelectMode");
                    }
                    else {
                        // A Board exit advances the board day, not the normal day, then takes the
                        // full configured board vote from every city.
                        Common.nextBoardDay();
                        Common.addVotesToCities(-Data.json["defaults"]["board"]["vote"].f);
                        backToMain("HQ");
                    }
                }
            }, 
            "UYARI",
            true);
        }
        else if (SceneTransition.getCurrentScene() == "Council") {
            MessageDialog.show(Data.getMsg("EXIT_COUNCIL"), delegate (bool _result) {
                if (_result) {
                    YetiAnalytics.sendEvent("Council", "cancel", string.Empty, Council.instance.health, 0, 0, 0);
                    if (Common.selectedGameMode == GameMode.TEST) {
                        backToMain("SelectMode");
                    }
                    else {
                        Common.addVotesToCities(-Data.json["defaults"]["council"]["vote"].f);
                        backToMain("HQ");
                    }
                }
            }, 
            "UYARI",
            true);
        }
    }

    /// <summary>
    /// Time scale is forced to 1 here because the scene loads without hideClass running, so the
    /// paused value would otherwise carry into the next scene.
    /// </summary>
    private void backToMain(string _scene) {
        YetiAnalytics.sendEvent("inter", "backToMenu", _scene, 0, 0, 0, 0);
        Time.timeScale = 1;
        SceneTransition.load(_scene, 3, true);
    }

    public void hideClass() {
        // The time scale is restored in OnComplete, not before the tween. DOTween tweens are
        // time-scale dependent by default, so the dialog's tweens are set to ignore time scale
        // (SetUpdate(true)), as the open animation needs too.
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() => {
            Time.timeScale = mTimeScale;

            // The Miting scene's prompter object is shown again on close.
            if (MitingManager.instance != null) {
                MitingManager.instance.promterTransfom.gameObject.SetActive(true);
            }

            // The callback is cleared after running so a later close cannot fire it a second time.
            if(resultAction != null) {
                resultAction();
                resultAction = null;
            }

            Destroy(gameObject);
        });
    }
}
