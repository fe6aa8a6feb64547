/*
 * Runs one round of a board minigame in which the player hammers standing seats back down. Start
 * loads the level from JSON, resets the HUD, builds a grid of Muhalif seats and pans the camera;
 * after the start dialog closes it clears isGameEnd and starts a coroutine that stands random
 * seats. Update counts the show timer down and turns clicks on seats into a hammer animation that
 * sits them. Health and remaining time live only as widths of 240-unit HUD bars. When the time bar
 * reaches zero, gameEnd sits the remaining listed seats and offers either going to HQ, which
 * records the result through setBoardValues, or reloading the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Board : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened Board.
    /// </summary>
    public static Board instance;

    public Transform startCamNode;
    public Transform resultCamNode;

    public GameObject[] leaderGamobjects;

    public Muhalif muhalifPrefab;
    public Transform muhalifRoot;
    /// <summary>
    /// Seats that can still be picked to stand: Start adds only columns 4 to 7 of each row, a seat
    /// is removed when it stands, and addMuhalif puts one back.
    /// </summary>
    List<Muhalif> muhalifs;

    public GameObject smashPrefab;
    public GameObject tokmakPrefab;

    int groundLayerMask;


    public JSONObject levelData;
    public GameObject finishPanel;

    public bool isGameEnd = true;
    Coroutine muhalifActionsCoroutine;

    public Material flagMaterial;

    public RectTransform hudHealth;
    public Text hudHealthText;

    public RectTransform hudShowTime;
    public Text showTimeText;

    /// <summary>
    /// The getter turns bar width into a percentage, so width 120 reads as 50. The setter clamps to
    /// 0..100 first, which keeps the getter in that range.
    /// </summary>
    public float health
    {
        get
        {
            return (hudHealth.sizeDelta.x * 100f) / 240.0f;
        }
        set
        {
            float _health = value;

            if (value < 0)
                _health = 0;
            else if (value > 100) 
                _health = 100;

            hudHealth.sizeDelta = new Vector2((_health * 240) / 100f, hudHealth.sizeDelta.y);

            if (hudHealth.sizeDelta.x > 240)
                hudHealth.sizeDelta = new Vector2(240, hudHealth.sizeDelta.y);

            hudHealthText.text = "%" + _health.ToString("F2");
        }
    }

    /// <summary>
    /// Time is stored as bar width scaled by the level's "time": with time 60, width 120 reads as
    /// 30 seconds.
    /// </summary>
    public float showTime
    {
        get
        {
            return (hudShowTime.sizeDelta.x * levelData["time"].f) / 240f;
        }
        set
        {
            showTimeText.text = Helpers.convertTime(Mathf.Max(value, 0));

            hudShowTime.sizeDelta = new Vector2((value * 240) / levelData["time"].f, hudShowTime.sizeDelta.y);

            if (hudShowTime.sizeDelta.x > 240)
                hudShowTime.sizeDelta = new Vector2(240, hudShowTime.sizeDelta.y);

            // A negative value gives a negative width, which is how the timer running out reaches
            // gameEnd. Update stops subtracting once isGameEnd is set, so this fires only once.
            if (hudShowTime.sizeDelta.x < 0)
            {
                hudShowTime.sizeDelta = new Vector2(0, hudShowTime.sizeDelta.y);

                gameEnd();
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Common.selectedLevel = Common.getDifficultyForGames();
        Debug.Log("selectedLevel: " + Common.selectedLevel);

        finishPanel.SetActive(true);

        flagMaterial.mainTexture = PrefabsCache.instance.partyFlags[Common.selectedBus];

        groundLayerMask = LayerMask.GetMask("Ground");

        // levelData must be set before showTime, because the showTime setter divides by
        // levelData["time"].
        levelData = Data.json["boardLevels"].list[Common.selectedLevel];
        showTime = levelData["time"].f;
        health = 0;
        muhalifs = new List<Muhalif>();

        if(Common.selectedLeader == 0)
        {
            leaderGamobjects[0].SetActive(true);
            leaderGamobjects[1].SetActive(false);
        }
        else
        {
            leaderGamobjects[0].SetActive(false);
            leaderGamobjects[1].SetActive(true);
        }

        // Builds 4 rows of 12 seats, with an extra 1.6 gap before columns 4 and 8. Column 0 sits
        // at x 4.8, column 4 at 4.8 - 1.6 - 3.2 = 0, and column 11 at -7.2. Rows run along z from
        // -3 to 1.5.
        for (int i = 0; i < 4; i++)
        {
            float _width = 0;

            for (int j = 0; j < 12; j++)
            {
                if (j == 4) _width += 1.6f;
                if (j == 8) _width += 1.6f;

                Muhalif _muhalif = Instantiate(muhalifPrefab, muhalifRoot);
                _muhalif.owner = this;
                // Update's raycast recognises seats by this exact name.
                _muhalif.name = "muhalif";
                _muhalif.transform.localPosition = new Vector3(4.8f - _width - 0.8f * j, 0, -3 + i * 1.5f);

                if (j > 3 && j < 8)
                    muhalifs.Add(_muhalif);
            }
        }

        Camera.main.transform.DOMove(startCamNode.transform.position, 3f).SetDelay(0.3f).OnComplete(() =>
        {
            MessageDialog.show(Data.getMsg("START_BOARD"), (bool _result) =>
            {
                finishPanel.SetActive(false);

                isGameEnd = false;
                muhalifActionsCoroutine = StartCoroutine(muhalifActions());
            }, "KURULTAY");
        });
    }

    /// <summary>
    /// Waits a random time between waitMin and waitMax, then stands one listed seat. Each pass
    /// starts a new copy of itself instead of looping, so it keeps running after the game ends but
    /// does nothing then.
    /// </summary>
    IEnumerator muhalifActions()
    {
        yield return new WaitForSeconds(Random.Range(levelData["waitMin"].f, levelData["waitMax"].f));

        if (muhalifs.Count > 0 && !isGameEnd)
        {
            int _randomMuhalifIndex = Random.Range(0, muhalifs.Count);
            muhalifs[_randomMuhalifIndex].stand();
            muhalifs.RemoveAt(_randomMuhalifIndex);
        }

        StartCoroutine(muhalifActions());
    }

    void Update()
    {
        if (showTime > 0 && !isGameEnd)
            showTime -= Time.deltaTime;


        // Clicks or touches over UI skip the hammer logic; the timer update above has already run.
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        foreach(var _touch in Input.touches)
        {
            int _id = _touch.fingerId;
            if (EventSystem.current.IsPointerOverGameObject(_id))
            {
                return;
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit _hit;
            // The raycast only hits the Ground layer, so seat colliders must be on that layer to
            // be found by name.
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out _hit, 1000.0f, groundLayerMask))
            {
                if(_hit.collider.name == "muhalif")
                {
                    Muhalif _muhalif = _hit.collider.GetComponent<Muhalif>();

                    GameObject _tokmak = Instantiate(tokmakPrefab, _muhalif.transform);
                    _tokmak.transform.localEulerAngles = new Vector3(0, 180, -90);
                    Vector3 _lPos = _tokmak.transform.localPosition;
                    // The hammer starts 8 units out along local x, slides back to its spawn x and
                    // swings from -90 to 0 around z. On impact it plays the sound, spawns the
                    // smash and sits the seat, then swings and slides out, and both objects are
                    // destroyed.
                    _tokmak.transform.localPosition = new Vector3(-8, _lPos.y, _lPos.z);

                    _muhalif.preSit();

                    _tokmak.transform.DOLocalMoveX(_lPos.x, 0.3f);
                    _tokmak.transform.DOLocalRotate(new Vector3(0, 180, 0), 0.3f).SetDelay(0.1f).SetEase(Ease.InQuad).OnComplete(()=> 
                    {
                        _muhalif.hammeredSound.playEx();

                        GameObject _smash = Instantiate(smashPrefab, _muhalif.transform);
                        _smash.transform.localPosition = new Vector3(1.22f, 1.74f, 6.56f);

                        _muhalif.sit();

                        _tokmak.transform.DOLocalRotate(new Vector3(0, 180, -90), 0.3f).SetDelay(0.2f);
                        _tokmak.transform.DOLocalMoveX(-8, 0.3f).SetDelay(0.25f).OnComplete(() => 
                        {
                            Destroy(_tokmak.gameObject);
                            Destroy(_smash);
                        });
                    });
                }
            }
        }
    }

    public void addPoints(float _points)
    {
        // Points are ignored before the start dialog closes and after the end; health itself
        // clamps to 0..100.
        if (isGameEnd) return;

        health += _points;

    }

    public void addMuhalif(Muhalif _muhalif)
    {
        muhalifs.Add(_muhalif);
    }

    public void gameEnd()
    {
        isGameEnd = true;

        StopCoroutine(muhalifActionsCoroutine);

        for (int i = 0; i < muhalifs.Count; i++)
        {
            muhalifs[i].preSit();
            muhalifs[i].sit();
        }

        finishPanel.SetActive(true);

        Camera.main.transform.DOLocalRotate(resultCamNode.transform.localEulerAngles, 5);

        Camera.main.transform.DOMove(resultCamNode.transform.position, 5).OnComplete(()=> 
        {
            string _congratsMsg = string.Empty;
            bool _canRetry = true;

            // Retry is offered only when a rewarded ad is ready and no revive has been used yet.
            // The retry path marks the revive as used and reloads Board.
            if (!AdManager.isRewardedReady() || GameOver.hasRevived)
            {
                _congratsMsg = Data.getMsg("CONGRATS_BOARD");
                _canRetry = false;
            }
            else
            {
                _congratsMsg = Data.getMsg("CONGRATS_BOARD_RETRY");
            }

            GameOver.show(() =>
            {
                setBoardValues();

                AdManager.showInterstitial(() =>
                {
                    SceneTransition.load("HQ", 3.0f, true);
                });
            }, () =>
            {
                GameOver.hasRevived = true;

                SceneTransition.load("Board", 3.0f, true);
            }, null, _congratsMsg, "TEBRİKLER", Data.getMsg("WATCH_VIDEO_AND_RETRY"), _canRetry);
        });
    }

    void setBoardValues()
    {
        // Full health records the level as perfect, with the level number made 1-based.
        if(health >= 100)
        {
            ScoreUtils.addData("boardPerfect", Common.selectedLevel + 1);
        }

        Common.nextBoardDay();

        YetiAnalytics.sendEvent("Board", "success", string.Empty, health);

        // The vote change is linear in health. At 50 it is zero, and at 100 it is the full
        // defaults board vote. For example, with vote 10, health 75 gives (25 * 10) / 50 = 5.
        Common.addVotesToCities((health - 50) * Data.json["defaults"]["board"]["vote"].f / 50.0f);

        YetiAnalytics.sendEvent("inter", "congrats");
    }


    public void onPauseClick()
    {
        SettingsDialog.show(true, null);
    }
}
