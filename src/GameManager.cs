/*
 * Runs one road race. Start reads the level settings, fills the HUD bars, and spawns the first
 * road blocks and car rows. Update then counts the timer down, adds road and traffic ahead of the
 * player bus as it moves along negative z, and calls finish once the level distance is passed. The
 * race state is the HUD bars themselves: the health, distance, sandik and mitingTime getters read
 * back the widths of their RectTransforms. Running out of health, and reaching the end, both open
 * the GameOver dialog, whose callbacks send analytics, show an interstitial and load the next
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// GameManager is a singleton class.
/// GameManager class runs the road race: road and car generation, the HUD bars and the race result.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent GameManager; addPointEffect and finish go through it.
    /// </summary>
    public static GameManager instance = null;
    /// <summary>
    /// Static, so it keeps its value across scene loads. When it is empty, getOtherBusTexture picks
    /// a random rival texture and finish shows no city name.
    /// </summary>
    public static string goingToCityName = string.Empty;
    public GameObject gameEndPanel;
    public Tabela tabelaPrefab;
    public Transform blockRoot;
    public Transform carRoot;
    public GameObject blockPrefab;

    public Car[] carPrefabs;
    int rivalCount = 1;
    /// <summary>
    /// Number of car rows after which the rival bus spawns. -1 means the rival has spawned, and no
    /// other rival comes until challangeEnd sets a new count.
    /// </summary>
    float rivalCarCounter = 1;
    int traffic = 1;

    /// <summary>
    /// Number of road blocks placed; block n sits at z = -5n.
    /// </summary>
    int blockCounter = 0;
    /// <summary>
    /// Number of car rows generated; row n sits at z = -2 - 2.2n.
    /// </summary>
    public int carCounter = 0;   
    public Bus busPlayer;
    public Material busPlayerMaterial;
    public Material rivalBusMaterial;
    public RivalBus rivalBusPrefab;
    public float challangeAddToDistance;

    public Text hudSpeedText;
    public TextMesh pointTextPrefab;

    public RectTransform hudHealth;
    public Text hudHealthText;
    bool reviveUsed;
    public float health
    {
        get
        {
            // The bar is 240 units wide at 100%, so a width of 120 reads back as 50. Because the
            // setter caps the width, values above 100 read back as 100.
            return hudHealth.sizeDelta.x * 100 / 240;
        }
        set
        {
            // The label never shows less than 0 and has no decimals, so 37.6 shows as %38.
            hudHealthText.text = "%" + Mathf.Max(value,0).ToString("F0");
            hudHealth.sizeDelta = new Vector2(value * 240 / 100, hudHealth.sizeDelta.y);

            // Limit the health bar to the maximum value if it was over
            if (hudHealth.sizeDelta.x > 240) hudHealth.sizeDelta = new Vector2(240, hudHealth.sizeDelta.y);

            // If damage is too much finish game
            if (value<=0)
            {
                // The first time health reaches zero, the dialog offers a revive action. After one
                // revive, only the exit action is offered.
                if (reviveUsed)
                {
                    // game over
                    YetiAnalytics.sendEvent("race", "fail", "reviveUsed",sandik,health,mitingTime);
                    // Exit path: in mode 2 the day is not advanced and MapFree loads; in other
                    // modes nextDay runs before Map loads.
                    GameOver.show(new GameOver.ResultAction(()=> {
                        YetiAnalytics.sendEvent("inter", "raceOverExit");
                        AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                            if (Common.selectedGameMode == 2)
                            {
                                SceneTransition.load("MapFree", 3f, true);
                            }
                            else
                            {
                                Common.nextDay();
                                SceneTransition.load("Map", 3f, true);
                            }
                        }));
                    }),null,null,Data.getMsg("GAME_OVER_MESSAGE"),Data.getMsg("GAME_TOO_MANY_DAMAGE"), string.Empty);

                }
                else
                {
                    YetiAnalytics.sendEvent("race", "fail", "revive", sandik, health, mitingTime);
                    GameOver.show(new GameOver.ResultAction(() => {
                        YetiAnalytics.sendEvent("inter", "raceOverExit");
                        AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                            if (Common.selectedGameMode == 2)
                            {
                                SceneTransition.load("MapFree", 3f, true);
                            }
                            else
                            {
                                Common.nextDay();
                                SceneTransition.load("Map", 3f, true);
                            }
                        }));
                    }), new GameOver.ResultAction(()=> {
                        // The revive removes only children named "Car", so a rival bus named
                        // "RivalBus" stays on the road. Destroy is deferred to the end of the
                        // frame, so childCount does not shrink during the loop.
                        YetiAnalytics.sendEvent("race", "revived", string.Empty, sandik, health, mitingTime);
                        //close all cars
                        for (int i = 0; i < carRoot.childCount; i++)
                        {
                            if (carRoot.transform.GetChild(i).name == "Car")
                            {
                                Destroy(carRoot.transform.GetChild(i).gameObject);
                            }
                        }
                        reviveUsed = true;
                        // Runs the setter again with a positive value, so no new dialog opens;
                        // reviveUsed is already true for the next time health hits zero.
                        health = 100;

                    }), null, string.Empty, Data.getMsg("GAME_TOO_MANY_DAMAGE"), Data.getMsg("WATCH_VIDEO_AND_CONTINUE"));
                }
            }
        }
    }

    public RectTransform hudDistance;

    /// <summary>
    /// Map is going from 40 to 500
    /// </summary>
    public float distance
    {
        get
        {
            // Maps a bar width of 40..500 to 0..100; a width of 270 gives (270 - 40) * 100 / 460 =
            // 50.
            return (hudDistance.sizeDelta.x - 40) * 100 / (500 - 40);
        }
        set
        {
            // The inverse of the getter: a value of 50 gives 40 + 50 * 460 / 100 = 270.
            hudDistance.sizeDelta = new Vector2(40+value*(500-40) / 100, hudDistance.sizeDelta.y);

            // Limit the distance bar to the maximum value if it was over
            if (hudDistance.sizeDelta.x > 500) hudDistance.sizeDelta = new Vector2(500, hudDistance.sizeDelta.y);

        }
    }

    public RectTransform hudSandik;
    public Text hudSandikText;
    public float sandik
    {
        get
        {
            // Width over 240 as a percentage; the setter keeps the width within 0..240, so this
            // reads 0..100.
            return hudSandik.sizeDelta.x * 100 / 240;
        }
        set
        {
            hudSandikText.text = "%" + Mathf.Clamp(value, 0, 100).ToString("F2");
            hudSandik.sizeDelta = new Vector2(value * 240 / 100, hudSandik.sizeDelta.y);

            // Limit the vote bar to the range of 0 to the maximum value
            if (hudSandik.sizeDelta.x > 240) hudSandik.sizeDelta = new Vector2(240, hudSandik.sizeDelta.y);
            if (hudSandik.sizeDelta.x < 0) hudSandik.sizeDelta = new Vector2(0, hudSandik.sizeDelta.y);

        }
    }

    public RectTransform hudMitingTime;
    public Text mitingTimeText;
    public float mitingTime
    {
        get
        {
            // A full bar equals the level's "time" value, so with a time of 60 a width of 120
            // reads as 30 seconds.
            return hudMitingTime.sizeDelta.x * Data.levelsJson("time").f / 240;
        }
        set
        {
            mitingTimeText.text = Helpers.convertTime(Mathf.Max(value,0));
            hudMitingTime.sizeDelta = new Vector2(value * 240 / Data.levelsJson("time").f, hudMitingTime.sizeDelta.y);
            if (hudMitingTime.sizeDelta.x > 240) hudMitingTime.sizeDelta = new Vector2(240, hudMitingTime.sizeDelta.y);
            // After time runs out, the getter reads 0, so Update's subtraction sets a negative
            // value every frame. This branch then keeps the bar at zero and drains sandik by 0.2
            // per second, so 10 seconds over costs 2 points.
            if (hudMitingTime.sizeDelta.x < 0)
            {
                if (!timeIsUp)
                {
                    timeIsUp = true;
                }                
                hudMitingTime.sizeDelta = new Vector2(0, hudMitingTime.sizeDelta.y);
                sandik -= Time.deltaTime*0.2f;
            }
        }
    }
    bool timeIsUp;

    public Text countDownText;

    private void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // Kept hidden until backFromPause runs its countdown.
        countDownText.gameObject.SetActive(false);


        YetiAnalytics.sendEvent("race", "start");


        Common.setTexts();
        busPlayer.realSpeed = 50f;

        // Per-level traffic settings used by generateCars.
        rivalCount = Data.levelsJson("rivalCount").i;
        rivalCarCounter = Data.levelsJson("rivalCarCounter").i;
        traffic = Data.levelsJson("traffic").i;

        Sounds.fxState = Sounds.fxState;
        // Setting the time to the level maximum makes the timer bar start full.
        mitingTime = Data.levelsJson("time").f;
        health = 100;
        sandik = 0;

        busPlayerMaterial.mainTexture = PrefabsCache.instance.getActiveBusTexture();
        // Resetting the counters first puts the first block at z = 0 and the first car row at z =
        // -2.
        blockCounter = 0;
        carCounter = 0;


        // create first road segments
        generateBlock(3);
        
        // create first cars
        for (int i=0;i<4;i++) generateCars();

        // bus player motor sound
        busPlayer.motorSoundFx.playEx();

    }

    public bool isFinishing;
    // Update is called once per frame
    void Update()
    {
        // The timer stops once finish has begun.
        if (!isFinishing)
        {
            mitingTime -= Time.deltaTime;
        }
        // With a level distance of 500 and challangeAddToDistance of 0, finish runs once the bus
        // is past z = -500. It does not run while the bus is in challenge mode.
        if (busPlayer.transform.localPosition.z < -Data.levelsJson("distance").f + challangeAddToDistance && !busPlayer.challangeMode && !isFinishing)
        {
            finish();
        }
        if (isFinishing) return;

        // Start places blocks at 0, -5 and -10, with blockCounter at 3. Once the bus passes z =
        // -5, a block is added at -15, so the road stays about two blocks ahead.
        if (busPlayer.transform.localPosition.z < -5 * (blockCounter - 2)) generateBlock();
        // After Start's 4 rows, a new row is added at -10.8 once the bus passes -2.2. Rows
        // therefore stay about three ahead.
        if (busPlayer.transform.localPosition.z < -2.2f * (carCounter - 3)) generateCars();
        if (!busPlayer.challangeMode)
        {
            // With a level distance of 500, z = -250 shows as 50%.
            distance = -busPlayer.transform.localPosition.z * 100 / (Data.levelsJson("distance").f - challangeAddToDistance);
        }
    }

    /// <summary>
    /// Adds blocks 5 units apart along -z and keeps the prefab's own y.
    /// </summary>
    void generateBlock(int _count = 1)
    {
        for(int i=0;i<_count;i++)
        {
            GameObject go = Instantiate(blockPrefab, blockRoot);
            go.transform.localPosition = new Vector3(0, go.transform.localPosition.y, -5 * blockCounter);
            blockCounter++;
        }
    }

    /// <summary>
    /// Fills the row at z = -2 - 2.2 * carCounter and always advances carCounter, even when
    /// challenge mode leaves the row empty. A row that gets the rival bus gets no cars.
    /// </summary>
    void generateCars()
    {
        if (rivalCarCounter != -1 && carCounter > rivalCarCounter && rivalCount > 0)
        {
            rivalCarCounter = -1;
            rivalCount--;
            RivalBus car = Instantiate(rivalBusPrefab, carRoot);
            // Sets the texture on the shared rivalBusMaterial asset, not on this instance only.
            rivalBusMaterial.mainTexture = PrefabsCache.instance.busTextures[getOtherBusTexture()];
            car.name = "RivalBus";
            car.speed = 1;
            // This x equals lane 2's x in the loop below.
            car.transform.localPosition = new Vector3(-0.054f, -0.0216f, -2 - 2.2f * carCounter);
        }
        else
        {
            if (!busPlayer.challangeMode) { 
                // Each lane entry of 1 puts a car in that lane. Lane x is 0.174 - 0.114 * i, so
                // lanes 0 to 3 sit at 0.174, 0.06, -0.054 and -0.168.
                JSONObject lanesJson = Data.getLanes(traffic);
                for (int i = 0; i < lanesJson.Count; i++)
                {
                    // While a rival bus exists, lanes 1 and 2 stay empty around its x.
                    if ((i == 2 || i == 1) && GameObject.Find("RivalBus") != null) continue;
                    if (lanesJson.list[i].i == 1)
                    {
                        Car car = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)], carRoot);
                        car.name = "Car";
                        // Speeds fall between 0.4 and 0.8.
                        car.speed = 0.6f + Random.Range(-0.2f, 0.2f);
                        car.transform.localPosition = new Vector3(0.174f - 0.114f * i, -0.0216f, -2 - 2.2f * carCounter);
                    }
                }
            }
        }

        carCounter++;
    }

    /// <summary>
    /// Moving carCounter back three rows makes the Update threshold trigger at once, and new rows
    /// fill positions 6.6 units nearer. The next rival is due a level-set count of rows later; with
    /// a counter of 20 and a setting of 10, it comes once carCounter exceeds 27.
    /// </summary>
    public void challangeEnd()
    {
        carCounter -= 3;
        rivalCarCounter = carCounter + Data.levelsJson("rivalCarCounter").i;
    }

    /// <summary>
    /// In mode 0 with a target city, the rival takes the id of the first vote entry, or the second
    /// entry if the first is the player's bus. Otherwise it picks any party index except the
    /// player's; with 4 parties and bus 1 selected, it picks from 0, 2 or 3.
    /// </summary>
    public int getOtherBusTexture()
    {
        if (Common.selectedGameMode == 0 && !string.IsNullOrEmpty(goingToCityName))
        {
            JSONObject votesJson = Common.getAllVotesForCity(goingToCityName);
            if (votesJson.list[0]["id"].i == Common.selectedBus)
            {
                return votesJson.list[1]["id"].i;
            }
            else
            {
                return votesJson.list[0]["id"].i;
            }
        }
        else
        {
            List<int> textures = new List<int>();
            for (int i = 0; i < Data.parties.Count; i++)
            {
                if (i != Common.selectedBus) textures.Add(i);
            }
            int randTexture = Random.Range(0, textures.Count);
            return textures[randTexture];
        }        
    }


    public void onPauseClick()
    {
        // A zero time scale means a dialog is already holding the game, so the click is ignored.
        if (Time.timeScale==0) return;

        busPlayer.motorSoundFx.Stop();
        SettingsDialog.show(true, new SettingsDialog.ResultAction(()=> {
            backFromPause();
        }));

    
    }

    void backFromPause()
    {
        // The countdown tweens, like the pause dialog's, ignore the time scale (SetUpdate(true)), so
        // they run while it is zero and the last callback sets it back to 1.
        Time.timeScale = 0;
        countDownText.text = "3";
        countDownText.gameObject.SetActive(true);
        countDownText.transform.localScale = Vector3.one;
        countDownText.transform.DOScale(1.3f, 1f).SetUpdate(true).OnComplete(()=> {
            countDownText.text = "2";
            countDownText.transform.localScale = Vector3.one;
            countDownText.transform.DOScale(1.3f, 1f).SetUpdate(true).OnComplete(() => {
                countDownText.text = "1";
                countDownText.transform.localScale = Vector3.one;
                countDownText.transform.DOScale(1.3f, 1f).SetUpdate(true).OnComplete(() => {
                    countDownText.gameObject.SetActive(false);
                    Time.timeScale = 1;
                    busPlayer.motorSoundFx.playEx();
                });
            });
        });
    }

    /// <summary>
    /// Returning to the app runs the same countdown used after the pause dialog.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            backFromPause();
        }
    }

    /// <summary>
    /// Adds the amount to sandik and floats a label above the given transform. 1.5 shows as
    /// "+%1.50" and -2 as "-%2.00". Negative amounts turn red by zeroing green and blue.
    /// </summary>
    public void addPointEffect(Transform _transformToAdd,float _amount)
    {
        instance.sandik += _amount;
        TextMesh _tm = Instantiate(pointTextPrefab,_transformToAdd);
        _tm.text = (_amount>0 ? "+%":"-%") + Mathf.Abs(_amount).ToString("F2");
        _tm.transform.LookAt(Camera.main.transform);
        _tm.transform.localEulerAngles = new Vector3(0, 180, 0);

        _tm.transform.DOLocalMoveY(0.5f, 2f).OnUpdate(()=> {
            // Alpha is 2 minus 10 times local y, so it is 1 at y 0.1 and 0 at y 0.2, well before
            // the move to 0.5 ends and the label is destroyed.
            _tm.color = new Color(_tm.color.r,_amount<0? 0:_tm.color.g, _amount < 0 ? 0 : _tm.color.b, 2 - _tm.transform.localPosition.y * 10);
        }).OnComplete(()=> {
            Destroy(_tm.gameObject);
        });

    }


    public void finish()
    {
        gameEndPanel.SetActive(true);
        // Destroy takes effect at the end of the frame; DetachChildren empties carRoot at once.
        for (int i = 0; i < instance.carRoot.childCount; i++)
        {
            Destroy(instance.carRoot.GetChild(i).gameObject);
        }
        instance.carRoot.DetachChildren();
        // Stops the timer, spawning and distance updates in Update.
        isFinishing = true;

        Tabela tabela = Instantiate(tabelaPrefab);
        // Places the sign 2 units past the bus along z.
        tabela.transform.position += new Vector3(0, 0, busPlayer.transform.position.z-2);

        if (Common.selectedGameMode == GameMode.TEST)
        {
            tabela.insideText.text = "DENEME";
        }
        else
        {
            tabela.insideText.text = goingToCityName + "\nİL SINIRI";
        }

        // The camera moves to the sign's camNode over 3 seconds. The following 3-second scale to
        // 1.01 then works as a wait before the result dialog.
        busPlayer.cam.transform.DOMove(tabela.camNode.position, 3f);
        busPlayer.cam.transform.DORotate(tabela.camNode.eulerAngles, 3f).OnComplete(() => {
            busPlayer.cam.transform.DOScale(1.01f, 3).OnComplete(() => {
                // Done!

                if (Common.selectedGameMode == GameMode.TEST)
                {
                    MessageDialog.show(Data.getMsg("CONGRATS_YOU_CAME_TO_CITY_PRACTICE_MODE"), new MessageDialog.ResultAction((bool _result) => {
                        YetiAnalytics.sendEvent("race", "success", string.Empty, sandik, health, mitingTime);
                        YetiAnalytics.sendEvent("inter", "congrats", "gotoMap");
                        AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                            SceneTransition.load("SelectMode", 3f, true);
                        }));
                    }),"TEBRİKLER",false,false);
                }
                else if (Common.selectedGameMode == 2)
                {
                    MessageDialog.show(goingToCityName + " " + Data.getMsg("CONGRATS_YOU_CAME_TO_CITY_FREE_MODE"), new MessageDialog.ResultAction((bool _result) => {
                        Common.currentCity = goingToCityName;
                        Common.seperateRandomVotesToCity(sandik, Common.currentCity,false,80);
                        YetiAnalytics.sendEvent("race", "success", string.Empty, sandik, health, mitingTime);
                        YetiAnalytics.sendEvent("inter", "congrats", "gotoMap");
                        AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                            SceneTransition.load("MapFree", 3f, true);
                        }));
                    }), "TEBRİKLER", false, false);
                }
                else
                {
                    // Main mode has three outcomes. With no rewarded ad ready, or after a retry,
                    // the revive button is hidden. Above 50 sandik, the revive button skips the
                    // miting. Otherwise it retries the race.
                    string title = string.Empty;
                    bool hasRevive = true;
                    bool _skipMitingMode = true;
                    if (!AdManager.isRewardedReady() || GameOver.hasRevived)
                    {
                        title = goingToCityName + " " + Data.getMsg("CONGRATS_YOU_CAME_TO_CITY_CANT_RETRY");
                        hasRevive = false;
                    }
                    else if (sandik > 50)
                    {
                        title = goingToCityName + " " + Data.getMsg("CONGRATS_YOU_CAME_TO_CITY");
                    }
                    else
                    {
                        title = goingToCityName + " " + Data.getMsg("CONGRATS_YOU_CAME_TO_CITY_RETRY");
                        _skipMitingMode = false;
                    }

                    GameOver.show(new GameOver.ResultAction(()=> {
                        YetiAnalytics.sendEvent("inter", "congrats", "gotoMap");
                        AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                            // Applies votes, advances the day, then loads Map.
                            setRaceValues();
                            SceneTransition.load("Map", 3f, true);
                        }));
                    }), new GameOver.ResultAction(()=> {
                        // continue (Retry or Skip miting)

                        if (_skipMitingMode)
                        {
                            // do miting for me
                            setRaceValues();

                            // setRaceValues has already added the roadTrip votes. With sandik at
                            // 75, a miting vote of 10 and no guards, this adds (75 - 50) * 10 / 50
                            // = 5. The cap is sandik, or 70 if the city already had a miting.
                            Map.mitingDone = true;
                            float skipVotePercentage = sandik;
                            if (Common.hasPropertyForCity(Common.currentCity, "miting")) skipVotePercentage = 70;
                            Common.addVotes((sandik - 50) * Data.json["defaults"]["miting"]["vote"].f / 50 + Common.guards*Data.json["defaults"]["guard"]["vote"].f, Common.currentCity, skipVotePercentage);
                            Common.setPropertyForCity(Common.currentCity, "miting");

                            SceneTransition.load("Map", 3f, true);
                        }
                        else
                        {
                            // Set before reloading, so the next finish shows no revive button.
                            GameOver.hasRevived = true;
                            SceneTransition.load("Game", 3f, true);
                        }
                    }), new GameOver.ResultAction(()=> {
                        // miting
                        setRaceValues();

                        // setRaceValues has already run, whether or not the cash suffices.
                        if (Common.cash >= Data.json["defaults"]["miting"]["cost"].i)
                        {
                            Common.selectedLevel = Common.getCityLevel(Common.currentCity);
                            Common.cash -= Data.json["defaults"]["miting"]["cost"].i;
                            Common.setPropertyForCity(Common.currentCity, "miting");
                            YetiAnalytics.sendEvent("inter", "congrats", "raceToMiting");
                            AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                                GameOver.hasRevived = false;
                                SceneTransition.load("Miting", 3f, true);
                            }));
                        }
                        else
                        {
                            MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), new MessageDialog.ResultAction(
                                (bool _cashResult) => {
                                    YetiAnalytics.sendEvent("inter", "congrats", "notEnoughCashToMiting");
                                    AdManager.showInterstitial(new AdManager.IntersitialResult(() => {
                                        SceneTransition.load("Map", 3f, true);
                                    }));
                            }), "UYARI",false,false);
                        }

                    }),title,"TEBRİKLER",!_skipMitingMode ? Data.getMsg("WATCH_VIDEO_AND_RETRY") : "%"+sandik.ToString("F1")+" "+Data.getMsg("WATCH_VIDEO_AND_SKIP_MITING"),hasRevive);

                }

            });
        });        
    }

    void setRaceValues()
    {
        Common.currentCity = goingToCityName;
        Map.mitingDone = false;
        float maxVotes = 80;
        if (Common.hasPropertyForCity(Common.currentCity, "roadTrip")) maxVotes = 70;
        // Sandik at 50 adds nothing, and below 50 subtracts; with sandik at 80 and a roadTrip vote
        // of 20, this adds 12. The cap is 80 on the first road trip to a city and 70 after that.
        Common.addVotes((sandik - 50) * Data.json["defaults"]["roadTrip"]["vote"].f / 50, Common.currentCity, maxVotes);
        Common.setPropertyForCity(Common.currentCity, "roadTrip");
        if (sandik>=100)
        {
            ScoreUtils.addData("racePerfect", Common.selectedLevel + 1);
        }
        YetiAnalytics.sendEvent("race", "success", string.Empty, sandik, health, mitingTime);


        // Advances the day after the votes are applied.
        Common.nextDay();
    }

}
