/*
 * Runs a timed council minigame in which the leader taps a law prompter toward a click target
 * while fending off deputies and thrown shoes. Start loads the level for the current difficulty,
 * fills the health bar with the level time and moves the camera; the start dialog's callback
 * unlocks play and begins spawning deputies. Update drains health each frame unless the leader is
 * ducking, and gameEnd(false) fires when it reaches zero, while reaching the level's clickCount
 * calls gameEnd(true). Left and right input punch or kick deputies, onPuched handles the leader
 * being hit, and gameEnd stops spawning, defeats the remaining deputies and shows the result
 * dialogs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Council : MonoBehaviour
{
    public static Council instance;
    public bool canLeaderPunch = true;     // onu duruma gore degistirirler. butun hareketleri engellemek icin kullaniliyor
    public int leaderIsThePuncher = -1;    // eger leader'in karsi tarafdan ekrana yediği yumruk oldugúnu belirtir. böyle olunca son hareketi sırası geldiginde tersini yapar
    public Camera mainCamera;
    Vector3 mainCameraStartPosition;
    public Transform startCamNode;
    public Transform resultCamNode;
    public JSONObject levelData;

    public GameObject[] leaderGamobjects;
    Animator leaderAnim;

    List<Deputy> deputies = new List<Deputy>();

    List<int> deputySlotsCounter = new List<int>();

    public bool isGameEnd;

    public RectTransform hudHealth;
    public Text hudHealthText;
    /// <summary>
    /// Health is stored as the bar width: the setter maps seconds onto 0–240 and the getter maps
    /// back, e.g. totalTime 60 and value 30 give width 120, and 120 * 60 / 240 returns 30. Width is
    /// clamped, so reads stay between 0 and totalTime.
    /// </summary>
    public float health
    {
        get
        {
            return hudHealth.sizeDelta.x * totalTime / 240;
        }
        set
        {
            // Writes are ignored once the game has ended, which freezes the bar and time text at
            // the final value.
            if (!isGameEnd)
            {
                hudHealthText.text = Helpers.convertTime(Mathf.Max(value, 0));
                hudHealth.sizeDelta = new Vector2(value * 240 / totalTime, hudHealth.sizeDelta.y);

                if (hudHealth.sizeDelta.x > 240)
                {
                    hudHealth.sizeDelta = new Vector2(240, hudHealth.sizeDelta.y);
                }
                if (hudHealth.sizeDelta.x < 0)
                {
                    hudHealth.sizeDelta = new Vector2(0, hudHealth.sizeDelta.y);
                }
            }
        }
    }

    public bool isCombine;
    public bool isDuck;

    public Animator thrower;
    public GameObject shoePrefab;

    public AudioSource[] punchSound;

    float totalTime;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Common.selectedLevel = Common.getDifficultyForGames();
        Debug.Log("selectedLevel: " + Common.selectedLevel);
        finishPanel.SetActive(true);
        deputySlotsCounter.Add(0);
        deputySlotsCounter.Add(0);
        levelData = Data.json["councilLevels"].list[Common.selectedLevel];
        totalTime = levelData["time"].f;
        // The setter ignores writes while isGameEnd is true, so the flag is opened just long
        // enough to fill the bar, then closed until the start dialog is accepted.
        isGameEnd = false;
        health = totalTime;
        isGameEnd = true;

        if (Common.selectedLeader == 0)
        {
            leaderGamobjects[0].SetActive(true);
            leaderGamobjects[1].SetActive(false);
            leaderAnim = leaderGamobjects[0].GetComponent<Animator>();
        }
        else
        {
            leaderGamobjects[0].SetActive(false);
            leaderGamobjects[1].SetActive(true);
            leaderAnim = leaderGamobjects[1].GetComponent<Animator>();
        }

        lawPromterContainer.anchoredPosition = new Vector2(0, -400);

        Camera.main.transform.DOMove(startCamNode.transform.position, 3).SetDelay(0.3f).OnComplete(() =>
        {
            MessageDialog.show(Data.getMsg("START_COUNCIL"), (bool _result) =>
            {
                finishPanel.SetActive(false);
                isGameEnd = false;
                // The coroutine handle is stored so gameEnd can stop the spawner.
                deputyGeneratorCoroutine = StartCoroutine(deputyGenerator());                
                mainCameraStartPosition = mainCamera.transform.position;
                lawPromterTweener = lawPromterContainer.DOAnchorPosY(0, 0.3f);
                handImage.rectTransform.DOAnchorPosX(-250, 0.1f).SetEase(Ease.InCubic).SetLoops(-1, LoopType.Yoyo);
                // Starts the three-second countdown after which the hint hand appears if the
                // prompter has not been tapped.
                handTimer = 3;
            }, "KANUN TEKLİFİ");
        });
    }

    public void onLawPromterClick()
    {
        if (isGameEnd)
        {
            return;
        }
        handTimer = 3;
        lawPromterCounter++;
        // Shows progress as a percentage, e.g. 10 taps with clickCount 40 gives "%25.00".
        lawPromterPercentageText.text = "%" + (lawPromterCounter * 100f / levelData["clickCount"].f).ToString("F2");
        if (lawPromterCounter >= levelData["clickCount"].i)
        {
            gameEnd(true);
        }
        // Scrolls the law text 50 units per tap in cycles of eight: step 1 resets it to 0 and
        // moves it to 50, and a remainder of 0 becomes 8, i.e. 400, before the next cycle starts
        // over.
        int step = lawPromterCounter % 8;
        if (step == 1)
        {
            lawText.anchoredPosition = new Vector2(0, 0);
        }
        else if (step == 0)
        {
            step = 8;
        }
        lawText.DOAnchorPosY(step * 50, 0.1f);

    }

    void throwShoe()
    {
        thrower.transform.DOLocalMoveZ(0, 1).OnComplete(() =>
        {
            thrower.SetTrigger("throw");
            thrower.transform.DOLocalMoveZ(2, 1).SetDelay(2).OnComplete(() =>
            {

            });
        });
    }

    IEnumerator throwShoeGenerator()
    {
        // Waits a random time between the level's shoe limits, then starts a fresh run of this
        // coroutine and stores its handle.
        yield return new WaitForSeconds(Random.Range(levelData["shoeTimeMin"].f, levelData["shoeTimeMax"].f));
        throwShoe();
        throwShoeCoroutine = StartCoroutine(throwShoeGenerator());
    }

    Tween shoeMoveTwwen;
    public void spawnShoe()
    {
        GameObject _shoe = Instantiate(shoePrefab);
        float _shoeTimer = 0;
        // The shoe flies to z = -15 over two seconds, spinning every frame, and is destroyed when
        // the flight completes.
        shoeMoveTwwen = _shoe.transform.DOLocalMoveZ(-15, 2).OnUpdate(() =>
        {
            _shoeTimer += Time.deltaTime;
            // The hit test runs once: between 0.2 and 0.5 seconds of flight the timer jumps to
            // 0.5, so later frames skip it. A hit stops the flight and throws the shoe upward
            // before destroying it.
            if (_shoeTimer > 0.2f && _shoeTimer < 0.5f)
            {
                _shoeTimer = 0.5f;
                if (onPuched(0, true))
                {
                    playPunchSound();
                    shoeMoveTwwen.Kill();
                    _shoe.transform.DOLocalMoveY(10, 1).OnComplete(() =>
                    {
                        Destroy(_shoe);
                    });
                }
            }
            _shoe.transform.Rotate(-1000 * Time.deltaTime, 0, 0);
        }).OnComplete(() =>
        {
            Destroy(_shoe);
        });
    }

    public Deputy deputyPrefab;
    public Transform[] deputySpawnTransfoms;
    public Coroutine deputyGeneratorCoroutine;
    public Coroutine throwShoeCoroutine;

    public GameObject finishPanel;

    public SpriteRenderer smackSpritePrefab;
    public Sprite[] smackSprites;

    public Image handImage;

	float handTimer = 3;

    // Update is called once per frame
    void Update()
    {
        
        // Holding duck pauses the countdown as well as blocking hits.
        if (!isGameEnd && !isDuck)
        {
            health -= Time.deltaTime;

            if (health <= 0)
            {
                gameEnd(false);
            }
        }

		// Each tap resets handTimer to 3, so the hand shows only after three seconds without one.
		handTimer -= Time.deltaTime;
        if(handTimer < 0){
            handImage.enabled = true;
        }else{
            handImage.enabled = false;
        }
    }

    IEnumerator deputyGenerator()
    {
        // Each pass waits a random time between waitMin and waitMax, spawns one deputy, then
        // starts a new run and keeps its handle for gameEnd.
        yield return new WaitForSeconds(Random.Range(levelData["waitMin"].f, levelData["waitMax"].f));
        spawnDeputy();
        deputyGeneratorCoroutine = StartCoroutine(deputyGenerator());
    }

    public void spawnDeputy()
    {
        // The integer Random.Range excludes its upper bound, so side is 0 or 1.
        int side = Random.Range(0, 2);
        Deputy _deputy = Instantiate(deputyPrefab, deputySpawnTransfoms[side]);
        _deputy.side = side;
        _deputy.init(deputySlotsCounter[side]);
        deputySlotsCounter[side]++;
        // Each side's slot index cycles through 0–8, e.g. slot 8 is handed out, the counter
        // becomes 9 and resets to 0.
        if (deputySlotsCounter[side] > 8)
        {
            deputySlotsCounter[side] = 0;
        }
        deputies.Add(_deputy);

    }
    public void removeFromDeputies(Deputy _deputy)
    {
        deputies.Remove(_deputy);
    }

    public void checkDeputies(int _side, float _range)
    {       
        // Defeats only the first deputy on the given side past _range and marks the hit as a
        // combo; isCombine lets input through even while canLeaderPunch is false.
        for (int i = 0; i < deputies.Count; i++)
        {
            if (deputies[i] != null)
            {
                if (deputies[i].transform.localPosition.z > _range && _side == deputies[i].side)
                {
                    isCombine = true;
                    playPunchSound();
                    smack(deputies[i].transform);
                    deputies[i].defeated();
                    return;
                }
            }
        }
        isCombine = false;
    }

    public int kickSide;

    Tweener leaderTurnTween;
    public void turnAndKick(int _side)
    {
        kickSide = _side;
        // The side picks the turn direction, 60° for left and -60° for right. The field is cleared
        // when the tween is killed, which DOTween does on completion by default, so a non-null
        // value means a turn is still running.
        leaderTurnTween = leaderAnim.transform.DOLocalRotate(new Vector3(0, (_side == 0) ? 60 : -60, 0), 0.2f).OnKill(() => { leaderTurnTween = null; });
        leaderAnim.SetTrigger("kick");
    }
    public void turnBack()
    {
        if (leaderTurnTween != null)
        {
            // Does nothing while another turn tween is running, so it never interrupts it.
            return;
        }
        leaderTurnTween = leaderAnim.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f).OnKill(() => { leaderTurnTween = null; }); ;
    }

    public void onLeftClick()
    {
        if (canLeaderPunch || isCombine)
        {
            // A deputy beyond z = 3.5 is close enough to punch; otherwise the leader turns and
            // kicks.
            if (hasShortRangeDeputy(0))
            {
                leaderAnim.SetTrigger("left");

            }
            else
            {
                turnAndKick(0);
            }
            // Locks further input until canLeaderPunch is set true again or a combo is active.
            canLeaderPunch = false;
        }
    }
    public void onRightClick()
    {
        if (canLeaderPunch || isCombine)
        {
            if (hasShortRangeDeputy(1))
            {
                leaderAnim.SetTrigger("right");
            }
            else
            {
                turnAndKick(1);
            }
            canLeaderPunch = false;
        }
    }

    public bool hasShortRangeDeputy(int _side)
    {
        for (int i = 0; i < deputies.Count; i++)
        {
            if (deputies[i] != null)
            {
                if (deputies[i].transform.localPosition.z > 3.5f && _side == deputies[i].side)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void onDuckClick()
    {
        if (canLeaderPunch || isCombine)
        {
            leaderAnim.SetTrigger("duck");
            canLeaderPunch = false;
        }
    }

    public void onDuckPressedDown()
    {
        leaderAnim.SetBool("duckIdle", true);
        canLeaderPunch = false;
        isDuck = true;
        // Turns the leader to face forward; if a turn is still running, the rotation waits 0.2
        // seconds so it follows that turn.
        leaderTurnTween = leaderAnim.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f).SetDelay((leaderTurnTween != null) ? 0.2f : 0).OnKill(() => { leaderTurnTween = null; }); ;
    }
    public void onDuckPressedUp()
    {
        leaderAnim.SetBool("duckIdle", false);
        canLeaderPunch = true;
        isDuck = false;
        // Letting go of duck also clears the record of which side the leader is hitting back.
        leaderIsThePuncher = -1;
    }

    public bool onPuched(int _side, bool _kicked, bool _punchForce = false)
    {
        // The leader takes no hit from the side he is hitting back, or while ducking unless
        // _punchForce is set.
        if (leaderIsThePuncher == _side || (isDuck && !_punchForce))
        {
            return false;
        }
        leaderAnim.SetBool("duckIdle", false);
        isDuck = false;
        playPunchSound();

        if (lawPromterTweener!=null) { lawPromterTweener.Kill(); }
        // The prompter drops off screen, then returns after the level's promterDownTime; any
        // running prompter tween is killed first so the two don't fight.
        lawPromterTweener = lawPromterContainer.DOAnchorPosY(-400, 0.2f).OnComplete(() =>
        {
            if (lawPromterTweener != null) { lawPromterTweener.Kill(); }
            lawPromterTweener = lawPromterContainer.DOAnchorPosY(0, 0.2f).SetDelay(levelData["promterDownTime"].f);
        });

        if (_side == 0)
        {
            leaderAnim.SetTrigger("leftPunched");
        }
        else
        {
            leaderAnim.SetTrigger("rightPunched");
        }
        canLeaderPunch = false;
        leaderTurnTween = leaderAnim.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f).OnKill(() => { leaderTurnTween = null; }); ;

        smack(leaderAnim.transform);

        // The shake is delayed to match the hit, then the camera is put back at the position saved
        // when play began.
        mainCamera.DOShakePosition(0.5f, 0.2f, 10, 50, true).SetDelay(0.3f).OnComplete(() => { mainCamera.transform.position = mainCameraStartPosition; });

        return true;

    }

    public void gameEnd(bool succeed)
    {
        isGameEnd = true;
        // Stopping spawning relies on the handle set once the start dialog was accepted.
        StopCoroutine(deputyGeneratorCoroutine);
        finishPanel.SetActive(true);
        if (lawPromterTweener != null) { lawPromterTweener.Kill(); }
        lawPromterTweener = lawPromterContainer.DOAnchorPosY(-400, 0.3f);
        // Defeats every remaining deputy so none keep attacking after the result.
        for (int i = 0; i < deputies.Count; i++)
        {
            if (deputies[i] != null)
            {
                deputies[i].defeated();
            }
        }
        
        if (succeed)
        {
            // Records a perfect result for the level, stored one-based.
            ScoreUtils.addData("councilPerfect", Common.selectedLevel + 1);
        }

        Camera.main.transform.DOMove(resultCamNode.transform.position, 5).OnComplete(() =>
        {
            if (succeed)
            {
                MessageDialog.show(Data.getMsg("CONGRATS_COUNCIL"), (bool _result) =>
                {
                    // Test mode returns to mode selection without analytics, votes or ads.
                    if (Common.selectedGameMode == GameMode.TEST)
                    {
                        SceneTransition.load("SelectMode", 3, true);
                        return;
                    }
                    else
                    {
                        YetiAnalytics.sendEvent("Council", "success", string.Empty, health);
                    }

                    Common.addVotesToCities(Data.json["defaults"]["council"]["vote"].f);

					YetiAnalytics.sendEvent("inter","congrats");

                    AdManager.showInterstitial(() =>
                    {
                        SceneTransition.load("HQ", 3, true);
                    });
                }, "TEBRİKLER");
            }
            else
            {
                if (Common.selectedGameMode == GameMode.TEST)
                {
                    SceneTransition.load("SelectMode", 3, true);
                    return;
                }

                string _yazi = string.Empty;
                bool _showRetry = true;
                // A retry by rewarded video is offered only when a rewarded ad is ready and the
                // player has not already revived.
                if (!AdManager.isRewardedReady() || GameOver.hasRevived)
                {
                    _yazi = Data.getMsg("FAIL_COUNCIL");
                    _showRetry = false;
                }
                else
                {
                    _yazi = Data.getMsg("FAIL_COUNCIL_RETRY");
                }

                GameOver.show(() =>
                {
                    YetiAnalytics.sendEvent("Council", "failed", string.Empty, health);

                    Common.addVotesToCities(-Data.json["defaults"]["council"]["vote"].f);

					YetiAnalytics.sendEvent("inter","failed");

                    AdManager.showInterstitial(() =>
                    {
                        SceneTransition.load("HQ", 3, true);
                    });
                }, () =>
                {
                    // Marks the revive as used, then reloads the council scene so the retry starts
                    // from the beginning.
                    GameOver.hasRevived = true;
                    SceneTransition.load("Council", 3, true);
                }, null, _yazi, "TEBRİKLER", Data.getMsg("WATCH_VIDEO_AND_RETRY"), _showRetry);
            }

        });
    }

    void smack(Transform _tf)
    {
        // Created as a child of the target so the offset is measured from it, then unparented so
        // it stays in place instead of following the target.
        SpriteRenderer _smack = Instantiate(smackSpritePrefab, _tf);
        _smack.sprite = smackSprites[Random.Range(0, smackSprites.Length)];
        _smack.transform.localPosition += new Vector3(-0.4f, 1.5f, 0.16f);
        _smack.transform.SetParent(null);
        _smack.transform.localEulerAngles = Vector3.zero;
        _smack.transform.localScale = Vector3.zero;
        // Pops in from zero scale with an elastic ease, fades out, then destroys itself.
        _smack.transform.DOScale(0.3f, 0.3f).SetEase(Ease.OutElastic).OnComplete(() =>
        {
            _smack.DOFade(0, 0.2f).OnComplete(() => { Destroy(_smack.gameObject); });
        });
    }

    void playPunchSound()
    {
        // Picks one of the punch sources at random.
        punchSound[Random.Range(0, punchSound.Length)].playEx();
    }

    public Tweener lawPromterTweener;
    public RectTransform lawPromterContainer;
    public Text lawPromterPercentageText;
    public RectTransform lawText;
    public RectTransform lawPromter;
    int lawPromterCounter;
    bool waitForLawPromter;

    public void onPauseClick()
    {
        SettingsDialog.show(true);
    }
}
