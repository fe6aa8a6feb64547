/*
 * Runs the free map (modes 2 and 3) and the standard map (modes 0 and 1) through what a player
 * does on them. Each test sets up game state through Screens and Common, builds the screen, calls
 * its click handlers directly and advances the engine with Engine.Run, Engine.RunUntil or
 * Kit.RunTo. It then checks the screen's texts, the left menu items, Common's globals and the
 * requests and scores the GameServer recorded. Sent, Rows and ResultPrefab are shared lookups and
 * setup. Every test ends by asserting that no exception reached Engine.Exceptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Deriving from GameTest means Kit.Fresh runs in the constructor, and xUnit builds a new instance
/// for each test.
/// </summary>
public class MapTests : GameTest
{

    /// <summary>
    /// Returns the requests recorded for one endpoint path, such as "startGame.php", in the order
    /// they were recorded.
    /// </summary>
    static List<GameServer.Received> Sent(string path)
    {
        // Holds the same lock on Server.Requests that Kit.Fresh takes to clear it. FindAll returns
        // a new list, so callers can count it while the engine keeps adding requests.
        lock (Kit.Server.Requests) return Kit.Server.Requests.FindAll(r => r.path == path);
    }

    /// <summary>Twelve party rows (logo with its "other" badge, bar with its image) under a parent.</summary>
    static PartiItem[] Rows(Transform parent)
    {
        // Later tests use these rows only through the result dialog, and through its partyStats
        // array.
        var rows = new PartiItem[12];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = SplashScene.Child(parent, "Party" + i).gameObject.AddComponent<PartiItem>();
            // At depth 0, Wire gives the row blank children for its engine-typed fields, such as
            // logoImage and percentageRect. Blank returns null for the game's own behaviours at
            // that depth, so those fields stay empty.
            Kit.Wire(rows[i], 0);
            // percentageRect is the blank child Wire just created, so the Image is added to that
            // child and not to the row.
            rows[i].percentageRect.gameObject.AddComponent<Image>();
            // logoImage is itself a blank child of the row, so this "Other" object sits two levels
            // below the row.
            SplashScene.Child(rows[i].logoImage.transform, "Other");
        }
        return rows;
    }

    /// <summary>The result dialog prefab with its twelve party rows.</summary>
    static Result2023Dialog ResultPrefab()
    {
        // This is the prefab Kit.Fresh stored in Kit.Prefabs. A test must call ResultPrefab before
        // the dialog is first shown, or the dialog is built without these rows.
        Result2023Dialog r = Kit.Prefabs.result2023DialogPrefab;
        // Overwrites whatever partyStats Wire put on the prefab with the twelve rows built above.
        r.partyStats = Rows(r.transform);
        return r;
    }

    // ---- MapFree (modes 2 and 3) ----

    static void FreeGame(int mode) => Screens.NewGame(mode, 0, 0, "Ayşe", "İZMİR");

    /// <summary>
    /// Tests call this again after building it once, to check that a second build sends nothing
    /// new.
    /// </summary>
    static MapFree OpenMapFree() => Screens.BuildMapFree();

    /// <summary>
    /// Transform.Find with a name that has no slash matches only direct children of mapRoot. An
    /// unknown city name makes the .gameObject access throw.
    /// </summary>
    static GameObject City(MapFree m, string name) => m.mapRoot.Find(name).gameObject;

    /// <summary>
    /// A second build of the screen must not start a second game on the server.
    /// </summary>
    [Fact]
    public void MapFree_StartSendsStartGameOnceAndSelectsTheCurrentCity()
    {
        FreeGame(2);
        MapFree m = OpenMapFree();
        // Waits at most 5 seconds of engine time for exactly one startGame.php request.
        Assert.True(Engine.RunUntil(() => Sent("startGame.php").Count == 1, 5));
        // -1 is what Common.gameId holds after a party reset (see the SelectBus reset test), so
        // any other value means the game got an id.
        int id = Common.gameId;
        Assert.NotEqual(-1, id);
        // The request body echoes FreeGame's arguments: mode 2 and party 0, and the leader name
        // and city as given.
        var req = new JSONObject(Sent("startGame.php")[0].json);
        Assert.Equal(2, req["gameMode"].i);
        Assert.Equal(id, req["gameId"].i);
        Assert.Equal(0, req["partyId"].i);
        Assert.Equal("Ayşe", req["leaderName"].str);
        Assert.Equal("İZMİR", req["leaderCity"].str);
        // Nothing has been selected yet, so the survey shows the current city, ANKARA.
        Assert.Equal("ANKARA 2018 SEÇİM SONUÇLARI", m.surveyText.text);
        // At the current city neither the road-trip item (0) nor the rally item (1) is shown, and
        // the table button stays hidden.
        Assert.False(m.leftMenuItems[0].activeSelf);
        Assert.False(m.leftMenuItems[1].activeSelf);
        Assert.False(m.tableButtonObject.activeSelf);

        // The second build must leave both the request count and Common.gameId unchanged.
        OpenMapFree();
        Engine.Run(1f);
        Assert.Single(Sent("startGame.php"));
        Assert.Equal(id, Common.gameId);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Covers three cases: cancelling costs nothing, settling moves the player, and too little cash
    /// blocks the trip.
    /// </summary>
    [Fact]
    public void MapFree_RoadTripSettledMovesToTheCityWithItsVotes()
    {
        FreeGame(2);
        MapFree m = OpenMapFree();
        // Selecting a city other than the current one shows item 0 in mode 2 and switches the
        // survey to that city.
        m.selectCityByGameObject(City(m, "İZMİR"));
        Assert.True(m.leftMenuItems[0].activeSelf);
        Assert.Equal("İZMİR 2018 SEÇİM SONUÇLARI", m.surveyText.text);

        m.onRoadTripClick();
        Engine.Run(0.5f);
        Assert.Equal("YOLA ÇIK", Object.FindObjectOfType<EventsDialog>().titleText.text);
        // Cancelling the EventsDialog keeps 30 days and leaves the player in ANKARA.
        Object.FindObjectOfType<EventsDialog>().onCancelClick();
        Engine.Run(0.5f);
        Assert.Equal(30, Common.daysLeft);
        Assert.Equal("ANKARA", Common.currentCity);

        m.onRoadTripClick();
        Engine.Run(0.5f);
        // Kit.Settle wraps the dialog's resultAction to capture the success value it passes on.
        float success = Kit.Settle();
        // The move reloads the scene, so the later checks use the new MapFree.instance and not m.
        Assert.True(Kit.RunTo("MapFree"));
        Assert.NotSame(m, MapFree.instance);
        Assert.Equal("İZMİR", Common.currentCity);
        // The votes for party 0 in İZMİR equal success / 100. A settle of 73, for example, gives
        // 0.73 (within 3 decimals).
        Assert.Equal(success / 100, Common.getVotes("İZMİR", 0), 3);
        Assert.Equal(29, Common.daysLeft);
        // racePerfect is present in playerData exactly when the settle reached 100.
        Assert.Equal(success >= 100, ScoreUtils.playerData.HasField("racePerfect"));
        // The newly reached city is now the current city, so its road-trip item is hidden again.
        Assert.False(MapFree.instance.leftMenuItems[0].activeSelf);

        // With cash at 100, a trip to BURSA only shows NOT_ENOUGH_CASH and never opens an
        // EventsDialog.
        Common.cash = 100;
        MapFree.instance.selectCityByGameObject(City(MapFree.instance, "BURSA"));
        MapFree.instance.onRoadTripClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Assert.Null(Object.FindObjectOfType<EventsDialog>());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Mode 3 offers the rally (item 1) at the current city, instead of the road trip (item 0).
    /// </summary>
    [Fact]
    public void MapFree_PerfectRallySettledWinsTheCityAndRecordsTheBonus()
    {
        FreeGame(3);
        MapFree m = OpenMapFree();
        Assert.False(m.leftMenuItems[0].activeSelf);
        Assert.True(m.leftMenuItems[1].activeSelf);
        m.onMitingClick();
        Engine.Run(0.5f);
        // perfect: true makes the settle draw 100, so the success passed on is exactly 100.
        Assert.Equal(100f, Kit.Settle(perfect: true));
        Assert.True(Kit.RunTo("MapFree"));
        // A perfect rally gives ANKARA wholly to party 0 (1.0) and leaves party 1 at 0.
        Assert.Equal(1f, Common.getVotes("ANKARA", 0), 3);
        Assert.Equal(0f, Common.getVotes("ANKARA", 1), 3);
        Assert.Equal(29, Common.daysLeft);
        // mitingPerfect is stored as the city's level plus one.
        Assert.Equal(Common.getCityLevel("ANKARA") + 1, ScoreUtils.playerData["mitingPerfect"].i);
        Color own = Helpers.HexToColor(Data.parties.list[0]["color"].str);
        // ANKARA's material takes the colour of party 0 from Data.parties, while SİNOP, where
        // nothing was done, stays gray.
        Assert.Equal(own, City(MapFree.instance, "ANKARA").GetComponent<MeshRenderer>().material.GetColor("_Color"));
        Assert.Equal(Color.gray, City(MapFree.instance, "SİNOP").GetComponent<MeshRenderer>().material.GetColor("_Color"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Ending a day asks first. Leaving from the map before the last day sends no score.
    /// </summary>
    [Fact]
    public void MapFree_EndTurnPassesADayAndBackLeavesWithoutAScore()
    {
        FreeGame(2);
        MapFree m = OpenMapFree();
        m.onEndTurnClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("ARE_YOU_SURE_TO_END_DAY"), Kit.Shown());
        // Answering cancel keeps daysLeft at 30.
        Kit.Answer(false);
        Assert.Equal(30, Common.daysLeft);

        m.onEndTurnClick();
        Engine.Run(0.5f);
        // After OK, daysLeft drops to 29 while daysPassed stays 0.
        Kit.Answer(true);
        Assert.Equal(29, Common.daysLeft);
        Assert.Equal(0, Common.daysPassed);
        // The label that daysRoot gets shows the count before the change ("30", not "29").
        Assert.Equal("30", m.daysRoot.GetChild(0).GetChild(0).GetComponent<Text>().text);
        // That label is gone again after 2.5 seconds of engine time.
        Engine.Run(2.5f);
        Assert.Equal(0, m.daysRoot.childCount);
        Assert.False(Map.isResultScreen);

        // Backing out before the election goes to SelectBus and posts nothing to sendScore.php.
        m.onBackClick();
        Assert.True(Kit.RunTo("SelectBus"));
        Assert.Empty(Sent("sendScore.php"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MapFree_LastDayShowsTheResultAndBackSendsTheScoreForANewPeriod()
    {
        // Built before the game so that the result dialog, once shown, has its twelve rows.
        ResultPrefab();
        FreeGame(2);
        // Puts votes into İSTANBUL before the map opens.
        Common.seperateRandomVotesToCity(60f, "İSTANBUL");
        // With one day left, a single confirmed end-turn reaches the election.
        Common.daysLeft = 1;
        MapFree m = OpenMapFree();
        Assert.True(Engine.RunUntil(() => Sent("startGame.php").Count == 1, 5));
        int id = Common.gameId;

        m.onEndTurnClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Map.isResultScreen);
        // The end of the last day first shows LET_THE_VOTES_BEGIN. By then SİNOP, never visited,
        // has votes too.
        Assert.Equal(Kit.Msg("LET_THE_VOTES_BEGIN"), Kit.Shown());
        Assert.True(Common.hasVotesForCity("SİNOP"));
        Kit.Answer(true);
        // Once that prompt is confirmed, votesYear is 2023, the table button shows and the
        // Result2023Dialog is open.
        Assert.Equal(2023, Common.votesYear);
        Assert.True(m.tableButtonObject.activeSelf);
        Result2023Dialog r = Object.FindObjectOfType<Result2023Dialog>();
        Assert.NotNull(r);
        // Runs the dialog for 36 seconds of engine time before reading ScoreUtils.scoreTotal.
        Engine.Run(36f);
        float score = ScoreUtils.scoreTotal;
        Assert.True(score > 0f);
        r.oOkClick();
        Engine.Run(1f);
        // After OK, the result text is filled in and the leader is hidden.
        Assert.StartsWith("2023 SEÇİM SONUÇLARI:\nSEÇİMİ ", m.result2023Text.text);
        Assert.False(m.liderTransform.gameObject.activeSelf);

        m.onBackClick();
        Engine.Run(0.5f);
        // Back on the result screen asks to restart for 2028. OK sends the score, then MapFree
        // reloads.
        Assert.Equal("2028 " + Kit.Msg("RESTART_GAME"), Kit.Shown());
        Kit.Answer(true);
        Assert.True(Engine.RunUntil(() => Kit.Server.Scores.Count == 1, 5));
        Engine.Run(0.5f);
        Assert.True(Kit.RunTo("MapFree"));
        // The server entry has mode 2, the id from startGame and the score rounded to an int.
        GameServer.ScoreEntry s = Kit.Server.Scores[0];
        Assert.Equal(2, s.mode);
        Assert.Equal(id, s.gameId);
        Assert.Equal(Mathf.RoundToInt(score), s.score);
        // The new period clears the result flags, restores 30 days and zeroes scoreTotal, while
        // votesYear stays 2023.
        Assert.False(Map.isResultScreen);
        Assert.False(Common.resultShown);
        Assert.Equal(30, Common.daysLeft);
        Assert.Equal(0f, ScoreUtils.scoreTotal);
        Assert.Equal(2023, Common.votesYear);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// With a day already passed on the last day, opening the map uses it up (daysLeft becomes 0).
    /// </summary>
    [Fact]
    public void MapFree_StartAfterTheLastDayAsksForTheVotesOnce()
    {
        FreeGame(2);
        Common.daysLeft = 1;
        Common.daysPassed = 1;
        OpenMapFree();
        // Assert.Single requires exactly one MessageDialog, so the prompt is not opened twice.
        Assert.Equal(Kit.Msg("LET_THE_VOTES_BEGIN"), Assert.Single(Object.FindObjectsOfType<MessageDialog>()).messageText.text);
        Assert.Equal(0, Common.daysLeft);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Showing the dialog again must reuse it and rebuild it without growing anything.
    /// </summary>
    [Fact]
    public void Result_ShownAgainAfterOkAppearsWithTheSameTotals()
    {
        ResultPrefab();
        Screens.NewGame();
        Kit.Open("HQ");
        // show(null) is called with no argument object.
        Result2023Dialog r = Result2023Dialog.show(null);
        Engine.Run(36f);
        float votes = ScoreUtils.votesTotal, score = ScoreUtils.scoreTotal;
        int rows = r.scoreBonusContents.childCount;
        r.oOkClick();

        // show returns the same instance, reactivates it and resets panel 0 to scale one.
        Assert.Same(r, Result2023Dialog.show(null));
        Assert.True(r.gameObject.activeSelf);
        Assert.Equal(Vector3.one, r.panels[0].localScale);
        Engine.Run(36f);
        // After the same 36 seconds, the vote and score totals match the first run and the bonus
        // rows are not duplicated.
        Assert.Equal(votes, ScoreUtils.votesTotal, 4);
        Assert.Equal(score, ScoreUtils.scoreTotal, 2);
        Assert.Equal(rows, r.scoreBonusContents.childCount);
        Assert.Empty(Engine.Exceptions);
    }

    // ---- Map (modes 0 and 1) ----

    static void NoRandomEvents() => Data.json["defaults"]["events"].SetField("ratio", 0);

    /// <summary>
    /// A snapshot of every left menu item's activeSelf, in array order, for comparison with a bool
    /// array.
    /// </summary>
    static bool[] Menu(Map map) => System.Array.ConvertAll(map.leftMenuItems, i => i.activeSelf);

    [Fact]
    public void Map_ChoosingACityShowsItsResultsAndWhatCanBeDoneThere()
    {
        Screens.NewGame();
        Map map = Screens.BuildMap();
        Assert.Equal("ANKARA 2018 SEÇİM SONUÇLARI", map.surveyText.text);
        // At the current city ANKARA, only item 0 is hidden, and the HQ button reads differently
        // from İZMİR.
        Assert.Equal(new[] { false, true, true, true, true }, Menu(map));
        Assert.Equal("ŞEHRİ GÖR", map.buildHQButtonText.text);

        map.selectCityByGameObject(GameObject.Find("İZMİR"));
        Assert.Equal("İZMİR 2018 SEÇİM SONUÇLARI", map.surveyText.text);
        Assert.Equal(new[] { true, false, true, true, true }, Menu(map));
        Assert.Equal("İL MERKEZİ KUR", map.buildHQButtonText.text);
        // totalVotes equals Common.getVotes for the city, within 4 decimals.
        Assert.Equal(Common.getVotes("İZMİR"), map.totalVotes, 4);

        map.onShowAllClick();
        Assert.Equal("TÜRKİYE GENELİ 2018 SEÇİM SONUÇLARI", map.surveyText.text);
        // The nationwide view leaves only item 4 visible, and totalVotes equals getVotesForTurkiye
        // within 2 decimals.
        Assert.Equal(new[] { false, false, false, false, true }, Menu(map));
        Assert.Equal(Common.getVotesForTurkiye(), map.totalVotes, 2);
        // The first party row uses the first logo sprite held by PrefabsCache.instance.
        Assert.Same(PrefabsCache.instance.partyLogoSprites[0], map.partyStats[0].logoImage.sprite);

        // Back goes to HQ without sending a score.
        map.onBackClick();
        Assert.True(Kit.RunTo("HQ"));
        Assert.Empty(Sent("sendScore.php"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Map_CityAndNationalSurveysAskChargeAndRefreshTheSurvey()
    {
        Screens.NewGame();
        // Sets the events ratio to 0 in the loaded data before the map is built.
        NoRandomEvents();
        // Starting from 20 days lets the later change to 17 show a survey three days old.
        Common.daysLeft = 20;
        Map map = Screens.BuildMap();
        map.selectCityByGameObject(GameObject.Find("İZMİR"));
        Assert.Equal("İZMİR 2018 SEÇİM SONUÇLARI", map.surveyText.text);

        map.onSurveyClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("CITY_SURVEY_MESSAGE"), Kit.Shown());
        // Answering cancel charges nothing, so cash stays at the starting 10000.
        Kit.Answer(false);
        Assert.Equal(10000, Common.cash);
        map.onSurveyClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        // The city survey costs 300 (10000 to 9700), and the survey text switches to today's city
        // survey.
        Assert.Equal(9700, Common.cash);
        Assert.Equal("İZMİR BUGÜNKÜ ANKET", map.surveyText.text);

        map.onShowAllClick();
        Assert.Equal("TÜRKİYE GENELİ 2018 SEÇİM SONUÇLARI", map.surveyText.text);
        map.onNationalSurveyClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NATIONAL_SURVEY_MESSAGE"), Kit.Shown());
        Kit.Answer(true);
        // The national survey costs 1000 (9700 to 8700).
        Assert.Equal(8700, Common.cash);
        Assert.Equal("TÜRKİYE GENELİ BUGÜNKÜ ANKET", map.surveyText.text);
        Common.daysLeft = 17;
        map.selectCityByGameObject(GameObject.Find("İZMİR"));
        // 20 minus 17 gives the 3 in "İZMİR 3 ÖNCEKİ ANKET".
        Assert.Equal("İZMİR 3 ÖNCEKİ ANKET", map.surveyText.text);

        // With cash at 200, neither survey runs. Each only shows NOT_ENOUGH_CASH, and cash stays
        // 200.
        Common.cash = 200;
        map.selectCityByGameObject(GameObject.Find("BURSA"));
        map.onSurveyClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Kit.Answer(true);
        map.onNationalSurveyClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Kit.Answer(true);
        Assert.Equal(200, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Map_ElectionResultThenTheNextPeriodSendsTheScore()
    {
        ResultPrefab();
        // Screens.MapScene runs before the HQ is built with daysLeft 0, and answering the HQ's
        // message then leads to the Map scene.
        Screens.MapScene();
        Screens.NewGame();
        Common.daysLeft = 0;
        Screens.BuildHQ();
        Kit.Answer(true);
        Assert.True(Kit.RunTo("Map"));
        Map map = Map.instance;
        // Arriving this way opens the result dialog directly, with no MessageDialog left open.
        Assert.Null(Object.FindObjectOfType<MessageDialog>());
        Result2023Dialog r = Object.FindObjectOfType<Result2023Dialog>();
        Assert.NotNull(r);
        Assert.Equal(2023, Common.votesYear);
        Assert.True(map.tableButtonObject.activeSelf);
        // All five left menu items are hidden on the result screen.
        Assert.Equal(new[] { false, false, false, false, false }, Menu(map));

        Engine.Run(36f);
        // Party 0 is the ruler once the results have run.
        Assert.Equal(0, Common.theRulerPartyId);
        float score = ScoreUtils.scoreTotal;
        Assert.True(score > 0f);
        r.oOkClick();
        Engine.Run(1f);
        Assert.False(r.gameObject.activeSelf);
        Assert.EndsWith("SEÇİMİ 1. SIRADA BİTİRDİN", map.result2023Text.text);
        // The table button brings back the closed dialog.
        map.onTableClick();
        Assert.True(r.gameObject.activeSelf);
        r.oOkClick();

        map.onBackClick();
        Engine.Run(0.5f);
        Assert.Equal("2028 " + Kit.Msg("RESTART_GAME"), Kit.Shown());
        // Answering cancel on the restart prompt keeps the result screen. The second back and OK
        // goes to HQ.
        Kit.Answer(false);
        Assert.True(Map.isResultScreen);
        map.onBackClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("HQ"));
        // Exactly one score is sent, with mode 0, the rounded total and the selected leader's
        // name.
        GameServer.ScoreEntry s = Kit.Server.Scores[0];
        Assert.Single(Kit.Server.Scores);
        Assert.Equal(0, s.mode);
        Assert.Equal(Mathf.RoundToInt(score), s.score);
        Assert.Equal(Common.selectedLeaderName, s.leader);
        Assert.False(Map.isResultScreen);
        // The new period keeps the player as ruler and resets the days and the score total.
        Assert.True(Common.iAmTheRuler);
        Assert.Equal(30, Common.daysLeft);
        Assert.Equal(0f, ScoreUtils.scoreTotal);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Map_LastDayAsksFirstAndAScoreThatCannotBeSentIsRetriedOrSkipped()
    {
        ResultPrefab();
        Screens.NewGame();
        Common.daysLeft = 0;
        Map map = Screens.BuildMap();
        // With daysLeft 0, building the map asks LET_THE_VOTES_BEGIN before any result dialog
        // exists.
        Assert.Equal(Kit.Msg("LET_THE_VOTES_BEGIN"), Kit.Shown());
        Assert.Null(Object.FindObjectOfType<Result2023Dialog>());
        Kit.Answer(true);
        Assert.NotNull(Object.FindObjectOfType<Result2023Dialog>());

        // While the network is unreachable, OK on the restart prompt leads to
        // CANT_SEND_SCORE_TO_SERVER.
        Application.internetReachability = NetworkReachability.NotReachable;
        map.onBackClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.Equal(Kit.Msg("CANT_SEND_SCORE_TO_SERVER"), Kit.Shown());
        // OK retries the send. Still unreachable, the same message comes back.
        Kit.Answer(true);
        Assert.Equal(Kit.Msg("CANT_SEND_SCORE_TO_SERVER"), Kit.Shown());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Reachable again, the next OK sends the score and the game moves on to HQ.
        Kit.Answer(true);
        Assert.True(Kit.RunTo("HQ"));
        Assert.Single(Kit.Server.Scores);

        // Second round: this time the unsendable score is skipped.
        Common.daysLeft = 0;
        map = Screens.BuildMap();
        Kit.Answer(true);
        Application.internetReachability = NetworkReachability.NotReachable;
        map.onBackClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        // Cancel on CANT_SEND_SCORE_TO_SERVER skips sending. The score count stays one, and the
        // period still resets.
        Kit.Answer(false);
        Assert.True(Kit.RunTo("HQ"));
        Assert.Single(Kit.Server.Scores);
        Assert.False(Map.isResultScreen);
        Assert.Equal(30, Common.daysLeft);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Map_ShareTakesTheScreenAndPutsTheCanvasBack()
    {
        Screens.NewGame();
        // The build callback adds a ShareUtil object to the scene.
        Map map = Screens.BuildMap(m => Kit.Make<ShareUtil>());
        Transform canvas = GameObject.Find("Canvas").transform;
        GameObject shown = SplashScene.Child(canvas, "Shown").gameObject;
        GameObject hidden = SplashScene.Child(canvas, "Hidden").gameObject;
        hidden.SetActive(false);
        GameObject kept = SplashScene.Child(canvas, "Kept").gameObject;
        // "Kept" carries the dontHide tag, "Hidden" starts inactive and "Shown" starts active.
        kept.tag = "dontHide";
        bool shownWhileSharing = true;
        NativeShare.Shared.Clear();

        map.onShareClick();
        // Sharing switches to the nationwide view and puts the map at the origin.
        Assert.Equal("TÜRKİYE GENELİ 2018 SEÇİM SONUÇLARI", map.surveyText.text);
        Assert.Equal(Vector3.zero, map.transform.position);
        // Steps up to 10 frames until a share is recorded. shownWhileSharing becomes false if
        // "Shown" was inactive on any of those frames.
        for (int i = 0; i < 10 && NativeShare.Shared.Count == 0; i++)
        {
            Engine.Frame();
            shownWhileSharing &= shown.activeSelf;
        }
        Assert.False(shownWhileSharing);
        NativeShare share = Assert.Single(NativeShare.Shared);
        Assert.Equal("Seçim Yarışı", share.subject);
        Assert.Equal(Data.json["gameLinks"]["google"].str, share.text);
        // The shared file must begin with the PNG signature bytes 0x89 'P' 'N' 'G'.
        byte[] png = System.IO.File.ReadAllBytes(Assert.Single(share.files));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
        Engine.Run(0.2f);
        // Afterwards, "Shown" is active again, "Kept" stays active and "Hidden" stays inactive.
        Assert.True(shown.activeSelf);
        Assert.True(kept.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
