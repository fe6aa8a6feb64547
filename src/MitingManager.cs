/*
 * Runs the rally minigame, where icons scroll up a prompter and the player presses the matching
 * buttons in order. Start reads level data, picks ten button sprites, spawns the crowd and works
 * out how much each correct answer is worth. Update then spawns icons on a random timer and shows
 * the buttons once a set has arrived. PromterButton reports each press through the static
 * instance, which changes health (the vote bar) and happiness (crowd mood).
 * showPromterButtons(false) closes each set, and after the last set it plays the result camera and
 * the dialog for the game mode.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class MitingManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and read by PromterButton and PromterItem, so only the most recently awakened
    /// manager is reachable.
    /// </summary>
    public static MitingManager instance;

    public GameObject pauseMenu;
    public Transform promterTransfom;
    public GameObject resultMenu;
    public Image resultVoteImage;
    public Text resultVoteText;
    public Text resultCityNameText;
    public Transform resultCamNode;
    public Animator[] adayAnimators;

    public Material busPlayerMaterial;

    public Sprite[] promterSprites; // Konuşma balonu için sprite dizisi
    public List<Sprite> selectedSprites; // 10 tanesi random seçilip üzerinde oynanacak
    public PromterItem promterItemPrefab;
    public PromterButton promterButtonPrefab;
    public RectTransform promterItemRoot;
    public RectTransform promterButtonRoot;
    /// <summary>
    /// Overwritten in Start from level data; PromterItem climbs at ten times this value per second.
    /// </summary>
    public float promterSpeed = 100f;
    /// <summary>
    /// Time.timeSinceLevelLoad after which Update may spawn the next icon; at zero the first spawn
    /// comes as soon as the start delay ends.
    /// </summary>
    private float promterTimer;

    /// <summary>
    /// True while the answer buttons are shown, so Update doesn't show them again during the same
    /// set.
    /// </summary>
    private bool promterButtonsState;
    /// <summary>
    /// Seconds Update waits before spawning anything.
    /// </summary>
    private float startTimer = 4f;

    /// <summary>
    /// Icons spawned in the current set; reset to zero when a set ends.
    /// </summary>
    private int itemCounter;
    /// <summary>
    /// Index of the current set; spawning stops once it reaches the level's count.
    /// </summary>
    private int currentSetId;
    /// <summary>
    /// Starts at the level's items value and grows by one after each set.
    /// </summary>
    public int itemCountPerSet;

    public int totalItemCount;
    public int trueItemCount;

    /// <summary>
    /// Vote-bar percentage that one correct answer adds, e.g. 18 icons in all give about 5.56.
    /// </summary>
    public float itemUnit;

    public Transform secmenRoot;
    public Secmen[] secmenPrefabs;

    public RectTransform hudHealth;
    public Text voteRatioText;

    public GameObject[] leaderGamobjects;

    public Transform secmenBayrakliRoot;
    public GameObject secmenBayrakliPrefab;

    public Material[] secmenMaterials;

    public AudioSource bidibidiSound;
    public AudioSource boohSound;
    public AudioSource supportSound;
    public AudioSource trueAnswerSound;
    public AudioSource falseAnswerSound;

    private bool musicStateCache;

    /// <summary>
    /// Health is stored only as the bar's width, with 0–100 mapped to 0–240 units, e.g. 50 gives
    /// width 120. Negative input shows as 0, the width is capped at 240, and the text prints the
    /// value before that cap.
    /// </summary>
    public float health
    {
        get { return hudHealth.sizeDelta.x * 100 / 240; }
        set
        {
            float val = value;
            if (value < 0)
            {
                val = 0f;
            }
            hudHealth.sizeDelta = new Vector2(val * 240 / 100, hudHealth.sizeDelta.y);
            if (hudHealth.sizeDelta.x > 240)
            {
                hudHealth.sizeDelta = new Vector2(240, hudHealth.sizeDelta.y);
            }
            voteRatioText.text = "%" + val.ToString("F2");
        }
    }

    float m_happiness = 50f;

    /// <summary>
    /// Mood picks the range of crowd animation states for startSecmenAnim, and the integer
    /// Random.Range leaves out its upper bound. Above 80 it gives 3–4, above 60 it gives 2–3, above
    /// 40 it gives 1–2, above 20 it gives 0–1, above 10 it gives -1–0, and at 10 or below the call
    /// gets (-1, 0), which yields only -1.
    /// </summary>
    public float happiness
    {
        get { return m_happiness; }
        set
        {
            m_happiness = value;
            int range = 0;
            if (m_happiness > 80f)
            {
                range = 5;
            }
            else if (m_happiness > 60f)
            {
                range = 4;
            }
            else if (m_happiness > 40f)
            {
                range = 3;
            }
            else if (m_happiness > 20f)
            {
                range = 2;
            }
            else if (m_happiness > 10f)
            {
                range = 1;
            }
            int rangestart = -1;
            if (m_happiness > 80f)
            {
                rangestart = 3;
            }
            else if (m_happiness > 60f)
            {
                rangestart = 2;
            }
            else if (m_happiness > 40f)
            {
                rangestart = 1;
            }
            else if (m_happiness > 20f)
            {
                rangestart = 0;
            }
            else if (m_happiness > 10f)
            {
                rangestart = -1;
            }
            // The cheer starts above 60 and the boo below 30, each only if it isn't already
            // playing; between 30 and 60 neither starts.
            if (m_happiness > 60f && !supportSound.isPlaying)
            {
                supportSound.playEx();
            }
            if (m_happiness < 30f && !boohSound.isPlaying)
            {
                boohSound.playEx();
            }
            startSecmenAnim(rangestart, range);
        }
    }

    /// <summary>
    /// Assigned in Awake so the instance exists before any component's Start runs at scene load.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        YetiAnalytics.sendEvent("miting", "start", string.Empty);
        // Goes through the setter, so the crowd gets its first animation pass.
        happiness = 50f;

        Common.setTexts();


        // The hint stays disabled until showPromterButtons enables it for a set.
        hintButton.interactable = false;

        // Tints every crowd material with the party color found at the selected bus index.
        for (int i = 0; i < secmenMaterials.Length; i++)
        {
            secmenMaterials[i].SetColor("_Color", Data.parties.list[Common.selectedBus]["color"].str.HexToColor());
        }

        // Leader 0 gets the first model and normal speech pitch; any other value gets the second
        // model and pitch 1.2.
        if (Common.selectedLeader == 0)
        {
            leaderGamobjects[0].SetActive(true);
            leaderGamobjects[1].SetActive(false);
            bidibidiSound.pitch = 1f;
        }
        else
        {
            leaderGamobjects[0].SetActive(false);
            leaderGamobjects[1].SetActive(true);
            bidibidiSound.pitch = 1.2f;
        }



        // Each set is one item longer than the one before, so the total is count*items plus
        // count*(count-1)/2. For example, count 4 and items 3 give sets of 3, 4, 5 and 6, which is
        // 18 icons, and answering all of them reaches exactly 100.
        totalItemCount = Mathf.RoundToInt(Data.levelsJson("miting")["count"].i *
                                          (Data.levelsJson("miting")["count"].i - 1) / 2.0f) +
                         Data.levelsJson("miting")["count"].i * Data.levelsJson("miting")["items"].i;
        itemUnit = 100f / (float) totalItemCount;

        // Buttons start hidden below the screen; showPromterButtons slides them to 30 or back to
        // -500.
        promterButtonRoot.anchoredPosition = new Vector2(0f, -500f);

        itemCountPerSet = Data.levelsJson("miting")["items"].i;

        promterSpeed = Data.levelsJson("miting")["speed"].i;

        // Picks from a copy and removes each pick, which gives ten distinct sprites;
        // promterSprites must hold at least ten.
        List<Sprite> tempSprites = new List<Sprite>();
        for (int i = 0; i < promterSprites.Length; i++)
        {
            tempSprites.Add(promterSprites[i]);
        }
        selectedSprites = new List<Sprite>();
        while (selectedSprites.Count < 10)
        {
            int rand = Random.Range(0, tempSprites.Count);
            selectedSprites.Add(tempSprites[rand]);
            tempSprites.RemoveAt(rand);
        }

        // A button's itemId is its index in selectedSprites, the same index an icon gets, so a
        // right answer is just equal ids.
        for (int i = 0; i < selectedSprites.Count; i++)
        {
            PromterButton bt = Instantiate<PromterButton>(promterButtonPrefab, promterButtonRoot);
            bt.itemId = i;
            bt.insideImage.sprite = selectedSprites[i];
        }

        busPlayerMaterial.mainTexture = PrefabsCache.instance.getActiveBusTexture();

        // Places 200 crowd members, each from prefab 0 or 1, at random within a small local area,
        // all starting in animState 0.
        for(int i=0;i<200;i++)
        {
            Secmen sec = Instantiate<Secmen>(secmenPrefabs[Random.Range(0,2)], secmenRoot);
            sec.transform.localPosition = new Vector3(Random.Range(-0.27f, 0.27f), 0f, Random.Range(-0.4f,0.4f));
            sec.animState = 0;
        }

        StartCoroutine(secmenBayrakiAdd());


        health = 0f;

        setGuardObjects();

        // Remembers the music setting so it can be restored after the last set, then stops the
        // music for the minigame.
        if(Sounds.instance!=null)
        {
            musicStateCache = Sounds.musicState;
            Sounds.instance.music.Stop();
        }
    }

    /// <summary>
    /// Cash charged for the next hint; it grows by one per use and starts again at its inspector
    /// value when the scene reloads.
    /// </summary>
    public int hintCost = 1;

    public Button hintButton;
    public Text hintButtonText;
    

    /// <summary>
    /// A hint presses the correct button for the oldest unchecked item and charges the shown cost,
    /// which then grows by one.
    /// </summary>
    public void onHintButtonClick()
    {
        // Finds the first unchecked icon in child order, the same one PromterButton.onClick checks
        // next, then presses the button with its id, so a hint always answers correctly.
        if (promterItemRoot.childCount > 0)
        {
            PromterItem nextItem = null;
            for (int i = 0; i < promterItemRoot.childCount; i++)
            {
                PromterItem item = promterItemRoot.GetChild(i).GetComponent<PromterItem>();

                if (item.isChecked == false)
                {
                    nextItem = item;
                    break;
                }
            }

            for (int i = 0; i < promterButtonRoot.childCount; i++)
            {
                if (nextItem != null && nextItem.itemId == promterButtonRoot.GetChild(i).GetComponent<PromterButton>().itemId)
                {
                    promterButtonRoot.GetChild(i).GetComponent<PromterButton>().onClick();
                    // Cash is charged after the press, and the refresh disables the hint if the
                    // raised cost now exceeds cash.
                    Common.cash -= hintCost;
                    hintCost++;
                    hintButtonRefresh();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Enables the hint only when cash covers the cost, e.g. cost 3 with cash 2 disables it.
    /// </summary>
    public void hintButtonRefresh()
    {
        if (hintCost > Common.cash)
        {
            hintButton.interactable = false;
        }
        else
        {
            hintButton.interactable = true;
        }

        hintButtonText.text = hintCost.ToString();
    }



    /// <summary>
    /// Adds ten flag-carrying crowd members, one every 0.1 seconds.
    /// </summary>
    IEnumerator secmenBayrakiAdd()
    {
        for(int i=0;i<10;i++)
        {
            GameObject _secmenBayrakli = Instantiate<GameObject>(secmenBayrakliPrefab, secmenBayrakliRoot);
            _secmenBayrakli.transform.localPosition = new Vector3(Random.Range(-0.2f, 0.2f), 0f, Random.Range(-0.4f, 0.4f));
            yield return new WaitForSeconds(0.1f);
        }
        
    }

    /// <summary>
    /// Kept so a new happiness change can stop a pass that is still running before it starts
    /// another.
    /// </summary>
    Coroutine secmenAnimCoroutine;

    void startSecmenAnim(int _rangeStart, int _rangeEnd)
    {
        if (secmenAnimCoroutine != null)
        {
            StopCoroutine(secmenAnimCoroutine);
        }
        secmenAnimCoroutine = StartCoroutine(secmenAnim(_rangeStart, _rangeEnd));
    }

    /// <summary>
    /// Walks the crowd one member every 0.1 seconds, giving each a random state in [start, end) and
    /// passing it to the animator; with 200 members a full pass takes about 20 seconds.
    /// </summary>
    IEnumerator secmenAnim(int _rangeStart, int _rangeEnd)
    {
        for (int i = 0; i < secmenRoot.childCount; i++)
        {
            Secmen _secmen = secmenRoot.GetChild(i).GetComponent<Secmen>();
            _secmen.animState = Random.Range(_rangeStart, _rangeEnd);
            _secmen.animator.SetInteger("animState", _secmen.animState);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public GameObject[] guardObjects;

    /// <summary>
    /// Shows the first Common.guards of four guard objects, e.g. 2 guards enables indices 0 and 1;
    /// values above 4 still show four.
    /// </summary>
    public void setGuardObjects()
    {
        for (int i = 0; i < 4; i++)
        {
            if (Common.guards > i)
            {
                guardObjects[i].SetActive(true);
            }
            else
            {
                guardObjects[i].SetActive(false);
            }
        }
    }

    void Update()
    {
        if (startTimer > 0f)
        {
            startTimer -= Time.deltaTime;
            return;
        }
        // No icons spawn after the last set.
        if (currentSetId >= Data.levelsJson("miting")["count"].i)
        {
            return;
        }

        // Spawns up to itemCountPerSet icons per set, each with a random button id, at a random x
        // below the view. The next spawn then waits a random timerMin–timerMax seconds.
        if (promterTimer < Time.timeSinceLevelLoad && itemCounter < itemCountPerSet)
        {
            PromterItem item = Instantiate<PromterItem>(promterItemPrefab, promterItemRoot);
            item.itemId = Random.Range(0, selectedSprites.Count);
            item.imageIcon.sprite = selectedSprites[item.itemId];
            item.rect.anchoredPosition = new Vector2(Random.Range(-100f, 100f), -400f);
            promterTimer = Time.timeSinceLevelLoad + Random.Range(
                               Data.levelsJson("miting")["timerMin"].f,
                               Data.levelsJson("miting")["timerMax"].f);
            itemCounter++;
        }

        // Buttons appear only once the last spawned icon has reached 400, the same height
        // where PromterItem stops moving.
        if (promterButtonsState == false && itemCounter >= itemCountPerSet)
        {
            if (promterItemRoot.GetChild(promterItemRoot.childCount - 1).GetComponent<RectTransform>().anchoredPosition.y >= 400f)
            {
                showPromterButtons(true);
            }
        }
    }

    /// <summary>
    /// Stacks _count icons 200 units apart below the view and tweens each one linearly to 400 over
    /// promterSpeed seconds; for example, _count 3 puts them at -400, -600 and -800.
    /// </summary>
    void generatePointerItem(int _count)
    {
        for (int i = 0; i < _count; i++)
        {
            PromterItem item = Instantiate<PromterItem>(promterItemPrefab, promterItemRoot);
            item.itemId = Random.Range(0, selectedSprites.Count);
            item.imageIcon.sprite = selectedSprites[item.itemId];
            item.rect.anchoredPosition = new Vector2(0f, -400f - i * 200f);
            item.rect.DOAnchorPosY(400, promterSpeed).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (i == _count - 1)
                {
                    generatePointerItem(1);
                }
            });
        }
    }

    public void onPauseClick()
    {
        promterTransfom.gameObject.SetActive(false);
        SettingsDialog.show(true);
    }

    /// <summary>
    /// Update calls this with true when a set's last icon arrives, and PromterButton calls it with
    /// false once every icon is checked, which ends the set.
    /// </summary>
    public void showPromterButtons(bool _state)
    {
        hintButton.interactable = _state;
        if (_state)
        {
            hintButtonRefresh();
        }

        promterButtonsState = _state;
        if (_state == false)
        {
            // Destroy takes effect at the end of the frame, so DetachChildren is what empties
            // childCount at once for Update and the button checks.
            for (int i = 0; i < promterItemRoot.childCount; i++)
            {
                Destroy(promterItemRoot.GetChild(i).gameObject);
            }
            promterItemRoot.DetachChildren();

            // The next set spawns one more icon than this one.
            itemCounter = 0;
            itemCountPerSet++;
            currentSetId++;

            // After the final set it shrinks the prompter, restores the music setting, logs the
            // result and shows the city name, or DENEME in practice mode.
            if (currentSetId == Data.levelsJson("miting")["count"].i)
            {
                promterTransfom.DOScale(0f, 0.3f);

                if(Sounds.instance!=null)
                {
                    Sounds.musicState = musicStateCache;
                }
  
                if (Common.selectedGameMode == GameMode.TEST)
                {
                    YetiAnalytics.sendEvent("miting", "success", "practice", health, totalItemCount, trueItemCount);
                    resultCityNameText.text = "DENEME";
                }
                else
                {
                    YetiAnalytics.sendEvent("miting", "success", string.Empty, health, totalItemCount, trueItemCount);
                    resultCityNameText.text = Common.currentCity;
                }

                // The dialog opens when this 3-second camera scale tween completes, while the
                // 10-second move below keeps running.
                Camera.main.transform.DOScale(1.01f, 3f).OnComplete(() =>
                {
                    // Practice mode only shows an ad and returns to mode selection.
                    if (Common.selectedGameMode == GameMode.TEST)
                    {
                        MessageDialog.show(Data.getMsg("CONGRATS_MITING_PRACTICE"), _result =>
                        {
                            YetiAnalytics.sendEvent("inter", "congrats", "practice");
                            AdManager.showInterstitial(() =>
                            {
                                SceneTransition.load("SelectMode");
                            });
                        }, "TEBRİKLER");
                    }
                    else if (Common.selectedGameMode == 3)
                    {
                        MessageDialog.show(Data.getMsg("CONGRATS_MITING"), _result =>
                        {
                            YetiAnalytics.sendEvent("inter", "congrats");
                            AdManager.showInterstitial(() =>
                            {
                                float _res = health / 100;
                                if (_res >= 1)
                                {
                                    ScoreUtils.addData("mitingPerfect", Common.selectedLevel + 1);
                                }
                                Common.seperateRandomVotesToCity(_res * 100f, Common.currentCity, false, 80f);

                                SceneTransition.load("MapFree");
                            });
                        }, "TEBRİKLER");
                    }
                    else
                    {
                        // A video retry is offered only when a rewarded ad is ready and no revive
                        // has been used yet. Retry reloads the scene with hasRevived set, while
                        // continuing applies the votes through setMitingValues.
                        string desc = string.Empty;
                        bool canRetry = true;
                        if (AdManager.isRewardedReady() == false || GameOver.hasRevived == true)
                        {
                            desc = Data.getMsg("CONGRATS_MITING");
                            canRetry = false;
                        }
                        else
                        {
                            desc = Data.getMsg("CONGRATS_MITING_RETRY");
                        }
                        GameOver.show(() =>
                        {
                            setMitingValues();
                            AdManager.showInterstitial(() =>
                            {
                                SceneTransition.load("Map");
                            });
                        }, () =>
                        {
                            GameOver.hasRevived = true;
                            SceneTransition.load("Miting");
                        }, null, desc, "TEBRİKLER", Data.getMsg("WATCH_VIDEO_AND_RETRY"), canRetry);
                    }
                });
                adayAnimators[0].SetTrigger("wave");
                adayAnimators[1].SetTrigger("wave");

                Camera.main.transform.DOMove(resultCamNode.position, 10f).OnComplete(() =>
                {
                   
                });
            }
        }
        else
        {
            // Showing the buttons plays the speech sound.
            instance.bidibidiSound.playEx();
        }
        // Slides the buttons in to 30 or out to -500 over 0.3 seconds.
        promterButtonRoot.DOAnchorPosY(_state == true ? 30f : -500f, 0.3f);
    }

    /// <summary>
    /// The vote change is linear in the bar: 50% gives zero, 100% gives the data's miting vote and
    /// 0% its negative, plus a per-guard bonus. For example, a bar of 75 with vote 10 and two
    /// guards at 1 each gives 5 + 2 = 7.
    /// </summary>
    void setMitingValues()
    {
        YetiAnalytics.sendEvent("inter", "congrats");
        float ratio = health / 100;
        if (ratio >= 1)
        {
            ScoreUtils.addData("mitingPerfect", Common.selectedLevel + 1);
        }

        Map.mitingDone = true;

        // The opposing range drops from 80 to 70 if the city already had a rally, and the city is
        // marked as having one only after the check.
        float oppositeRange = 80f;
        if (Common.hasPropertyForCity(Common.currentCity, "miting") == true)
        {
            oppositeRange = 70f;
        }

        Common.addVotes(((ratio * 100f - 50f) * Data.json["defaults"]["miting"]["vote"].f / 50f) + (float)Common.guards * Data.json["defaults"]["guard"]["vote"].f, Common.currentCity, oppositeRange);
        Common.setPropertyForCity(Common.currentCity, "miting");
    }

    public void onCashClick()
    {
        StoreDialog.show();
    }
}
