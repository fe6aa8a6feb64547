using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapFree : MonoBehaviour
{
  public static MapFree instance;
  public Text result2023Text;
  private int yourRank;
  public Transform mapBgr;
  private float prevScaleFactor;
  private bool hasMapScalePressed;
  private bool hasMapPressed;
  private int prevTouchCount;
  private Vector3 startHitPos;
  private Vector3 prevHitPos;
  private List<Vector3> touchPositions = new List<Vector3>();
  private int mapBgrLayerMask;
  private int mapCityLayerMask;
  public Transform liderTransform;
  public GameObject[] liderGenders;
  public MapNode mapNodePrefab;
  public float totalVotes;
  public Transform mapRoot;
  public Material hqFlagMaterial;
  public Material emptyMapMaterial;
  public PartiItem[] partyStats;
  public Text surveyText;
  public RectTransform surveyRoot;
  public Sprite surveyOtherbgrSprite;
  private bool surveyStateWide;
  private Transform selectedCityTransform;
  private Transform firstSelectedCityTransform;
  public GameObject[] leftMenuItems;
  public RectTransform daysRoot;
  public RectTransform passedDayPrefab;
  public GameObject tableButtonObject;
  private GameObject resultDialogObject;
  public GameObject removeAdsButton;
  
  private void Awake() => MapFree.instance = this;

  private void Start()
  {
    NetChecker.init();
    Common.hasStarted = true;
    if (AdManager.removeAdsPurchased)
      Object.Destroy((Object) this.removeAdsButton);
    this.tableButtonObject.SetActive(false);
    if (Common.selectedLeaderName == string.Empty)
    {
      LeaderSelect.show((LeaderSelect.ResultAction) (() => this.liderGenders[Common.selectedLeader == 1 ? 0 : 1].SetActive(false)));
    }
    Debug.Log((object) ("gameId: " + (object) Common.gameId));
    if (Common.gameId == -1)
    {
      Common.gameId = Common.createGameId();
      DBManager.startGame((DBManager.ResultAction) (_result => { }));
    }
    YetiAnalytics.game();
    Common.setTexts();
    this.mapBgrLayerMask = LayerMask.GetMask("mapBgr");
    this.mapCityLayerMask = LayerMask.GetMask("mapCity");
    this.refreshMap();
    // passDayAnimation checks the voting day itself.
    if (Common.daysPassed > 0)
      this.passDayAnimation();
    else
      this.checkVotesDay();
  }

  private void checkVotesDay()
  {
    // Voting day starts once the days passed use up the days left; until then the map stays in
    // play mode.
    if (Common.daysLeft - Common.daysPassed > 0)
      return;
    Map.isResultScreen = true;
    Common.checkAndFillEmptyCities();
    this.refreshMap();
    if (Map.dontShowResultMessage)
    {
      this.showResult();
    }
    else
    {
      MessageDialog.show(Data.getMsg("LET_THE_VOTES_BEGIN"), (MessageDialog.ResultAction) (_result => this.showResult()), "SEÇİM GÜNÜ", false, false);
    }
  }

  private void showResult()
  {
    if (!Common.resultShown)
    {
      // The guard makes the election year move forward only once per result, even if showResult
      // runs again after the scene reloads.
      Common.votesYear += 5;
      Common.resultShown = true;
    }
    this.tableButtonObject.SetActive(true);
    this.resultDialogObject = Result2023Dialog.show((Result2023Dialog.ResultAction) (() =>
    {
      this.firstSelectedCityTransform = (Transform) null;
      this.selectedCityTransform = (Transform) null;
      this.refreshMap();
      ((Component) this.daysRoot).gameObject.SetActive(false);
      ((Component) this.liderTransform).gameObject.SetActive(false);
      // yourRank must already hold the national ranking here; refreshMap just above recomputes it
      // when no city is selected.
      this.result2023Text.text = Common.votesYear.ToString() + " SEÇİM SONUÇLARI:\nSEÇİMİ " + (object) this.yourRank + ". SIRADA BİTİRDİN";
      ((Component) this.result2023Text).gameObject.SetActive(true);
      ((Component) this.result2023Text).transform.localScale = Vector3.zero;
      this.result2023Text.transform.DOScale(1.5f, 0.5f).SetDelay(0.5f).OnComplete((TweenCallback) (() => this.result2023Text.transform.DOScale(1.6f, 3f).OnComplete((TweenCallback) (() =>
      {
        this.result2023Text.transform.DOScale(1f, 0.5f);
        this.result2023Text.rectTransform.DOAnchorPosY(-140f, 0.5f);
      }))));
    })).gameObject;
    if (!((Object) this.removeAdsButton != (Object) null))
      return;
    Object.Destroy((Object) this.removeAdsButton);
  }

  private void refreshMap()
  {
    // num1 counts HQ cities but is not read after this loop.
    float num1 = 0.0f;
    for (int childIndex = 0; childIndex < this.mapRoot.childCount; ++childIndex)
    {
      // Each refresh replaces the holder object and MapNode under every province. The holder is
      // placed at the centre of the mesh bounds, then pushed to a fixed local depth so the label
      // sits just above the province surface.
      foreach (MapNode oldNode in this.mapRoot.GetChild(childIndex).GetComponentsInChildren<MapNode>())
        Object.Destroy((Object) ((Component) oldNode).transform.parent.gameObject);
      GameObject gameObject = new GameObject();
      gameObject.transform.SetParent(this.mapRoot.GetChild(childIndex));
      gameObject.transform.localEulerAngles = Vector3.zero;
      gameObject.transform.localScale = Vector3.one;
      gameObject.transform.position = this.mapRoot.GetChild(childIndex).GetComponent<MeshRenderer>().bounds.center;
      gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0.0072f);
      MapNode mapNode = Object.Instantiate<MapNode>(this.mapNodePrefab, gameObject.transform);
      mapNode.nodeText.text = ((Object) this.mapRoot.GetChild(childIndex)).name;
      if (Common.hasPropertyForCity(((Object) this.mapRoot.GetChild(childIndex)).name, "cityHQ"))
      {
        mapNode.setHQ(true);
        ++num1;
      }
      if (((Object) this.mapRoot.GetChild(childIndex)).name == Common.currentCity)
        this.firstSelectedCityTransform = this.mapRoot.GetChild(childIndex);
    }
    // The result screen always opens in the wide layout. Otherwise any wide or narrow toggle
    // chosen before is reset to narrow.
    this.surveyStateWide = Map.isResultScreen;
    this.surveyState();
    this.liderGenders[Common.selectedLeader == 1 ? 0 : 1].SetActive(false);
    this.refreshLeftMenu();
  }

  public void onSurveyStateToggleClick()
  {
    this.surveyStateWide = !this.surveyStateWide;
    this.surveyState();
  }

  private void surveyState()
  {
    // Rows 6 to 11 belong only to the wide layout, so they are hidden in the narrow one.
    this.surveyRoot.sizeDelta = new Vector2(1860f, (float) (!this.surveyStateWide ? 100 : 200));
    for (int index = 6; index < 12; ++index)
      ((Component) this.partyStats[index]).gameObject.SetActive(this.surveyStateWide);
    // firstSelectedCityTransform is used once to select the current city after the first survey
    // refresh, and is then cleared so later refreshes do not select it again.
    if ((Object) this.selectedCityTransform == (Object) null)
    {
      this.showTurkiyeSurvey();
      if (!((Object) this.firstSelectedCityTransform != (Object) null))
        return;
      // This runs before firstSelectedCityTransform is cleared. selectCityByGameObject calls
      // surveyState again, but by then selectedCityTransform is set, so the city branch runs and
      // there is no loop.
      this.selectCityByGameObject(((Component) this.firstSelectedCityTransform).gameObject);
      this.firstSelectedCityTransform = (Transform) null;
    }
    else
      this.showCitySurvey(((Object) this.selectedCityTransform).name);
  }

  private void showTurkiyeSurvey()
  {
    if (Map.isResultScreen)
      this.surveyText.text = "TÜRKİYE GENELİ " + (object) Common.votesYear + " SEÇİM SONUÇLARI";
    else if (Common.latestSurveyDay() == Data.json["defaults"]["totalDays"].i)
      this.surveyText.text = "TÜRKİYE GENELİ " + (object) Common.votesYear + " SEÇİM SONUÇLARI";
    else
      this.surveyText.text = "TÜRKİYE GENELİ BUGÜNKÜ ANKET";
    float a = 0.0f;
    float num1 = 0.0f;
    List<float> floatList = new List<float>();
    for (int index = 0; index < Data.parties.Count; ++index)
      floatList.Add(0.0f);
    this.hqFlagMaterial.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.selectedBus]["color"].str));
    for (int childIndex = 0; childIndex < this.mapRoot.childCount; ++childIndex)
    {
      GameObject gameObject = ((Component) this.mapRoot.GetChild(childIndex)).gameObject;
      float cityNufus = Common.getCityNufus(((Object) gameObject).name);
      num1 += cityNufus;
      Material material = Object.Instantiate<Material>(this.emptyMapMaterial);
      if (Common.hasVotesForCity(((Object) gameObject).name))
        material.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.getCityChamp(((Object) gameObject).name)]["color"].str));
      else
        material.SetColor("_Color", Color.gray);
      Object.Destroy((Object) gameObject.GetComponent<MeshRenderer>().material);
      gameObject.GetComponent<MeshRenderer>().material = material;
      if (((Object) gameObject).name == Common.currentCity)
      {
        this.liderTransform.SetParent(gameObject.transform);
        this.liderTransform.localPosition = new Vector3(0.0f, 0.0f, 0.01f);
      }
      for (int index = 0; index < Data.parties.Count; ++index)
      {
        float votes = Common.getVotes(((Object) gameObject).name, index);
        if (Common.selectedBus == index)
          a += votes * cityNufus;
        floatList[index] = floatList[index] + votes * cityNufus;
      }
    }
    // National share of the selected party: population-weighted vote sum over total population,
    // scaled to percent. Example: cities of 100 and 300 people with 40 and 20 for the party give
    // (4000+6000)*100/400 = 25. If no city has population, num1 is zero and the division gives NaN
    // or infinity.
    this.totalVotes = a * 100f / num1;
    List<int> intList = new List<int>();
    // Selection sort by descending vote weight: each pass takes the largest index not yet picked,
    // so ties keep the lower party index first. Seeding with -1 means a party with zero votes is
    // still picked; the loop runs once per party and costs O(n^2) with the Contains check.
    while (intList.Count != floatList.Count)
    {
      float num2 = -1f;
      int num3 = 0;
      for (int index = 0; index < floatList.Count; ++index)
      {
        if ((double) floatList[index] > (double) num2 && !intList.Contains(index))
        {
          num2 = floatList[index];
          num3 = index;
        }
      }
      intList.Add(num3);
    }
    // Narrow mode fills only the first five rows; wide mode fills one row per party, so partyStats
    // must hold at least Data.parties.Count entries.
    for (int index = 0; index < (!this.surveyStateWide ? 5 : Data.parties.Count); ++index)
    {
      // In narrow mode the row at index 5 stands for the grouped remainder, so it is not
      // highlighted as the player's party.
      if (!this.surveyStateWide && intList[index] == Common.selectedBus && index != 5)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else if (this.surveyStateWide && intList[index] == Common.selectedBus)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else
        this.partyStats[index].bgrImage.color = new Color(1f, 1f, 1f);
      // yourRank is 1-based and is only set here in the national view, so it keeps the last
      // national ranking while a city is shown; backConfirmed reads it to tell whether the player
      // won.
      if (intList[index] == Common.selectedBus)
        this.yourRank = index + 1;
      this.partyStats[index].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[intList[index]];
      this.partyStats[index].setColor(Helpers.HexToColor(Data.parties.list[intList[index]]["color"].str));
      // Percentages are fractions of the total population, not of the votes cast, so they sum to 1
      // only when each city's votes sum to 1.
      this.partyStats[index].percentage = floatList[intList[index]] / num1;
    }
    if (this.surveyStateWide)
    {
      ((Component) this.partyStats[5].logoImage.rectTransform.GetChild(0)).gameObject.SetActive(false);
      this.partyStats[5].logoImage.color = Color.white;
      if (Data.parties.Count > 11)
        ((Component) this.partyStats[11]).gameObject.SetActive(true);
      else
        ((Component) this.partyStats[11]).gameObject.SetActive(false);
    }
    else
    {
      ((Component) this.partyStats[5].logoImage.rectTransform.GetChild(0)).gameObject.SetActive(true);
      this.partyStats[5].logoImage.sprite = this.surveyOtherbgrSprite;
      this.partyStats[5].logoImage.color = Color.gray;
      float a1 = 0.0f;
      // Rows from rank 5 onward are folded into the single grouped row shown at index 5.
      for (int index = 5; index < intList.Count; ++index)
        a1 += floatList[intList[index]];
      this.partyStats[5].percentage = a1 / num1;
    }
  }

  private void showCitySurvey(string _cityName)
  {
    if (Map.isResultScreen)
      this.surveyText.text = _cityName + " " + (object) Common.votesYear + " SEÇİM SONUÇLARI";
    else if (Common.latestSurveyDay(_cityName) == Data.json["defaults"]["totalDays"].i)
      this.surveyText.text = _cityName + " " + (object) Common.votesYear + " SEÇİM SONUÇLARI";
    else
      this.surveyText.text = _cityName + " BUGÜNKÜ ANKET";
    float a = 0.0f;
    List<float> floatList = new List<float>();
    for (int index = 0; index < Data.parties.Count; ++index)
      floatList.Add(0.0f);
    Material material = Object.Instantiate<Material>(this.emptyMapMaterial);
    if (Common.hasVotesForCity(((Object) this.selectedCityTransform).name))
      material.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.getCityChamp(((Object) this.selectedCityTransform).name)]["color"].str));
    else
      material.SetColor("_Color", Color.gray);
    Object.Destroy((Object) ((Component) this.selectedCityTransform).GetComponent<MeshRenderer>().material);
    ((Component) this.selectedCityTransform).GetComponent<MeshRenderer>().material = material;
    for (int index = 0; index < Data.parties.Count; ++index)
    {
      float votes = Common.getVotes(_cityName, index);
      if (Common.selectedBus == index)
        a += votes;
      floatList[index] = floatList[index] + votes;
    }
    // Unlike the national view, the city view stores the raw city vote value without population
    // weighting or scaling to percent.
    this.totalVotes = a;
    List<int> intList = new List<int>();
    while (intList.Count != floatList.Count)
    {
      float num1 = -1f;
      int num2 = 0;
      for (int index = 0; index < floatList.Count; ++index)
      {
        if ((double) floatList[index] > (double) num1 && !intList.Contains(index))
        {
          num1 = floatList[index];
          num2 = index;
        }
      }
      intList.Add(num2);
    }
    // The rows below are filled from the order of the stored city list, not from intList, so the
    // list is expected to be already ranked. intList is used only for the highlight test.
    JSONObject allVotesForCity = Common.getAllVotesForCity(_cityName);
    for (int index = 0; index < (!this.surveyStateWide ? 5 : Data.parties.Count); ++index)
    {
      if (!this.surveyStateWide && intList[index] == Common.selectedBus && index != 5)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else if (this.surveyStateWide && intList[index] == Common.selectedBus)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else
        this.partyStats[index].bgrImage.color = new Color(1f, 1f, 1f);
      this.partyStats[index].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[allVotesForCity.list[index]["id"].i];
      this.partyStats[index].setColor(Helpers.HexToColor(Data.parties.list[allVotesForCity.list[index]["id"].i]["color"].str));
      // "oran" is read as a percentage from 0 to 100, so it is divided by 100 to match the
      // fractions used in the national view.
      this.partyStats[index].percentage = allVotesForCity.list[index]["oran"].f / 100f;
    }
    if (this.surveyStateWide)
    {
      ((Component) this.partyStats[5].logoImage.rectTransform.GetChild(0)).gameObject.SetActive(false);
      this.partyStats[5].logoImage.color = Color.white;
      if (Data.parties.Count > 11)
        ((Component) this.partyStats[11]).gameObject.SetActive(true);
      else
        ((Component) this.partyStats[11]).gameObject.SetActive(false);
    }
    else
    {
      ((Component) this.partyStats[5].logoImage.rectTransform.GetChild(0)).gameObject.SetActive(true);
      this.partyStats[5].logoImage.sprite = this.surveyOtherbgrSprite;
      this.partyStats[5].logoImage.color = Color.gray;
      float a1 = 0.0f;
      for (int index = 5; index < allVotesForCity.Count; ++index)
        a1 += allVotesForCity.list[index]["oran"].f;
      this.partyStats[5].percentage = a1 / 100f;
    }
  }

  private void Update()
  {
    // Touches and clicks over UI never reach the map. A single UI-covered finger cancels all map
    // handling for this frame.
    if (EventSystem.current.IsPointerOverGameObject())
      return;
    this.touchPositions.Clear();
    foreach (Touch touch in Input.touches)
    {
      int fingerId = touch.fingerId;
      if (EventSystem.current.IsPointerOverGameObject(fingerId))
        return;
      // Every finger adds a slot, and ended or cancelled fingers are removed again, so the list
      // holds only fingers still touching the screen.
      this.touchPositions.Add(Vector3.zero);
      if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
      {
        this.touchPositions.RemoveAt(this.touchPositions.Count - 1);
        if (this.hasMapPressed && this.touchPositions.Count == 0)
        {
          this.hasMapPressed = false;
          RaycastHit hitInfo;
          // A tap selects a city only when the release point on the background lies within 0.002
          // world units of the press point, so a drag never counts as a selection.
          if (Physics.Raycast(Camera.main.ScreenPointToRay((Vector3) touch.position), out hitInfo, 1000f, this.mapBgrLayerMask) && (double) Vector3.Distance(this.startHitPos, hitInfo.point) < 0.00199999995157123 && Physics.Raycast(Camera.main.ScreenPointToRay((Vector3) touch.position), out hitInfo, 1000f, this.mapCityLayerMask))
            this.selectCityByGameObject(((Component) hitInfo.collider).gameObject);
        }
      }
      else
        this.touchPositions[this.touchPositions.Count - 1] = (Vector3) touch.position;
    }
    RaycastHit hitInfo1;
    // When the finger count changes, the drag and pinch baselines are reset, and the frame returns
    // early so the jump in finger positions does not move the map.
    if (this.touchPositions.Count != this.prevTouchCount && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo1, 1000f, this.mapBgrLayerMask))
    {
      if (this.touchPositions.Count == 1)
        this.startHitPos = hitInfo1.point;
      this.hasMapPressed = true;
      // A prevHitPos of Vector3.zero means there is no baseline yet, so the next drag frame only
      // records the position.
      this.prevHitPos = Vector3.zero;
      this.prevTouchCount = this.touchPositions.Count;
      return;
    }
    else
    {
      this.prevTouchCount = this.touchPositions.Count;
      if (this.touchPositions.Count > 1)
      {
        if (Physics.Raycast(Camera.main.ScreenPointToRay(this.touchPositions[0]), out hitInfo1, 1000f, this.mapBgrLayerMask))
          this.touchPositions[0] = hitInfo1.point;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(this.touchPositions[1]), out hitInfo1, 1000f, this.mapBgrLayerMask))
          this.touchPositions[1] = hitInfo1.point;
        float num = Vector3.Distance(this.touchPositions[0], this.touchPositions[1]);
        if (!this.hasMapScalePressed)
        {
          // The first pinch frame only stores the finger distance, so zoom follows changes in that
          // distance, not its absolute value.
          this.prevScaleFactor = num;
          this.hasMapScalePressed = true;
        }
        else
        {
          // Zoom is shown by moving the root along Y, with the pinch change amplified by 1.5 and
          // clamped to between 0 and 0.3.
          this.transform.position = new Vector3(this.transform.position.x, Mathf.Clamp((float) ((double) this.transform.position.y + ((double) num - (double) this.prevScaleFactor) * 1.5), 0.0f, 0.3f), this.transform.position.z);
          this.prevScaleFactor = num;
        }
      }
      else
        this.hasMapScalePressed = false;
      if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo1, 1000f, this.mapBgrLayerMask))
      {
        this.hasMapPressed = true;
        this.prevHitPos = hitInfo1.point;
        this.startHitPos = this.prevHitPos;
      }
      if (this.hasMapPressed && Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo1, 1000f, this.mapBgrLayerMask))
      {
        if (this.prevHitPos != Vector3.zero)
          this.transform.Translate(hitInfo1.point - this.prevHitPos);
        this.prevHitPos = hitInfo1.point;
      }
      if (this.hasMapPressed && Input.GetMouseButtonUp(0))
      {
        this.hasMapPressed = false;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo1, 1000f, this.mapBgrLayerMask) && (double) Vector3.Distance(this.startHitPos, hitInfo1.point) < 0.00199999995157123 && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo1, 1000f, this.mapCityLayerMask))
          this.selectCityByGameObject(((Component) hitInfo1.collider).gameObject);
      }
    }
    // The background follows the root with a fixed offset of 0.5 below it on every frame.
    this.mapBgr.position = this.transform.position + new Vector3(0.0f, -0.5f, 0.0f);
  }

  public void selectCityByGameObject(GameObject _go)
  {
    // Selecting the city that is already selected does nothing, so its tweens do not restart.
    if ((Object) this.selectedCityTransform == (Object) _go.transform)
      return;
    if ((Object) this.selectedCityTransform != (Object) null)
    {
      this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
      this.selectedCityTransform.DOLocalMoveY(0.0f, 0.3f);
    }
    this.selectedCityTransform = _go.transform;
    // Moves the root by the negative of the city's local X and Z so that the city is centred on
    // screen, at a fixed zoom height of 0.2.
    this.transform.DOMove(new Vector3(-this.selectedCityTransform.localPosition.x, 0.2f, -this.selectedCityTransform.localPosition.z), 0.3f);
    this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(0.2f, 0.2f, 0.2f));
    this.selectedCityTransform.DOLocalMoveY(0.012f, 0.3f);
    this.surveyState();
    this.refreshLeftMenu();
  }

  public void onShowAllClick()
  {
    if ((Object) this.selectedCityTransform != (Object) null)
    {
      this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
      this.selectedCityTransform.DOLocalMoveY(0.0f, 0.3f);
      this.selectedCityTransform = (Transform) null;
    }
    this.surveyState();
    this.transform.DOMove(Vector3.zero, 0.3f);
    this.refreshLeftMenu();
  }

  public void showAll()
  {
    if ((Object) this.selectedCityTransform != (Object) null)
    {
      this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
      // Resets are done at once rather than tweened, so the screenshot in onShareClick shows the
      // final layout.
      this.selectedCityTransform.localPosition = new Vector3(this.selectedCityTransform.localPosition.x, 0.0f, this.selectedCityTransform.localPosition.z);
      this.selectedCityTransform = (Transform) null;
    }
    this.surveyState();
    this.transform.position = Vector3.zero;
    this.refreshLeftMenu();
  }

  public void onBackClick()
  {
    if (Map.isResultScreen)
    {
      // The dialog shows the next election year, 5 later than the current one, to match
      // nextVotesPeriod.
      MessageDialog.show((Common.votesYear + 5).ToString() + " " + Data.getMsg("RESTART_GAME"), (MessageDialog.ResultAction) (_result =>
      {
        if (!_result)
          return;
        this.sendScore();
      }), "UYARI");
    }
    else
      SceneTransition.load("SelectBus");
  }

  private void sendScore() => DBManager.sendScore(Mathf.RoundToInt(ScoreUtils.scoreTotal), ScoreUtils.votesTotal, (DBManager.ResultAction) (_result =>
  {
    Debug.Log((object) _result.json);
    if (_result.state)
      this.backConfirmed();
    else
      MessageDialog.show(Data.getMsg("CANT_SEND_SCORE_TO_SERVER"), (MessageDialog.ResultAction) (_msgResult =>
      {
        // If sending fails, the player can retry, which repeats without limit, or go on without
        // sending the score.
        if (_msgResult)
          this.sendScore();
        else
          this.backConfirmed();
      }), "HATA");
  }));

  private void backConfirmed()
  {
    YetiAnalytics.sendEvent("inter", "daysOverRestart", string.Empty, ScoreUtils.scoreTotal, ScoreUtils.votesTotal, (float) Common.votesYear, 0.0f);
    // Scores are cleared only after the analytics event has read them.
    ScoreUtils.scoreTotal = 0.0f;
    ScoreUtils.votesTotal = 0.0f;
    Common.nextVotesPeriod(this.yourRank == 1);
    SceneTransition.load("MapFree");
  }

  public void onRoadTripClick()
  {
    if (Common.cash >= Data.json["defaults"]["roadTrip"]["cost"].i)
      EventsDialog.show("YOLA ÇIK", Data.getMsg("GOTO_CITY"), (EventsDialog.ResultAction) ((_result, _success) =>
      {
        // Result 2 plays the level and uses a day. Result 1 settles the city right away and
        // spreads the votes from the success value. Any other result changes nothing.
        if (_result == 2)
        {
          // Both handlers read selectedCityTransform, so a city has to be selected. The left menu
          // shows these actions only when one is.
          GameManager.goingToCityName = ((Object) this.selectedCityTransform).name;
          Common.selectedLevel = Common.getCityLevel(((Object) this.selectedCityTransform).name);
          --Common.daysLeft;
          GameOver.hasRevived = false;
          SceneTransition.load("Game");
        }
        else
        {
          if (_result != 1)
            return;
          Common.currentCity = ((Object) this.selectedCityTransform).name;
          if ((double) _success >= 100.0)
            ScoreUtils.addData("racePerfect", Common.getCityLevel(((Object) this.selectedCityTransform).name) + 1);
          Common.seperateRandomVotesToCity(_success, Common.currentCity);
          --Common.daysLeft;
          SceneTransition.load("MapFree");
        }
      }));
    else
      MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
  }

  public void onMitingClick()
  {
    if (Common.cash >= Data.json["defaults"]["miting"]["cost"].i)
      EventsDialog.show("MİTİNG", Data.getMsg("MITING_AT_CITY"), (EventsDialog.ResultAction) ((_result, success) =>
      {
        if (_result == 2)
        {
          Common.currentCity = ((Object) this.selectedCityTransform).name;
          --Common.daysLeft;
          Common.selectedLevel = Common.getCityLevel(Common.currentCity);
          GameOver.hasRevived = false;
          SceneTransition.load("Miting");
        }
        else
        {
          if (_result != 1)
            return;
          Common.currentCity = ((Object) this.selectedCityTransform).name;
          if ((double) success >= 100.0)
            ScoreUtils.addData("mitingPerfect", Common.getCityLevel(((Object) this.selectedCityTransform).name) + 1);
          --Common.daysLeft;
          Common.seperateRandomVotesToCity(success, Common.currentCity);
          SceneTransition.load("MapFree");
        }
      }));
    else
      MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
  }

  public void refreshLeftMenu()
  {
    this.leftMenuItems[0].SetActive(false);
    this.leftMenuItems[1].SetActive(false);
    if (Map.isResultScreen || (Object) this.selectedCityTransform == (Object) null)
      return;
    if (Common.selectedGameMode == 2 && Common.currentCity != ((Object) this.selectedCityTransform).name)
      this.leftMenuItems[0].SetActive(true);
    if (Common.selectedGameMode != 3)
      return;
    this.leftMenuItems[1].SetActive(true);
  }

  private void passDayAnimation()
  {
    RectTransform _passedDay = Object.Instantiate<RectTransform>(this.passedDayPrefab, (Transform) this.daysRoot);
    _passedDay.GetChild(0).GetComponent<Text>().text = Common.daysLeft.ToString();
    // The number shown is the day count before subtracting, so the label displays the day that is
    // ending.
    Common.daysLeft -= Common.daysPassed;
    Common.daysPassed = 0;
    _passedDay.DOAnchorPos((Vector2) new Vector3(-200f, 500f), 1.5f).SetDelay(0.5f).SetEase<Tweener>(Ease.InOutQuad).OnComplete((TweenCallback) (() => Object.Destroy((Object) ((Component) _passedDay).gameObject)));
    // Runs after the counters are updated, so voting day begins at once when the last day ends.
    this.checkVotesDay();
  }

  public void onEndTurnClick()
  {
    MessageDialog.show(Data.getMsg("ARE_YOU_SURE_TO_END_DAY"), (MessageDialog.ResultAction) (_result =>
    {
      if (_result)
      {
        // daysPassed is raised before passDayAnimation, which subtracts it from daysLeft and then
        // resets it to zero.
        ++Common.daysPassed;
        Common.nextDay();
        YetiAnalytics.sendEvent("SkipDay", "SkipDay", string.Empty, 0.0f, 0.0f, 0.0f, 0.0f);
        this.passDayAnimation();
      }
    }), "UYARI");
  }

  public void onTableClick()
  {
    if (!((Object) this.resultDialogObject != (Object) null))
      return;
    this.resultDialogObject.SetActive(true);
  }

  public void onLeaderboardClick() => LeaderboardDialog.show(Common.selectedGameMode);

  public void onRemoveAdsClick() => RemoveAdsDialog.show((RemoveAdsDialog.ResultAction) (() =>
  {
    if (!AdManager.removeAdsPurchased)
      return;
    Object.Destroy((Object) this.removeAdsButton);
  }));

  public void onShareClick()
  {
    this.showAll();
    ShareUtil.shareScreenShot("dontHide");
  }
}
