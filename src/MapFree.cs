/*
 * Drives the campaign map screen. Provinces are child meshes of mapRoot; each refresh rebuilds
 * their label nodes, tints each province with its leading party's colour and fills the survey
 * panel with either national or single-city party shares. Update turns touch and mouse input into
 * dragging, pinch height changes and taps. A tap selects a province, which re-centres the map,
 * raises that province and refreshes the survey and left menu. Days are counted through static
 * Common fields; once none remain, the screen switches to result mode, shows the result dialog,
 * and the back button then sends the score and reloads the scene for the next voting period.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Awake publishes this component in the static instance field, so if a second MapFree is created,
/// it replaces the first.
/// </summary>
public class MapFree : MonoBehaviour
{
  public static MapFree instance;
  public Text result2023Text;
  /// <summary>
  /// One-based rank of the selected party, written only by showTurkiyeSurvey and only when that
  /// party falls within the rows it fills. Narrow mode fills five rows, so a sixth-place party
  /// leaves the previous rank in place. The result text and backConfirmed read it.
  /// </summary>
  private int yourRank;
  public Transform mapBgr;
  /// <summary>
  /// Distance between the two pinch points on the previous frame, so each frame applies only the
  /// change since then.
  /// </summary>
  private float prevScaleFactor;
  /// <summary>
  /// True while a two-finger pinch is in progress; cleared on any frame with fewer than two
  /// touches.
  /// </summary>
  private bool hasMapScalePressed;
  /// <summary>
  /// Set when a press starts on the map background and cleared on release, which is when the tap
  /// test runs.
  /// </summary>
  private bool hasMapPressed;
  private int prevTouchCount;
  /// <summary>
  /// World point where the current press began; a release within 0.002 units of it counts as a tap.
  /// </summary>
  private Vector3 startHitPos;
  /// <summary>
  /// Last drag point on the background. Vector3.zero means there is no previous point, so the first
  /// drag frame does not move the map.
  /// </summary>
  private Vector3 prevHitPos;
  /// <summary>
  /// Rebuilt every frame with the screen positions of touches that have not ended; during a pinch,
  /// the first two entries are replaced by world hit points.
  /// </summary>
  private List<Vector3> touchPositions = new List<Vector3>();
  private int mapBgrLayerMask;
  private int mapCityLayerMask;
  public Transform liderTransform;
  public GameObject[] liderGenders;
  public MapNode mapNodePrefab;
  /// <summary>
  /// Selected party's share: the national percentage from showTurkiyeSurvey, or the raw city value
  /// from showCitySurvey.
  /// </summary>
  public float totalVotes;
  public Transform mapRoot;
  public Material hqFlagMaterial;
  public Material emptyMapMaterial;
  public PartiItem[] partyStats;
  public Text surveyText;
  public RectTransform surveyRoot;
  public Sprite surveyOtherbgrSprite;
  /// <summary>
  /// Wide mode shows a row for every party; narrow mode shows the top five plus a grouped row at
  /// index 5.
  /// </summary>
  private bool surveyStateWide;
  private Transform selectedCityTransform;
  /// <summary>
  /// Province whose name matches Common.currentCity, found by refreshMap. surveyState selects it
  /// once and then clears it.
  /// </summary>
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
    // A purchased ad removal takes the button away at start; showResult also destroys it later.
    if (AdManager.removeAdsPurchased)
      Object.Destroy(this.removeAdsButton);
    this.tableButtonObject.SetActive(false);
    // With no leader name stored, the leader picker opens. Its callback hides element 0 of
    // liderGenders when selectedLeader is 1, and element 1 otherwise.
    if (Common.selectedLeaderName == string.Empty)
    {
      LeaderSelect.show(() => this.liderGenders[Common.selectedLeader == 1 ? 0 : 1].SetActive(false));
    }
    Debug.Log("gameId: " + Common.gameId);
    // A gameId of -1 means no game exists yet, so a new id is created and the game start is
    // recorded; the result of that call is ignored.
    if (Common.gameId == -1)
    {
      Common.gameId = Common.createGameId();
      DBManager.startGame(_result => { });
    }
    YetiAnalytics.game();
    Common.setTexts();
    // These masks restrict the raycasts in Update to the background plane and to province
    // colliders.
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
    // Returns while days remain. For example, daysLeft 3 and daysPassed 1 give 2, so nothing
    // happens. When called from passDayAnimation, daysPassed is already zero, so this tests
    // daysLeft alone.
    if (Common.daysLeft - Common.daysPassed > 0)
      return;
    // The flag is set before empty cities are filled and the map is refreshed, so surveyState
    // opens in wide mode and uses the result titles.
    Map.isResultScreen = true;
    Common.checkAndFillEmptyCities();
    this.refreshMap();
    if (Map.dontShowResultMessage)
    {
      this.showResult();
    }
    else
    {
      MessageDialog.show(Data.getMsg("LET_THE_VOTES_BEGIN"), _result => this.showResult(), "SEÇİM GÜNÜ", false, false);
    }
  }

  private void showResult()
  {
    // Guarding with resultShown means votesYear advances by 5 only once, even if showResult runs
    // again.
    if (!Common.resultShown)
    {
      Common.votesYear += 5;
      Common.resultShown = true;
    }
    this.tableButtonObject.SetActive(true);
    // When the dialog closes, the map is refreshed before the result text is built; that refresh
    // recomputes yourRank from the national ranking. The text then scales from 0 to 1.5 after a
    // 0.5 s delay, grows to 1.6 over 3 s, and finally shrinks to 1 while moving up to y -140.
    this.resultDialogObject = Result2023Dialog.show(() =>
    {
      this.firstSelectedCityTransform = null;
      this.selectedCityTransform = null;
      this.refreshMap();
      this.daysRoot.gameObject.SetActive(false);
      this.liderTransform.gameObject.SetActive(false);
      this.result2023Text.text = Common.votesYear.ToString() + " SEÇİM SONUÇLARI:\nSEÇİMİ " + this.yourRank + ". SIRADA BİTİRDİN";
      this.result2023Text.gameObject.SetActive(true);
      this.result2023Text.transform.localScale = Vector3.zero;
      this.result2023Text.transform.DOScale(1.5f, 0.5f).SetDelay(0.5f).OnComplete(() => this.result2023Text.transform.DOScale(1.6f, 3f).OnComplete(() =>
      {
        this.result2023Text.transform.DOScale(1f, 0.5f);
        this.result2023Text.rectTransform.DOAnchorPosY(-140f, 0.5f);
      }));
    }).gameObject;
    // A destroyed Unity object compares equal to null, so this catches a button already removed in
    // Start.
    if (this.removeAdsButton == null)
      return;
    Object.Destroy(this.removeAdsButton);
  }

  /// <summary>
  /// Each child of mapRoot is a province with a MeshRenderer, and the child's name is the key used
  /// for every Common city lookup.
  /// </summary>
  private void refreshMap()
  {
    for (int childIndex = 0; childIndex < this.mapRoot.childCount; ++childIndex)
    {
      // Each refresh replaces the holder object and MapNode under every province. The holder is
      // placed at the centre of the mesh bounds, then pushed to a fixed local depth so the label
      // sits just above the province surface.
      foreach (MapNode oldNode in this.mapRoot.GetChild(childIndex).GetComponentsInChildren<MapNode>())
        Object.Destroy(oldNode.transform.parent.gameObject);
      // Object.Destroy takes effect at the end of the frame, so the old holders still exist next
      // to the new ones until then.
      GameObject nodeHolder = new GameObject();
      nodeHolder.transform.SetParent(this.mapRoot.GetChild(childIndex));
      nodeHolder.transform.localEulerAngles = Vector3.zero;
      nodeHolder.transform.localScale = Vector3.one;
      nodeHolder.transform.position = this.mapRoot.GetChild(childIndex).GetComponent<MeshRenderer>().bounds.center;
      nodeHolder.transform.localPosition = new Vector3(nodeHolder.transform.localPosition.x, nodeHolder.transform.localPosition.y, 0.0072f);
      MapNode mapNode = Object.Instantiate<MapNode>(this.mapNodePrefab, nodeHolder.transform);
      mapNode.nodeText.text = this.mapRoot.GetChild(childIndex).name;
      // A province with the cityHQ property gets the HQ flag, which is coloured by hqFlagMaterial
      // in showTurkiyeSurvey.
      if (Common.hasPropertyForCity(this.mapRoot.GetChild(childIndex).name, "cityHQ"))
      {
        mapNode.setHQ(true);
      }
      // Only remembered here; surveyState selects it after the loop, once all nodes exist.
      if (this.mapRoot.GetChild(childIndex).name == Common.currentCity)
        this.firstSelectedCityTransform = this.mapRoot.GetChild(childIndex);
    }
    // Every refresh resets the wide/narrow toggle to the result-screen state, dropping any choice
    // made by the player.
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

  /// <summary>
  /// The panel is 100 units tall in narrow mode and 200 in wide mode; rows 6 to 11 are visible only
  /// in wide mode.
  /// </summary>
  private void surveyState()
  {
    this.surveyRoot.sizeDelta = new Vector2(1860f, !this.surveyStateWide ? 100 : 200);
    for (int index = 6; index < 12; ++index)
      this.partyStats[index].gameObject.SetActive(this.surveyStateWide);
    // With no selection, the national survey is drawn. If a first city is pending, selecting it
    // calls back into surveyState, which now takes the city branch.
    if (this.selectedCityTransform == null)
    {
      this.showTurkiyeSurvey();
      if (this.firstSelectedCityTransform == null)
        return;
      this.selectCityByGameObject(this.firstSelectedCityTransform.gameObject);
      this.firstSelectedCityTransform = null;
    }
    else
      this.showCitySurvey(this.selectedCityTransform.name);
  }

  private void showTurkiyeSurvey()
  {
    // The results wording is used on the result screen, or when the latest survey day equals the
    // configured totalDays.
    if (Map.isResultScreen)
      this.surveyText.text = "TÜRKİYE GENELİ " + Common.votesYear + " SEÇİM SONUÇLARI";
    else if (Common.latestSurveyDay() == Data.json["defaults"]["totalDays"].i)
      this.surveyText.text = "TÜRKİYE GENELİ " + Common.votesYear + " SEÇİM SONUÇLARI";
    else
      this.surveyText.text = "TÜRKİYE GENELİ BUGÜNKÜ ANKET";
    float yourVotes = 0.0f;
    float totalNufus = 0.0f;
    List<float> partyVotes = new List<float>();
    for (int index = 0; index < Data.parties.Count; ++index)
      partyVotes.Add(0.0f);
    // Data.parties is indexed by party, and Common.selectedBus is the player's party index into
    // that list.
    this.hqFlagMaterial.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.selectedBus]["color"].str));
    for (int childIndex = 0; childIndex < this.mapRoot.childCount; ++childIndex)
    {
      GameObject cityObject = this.mapRoot.GetChild(childIndex).gameObject;
      float cityNufus = Common.getCityNufus(cityObject.name);
      totalNufus += cityNufus;
      // Each province gets a fresh copy of the empty material. The renderer's current material
      // instance is destroyed before it is replaced, so copies do not pile up across refreshes.
      Material material = Object.Instantiate<Material>(this.emptyMapMaterial);
      // Provinces with votes take their leading party's colour; the rest are gray.
      if (Common.hasVotesForCity(cityObject.name))
        material.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.getCityChamp(cityObject.name)]["color"].str));
      else
        material.SetColor("_Color", Color.gray);
      Object.Destroy(cityObject.GetComponent<MeshRenderer>().material);
      cityObject.GetComponent<MeshRenderer>().material = material;
      // The leader marker is re-parented to the current city and placed just above its surface.
      if (cityObject.name == Common.currentCity)
      {
        this.liderTransform.SetParent(cityObject.transform);
        this.liderTransform.localPosition = new Vector3(0.0f, 0.0f, 0.01f);
      }
      // Each party's total adds the city's vote value weighted by its population.
      for (int index = 0; index < Data.parties.Count; ++index)
      {
        float votes = Common.getVotes(cityObject.name, index);
        if (Common.selectedBus == index)
          yourVotes += votes * cityNufus;
        partyVotes[index] = partyVotes[index] + votes * cityNufus;
      }
    }
    // National share of the selected party: population-weighted vote sum over total population,
    // scaled to percent. Example: cities of 100 and 300 people with 40 and 20 for the party give
    // (4000+6000)*100/400 = 25. If no city has population, totalNufus is zero and the division gives NaN
    // or infinity.
    this.totalVotes = yourVotes * 100f / totalNufus;
    // Repeated maximum search: each pass appends the highest party not yet ranked. Ties go to the
    // lower index because the test is strict. For example, votes [10, 30, 30] give the ranking [1,
    // 2, 0].
    List<int> ranking = new List<int>();
    while (ranking.Count != partyVotes.Count)
    {
      float maxVotes = -1f;
      int maxParty = 0;
      for (int index = 0; index < partyVotes.Count; ++index)
      {
        if (partyVotes[index] > maxVotes && !ranking.Contains(index))
        {
          maxVotes = partyVotes[index];
          maxParty = index;
        }
      }
      ranking.Add(maxParty);
    }
    // Rows are filled by rank: five rows in narrow mode, one per party in wide mode.
    for (int index = 0; index < (!this.surveyStateWide ? 5 : Data.parties.Count); ++index)
    {
      // In narrow mode the row at index 5 stands for the grouped remainder, so it is not
      // highlighted as the player's party.
      if (!this.surveyStateWide && ranking[index] == Common.selectedBus && index != 5)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else if (this.surveyStateWide && ranking[index] == Common.selectedBus)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else
        this.partyStats[index].bgrImage.color = new Color(1f, 1f, 1f);
      if (ranking[index] == Common.selectedBus)
        this.yourRank = index + 1;
      this.partyStats[index].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[ranking[index]];
      this.partyStats[index].setColor(Helpers.HexToColor(Data.parties.list[ranking[index]]["color"].str));
      // This is the population-weighted average of the party's per-city values, without the ×100
      // applied to totalVotes.
      this.partyStats[index].percentage = partyVotes[ranking[index]] / totalNufus;
    }
    // In wide mode row 5 is an ordinary party row, so its overlay child is hidden and its tint
    // reset. Row 11, shown by surveyState, is hidden again when there are 11 parties or fewer.
    if (this.surveyStateWide)
    {
      this.partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(false);
      this.partyStats[5].logoImage.color = Color.white;
      if (Data.parties.Count > 11)
        this.partyStats[11].gameObject.SetActive(true);
      else
        this.partyStats[11].gameObject.SetActive(false);
    }
    else
    {
      // In narrow mode row 5 becomes the grouped row. It gets the gray others sprite, and its
      // share sums every party ranked sixth or lower; with 8 parties, that is ranking positions 5,
      // 6 and 7.
      this.partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(true);
      this.partyStats[5].logoImage.sprite = this.surveyOtherbgrSprite;
      this.partyStats[5].logoImage.color = Color.gray;
      float otherVotes = 0.0f;
      for (int index = 5; index < ranking.Count; ++index)
        otherVotes += partyVotes[ranking[index]];
      this.partyStats[5].percentage = otherVotes / totalNufus;
    }
  }

  /// <summary>
  /// Same layout as the national survey, but it uses the city's own vote values with no population
  /// weighting.
  /// </summary>
  private void showCitySurvey(string _cityName)
  {
    if (Map.isResultScreen)
      this.surveyText.text = _cityName + " " + Common.votesYear + " SEÇİM SONUÇLARI";
    else if (Common.latestSurveyDay(_cityName) == Data.json["defaults"]["totalDays"].i)
      this.surveyText.text = _cityName + " " + Common.votesYear + " SEÇİM SONUÇLARI";
    else
      this.surveyText.text = _cityName + " BUGÜNKÜ ANKET";
    float yourVotes = 0.0f;
    List<float> partyVotes = new List<float>();
    for (int index = 0; index < Data.parties.Count; ++index)
      partyVotes.Add(0.0f);
    Material material = Object.Instantiate<Material>(this.emptyMapMaterial);
    // The colour lookup uses selectedCityTransform rather than _cityName; the only caller passes
    // that transform's name, so both refer to the same province.
    if (Common.hasVotesForCity(this.selectedCityTransform.name))
      material.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.getCityChamp(this.selectedCityTransform.name)]["color"].str));
    else
      material.SetColor("_Color", Color.gray);
    Object.Destroy(this.selectedCityTransform.GetComponent<MeshRenderer>().material);
    this.selectedCityTransform.GetComponent<MeshRenderer>().material = material;
    for (int index = 0; index < Data.parties.Count; ++index)
    {
      float votes = Common.getVotes(_cityName, index);
      if (Common.selectedBus == index)
        yourVotes += votes;
      partyVotes[index] = partyVotes[index] + votes;
    }
    // The selected party's city value is stored unscaled, unlike the national percentage.
    this.totalVotes = yourVotes;
    List<int> ranking = new List<int>();
    while (ranking.Count != partyVotes.Count)
    {
      float maxVotes = -1f;
      int maxParty = 0;
      for (int index = 0; index < partyVotes.Count; ++index)
      {
        if (partyVotes[index] > maxVotes && !ranking.Contains(index))
        {
          maxVotes = partyVotes[index];
          maxParty = index;
        }
      }
      ranking.Add(maxParty);
    }
    // The rows below are filled from the order of the stored city list, not from ranking, so the
    // list is expected to be already ranked. ranking is used only for the highlight test.
    JSONObject allVotesForCity = Common.getAllVotesForCity(_cityName);
    for (int index = 0; index < (!this.surveyStateWide ? 5 : Data.parties.Count); ++index)
    {
      if (!this.surveyStateWide && ranking[index] == Common.selectedBus && index != 5)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else if (this.surveyStateWide && ranking[index] == Common.selectedBus)
        this.partyStats[index].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
      else
        this.partyStats[index].bgrImage.color = new Color(1f, 1f, 1f);
      this.partyStats[index].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[allVotesForCity.list[index]["id"].i];
      this.partyStats[index].setColor(Helpers.HexToColor(Data.parties.list[allVotesForCity.list[index]["id"].i]["color"].str));
      // oran is stored as a percentage and divided by 100 to give the 0 to 1 share the rows use.
      this.partyStats[index].percentage = allVotesForCity.list[index]["oran"].f / 100f;
    }
    if (this.surveyStateWide)
    {
      this.partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(false);
      this.partyStats[5].logoImage.color = Color.white;
      if (Data.parties.Count > 11)
        this.partyStats[11].gameObject.SetActive(true);
      else
        this.partyStats[11].gameObject.SetActive(false);
    }
    else
    {
      this.partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(true);
      this.partyStats[5].logoImage.sprite = this.surveyOtherbgrSprite;
      this.partyStats[5].logoImage.color = Color.gray;
      float otherVotes = 0.0f;
      // The grouped row sums oran for every stored entry from position 5 onward.
      for (int index = 5; index < allVotesForCity.Count; ++index)
        otherVotes += allVotesForCity.list[index]["oran"].f;
      this.partyStats[5].percentage = otherVotes / 100f;
    }
  }

  private void Update()
  {
    // Any pointer over UI skips the whole frame, including the background follow at the end.
    if (EventSystem.current.IsPointerOverGameObject())
      return;
    this.touchPositions.Clear();
    foreach (Touch touch in Input.touches)
    {
      // A single touch over UI also aborts the frame, before any movement is applied.
      if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
        return;
      // A slot is added for every touch and removed again for ended or cancelled ones, so the list
      // count equals the number of active touches.
      this.touchPositions.Add(Vector3.zero);
      if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
      {
        this.touchPositions.RemoveAt(this.touchPositions.Count - 1);
        // The tap test runs when the last finger lifts. The release must hit the background within
        // 0.002 units of the start point, and then a second raycast must hit a province.
        if (this.hasMapPressed && this.touchPositions.Count == 0)
        {
          this.hasMapPressed = false;
          RaycastHit hitInfo;
          if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hitInfo, 1000f, this.mapBgrLayerMask) && Vector3.Distance(this.startHitPos, hitInfo.point) < 0.002f && Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hitInfo, 1000f, this.mapCityLayerMask))
            this.selectCityByGameObject(hitInfo.collider.gameObject);
        }
      }
      else
        this.touchPositions[this.touchPositions.Count - 1] = touch.position;
    }
    RaycastHit hit;
    // When the number of touches changes over the background, a new press starts and prevHitPos is
    // zeroed. The early return then skips movement, so adding or lifting a finger does not make
    // the map jump.
    if (this.touchPositions.Count != this.prevTouchCount && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f, this.mapBgrLayerMask))
    {
      // startHitPos is reset only for a single touch, so a pinch does not move the tap reference
      // point.
      if (this.touchPositions.Count == 1)
        this.startHitPos = hit.point;
      this.hasMapPressed = true;
      this.prevHitPos = Vector3.zero;
      this.prevTouchCount = this.touchPositions.Count;
      return;
    }
    else
    {
      this.prevTouchCount = this.touchPositions.Count;
      // With two or more touches, the first two are projected onto the background; if a raycast
      // misses, that entry stays in screen coordinates.
      if (this.touchPositions.Count > 1)
      {
        if (Physics.Raycast(Camera.main.ScreenPointToRay(this.touchPositions[0]), out hit, 1000f, this.mapBgrLayerMask))
          this.touchPositions[0] = hit.point;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(this.touchPositions[1]), out hit, 1000f, this.mapBgrLayerMask))
          this.touchPositions[1] = hit.point;
        float scaleFactor = Vector3.Distance(this.touchPositions[0], this.touchPositions[1]);
        if (!this.hasMapScalePressed)
        {
          this.prevScaleFactor = scaleFactor;
          this.hasMapScalePressed = true;
        }
        else
        {
          // Spreading the fingers raises the map by 1.5 times the change in distance, clamped to 0
          // to 0.3. For example, a distance going from 0.10 to 0.12 raises y by 0.03.
          this.transform.position = new Vector3(this.transform.position.x, Mathf.Clamp(this.transform.position.y + (scaleFactor - this.prevScaleFactor) * 1.5f, 0.0f, 0.3f), this.transform.position.z);
          this.prevScaleFactor = scaleFactor;
        }
      }
      else
        this.hasMapScalePressed = false;
      // A mouse press on the background records both the drag reference and the tap start point.
      if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f, this.mapBgrLayerMask))
      {
        this.hasMapPressed = true;
        this.prevHitPos = hit.point;
        this.startHitPos = this.prevHitPos;
      }
      // While the button is held, the map moves by the world delta between the current and
      // previous hit points.
      if (this.hasMapPressed && Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f, this.mapBgrLayerMask))
      {
        if (this.prevHitPos != Vector3.zero)
          this.transform.Translate(hit.point - this.prevHitPos);
        this.prevHitPos = hit.point;
      }
      // Releasing the mouse runs the same tap test as a touch release.
      if (this.hasMapPressed && Input.GetMouseButtonUp(0))
      {
        this.hasMapPressed = false;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f, this.mapBgrLayerMask) && Vector3.Distance(this.startHitPos, hit.point) < 0.002f && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f, this.mapCityLayerMask))
          this.selectCityByGameObject(hit.collider.gameObject);
      }
    }
    // The background plane follows the map, 0.5 units below it.
    this.mapBgr.position = this.transform.position + new Vector3(0.0f, -0.5f, 0.0f);
  }

  public void selectCityByGameObject(GameObject _go)
  {
    // Selecting the same province again does nothing, which also stops surveyState from recursing
    // through firstSelectedCityTransform.
    if (this.selectedCityTransform == _go.transform)
      return;
    // The previous province loses its emission highlight and tweens back down to height 0.
    if (this.selectedCityTransform != null)
    {
      this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
      this.selectedCityTransform.DOLocalMoveY(0.0f, 0.3f);
    }
    this.selectedCityTransform = _go.transform;
    // The map moves by the province's local x and z, negated, at a fixed height of 0.2, which
    // brings the province toward the centre.
    this.transform.DOMove(new Vector3(-this.selectedCityTransform.localPosition.x, 0.2f, -this.selectedCityTransform.localPosition.z), 0.3f);
    this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(0.2f, 0.2f, 0.2f));
    this.selectedCityTransform.DOLocalMoveY(0.012f, 0.3f);
    // surveyState runs before refreshLeftMenu, and both read the new selectedCityTransform.
    this.surveyState();
    this.refreshLeftMenu();
  }

  /// <summary>
  /// Animated reset: the selection is cleared, the national survey is shown and the map tweens back
  /// to the origin.
  /// </summary>
  public void onShowAllClick()
  {
    if (this.selectedCityTransform != null)
    {
      this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
      this.selectedCityTransform.DOLocalMoveY(0.0f, 0.3f);
      this.selectedCityTransform = null;
    }
    this.surveyState();
    this.transform.DOMove(Vector3.zero, 0.3f);
    this.refreshLeftMenu();
  }

  /// <summary>
  /// Same reset as onShowAllClick but applied immediately without tweens; onShareClick uses it
  /// right before its screenshot.
  /// </summary>
  public void showAll()
  {
    if (this.selectedCityTransform != null)
    {
      this.selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
      this.selectedCityTransform.localPosition = new Vector3(this.selectedCityTransform.localPosition.x, 0.0f, this.selectedCityTransform.localPosition.z);
      this.selectedCityTransform = null;
    }
    this.surveyState();
    this.transform.position = Vector3.zero;
    this.refreshLeftMenu();
  }

  public void onBackClick()
  {
    if (Map.isResultScreen)
    {
      // On the result screen, the confirmation shows the next voting year (votesYear + 5).
      // Declining leaves the screen as it is; confirming sends the score.
      MessageDialog.show((Common.votesYear + 5).ToString() + " " + Data.getMsg("RESTART_GAME"), _result =>
      {
        if (!_result)
          return;
        this.sendScore();
      }, "UYARI");
    }
    else
      SceneTransition.load("SelectBus");
  }

  /// <summary>
  /// The score is rounded before sending. On failure the player can retry, which calls sendScore
  /// again, or decline, which continues without sending.
  /// </summary>
  private void sendScore() => DBManager.sendScore(Mathf.RoundToInt(ScoreUtils.scoreTotal), ScoreUtils.votesTotal, _result =>
  {
    Debug.Log(_result.json);
    if (_result.state)
      this.backConfirmed();
    else
      MessageDialog.show(Data.getMsg("CANT_SEND_SCORE_TO_SERVER"), _msgResult =>
      {
        if (_msgResult)
          this.sendScore();
        else
          this.backConfirmed();
      }, "HATA");
  });

  private void backConfirmed()
  {
    // The analytics event is sent before the totals are reset, so it carries the final values.
    YetiAnalytics.sendEvent("inter", "daysOverRestart", string.Empty, ScoreUtils.scoreTotal, ScoreUtils.votesTotal, Common.votesYear, 0.0f);
    ScoreUtils.scoreTotal = 0.0f;
    ScoreUtils.votesTotal = 0.0f;
    // nextVotesPeriod receives whether the player finished first, then the scene reloads for the
    // next period.
    Common.nextVotesPeriod(this.yourRank == 1);
    SceneTransition.load("MapFree");
  }

  public void onRoadTripClick()
  {
    // Only the cash total is checked here. The callback reads selectedCityTransform, so a province
    // must be selected when the dialog closes.
    if (Common.cash >= Data.json["defaults"]["roadTrip"]["cost"].i)
      EventsDialog.show("YOLA ÇIK", Data.getMsg("GOTO_CITY"), (_result, _success) =>
      {
        // Result 2 plays the Game scene toward the selected city. Result 1 settles the trip
        // without playing: it moves the player and spreads votes by the success value. Any other
        // result does nothing.
        if (_result == 2)
        {
          GameManager.goingToCityName = this.selectedCityTransform.name;
          Common.selectedLevel = Common.getCityLevel(this.selectedCityTransform.name);
          --Common.daysLeft;
          GameOver.hasRevived = false;
          SceneTransition.load("Game");
        }
        else
        {
          if (_result != 1)
            return;
          Common.currentCity = this.selectedCityTransform.name;
          // A success of 100 or more records a racePerfect entry worth the city level plus one.
          if (_success >= 100f)
            ScoreUtils.addData("racePerfect", Common.getCityLevel(this.selectedCityTransform.name) + 1);
          Common.seperateRandomVotesToCity(_success, Common.currentCity);
          --Common.daysLeft;
          SceneTransition.load("MapFree");
        }
      });
    else
      MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
  }

  /// <summary>
  /// Same flow as onRoadTripClick, but result 2 moves the player to the city before loading the
  /// Miting scene.
  /// </summary>
  public void onMitingClick()
  {
    if (Common.cash >= Data.json["defaults"]["miting"]["cost"].i)
      EventsDialog.show("MİTİNG", Data.getMsg("MITING_AT_CITY"), (_result, success) =>
      {
        if (_result == 2)
        {
          Common.currentCity = this.selectedCityTransform.name;
          --Common.daysLeft;
          Common.selectedLevel = Common.getCityLevel(Common.currentCity);
          GameOver.hasRevived = false;
          SceneTransition.load("Miting");
        }
        else
        {
          if (_result != 1)
            return;
          Common.currentCity = this.selectedCityTransform.name;
          if (success >= 100f)
            ScoreUtils.addData("mitingPerfect", Common.getCityLevel(this.selectedCityTransform.name) + 1);
          --Common.daysLeft;
          Common.seperateRandomVotesToCity(success, Common.currentCity);
          SceneTransition.load("MapFree");
        }
      });
    else
      MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
  }

  public void refreshLeftMenu()
  {
    // Both items are hidden first, so each refresh starts from a clean state.
    this.leftMenuItems[0].SetActive(false);
    this.leftMenuItems[1].SetActive(false);
    if (Map.isResultScreen || this.selectedCityTransform == null)
      return;
    // Item 0 shows only in game mode 2, for a selected province other than the current city; item
    // 1 shows in game mode 3 for any selected province.
    if (Common.selectedGameMode == 2 && Common.currentCity != this.selectedCityTransform.name)
      this.leftMenuItems[0].SetActive(true);
    if (Common.selectedGameMode != 3)
      return;
    this.leftMenuItems[1].SetActive(true);
  }

  private void passDayAnimation()
  {
    // The flying label shows daysLeft before the subtraction. For example, daysLeft 10 and
    // daysPassed 2 display 10, leaving daysLeft at 8 and daysPassed at 0.
    RectTransform _passedDay = Object.Instantiate<RectTransform>(this.passedDayPrefab, this.daysRoot);
    _passedDay.GetChild(0).GetComponent<Text>().text = Common.daysLeft.ToString();
    Common.daysLeft -= Common.daysPassed;
    Common.daysPassed = 0;
    // The label flies off after a 0.5 s delay over 1.5 s and destroys itself when done.
    _passedDay.DOAnchorPos(new Vector2(-200f, 500f), 1.5f).SetDelay(0.5f).SetEase(Ease.InOutQuad).OnComplete(() => Object.Destroy(_passedDay.gameObject));
    this.checkVotesDay();
  }

  public void onEndTurnClick()
  {
    MessageDialog.show(Data.getMsg("ARE_YOU_SURE_TO_END_DAY"), _result =>
    {
      if (_result)
      {
        // daysPassed is incremented here and consumed right away by passDayAnimation.
        ++Common.daysPassed;
        Common.nextDay();
        YetiAnalytics.sendEvent("SkipDay", "SkipDay", string.Empty, 0.0f, 0.0f, 0.0f, 0.0f);
        this.passDayAnimation();
      }
    }, "UYARI");
  }

  public void onTableClick()
  {
    // resultDialogObject exists only after showResult has run, so before that the button does
    // nothing.
    if (this.resultDialogObject == null)
      return;
    this.resultDialogObject.SetActive(true);
  }

  public void onLeaderboardClick() => LeaderboardDialog.show(Common.selectedGameMode);

  /// <summary>
  /// The button is removed only if the purchase flag is set when the dialog closes.
  /// </summary>
  public void onRemoveAdsClick() => RemoveAdsDialog.show(() =>
  {
    if (!AdManager.removeAdsPurchased)
      return;
    Object.Destroy(this.removeAdsButton);
  });

  public void onShareClick()
  {
    // The immediate reset, rather than the tweened one, makes the screenshot show the settled
    // national view.
    this.showAll();
    ShareUtil.shareScreenShot("dontHide");
  }
}
