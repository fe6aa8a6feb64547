/*
 * Runs a timed matching round: items showing one of six chosen pictures appear on the jurnal
 * nodes. Each answer button removes the oldest matching item for a health gain; on a miss it drops
 * an item on the leader and costs health. Health and remaining time live only in the widths of two
 * 240-unit HUD bars, which the properties convert to and from. Update counts time down, spawns
 * items faster as level rises and pauses once for an ad break. The round ends when time runs out
 * or every node's energy is spent, and gameEnd then moves the camera and hands off to the result
 * dialogs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class TV : MonoBehaviour
{
    public static TV instance;
    public GameObject[] leaderGamobjects;
    public GameObject finishPanel;
    public Animator[] jurnalAnimator;
    public Camera mainCamera;
    public Transform resultCameraTransform;
    public Transform leaderTransform;
    private Vector3 mainCameraStartPosition;
    public TVitem tvItemPrefab;
    public Sprite[] questionBgrSprites;
    public Sprite[] questionInsideSprites;
    public Image[] answerImages;
    public List<Sprite> selectedSprites;
    public Transform[] jurnalNodes;
    /// <summary>
    /// Remaining correct answers per node, parallel to jurnalNodes by index; a node at 0 is no
    /// longer chosen for spawns.
    /// </summary>
    private List<int> jurnalEnergy = new List<int>();
    private int jurnalMaxEnergy = 5;
    /// <summary>
    /// Countdown to the next spawn: the first item comes 2 s after play starts, and another 3 s
    /// after the ad break.
    /// </summary>
    private float nextItemDuration = 2f;
    /// <summary>
    /// Grows by 0.01 per second of play and narrows the spawn interval.
    /// </summary>
    public float level;

    public RectTransform hudHealth;
    public Text hudHealthText;
    public RectTransform hudShowTime;
    public Text showTimeText;
    public bool adShown;
    public float health
    {
        get
        {
            // Health is read back from the bar width, so a bar 120 wide means 50.
            return hudHealth.sizeDelta.x * 100 / 240f;
        }
        set
        {
            // Clamped to 0–100 before it is stored; the text shows two decimals after a percent
            // sign, e.g. %42.50.
            float health = value;
            if (value < 0)
            {
                health = 0;
            }
            else if (value > 100)
            {
                health = 100;
            }
            hudHealth.sizeDelta = new Vector2 (health * 240 / 100f, hudHealth.sizeDelta.y);
            if (hudHealth.sizeDelta.x > 240)
            {
                hudHealth.sizeDelta = new Vector2 (240, hudHealth.sizeDelta.y);
            }
            hudHealthText.text = "%" + health.ToString ("F2");
        }
    }

    public float showTime
    {
        get
        {
            return hudShowTime.sizeDelta.x * Data.json ["tvShow"] ["time"].f / 240f;
        }
        set
        {

            showTimeText.text = Helpers.convertTime (Mathf.Max (value, 0));
            // The width is the fraction of the configured total time, e.g. with a 60 s total, 30 s
            // gives a width of 120.
            hudShowTime.sizeDelta = new Vector2 (value * 240 / Data.json ["tvShow"] ["time"].f, hudShowTime.sizeDelta.y);
            if (hudShowTime.sizeDelta.x > 240)
            {
                hudShowTime.sizeDelta = new Vector2 (240, hudShowTime.sizeDelta.y);
            }
            // A negative value gives a negative width, which is snapped to 0 and ends the round;
            // after that the getter reads 0.
            if (hudShowTime.sizeDelta.x < 0)
            {
                hudShowTime.sizeDelta = new Vector2 (0, hudShowTime.sizeDelta.y);
                gameEnd ();
            }
        }
    }

    void Awake ()
    {
        instance = this;
    }

    void Start ()
    {
        YetiAnalytics.sendEvent ("TV", "start", string.Empty, 0f, 0f, 0f, 0f);
        // Each node accepts this many correct answers before it is spent.
        jurnalMaxEnergy = Data.json ["tvShow"] ["questionCount"].i;
        if (Common.selectedLeader == 0)
        {
            leaderGamobjects [0].SetActive (true);
            leaderGamobjects [1].SetActive (false);
        } else
        {
            leaderGamobjects [0].SetActive (false);
            leaderGamobjects [1].SetActive (true);
        }
        health = 0;
        showTime = Data.json ["tvShow"] ["time"].f;
        mainCameraStartPosition = mainCamera.transform.position;
        for (int i = 0; i < jurnalNodes.Length; i++)
        {
            jurnalEnergy.Add (jurnalMaxEnergy);
        }
        List<Sprite> allSprites = new List<Sprite> ();
        for (int i = 0; i < questionInsideSprites.Length; i++)
        {
            allSprites.Add (questionInsideSprites [i]);
        }
        selectedSprites = new List<Sprite> ();
        // Drawing without replacement yields six distinct pictures, which needs at least six
        // inside sprites; their indices 0–5 are the answer button ids.
        while (selectedSprites.Count < 6)
        {
            int selectedIndex = Random.Range (0, allSprites.Count);
            selectedSprites.Add (allSprites [selectedIndex]);
            allSprites.RemoveAt (selectedIndex);
        }

        for (int i = 0; i < selectedSprites.Count; i++)
        {
            answerImages [i].sprite = selectedSprites [i];
        }
        // gameEndState starts true, so nothing counts down or spawns until this intro dialog is
        // dismissed.
        MessageDialog.show ("HAZIRSANIZ BAŞLAYABİLİRİZ", (_result) =>
        {
            gameEndState = false;
        }, "YETİ TV", false, false);
    }

    private int getRandomJurnal ()
    {
        List<int> ids = new List<int> ();
        for (int i = 0; i < jurnalNodes.Length; i++)
        {
            if (jurnalEnergy [i] > 0)
            {
                ids.Add (i);
            }
        }
        // -1 means every node is spent, which Update treats as the end of the round.
        if (ids.Count == 0)
        {
            return -1;
        }
        int index = Random.Range (0, ids.Count);
        return ids [index];
    }

    public bool gameEndState = true;

    void Update ()
    {
        if (gameEndState)
        {
            return;
        }
        // Setting time below zero calls gameEnd from inside the setter.
        showTime -= Time.deltaTime;
        if (showTime < Data.json ["tvShow"] ["adTime"].f && !adShown)
        {
            gameEndState = true;
            // Pending items are destroyed so play resumes with empty nodes; their entries in
            // allItems become destroyed objects that the null check in searchItemFromAllJurnal
            // skips.
            for (int i = 0; i < jurnalNodes.Length; i++)
            {
                for (int j = 0; j < jurnalNodes [i].childCount; j++)
                {
                    TVitem pendingItem = jurnalNodes [i].GetChild (j).GetComponent<TVitem> ();
                    if (pendingItem != null)
                    {
                        Destroy (pendingItem.gameObject);
                    }
                }
            }
            // Each resume path marks the break as shown, so it happens at most once per scene
            // load, and waits 3 s before the next spawn.
            MessageDialog.show (Data.getMsg ("TVSHOW_AD_MESSAGE"), (_result) =>
            {
                if (AdManager.removeAdsPurchased)
                {
                    adShown = true;
                    gameEndState = false;
                    nextItemDuration = 3f;
                } else
                {
                    YetiAnalytics.sendEvent ("rewarded", "adBreak", string.Empty, 0f, 0f, 0f, 0f);
                    if (AdManager.isRewardedReady ())
                    {
                        AdManager.showRewardedVideo ((_adResult) =>
                        {
                            adShown = true;
                            gameEndState = false;
                            nextItemDuration = 3f;
                        });
                    } else
                    {
                        AdManager.showInterstitial (() =>
                        {
                            adShown = true;
                            gameEndState = false;
                            nextItemDuration = 3f;
                        });
                    }
                }
            }, "YETİ TV", false, false);
        }
        level += Time.deltaTime * 0.01f;
        nextItemDuration -= Time.deltaTime;

        if (nextItemDuration < 0)
        {
            // Adding to the overshoot keeps the cadence; the range narrows with level, e.g. 1–2 s
            // at level 0 and 0.3–0.5 s from level 1 (about 100 s of play) on.
            nextItemDuration += Random.Range (Mathf.Max (0.3f, 1f - level * 3), Mathf.Max (0.5f, 2f - level * 2));
            int randomJurnal = getRandomJurnal ();
            if (randomJurnal == -1)
            {
                gameEnd ();
            } else
            {
                // A node that already has two children gets nothing this tick, though the interval
                // is still used up.
                if (jurnalNodes [randomJurnal].childCount < 2)
                {
                    jurnalAnimator [randomJurnal].SetTrigger ("action");
                    TVitem tvitem = Instantiate (tvItemPrefab, jurnalNodes [randomJurnal]);
                    int selectedQuestionId = Random.Range (0, selectedSprites.Count);
                    tvitem.insideSprite.sprite = selectedSprites [selectedQuestionId];
                    // The stored question id is the index into selectedSprites, which is what
                    // answer clicks compare against.
                    tvitem.init (randomJurnal, new Vector3 (0, 1.5f, 0), selectedQuestionId);
                    allItems.Add (tvitem);
                }
            }
        }
    }
    public List<TVitem> allItems = new List<TVitem>();

    private void gameEnd ()
    {
        finishPanel.SetActive (true);
        gameEndState = true;

        mainCamera.transform.DORotate (resultCameraTransform.localEulerAngles, 5, RotateMode.Fast);
        mainCamera.transform.DOMove (resultCameraTransform.position, 5).OnComplete (() =>
        {
            // A round that ended on time reads 0 here and gets the second title; a round ended by
            // spent nodes still has time left and gets the first.
            if (Common.selectedGameMode == GameMode.TEST)
            {
                MessageDialog.show (Data.getMsg ("CONGRATS_TVSHOW_PRACTICE"), (_result) =>
                {
                    YetiAnalytics.sendEvent ("TV", "success", "practice", health, showTime, 0, 0);
                    YetiAnalytics.sendEvent ("inter", "congrats", "practice", 0f, 0f, 0f, 0f);
                    AdManager.showInterstitial (() =>
                    {
                        SceneTransition.load ("SelectMode");
                    });
                }, showTime != 0 ? "TEBRİKLER" : "SÜRE DOLDU", false, false);
            } else
            {
                string message = string.Empty;
                bool reviveActive = true;
                // Revive is offered only when a rewarded video is ready and no revive has been
                // used yet.
                if (!AdManager.isRewardedReady () || GameOver.hasRevived)
                {
                    message = Data.getMsg ("CONGRATS_TVSHOW");
                    reviveActive = false;
                } else
                {
                    message = Data.getMsg ("CONGRATS_TVSHOW_RETRY");
                }
                // Continuing applies the round's result and advances the day before returning to
                // HQ; reviving reloads this scene instead.
                GameOver.show (() =>
                {
                    setTvValues ();
                    AdManager.showInterstitial (() =>
                    {
                        SceneTransition.load ("HQ");
                    });
                }, () =>
                {
                    GameOver.hasRevived = true;
                    SceneTransition.load ("TVShow");
                }, null, message,
                "TEBRİKLER", Data.getMsg ("WATCH_VIDEO_AND_RETRY"), reviveActive);
            }
        });
    }

    private void setTvValues ()
    {
        if (health >= 100)
        {
            // A full 100 health also records a perfect entry for selectedLevel + 1.
            ScoreUtils.addData ("tvPerfect", Common.selectedLevel + 1);
        }
        YetiAnalytics.sendEvent ("TV", "success", string.Empty, health, showTime, 0, 0);
        // Votes scale linearly around 50 health: 50 gives 0, 100 gives the configured vote amount,
        // and 0 gives its negative.
        Common.addVotesToCities ((health - 50) * Data.json ["defaults"] ["TVShow"] ["vote"].f / 50f);
        YetiAnalytics.sendEvent ("inter", "congrats", string.Empty, 0f, 0f, 0f, 0f);
        Common.nextDay (false);
    }

    public void searchItemFromAllJurnal (int _searchId)
    {
        // Scans in spawn order, so the oldest matching item is taken; returning right after the
        // Remove keeps the shifted indices from mattering.
        for (int i = 0; i < allItems.Count; i++)
        {
            TVitem _item = allItems [i];
            if (_item != null && _item.selectedItemId == _searchId)
            {
                allItems.Remove (_item);
                _item.fall ();
                health += _item.getVote ();
                jurnalEnergy [_item.jurnalId]--;
                // A spent node tips over and sinks; otherwise it gets a punch rotation and then
                // has its rotation reset to zero.
                if (jurnalEnergy [_item.jurnalId] <= 0)
                {
                    jurnalNodes [_item.jurnalId].DORotate (new Vector3 (90, 0, 0), 0.5f, RotateMode.Fast).SetEase (Ease.InBounce).SetDelay (0.1f);
                    jurnalNodes [_item.jurnalId].DOLocalMoveY (0.29f, 0.5f, false).SetDelay (0.1f);
                } else
                {
                    jurnalNodes [_item.jurnalId].DOPunchRotation (new Vector3 (30, 0, 0), 1f, 10, 1).SetDelay (0.1f).OnComplete (() =>
                    {
                        jurnalNodes [_item.jurnalId].localEulerAngles = Vector3.zero;
                    });
                }

                // Button background 2 marks a hit and 1 a miss; both go back to 0 one scaled
                // second later.
                answerImages [_searchId].transform.parent.GetComponent<Image> ().sprite = questionBgrSprites [2];
                StartCoroutine (restoreButtonSpriteEnum (_searchId));

                return;
            }
        }
        // No matching item on any node counts as a wrong answer.
        fallItemToLeader (_searchId);
        answerImages [_searchId].transform.parent.GetComponent<Image> ().sprite = questionBgrSprites [1];
        StartCoroutine (restoreButtonSpriteEnum (_searchId));
    }

    private IEnumerator restoreButtonSpriteEnum (int _answerId)
    {
        yield return new WaitForSeconds (1f);
        answerImages [_answerId].transform.parent.GetComponent<Image> ().sprite = questionBgrSprites [0];
    }

    public void onAnswerClick (int _id)
    {
        // Uses the same leader index that Start activated.
        leaderGamobjects [Common.selectedLeader == 0 ? 0 : 1].GetComponent<Animator> ().SetTrigger ("action");
        searchItemFromAllJurnal (_id);
    }

    public void fallItemToLeader (int _answerId)
    {
        // The health setter clamps at 0, so repeated misses cannot push health negative.
        health -= Data.json ["tvShow"] ["itemVoteDec"].f;
        TVitem tvitem = Instantiate (tvItemPrefab, leaderTransform);
        allItems.Remove (tvitem);
        tvitem.insideSprite.sprite = selectedSprites [_answerId];
        tvitem.init (new Vector3 (0, 5, 0));
        // Once the shake ends, the camera is put back at the position saved in Start, removing any
        // offset left by the shake.
        mainCamera.DOShakePosition (0.5f, 0.3f, 10, 30, true).SetDelay (0.3f).OnComplete (() =>
        {
            mainCamera.transform.position = mainCameraStartPosition;
        });
    }

    public void onPauseClick ()
    {
        SettingsDialog.show (true, null);
    }
}
