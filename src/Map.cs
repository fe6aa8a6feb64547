/*
 * Runs the election map scene. It builds a marker for each city under mapRoot, colours each city
 * mesh by its leading party, and fills the party bar panel with national or per-city shares, taken
 * from final results or from the latest survey. Update turns touch and mouse input into panning,
 * pinch height changes, and taps that select the city under the pointer. Selecting a city raises
 * it, moves the map and redraws the panel and the left menu, whose handlers spend cash and resolve
 * dialogs. The fields selectedCityTransform, surveyStateWide and the static isResultScreen decide
 * what every redraw shows, so they must be set before surveyState or refreshLeftMenu runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Map : MonoBehaviour {
	/// <summary>
	/// Set by checkVotesDay once no days remain. While true, views read final votes and champions
	/// instead of survey values, the panel opens wide, and the left menu is hidden. Being static,
	/// it is not reset by Awake or Start here.
	/// </summary>
	public static bool isResultScreen;
	/// <summary>
	/// When true, checkVotesDay shows the results at once instead of first showing the election-day
	/// message.
	/// </summary>
	public static bool dontShowResultMessage;
	public static Map instance;
	public Text result2023Text;
	/// <summary>
	/// One-based position of Common.selectedBus among the sorted national totals. It is written
	/// only by showTurkiyeSurvey, and only when that party's row is drawn. It feeds the result text
	/// and the win flag passed to nextVotesPeriod.
	/// </summary>
	int yourRank;
	public Transform mapBgr;
	/// <summary>
	/// Distance between the two pinch points in the previous frame; each frame's change in it moves
	/// the map's height.
	/// </summary>
	float prevScaleFactor;
	/// <summary>
	/// False on the first pinch frame, so that frame only records a baseline distance and does not
	/// move the map.
	/// </summary>
	bool hasMapScalePressed;
	/// <summary>
	/// True while a press that started on the map background is active; only a release while it is
	/// set can count as a tap.
	/// </summary>
	bool hasMapPressed;
	/// <summary>
	/// Rebuilt each frame with the screen positions of live touches; the pinch code overwrites the
	/// first two with world hit points.
	/// </summary>
	List<Vector3> touchPositions = new List<Vector3>();
	/// <summary>
	/// Compared with the current touch count to notice a finger being added or lifted.
	/// </summary>
	int prevTouchCount;

	/// <summary>
	/// World point where the press began; a release within 0.002 units of it counts as a tap rather
	/// than a drag.
	/// </summary>
	Vector3 startHitPos;
	/// <summary>
	/// Vector3.zero means there is no previous drag point, so the next drag frame only records a
	/// point and does not translate.
	/// </summary>
	Vector3 prevHitPos;
	int mapBgrLayerMask;
	int mapCityLayerMask;

	public Transform liderTransform;
	public GameObject[] liderGenders;
	public MapNode mapNodePrefab;
	/// <summary>
	/// In the national view this is the player's population-weighted share times 100; in a city
	/// view it is the player's raw vote value there.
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
	/// Wide shows one row per party (rows 6 to 11 included); narrow shows the top five plus row 5
	/// reused as an aggregate of the rest.
	/// </summary>
	bool surveyStateWide = false;

	/// <summary>
	/// Raised, glowing city; null means the national view is shown.
	/// </summary>
	Transform selectedCityTransform;
	/// <summary>
	/// City matching Common.currentCity found by refreshMap; surveyState selects it once, then
	/// clears it.
	/// </summary>
	Transform firstSelectedCityTransform;

	public GameObject[] leftMenuItems;
	public Text buildHQButtonText;

	public GameObject tableButtonObject;
	GameObject resultDialogObject;

	/// <summary>
	/// Stored per save slot through prefSuffix. The getter writes 0 when the key is missing, so a
	/// read always finds a value. True hides the left-menu item that refreshLeftMenu ties to the
	/// current city.
	/// </summary>
	public static bool mitingDone {
		get {
			if (!SecuredPlayerPrefs.HasKey("mitingDone" + Common.prefSuffix)) {
				SecuredPlayerPrefs.SetInt("mitingDone" + Common.prefSuffix, 0);
			}

			return SecuredPlayerPrefs.GetInt("mitingDone" + Common.prefSuffix) == 1 ? true : false;
		}
		set {
			SecuredPlayerPrefs.SetInt("mitingDone" + Common.prefSuffix, value ? 1 : 0);
		}
	}

	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Kept hidden until showResult enables it.
		tableButtonObject.SetActive(false);
		Common.setTexts();

		// Each call writes defaults.<name>.cost into the scene Text object with that same name,
		// e.g. the object "survey" gets defaults.survey.cost.
		findAndSetText("roadTrip");
		findAndSetText("miting");
		findAndSetText("cityHQ");
		findAndSetText("survey");
		findAndSetText("nationalSurvey");

		// The background mask drives dragging, pinching and tap detection; the city mask picks the
		// city that a tap selects.
		mapBgrLayerMask = LayerMask.GetMask("mapBgr");
		mapCityLayerMask = LayerMask.GetMask("mapCity");

		// Markers and colours are built before checkVotesDay, which may switch to result mode and
		// refresh the map again.
		refreshMap();
		checkVotesDay();
	}

	void checkVotesDay() {
		// On a board day the event dialog opens with its cancel button hidden, so the player must
		// either play it or resolve it.
		if (Common.checkBoardDay(-Common.daysPassed)) {
			// Result 2 plays the Board scene. Result 1 resolves it at once: success maps linearly
			// onto a vote change for all cities. With a configured board vote of 10, success 100
			// gives +10, 50 gives 0 and 0 gives -10.
			EventsDialog.ResultAction boardResultAction = (int _result, float _success) => {
				if (_result == 2) {
					GameOver.hasRevived = false;
					SceneTransition.load("Board",3f,true);

				} else if (_result == 1) {
					if (_success >= 100f) {
						ScoreUtils.addData("boardPerfect", Common.selectedLevel + 1);
					}
					Common.nextBoardDay();
					Common.addVotesToCities((_success - 50) * Data.json["defaults"]["board"]["vote"].f / 50);

				}
			};

			EventsDialog.show("KURULTAY", Data.getMsg("START_BOARD_EVENT"), boardResultAction);
			EventsDialog.hideCancel();
		}


		// The campaign ends once the remaining days minus the days passed reach zero or below.
		if (Common.daysLeft - Common.daysPassed <= 0) {
			isResultScreen = true;
			// Empty cities are filled before the refresh so that every city has votes to colour
			// and count.
			Common.checkAndFillEmptyCities();
			refreshMap();
			if (dontShowResultMessage) {
				showResult();
			} else {
				MessageDialog.show(Data.getMsg("LET_THE_VOTES_BEGIN"),delegate(bool _result) {
					showResult();
				}, "SEÇİM GÜNÜ", false, false);
			}
		} else {
			Common.randomEvent();
		}
	}

	void showResult() {
		// The resultShown flag stops votesYear from being advanced by 5 more than once for the
		// same election.
		if (!Common.resultShown) {
			Common.votesYear += 5;
			Common.resultShown = true;
		}

		tableButtonObject.SetActive(true);
		// The close callback clears both selections and refreshes, so the national results are
		// redrawn and yourRank is set before it is printed. The text then scales from 0 to 1.5
		// after a 0.5 s delay, grows slowly to 1.6 over 3 s, then shrinks to 1 and slides to y
		// -140.
		resultDialogObject = Result2023Dialog.show(delegate() {
			firstSelectedCityTransform = null;
			selectedCityTransform = null;
			refreshMap();
			liderTransform.gameObject.SetActive(false);

			result2023Text.text = Common.votesYear + " SEÇİM SONUÇLARI:\n" + "SEÇİMİ " + yourRank + ". SIRADA BİTİRDİN";
			result2023Text.gameObject.SetActive(true);
			result2023Text.transform.localScale = Vector3.zero;

			result2023Text.transform.DOScale(1.5f, 0.5f).SetDelay(0.5f).OnComplete(delegate() {
				result2023Text.transform.DOScale(1.6f, 3f).OnComplete(delegate() {
					result2023Text.transform.DOScale(1f, 0.5f);
					result2023Text.rectTransform.DOAnchorPosY(-140f, 0.5f);
				});

			});
		}).gameObject;
	}

	void refreshMap() {
		int hqCount = 0;
		for (int i = 0; i < mapRoot.childCount; i++) {
			foreach (MapNode oldNode in mapRoot.GetChild(i).GetComponentsInChildren<MapNode>()) {
				// Each MapNode's parent is the holder made by the previous refresh; destroying the
				// holder keeps markers from stacking up.
				Destroy(oldNode.transform.parent.gameObject); // the marker of the refresh before
			}
			GameObject dummy = new GameObject();
			dummy.transform.SetParent(mapRoot.GetChild(i));
			dummy.transform.localEulerAngles = Vector3.zero;
			dummy.transform.localScale = Vector3.one;
			// The holder is placed at the mesh's world bounds centre, then its local z is forced
			// to 0.0072 so every marker sits at the same height in its city's local space.
			dummy.transform.position = mapRoot.GetChild(i).GetComponent<MeshRenderer>().bounds.center;
			dummy.transform.localPosition = new Vector3(dummy.transform.localPosition.x, dummy.transform.localPosition.y, 0.0072f);

			MapNode mapNode = Instantiate(mapNodePrefab, dummy.transform);

			mapNode.nodeText.text = mapRoot.GetChild(i).name;
			// The rally icon takes precedence over the road-trip icon; at most one of them is
			// shown.
			if (Common.hasPropertyForCity(mapRoot.GetChild(i).name, "miting")) {
				mapNode.roadDone.SetActive(false);
				mapNode.mitingDone.SetActive(true);
			} else if (Common.hasPropertyForCity(mapRoot.GetChild(i).name, "roadTrip")) {
				mapNode.roadDone.SetActive(true);
				mapNode.mitingDone.SetActive(false);
			} else {
				mapNode.roadDone.SetActive(false);
				mapNode.mitingDone.SetActive(false);
			}

			// HQ levels are checked from the highest down, so only the highest level found sets
			// the icon's y scale: 150, 125 or 100.
			if (Common.hasPropertyForCity(mapRoot.GetChild(i).name, "cityHQ2")) {
				mapNode.spriteHQ.transform.localScale = new Vector3(100,150,100);
				mapNode.setHQ(true);
				hqCount++;
			} else if (Common.hasPropertyForCity(mapRoot.GetChild(i).name, "cityHQ1")) {
				mapNode.spriteHQ.transform.localScale = new Vector3(100,125,100);
				mapNode.setHQ(true);
				hqCount++;
			} else if (Common.hasPropertyForCity(mapRoot.GetChild(i).name, "cityHQ")) {
				mapNode.spriteHQ.transform.localScale = new Vector3(100,100,100);
				mapNode.setHQ(true);
				hqCount++;
			}

			// Remembers the current city so that surveyState selects it after this refresh.
			if (mapRoot.GetChild(i).name == Common.currentCity) {
				firstSelectedCityTransform = mapRoot.GetChild(i);
			}
		}

		// A refresh resets the panel to narrow, except on the result screen, where it is forced
		// wide.
		surveyStateWide = isResultScreen;
		surveyState();

		// A selectedLeader of 1 hides index 0; any other value hides index 1.
		liderGenders[Common.selectedLeader == 1 ? 0 : 1].SetActive(false);

		refreshLeftMenu();
	}

	public void onSurveyStateToggleClick() {
		surveyStateWide = !surveyStateWide;
		surveyState();
	}

	void surveyState() {
		// Height 200 when wide and 100 when narrow; rows 6 to 11 are visible only when wide.
		surveyRoot.sizeDelta = new Vector2(1860, surveyStateWide ? 200 : 100);
		for (int i = 6; i < 12; i++) {
			partyStats[i].gameObject.SetActive(surveyStateWide);
		}


		// With a pending first city, the national view is drawn first (setting totalVotes and
		// yourRank); selectCityByGameObject then calls this method again, which draws that city's
		// view.
		if (selectedCityTransform == null) {
			showTurkiyeSurvey();
			if (firstSelectedCityTransform != null) {
				selectCityByGameObject(firstSelectedCityTransform.gameObject);
				firstSelectedCityTransform = null;
			}
		} else {
			showCitySurvey(selectedCityTransform.name);
		}
	}

	void showTurkiyeSurvey() {
		// Final results are shown on the result screen, or when the latest survey day equals
		// totalDays. Otherwise the title says the survey is from today or is dayDiff days old,
		// e.g. survey day 12 with 9 days left reads 3.
		if (isResultScreen) {
			surveyText.text = "TÜRKİYE GENELİ " + Common.votesYear + " SEÇİM SONUÇLARI";
		} 
		else if (Common.latestSurveyDay("") == Data.json["defaults"]["totalDays"].i) {
			surveyText.text = "TÜRKİYE GENELİ " + Common.votesYear + " SEÇİM SONUÇLARI";
		} else {
			int dayDiff = Common.latestSurveyDay("") - Common.daysLeft;
			surveyText.text = "TÜRKİYE GENELİ " + (dayDiff == 0 ? "BUGÜNKÜ" : dayDiff + " ÖNCEKİ") + " ANKET";
		}

		hqFlagMaterial.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.selectedBus]["color"].str));

		// allVotes sums city populations, while each party's total sums vote value times
		// population across cities.
		float yourVotes = 0;
		float allVotes = 0f;
		List<float> partyTotalVotes = new List<float>();
		for (int i = 0; i < Data.parties.Count; i++) {
			partyTotalVotes.Add(0);
		}

		for (int i = 0; i < mapRoot.childCount; i++) {
			GameObject tempMapCityGo = mapRoot.GetChild(i).gameObject;
			float nufus = Common.getCityNufus(tempMapCityGo.name);
			allVotes += nufus;

			// Each city gets its own copy of the material, in its champion's colour or grey if it
			// has no votes. The old instance is destroyed before it is replaced.
			Material mat = Instantiate(emptyMapMaterial);
			if (Common.hasVotesForCity(tempMapCityGo.name)) {
				mat.SetColor("_Color", Helpers.HexToColor(Data.parties.list[ isResultScreen ?  Common.getCityChamp(tempMapCityGo.name) : Common.getCityChampSurvey(tempMapCityGo.name)]["color"].str));

			} else {
				mat.SetColor("_Color", Color.gray);
			}
			Destroy(tempMapCityGo.GetComponent<MeshRenderer>().material);
			tempMapCityGo.GetComponent<MeshRenderer>().material = mat;


			// The leader model is parented to the current city and lifted 0.01 above it.
			if (tempMapCityGo.name == Common.currentCity) {
				liderTransform.SetParent(tempMapCityGo.transform);
				liderTransform.localPosition = new Vector3(0f,0f,0.01f);
			}

			for (int j = 0; j < Data.parties.Count; j++) {
				float voteOfThisParty = isResultScreen ? Common.getVotes(tempMapCityGo.name, j) : Common.getVotesSurvey(tempMapCityGo.name, j);

				if (Common.selectedBus == j) {
					yourVotes += voteOfThisParty * nufus;
				}
				partyTotalVotes[j] += (voteOfThisParty * nufus);
			}
		}
		// Example: populations 100 and 300 with player values 0.5 and 0.1 give yourVotes 80,
		// allVotes 400 and totalVotes 80*100/400 = 20.
		totalVotes = yourVotes * 100 / allVotes;

		// Selection sort by descending total. Each pass picks the highest index not yet used; the
		// strict > keeps the lower index on ties, and the start of -1 lets zero-vote parties still
		// be picked.
		List<int> sortedPartyIndexList = new List<int>();
		while (sortedPartyIndexList.Count != partyTotalVotes.Count) {
			float votesTemp = -1;
			int indexTemp = 0;
			for (int i = 0; i < partyTotalVotes.Count; i++) {
				if (partyTotalVotes[i] > votesTemp && !sortedPartyIndexList.Contains(i)) {
					votesTemp = partyTotalVotes[i];
					indexTemp = i;
				}
			}
			sortedPartyIndexList.Add(indexTemp);
		}



		// Rows are drawn in rank order and the player's party gets a light grey background. In
		// narrow mode only ranks 1 to 5 are drawn, so yourRank is updated only if the player is
		// among them.
		for (int i = 0; i < (surveyStateWide ? Data.parties.Count : 5); i++) {

			if (!surveyStateWide && sortedPartyIndexList[i] == Common.selectedBus && i != 5) {
				partyStats[i].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
			} else if (surveyStateWide && sortedPartyIndexList[i] == Common.selectedBus ) {
				partyStats[i].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
			} else {
				partyStats[i].bgrImage.color = new Color(1f, 1f, 1f);
			}

			if (sortedPartyIndexList[i] == Common.selectedBus) {
				yourRank = i + 1;
			}

			partyStats[i].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[sortedPartyIndexList[i]];
			partyStats[i].setColor(Helpers.HexToColor(Data.parties.list[sortedPartyIndexList[i]]["color"].str));
			// Share of the summed population, so the values across all parties together give the
			// national split.
			partyStats[i].percentage = partyTotalVotes[sortedPartyIndexList[i]] / allVotes;
		}

		// Wide mode restores row 5 as a normal party row and shows row 11 only when there are more
		// than 11 parties. Narrow mode turns row 5 into a grey aggregate of every party ranked
		// sixth or lower.
		if (surveyStateWide) {
			partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(false);
			partyStats[5].logoImage.color = Color.white;

			if (Data.parties.Count > 11) {
				partyStats[11].gameObject.SetActive(true);
			} else {
				partyStats[11].gameObject.SetActive(false);
			}
		} else {
			partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(true);
			partyStats[5].logoImage.sprite = surveyOtherbgrSprite;
			partyStats[5].logoImage.color = Color.gray;

			float toplamDigerOy = 0;
			for (int i = 5; i < sortedPartyIndexList.Count; i++) {
				toplamDigerOy += partyTotalVotes[sortedPartyIndexList[i]];
			}
			partyStats[5].percentage = toplamDigerOy / allVotes;


		}
	}

	void showCitySurvey(string _cityName) {
		// Same title rules as the national view, but they use the survey day of this city.
		if (isResultScreen) {
			surveyText.text = _cityName + " " + Common.votesYear + " SEÇİM SONUÇLARI";
		}
		else if (Common.latestSurveyDay(_cityName) == Data.json["defaults"]["totalDays"].i) {
			surveyText.text = _cityName + " " + Common.votesYear + " SEÇİM SONUÇLARI";
		} else {
			int dayDiff = Common.latestSurveyDay(_cityName) - Common.daysLeft;
			surveyText.text = _cityName + " " + (dayDiff == 0 ? "BUGÜNKÜ" : dayDiff + " ÖNCEKİ") + " ANKET";
		}

		float yourVotes = 0;
		List<float> partyTotalVotes = new List<float>();
		for (int j = 0; j < Data.parties.Count; j++) {
			partyTotalVotes.Add(0);
		}

		// Only the selected city's material is recoloured here; the other cities keep the colours
		// from the last national pass.
		Material mat = Instantiate(emptyMapMaterial);
		if (Common.hasVotesForCity(selectedCityTransform.name)) {
			mat.SetColor("_Color", Helpers.HexToColor(Data.parties.list[ isResultScreen ?  Common.getCityChamp(selectedCityTransform.name) : Common.getCityChampSurvey(selectedCityTransform.name)]["color"].str));
		} else {
			mat.SetColor("_Color", Color.gray);
		}
		Destroy(selectedCityTransform.GetComponent<MeshRenderer>().material);
		selectedCityTransform.GetComponent<MeshRenderer>().material = mat;


		// Values are summed without population weighting, so totalVotes ends up as the player's
		// raw value for this city.
		for (int j = 0; j < Data.parties.Count; j++) {
			float voteOfThisParty = isResultScreen ? Common.getVotes(_cityName, j) : Common.getVotesSurvey(_cityName, j);

			if (Common.selectedBus == j) {
				yourVotes += voteOfThisParty;
			}
			partyTotalVotes[j] += voteOfThisParty;
		}
		totalVotes = yourVotes;



		// This ranking only decides which row gets the highlight; the logos, colours and shares
		// come from the sorted list that Common returns.
		List<int> sortedPartyIndexList = new List<int>();
		while (sortedPartyIndexList.Count != partyTotalVotes.Count) {
			float votesTemp = -1;
			int indexTemp = 0;
			for (int i = 0; i < partyTotalVotes.Count; i++) {
				if (partyTotalVotes[i] > votesTemp && !sortedPartyIndexList.Contains(i)) {
					votesTemp = partyTotalVotes[i];
					indexTemp = i;
				}
			}
			sortedPartyIndexList.Add(indexTemp);
		}

		JSONObject sorted = isResultScreen ? Common.getAllVotesForCity(_cityName) : Common.getAllVotesForCitySurvey(_cityName);
		for (int i = 0; i < (surveyStateWide ? Data.parties.Count : 5); i++) {
			if (!surveyStateWide && sortedPartyIndexList[i] == Common.selectedBus && i != 5) {
				partyStats[i].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
			} else if (surveyStateWide && sortedPartyIndexList[i] == Common.selectedBus ) {
				partyStats[i].bgrImage.color = new Color(0.9f, 0.9f, 0.9f);
			} else {
				partyStats[i].bgrImage.color = new Color(1f, 1f, 1f);
			}

			// Each entry carries a party id and an oran percentage, so 37.5 becomes a bar share of
			// 0.375.
			partyStats[i].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[sorted.list[i]["id"].i];
			partyStats[i].setColor(Helpers.HexToColor(Data.parties.list[sorted.list[i]["id"].i]["color"].str));
			partyStats[i].percentage = sorted.list[i]["oran"].f / 100;
		}

		if (surveyStateWide) {
			partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(false);
			partyStats[5].logoImage.color = Color.white;

			if (Data.parties.Count > 11) {
				partyStats[11].gameObject.SetActive(true);
			} else {
				partyStats[11].gameObject.SetActive(false);
			}
		} else {
			partyStats[5].logoImage.rectTransform.GetChild(0).gameObject.SetActive(true);
			partyStats[5].logoImage.sprite = surveyOtherbgrSprite;
			partyStats[5].logoImage.color = Color.gray;

			float toplamDigerOy = 0;
			// The aggregate row adds up the percentages of every entry from the sixth onward.
			for (int i = 5; i < sorted.Count; i++) {
				toplamDigerOy += sorted.list[i]["oran"].f;
			}
			partyStats[5].percentage = toplamDigerOy / 100;


		}

	}

	// Update is called once per frame
	void Update () {

		// Any pointer over UI skips map input for the whole frame, as does any single touch over
		// UI inside the loop.
		if (EventSystem.current.IsPointerOverGameObject()) {
			return;
		}

		//TOUCH CONTROL
		touchPositions.Clear();
		// Each touch first gets a slot. An ending touch removes its slot, and if no earlier live
		// touch remains the gesture ends and is checked as a tap.
		foreach (Touch touch in Input.touches) {
			int fingerID = touch.fingerId;
			if (EventSystem.current.IsPointerOverGameObject(fingerID)) {
				// ui touched
				return;
			}

			touchPositions.Add(Vector3.zero);

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				touchPositions.RemoveAt(touchPositions.Count - 1);
				if (hasMapPressed && touchPositions.Count == 0) {
					hasMapPressed = false;
					// It is a tap only if the release hits the background within 0.002 units of
					// startHitPos; a second ray against the city layer then picks the city.
					if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out RaycastHit hitInfoTouchEnd, 1000f, mapBgrLayerMask) && Vector3.Distance(startHitPos, hitInfoTouchEnd.point) < 0.002f) {
						if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out RaycastHit hitInfoTouchCity, 1000f, mapCityLayerMask)) {
							selectCityByGameObject(hitInfoTouchCity.collider.gameObject);
						}
					}
				}

			} else {
				touchPositions[touchPositions.Count - 1] = touch.position;
			}
		}


		// When the finger count changes over the background, the gesture restarts. One finger
		// records a new start point, prevHitPos is cleared so the next drag frame does not jump,
		// and the rest of the frame is skipped.
		if (touchPositions.Count != prevTouchCount && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfoTouch, 1000f, mapBgrLayerMask)) {
			if (touchPositions.Count == 1) {
				startHitPos = hitInfoTouch.point;
			}
			hasMapPressed = true;
			prevHitPos = Vector3.zero;
			prevTouchCount = touchPositions.Count;
			return;
		}
		prevTouchCount = touchPositions.Count;

		//SCALE
		if (touchPositions.Count > 1) {
			RaycastHit hitInfoScale;

			// Both touches are projected onto the background, so the pinch distance is measured in
			// world units.
			if (Physics.Raycast(Camera.main.ScreenPointToRay(touchPositions[0]), out hitInfoScale, 1000, mapBgrLayerMask)) {
				touchPositions[0] = hitInfoScale.point;
			}
			if (Physics.Raycast(Camera.main.ScreenPointToRay(touchPositions[1]), out hitInfoScale, 1000, mapBgrLayerMask)) {
				touchPositions[1] = hitInfoScale.point;
			}
			float currentScaleFactor = Vector3.Distance(touchPositions[0], touchPositions[1]);

			if (!hasMapScalePressed) {
				prevScaleFactor = currentScaleFactor;
				hasMapScalePressed = true;
			} else {
				// The change in pinch distance times 1.5 moves the map's height, clamped to
				// 0..0.3. Spreading the fingers by 0.04 units raises it by 0.06.
				transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y + (currentScaleFactor - prevScaleFactor) * 1.5f, 0f, 0.3f), transform.position.z);
				prevScaleFactor = currentScaleFactor;
			}

		} else {
			hasMapScalePressed = false;
		}

		//MOVE	
		if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfoGetDown, 1000f, mapBgrLayerMask)) {
			hasMapPressed = true;
			prevHitPos = hitInfoGetDown.point;
			startHitPos = prevHitPos;
		}
		if (hasMapPressed && Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfoGetClick, 1000f, mapBgrLayerMask)) {
			if (prevHitPos != Vector3.zero) {
				transform.Translate(hitInfoGetClick.point - prevHitPos);
			}
			prevHitPos = hitInfoGetClick.point;
		}

		if (hasMapPressed && Input.GetMouseButtonUp(0)) {
			hasMapPressed = false;
			// Same tap test as for touch: a small move on the background, then a ray against the
			// city layer.
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfo, 1000f, mapBgrLayerMask) && Vector3.Distance(startHitPos, hitInfo.point) < 0.002f) {
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfoCity, 1000f, mapCityLayerMask)) {
					selectCityByGameObject(hitInfoCity.collider.gameObject);
				}
			}
		}

		// The background mesh follows the map, 0.5 units below it.
		mapBgr.position = transform.position + new Vector3(0f,-0.5f, 0f);
	}

	public void selectCityByGameObject(GameObject _go) {
		// Reselecting the same city does nothing, which avoids restarting the tweens and
		// redrawing.
		if (selectedCityTransform == _go.transform) {
			return;
		}
		if (selectedCityTransform != null) {
			selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor",Color.black);
			selectedCityTransform.DOLocalMoveY(0f, 0.3f);
		}
		selectedCityTransform = _go.transform;
		// Tweens this object to the negated local x and z of the city at height 0.2, then raises
		// the city by 0.012 and makes it glow.
		transform.DOMove(new Vector3(-selectedCityTransform.localPosition.x, 0.2f, -selectedCityTransform.localPosition.z), 0.3f);

		selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(0.2f,0.2f,0.2f));
		selectedCityTransform.DOLocalMoveY(0.012f, 0.3f);

		// surveyState draws the city view because selectedCityTransform is already set.
		surveyState();
		refreshLeftMenu();
	}

	/// <summary>
	/// Tweened return to the national view.
	/// </summary>
	public void onShowAllClick() {
		if (selectedCityTransform != null) {
			selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor",Color.black);
			selectedCityTransform.DOLocalMoveY(0f, 0.3f);
			selectedCityTransform = null;
		}
		surveyState();
		transform.DOMove(Vector3.zero, 0.3f);
		refreshLeftMenu();
	}

	/// <summary>
	/// Instant version of onShowAllClick, so the screenshot taken right after in onShareClick sees
	/// the final layout.
	/// </summary>
	public void showAll() {
		if (selectedCityTransform != null) {
			selectedCityTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor",Color.black);
			selectedCityTransform.localPosition = new Vector3(selectedCityTransform.localPosition.x, 0f, selectedCityTransform.localPosition.z);
			selectedCityTransform = null;
		}
		surveyState();
		transform.position = Vector3.zero;
		refreshLeftMenu();
	}

	public void onBackClick() {
		if (isResultScreen) {
			// On the result screen, leaving needs confirmation; the message names the next
			// election year, votesYear + 5.
			MessageDialog.show((Common.votesYear + 5) + " " + Data.getMsg("RESTART_GAME"), delegate(bool _result) {
				if (_result) {
					sendScore();
				}
			}, "UYARI", true, false);
		} else {
			SceneTransition.load("HQ", 3f, true);
		}
	}

	void sendScore() {
		// The score is rounded before sending. On success, two fixed sentinel values, one the
		// negative of the other, set or clear AdManager.removeAdsPurchased; any other send_butce
		// value is added to cash.
		DBManager.sendScore(Mathf.RoundToInt(ScoreUtils.scoreTotal), ScoreUtils.votesTotal, delegate(ServerResult _result) {
			Debug.Log(_result.json);
			if (_result.state) {
				//************************************************************************ ADS PURCHASE
				if (_result.json["send_butce"].i == 18811938) {
					AdManager.removeAdsPurchased = true;
				} else if (_result.json["send_butce"].i == -18811938) {
					AdManager.removeAdsPurchased = false;
				} else {
					Common.cash += _result.json["send_butce"].i;
				}

				backConfirmed();
			} else {
				// On failure, the player can retry, which calls this method again, or continue
				// without the server result.
				MessageDialog.show(Data.getMsg("CANT_SEND_SCORE_TO_SERVER"),delegate(bool _msgResult) {
					if (_msgResult) {
						sendScore();
					} else {
						backConfirmed();
					}
				},"HATA",true,false);
			}
		});
	}

	void backConfirmed() {
		// The totals are reported before being zeroed; nextVotesPeriod learns whether the player
		// finished first.
		YetiAnalytics.sendEvent("inter","daysOverRestart","",ScoreUtils.scoreTotal,ScoreUtils.votesTotal, Common.votesYear, 0);
		ScoreUtils.scoreTotal = 0;
		ScoreUtils.votesTotal = 0;
		Common.nextVotesPeriod(yourRank == 1);
		SceneTransition.load("HQ",3f,true);
	}

	public void onRoadTripClick() {
		// Cash is only checked here; it is deducted inside the dialog callback, on whichever path
		// is taken.
		if (Common.cash >= Data.json["defaults"]["roadTrip"]["cost"].i) {
			EventsDialog.show("YOLA ÇIK", Data.getMsg("GOTO_CITY"), delegate(int _result, float _success) {
				// Result 2 plays the Game scene at the selected city's level and uses one day.
				if (_result == 2) {
					Common.cash -= Data.json["defaults"]["roadTrip"]["cost"].i;
					GameManager.goingToCityName = selectedCityTransform.name;
					Common.selectedLevel = Common.getCityLevel(selectedCityTransform.name);
					Common.daysLeft--;
					GameOver.hasRevived = false;

					SceneTransition.load("Game",3f,true);
				} else if (_result == 1) {
					// Result 1 resolves the trip at once. The player moves to the city, mitingDone
					// resets, and the vote change is capped at 80, or 70 if the city was already
					// visited. With a configured vote of 10, success 75 gives (75-50)*10/50 = +5.
					Common.cash -= Data.json["defaults"]["roadTrip"]["cost"].i;
					Common.currentCity = selectedCityTransform.name;
					if (_success >= 100f) {
						ScoreUtils.addData("racePerfect", Common.getCityLevel(selectedCityTransform.name) + 1);
					}
					mitingDone = false;

					float newMaxOy = 80;
					if (Common.hasPropertyForCity(selectedCityTransform.name, "roadTrip")) {
						newMaxOy = 70;
					}
					Common.addVotes((_success - 50) * Data.json["defaults"]["roadTrip"]["vote"].f / 50, selectedCityTransform.name, newMaxOy);
					Common.setPropertyForCity(selectedCityTransform.name, "roadTrip");
					Common.nextDay(false);
					Common.daysLeft--;


					// Reloading the Map scene rebuilds the markers, colours and menu from the
					// updated state.
					SceneTransition.load("Map",3f,true);
				}

			});
		} else {
			MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
		}

	}

	public void onMitingClick() {
		if (Common.cash >= Data.json["defaults"]["miting"]["cost"].i) {
			EventsDialog.show("MİTİNG", Data.getMsg("MITING_AT_CITY"), delegate(int _result, float _success) {
				// Result 2 plays the Miting scene at the current city's level; unlike a road trip,
				// neither path here uses a day.
				if (_result == 2) {
					Common.selectedLevel = Common.getCityLevel(Common.currentCity);
					Common.cash -= Data.json["defaults"]["miting"]["cost"].i;
					GameOver.hasRevived = false;

					SceneTransition.load("Miting",3f,true);
				} else if (_result == 1) {
					Common.cash -= Data.json["defaults"]["miting"]["cost"].i;
					if (_success >= 100f) {
						ScoreUtils.addData("mitingPerfect", Common.getCityLevel(selectedCityTransform.name) + 1);
					}
					mitingDone = true;

					// The cap drops from 80 to 70 when this city already has a rally recorded.
					float newMaxOy = 80;
					if (Common.hasPropertyForCity(selectedCityTransform.name, "miting")) {
						newMaxOy = 70;
					}
					Common.addVotes((_success - 50) * Data.json["defaults"]["miting"]["vote"].f / 50, selectedCityTransform.name, newMaxOy);
					Common.setPropertyForCity(selectedCityTransform.name, "miting");

					SceneTransition.load("Map",3f,true);
				}
			});
		} else {
			MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
		}
	}

	public void onBuildHQClick() {
		// With an HQ already in place this opens the City scene; otherwise it confirms, pays and
		// records the property.
		if (Common.hasPropertyForCity(selectedCityTransform.name, "cityHQ")) {
			City.selectedCity = selectedCityTransform.name;
			SceneTransition.load("City");
		} else {
			if (Common.cash >= Data.json["defaults"]["cityHQ"]["cost"].i) {
				MessageDialog.show(Data.getMsg("BUILD_CITY_HQ_MESSAGE"), delegate(bool _result) {
					if (_result) {
						Common.cash -= Data.json["defaults"]["cityHQ"]["cost"].i;
						Common.setPropertyForCity(selectedCityTransform.name, "cityHQ");

						// Finds the city by name, then the holder made in refreshMap, then the
						// MapNode under it.
						MapNode mapNodeTemp = GameObject.Find(selectedCityTransform.name).transform.GetChild(0).GetChild(0).GetComponent<MapNode>();
						mapNodeTemp.setHQ(false);
						refreshLeftMenu();

						YetiAnalytics.sendEvent("buildCityHQ", selectedCityTransform.name, string.Empty, 0,0,0,0);
					}

				}, string.Empty, true, false);

			} else {
				MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
			}

		}

	}



	public void onSurveyClick() {
		if (Common.cash >= Data.json["defaults"]["survey"]["cost"].i) {
			MessageDialog.show(Data.getMsg("CITY_SURVEY_MESSAGE"), delegate(bool _result) {
				if (_result) {
					Common.cash -= Data.json["defaults"]["survey"]["cost"].i;
					Common.makeSurvey(selectedCityTransform.name);
					surveyState();

					// Scale is reset before and after the punch so repeated surveys do not leave
					// it off 1.
					surveyRoot.localScale = Vector3.one;
					surveyRoot.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 3, 1)
						.OnComplete(delegate {
							surveyRoot.localScale = Vector3.one;
						});
					YetiAnalytics.sendEvent("survey", selectedCityTransform.name, string.Empty, 0,0,0,0);
				}
			}, string.Empty, true, false);
		} else {
			MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
		}
	}

	public void onNationalSurveyClick() {
		if (Common.cash >= Data.json["defaults"]["nationalSurvey"]["cost"].i) {
			MessageDialog.show(Data.getMsg("NATIONAL_SURVEY_MESSAGE"), delegate(bool _result) {
				if (_result) {
					Common.cash -= Data.json["defaults"]["nationalSurvey"]["cost"].i;
					// An empty city name asks Common for a national survey.
					Common.makeSurvey("");
					surveyState();

					surveyRoot.localScale = Vector3.one;
					surveyRoot.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 3, 1)
						.OnComplete(delegate {
							surveyRoot.localScale = Vector3.one;
						});
					YetiAnalytics.sendEvent("nationalSurvey","all",string.Empty, 0,0,0,0);
				}
			}, string.Empty, true, false);
		} else {
			MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false, false);
		}
	}

	public void refreshLeftMenu() {

		// The result screen hides all five items.
		if (isResultScreen) {
			leftMenuItems[0].SetActive(false);
			leftMenuItems[1].SetActive(false);
			leftMenuItems[2].SetActive(false);
			leftMenuItems[3].SetActive(false);
			leftMenuItems[4].SetActive(false);
			return;
		}

		// With no city selected, only item 4 is shown.
		if (selectedCityTransform == null) {
			leftMenuItems[0].SetActive(false);
			leftMenuItems[1].SetActive(false);
			leftMenuItems[2].SetActive(false);
			leftMenuItems[3].SetActive(false);
			leftMenuItems[4].SetActive(true);
			return;
		}
		// For the current city, item 1 shows while mitingDone is false; any other city shows item
		// 0 instead.
		if (Common.currentCity == selectedCityTransform.name) {
			leftMenuItems[1].SetActive(!mitingDone);
			leftMenuItems[0].SetActive(false);
		} else {
			leftMenuItems[0].SetActive(true);
			leftMenuItems[1].SetActive(false);
		}

		// Item 2 needs votes in the city. Children 2 and 3 of its button are shown only while no
		// HQ exists there.
		if (!Common.hasVotesForCity(selectedCityTransform.name)) {
			leftMenuItems[2].SetActive(false);
		} else if (Common.hasPropertyForCity(selectedCityTransform.name, "cityHQ")) {
			leftMenuItems[2].SetActive(true);
			buildHQButtonText.text = "ŞEHRİ GÖR";
			buildHQButtonText.transform.parent.GetChild(2).gameObject.SetActive(false);
			buildHQButtonText.transform.parent.GetChild(3).gameObject.SetActive(false);
		} else {
			leftMenuItems[2].SetActive(true);
			buildHQButtonText.text = "İL MERKEZİ KUR";
			buildHQButtonText.transform.parent.GetChild(2).gameObject.SetActive(true);
			buildHQButtonText.transform.parent.GetChild(3).gameObject.SetActive(true);
		}
		leftMenuItems[3].SetActive(true);
		leftMenuItems[4].SetActive(true);
	}

	void findAndSetText(string _text) {
		GameObject costTextObject = GameObject.Find(_text);
		// A missing object or Text component is skipped without error.
		if (costTextObject != null && costTextObject.GetComponent<Text>() != null) {
			costTextObject.GetComponent<Text>().text = Data.json["defaults"][_text]["cost"].i.ToString();
		}
	}

	public void onCashClick() {
		StoreDialog.show();
	}

	public void onTableClick() {
		// Does nothing until showResult has created the dialog.
		if (resultDialogObject != null) {
			resultDialogObject.SetActive(true);
		}
	}

	public void onShareClick() {
		showAll();
		ShareUtil.shareScreenShot("dontHide");
	}
}
