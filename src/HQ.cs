/*
 * Runs the headquarters scene: start-up state, the day counter, paid events, ads and navigation to
 * other scenes. Start resolves the leader, flag, camera intro and pending server values, then
 * either plays the day-passing animation or checks the voting day directly. Every path that ends a
 * day adds to Common.daysPassed and then reaches passDayAnimation, either at once or when this
 * scene starts again after another scene. passDayAnimation subtracts the passed days from
 * Common.daysLeft and hands off to checkVotesDay, which opens the board event, the election or a
 * random event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public class HQ : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other objects can use it from their own Start in this scene.
    /// </summary>
    public static HQ instance;
    public Camera mainCamera;

    public RectTransform daysRoot;
    public RectTransform passedDayPrefab;
    public Material flagMaterial;
    public GameObject[] leaderGamobjects;
    public Button watchVideoButton;
    public GameObject removeAdsButton;
    public GameObject offerBadgeObject;

    void Awake()
    {
        // Last loaded HQ wins; the reference is never cleared here.
        instance = this;
    }

    void Start()
    {
        
        NetChecker.init();
        Common.hasStarted = true;
        offerBadgeObject.SetActive(false);

        if (Common.selectedLeaderName == string.Empty)
        {
            // Runs only when no leader name is stored yet; the callback re-applies the leader
            // toggle after the choice, because the toggle further down has already run with the
            // previous value of selectedLeader.
            LeaderSelect.show(delegate {
                if (Common.selectedLeader == 0)
                {
                    leaderGamobjects[0].SetActive(true);
                    leaderGamobjects[1].SetActive(false);
                }
                else
                {
                    leaderGamobjects[0].SetActive(false);
                    leaderGamobjects[1].SetActive(true);
                }
            });
        }

        Common.checkAndSetNewPartyNameToTurkiye();

        Common.councilDaysLeft = Common.councilDaysLeft;

        flagMaterial.mainTexture = PrefabsCache.instance.partyFlags[Common.selectedBus];

        // Starts narrow and tweens the field of view to 38 over 5 seconds as an intro zoom.
        mainCamera.fieldOfView = 10f;
        mainCamera.DOFieldOfView(38, 5f);

        Common.setTexts();

        // passDayAnimation checks the voting day itself.
        bool _dayPassed = Common.daysPassed > 0;
        if (_dayPassed)
            passDayAnimation();

        if (Common.selectedLeader == 0)
        {
            leaderGamobjects[0].SetActive(true);
            leaderGamobjects[1].SetActive(false);
        }
        else
        {
            leaderGamobjects[0].SetActive(false);
            leaderGamobjects[1].SetActive(true);
        }

        if (!_dayPassed)
            checkVotesDay();


        StartCoroutine(checkRewardedVideo());

        Debug.Log("gameId: " + Common.gameId);
        // -1 means no game id yet; only then is a new id created and the server start call made.
        if (Common.gameId == -1)
        {
            Common.gameId = Common.createGameId();
            DBManager.startGame(delegate (ServerResult _result) {
                if (_result.state)
                {
                    // The returned value is compared with two fixed numbers that set or clear the
                    // ad-removal flag; any other value, including 0, is added to cash.
                    if (_result.json["send_butce"].i == 18811938)
                    {
                        AdManager.removeAdsPurchased = true;
                    }
                    else if (_result.json["send_butce"].i == -18811938)
                    {
                        AdManager.removeAdsPurchased = false;
                    }
                    else
                    {
                        Common.cash += _result.json["send_butce"].i;
                    }

                    if (AdManager.removeAdsPurchased)
                    {
                        // Ad-removal state can change after this request, so the button is removed
                        // again inside the callback.
                        Destroy(removeAdsButton);
                    }
                }
            });
        }
        YetiAnalytics.game();

        // Same three-way rule as the server reply, applied to a stored value; it is reset to 0 so
        // it is applied only once.
        if (Common.sentButce != 0)
        {
            if (Common.sentButce == 18811938)
            {
                AdManager.removeAdsPurchased = true;
            }
            else if (Common.sentButce == -18811938)
            {
                AdManager.removeAdsPurchased = false;
            }
            else
            {
                Common.cash += Common.sentButce;
            }

            Common.sentButce = 0;
        }

        if (AdManager.removeAdsPurchased)
        {
            Destroy(removeAdsButton);
        }

        checkOffersBadge();
    }

    /// <summary>
    /// Shows the badge when at least one offer's tag has no key in SecuredPlayerPrefs; an empty
    /// list hides it. On a failed request the badge keeps its state, hidden since Start.
    /// </summary>
    private void checkOffersBadge()
    {
        DBManager.offers(delegate (ServerResult _result) {
            if (_result.state)
            {
                bool _show = false;
                for (int i = 0; i < _result.json["offers"].Count; i++)
                {
                    JSONObject _offer = _result.json["offers"].list[i];
                    if(!SecuredPlayerPrefs.HasKey(_offer["offer_tag"].str))
                    {
                        _show = true;
                        break;
                    }
                }

                offerBadgeObject.SetActive(_show);
            }
        });
    }

    /// <summary>
    /// Polls ad readiness every 2 seconds by restarting itself, and stops once the button is
    /// enabled.
    /// </summary>
    IEnumerator checkRewardedVideo()
    {
        watchVideoButton.interactable = AdManager.isRewardedReady();
        yield return new WaitForSeconds(2f);
        if (watchVideoButton.interactable == false)
        {
            StartCoroutine(checkRewardedVideo());
        }
    }

    public void onWatchVideoClick()
    {
        YetiAnalytics.sendEvent("rewarded", "watch", string.Empty, 0f, 0f, 0f, 0f);
        AdManager.showRewardedVideo(delegate (bool _result) {
            if (_result)
            {
                // Reward is 3 cash; the button is disabled and polling restarts until the next ad
                // is ready.
                Common.cash += 3;
                watchVideoButton.interactable = false;

                StartCoroutine(checkRewardedVideo());
            }
        });
    }

    public void onMainMenuClick()
    {
        // Clears the flag that Start sets, before leaving for the bus selection scene.
        Common.hasStarted = false;

        SceneTransition.load("SelectBus", 3f, true);
    }

    public void onConvoyClick()
    {
        SceneTransition.load("Convoy", 3f, true);
    }

    public void onBalanceClick()
    {
        if(Common.iAmTheRuler)
        {
            BalanceDialog.show();
        } else {
            MessageDialog.show(Data.getMsg("YOU_NEED_TO_BE_RULER_FOR_BALANCE"), null, "UYARI", false, false);
        }
    }

    public void onMapClick()
    {
        SceneTransition.load("Map", 3f, true);
    }

    public void onSettingsClick()
    {
        SettingsDialog.show(false, null);
    }


    public void onTVShowClick()
    {
        if(Common.cash >= Data.json["defaults"]["TVShow"]["cost"].i)
        {
            // Result 2 plays the TVShow scene; result 1 applies the outcome at once. Cash is only
            // charged in these two cases, so any other result costs nothing.
            EventsDialog.show("YETİ TV", Data.getMsg("START_TVSHOW"), delegate(int _result, float _success) {
                if (_result == 2)
                {
                    Common.cash -= Data.json["defaults"]["TVShow"]["cost"].i;
                    // The day is counted now and applied by Start's passDayAnimation when HQ loads
                    // again.
                    Common.daysPassed++;
                    GameOver.hasRevived = false;
                    SceneTransition.load("TVShow", 3f, true);
                }
                else if (_result == 1)
                {
                    Common.cash -= Data.json["defaults"]["TVShow"]["cost"].i;
                    if (_success >= 100)
                    {
                        ScoreUtils.addData("tvPerfect", Common.selectedLevel + 1);
                    }
                    // Maps success around 50 to a signed vote change: with vote 10, success 75
                    // gives +5, 50 gives 0 and 20 gives -6.
                    Common.addVotesToCities((_success - 50) * Data.json["defaults"]["TVShow"]["vote"].f / 50f);

                    Common.daysPassed++;

                    Common.nextDay(false);

                    passDayAnimation();
                }
            });
        } else {
           MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
        }
    }

    public void onCouncilClick()
    {
        if (Common.iAmTheRuler)
        {
            // councilDaysLeft holds daysLeft at the last council, so this is days elapsed minus
            // the wait. Example: 30 - 27 - 5 = -2, showing "wait 2 days".
            int _diffDays = (Common.councilDaysLeft - Common.daysLeft) - Data.json["defaults"]["council"]["waitDays"].i;
            if (_diffDays < 0)
            {
                MessageDialog.show(string.Format(Data.getMsg("WAIT_FOR_COUNCIL"), -_diffDays), null, "UYARI", false, false);
            } else {
                if (Common.cash >= Data.json["defaults"]["council"]["cost"].i)
                {
                    EventsDialog.show("KANUN TEKLİFİ", Data.getMsg("START_COUNCIL_EVENT"), delegate (int _result, float _success) {
                        if (_result == 2)
                        {
                            Common.cash -= Data.json["defaults"]["council"]["cost"].i;
                            // Records the current day before the scene loads, so the wait starts
                            // now whatever the council scene's outcome.
                            Common.councilDaysLeft = Common.daysLeft;
                            GameOver.hasRevived = false;
                            SceneTransition.load("Council", 3f, true);
                        }
                        else if (_result == 1)
                        {
                            Common.cash -= Data.json["defaults"]["council"]["cost"].i;
                            if (_success >= 100f)
                            {
                                ScoreUtils.addData("councilPerfect", Common.selectedLevel + 1);
                            }
                            Common.addVotesToCities((_success - 50) * Data.json["defaults"]["council"]["vote"].f / 50f);
                            Common.councilDaysLeft = Common.daysLeft;
                        }
                    });
                } else {
                    MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
                }
            }
        } else {
            MessageDialog.show(Data.getMsg("YOU_NEED_TO_BE_RULER_FOR_COUNCIL"), null, "UYARI", false, false);
        }
    }

    public void onEndTurnClick()
    {
        MessageDialog.show(Data.getMsg("ARE_YOU_SURE_TO_END_DAY"), delegate(bool _result) {
            if (_result)
            {
                Common.daysPassed++;

                // Ending the turn calls nextDay(true), while the instant TV result calls
                // nextDay(false).
                Common.nextDay(true);

                YetiAnalytics.sendEvent("SkipDay", "SkipDay", string.Empty, 0f, 0f, 0f, 0f);

                passDayAnimation();
            }
        }, string.Empty, true, false);
    }

    public void onCashClick()
    {
        StoreDialog.show();
    }

    public void passDayAnimation()
    {
        // The label shows daysLeft before subtraction: with daysLeft 20 and daysPassed 1 it reads
        // 20, daysLeft becomes 19 and daysPassed is reset to 0.
        RectTransform _passedDay = Instantiate(passedDayPrefab, daysRoot);
        _passedDay.GetChild(0).GetComponent<Text>().text = Common.daysLeft.ToString();
        Common.daysLeft -= Common.daysPassed;

        Common.councilDaysLeft = Common.councilDaysLeft;
        Common.daysPassed = 0;

        // The label flies up and left after a half-second delay and destroys itself when the tween
        // finishes.
        _passedDay.DOAnchorPos(new Vector3(-200, 500, 0), 1.5f)
            .SetEase(Ease.InOutQuad)
            .SetDelay(0.5f)
            .OnComplete(() => Destroy(_passedDay.gameObject));


        // Runs immediately, without waiting for the animation.
        checkVotesDay();
    }

    private void checkVotesDay()
    {
        // Board day check comes first; the election or random-event check below still runs in the
        // same call.
        if (Common.checkBoardDay(0))
        {
             // Result 2 plays the Board scene; result 1 advances the board day and applies votes
             // with the same formula as the TV show.
             EventsDialog.show("KURULTAY", Data.getMsg("START_BOARD_EVENT"), delegate (int _result, float _success) {
                if (_result == 2)
                {
                    GameOver.hasRevived = false;
                    SceneTransition.load("Board", 3f, true);
                }
                else if (_result == 1)
                {
                    if (_success >= 100)
                    {
                        ScoreUtils.addData("boardPerfect", Common.selectedLevel + 1);
                    }
                    Common.nextBoardDay();
                    Common.addVotesToCities((_success - 50) * Data.json["defaults"]["board"]["vote"].f / 50f);
                }
            });

            // Called after show so the board event cannot be dismissed without a result.
            EventsDialog.hideCancel();
        }

        if (Common.daysLeft <= 0)
        {
            // The Map scene loads whatever the message result is, with the result screen on and
            // its message suppressed.
            MessageDialog.show(Data.getMsg("LET_THE_VOTES_BEGIN"), delegate (bool _result) {
                Map.isResultScreen = true;
                Map.dontShowResultMessage = true;
                SceneTransition.load("Map", 3f, true);
            }, "SEÇİM GÜNÜ", false, false);
        } else {
            // Random events only occur while days remain.
            Common.randomEvent();
        }
    }

    public void onLeaderboardClick()
    {
        LeaderboardDialog.show(Common.selectedGameMode);
    }

    public void onRemoveAdsClick()
    {
        RemoveAdsDialog.show(delegate ()
        {
            // Checked after the dialog closes because the purchase may happen inside it.
            if (AdManager.removeAdsPurchased)
            {
                Destroy(removeAdsButton);
            }
        });
    }

    public void onOfferClick()
    {
        OffersDialog.show(delegate() {
            // Refreshes the badge after the dialog, since viewing offers may store their tags.
            checkOffersBadge();
    });
    }
}
