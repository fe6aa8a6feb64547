/*
 * Drives the game's dialogs and menus end to end through the shared test kit. Most tests start a
 * game with Screens, build a scene, call click handlers, advance time with Engine.Run, and then
 * check Common state, dialog texts and the scene Kit reaches. Press and Message look up the open
 * EventsDialog or MessageDialog through Kit.Open, so they are only meaningful after an earlier
 * click has opened one and time has run. Rows reads the text table a dialog builds beside its row
 * template, so the balance and leaderboard tests can compare whole tables. Every test ends by
 * asserting that Engine.Exceptions is empty.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests : GameTest
{
    /// <summary>
    /// Re-queried on every access, so after one message closes and another opens it returns the
    /// newer dialog.
    /// </summary>
    static MessageDialog Message => Kit.Open<MessageDialog>();

    /// <summary>
    /// Calls a handler on the EventsDialog that is open at that moment. It then advances the engine
    /// half a second so whatever the click starts can progress before the next assertion.
    /// </summary>
    static void Press(Action<EventsDialog> button)
    {
        button(Kit.Open<EventsDialog>());
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Takes every sibling of template whose name starts with "Row", skipping template itself, in
    /// hierarchy order. Each row becomes the texts of its Text children in child order, so a row
    /// with cells OKUL, 1, -30 becomes {"OKUL","1","-30"}.
    /// </summary>
    static string[][] Rows(RectTransform template) =>
        Enumerable.Range(0, template.parent.childCount).Select(i => template.parent.GetChild(i))
            .Where(r => r != template && r.name.StartsWith("Row"))
            .Select(r => Enumerable.Range(0, r.childCount).Select(k => r.GetChild(k).GetComponent<Text>().text).ToArray())
            .ToArray();

    // ---------------- HQ events

    [Fact]
    public void TvShowPlayLoadsTheShowAndCharges()
    {
        Screens.NewGame();
        Screens.BuildHQ().onTVShowClick();
        Engine.Run(0.5f);
        // The title confirms that the TV show event opened and not another HQ event.
        Assert.Equal("YETİ TV", Kit.Open<EventsDialog>().titleText.text);
        Press(d => d.onPlayClick());
        Assert.True(Kit.RunTo("TVShow"));
        // 8500 is the starting 10000 less the 1500 the show costs, the same charge the settle test
        // subtracts.
        Assert.Equal(8500, Common.cash);
        Assert.Equal(1, Common.daysPassed);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TvShowSettleMovesVotesAndPassesTheDay()
    {
        Screens.NewGame();
        Data.json["defaults"]["events"].SetField("ratio", 0); // no random event on the new day
        HQ hq = Screens.BuildHQ();
        float votes = Common.getVotes("İSTANBUL");
        hq.onTVShowClick();
        // Settling with perfect: true is expected to report exactly 100 percent success.
        Assert.Equal(100f, Kit.Settle(perfect: true));
        Assert.Equal(votes + 0.01f, Common.getVotes("İSTANBUL"), 4); // (100 - 50) * vote 1 / 50 percent
        // Settling ends the day: daysLeft drops from 30 and daysPassed stays 0, while the play
        // path leaves daysPassed at 1.
        Assert.Equal(29, Common.daysLeft);
        Assert.Equal(0, Common.daysPassed);
        Assert.Equal(10000 - 1500 + 150, Common.cash); // ANKARA's city HQ pays for the day
        // A perfect settle also counts one tvPerfect in the player's score data.
        Assert.Equal(1, ScoreUtils.playerData["tvPerfect"].i);
        Assert.Equal("HQ", Kit.Scene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TvShowCancelOrShortCashChangesNothing()
    {
        Screens.NewGame();
        HQ hq = Screens.BuildHQ();
        hq.onTVShowClick();
        // Cancel closes the dialog without charging or using up a day.
        Press(d => d.onCancelClick());
        Assert.Null(Kit.Open<EventsDialog>());
        Assert.Equal(10000, Common.cash);
        Assert.Equal(30, Common.daysLeft);

        // With 1000 cash, below the 1500 cost, the click shows the not-enough-cash message and no
        // event dialog.
        Common.cash = 1000;
        hq.onTVShowClick();
        Engine.Run(0.5f);
        Assert.Null(Kit.Open<EventsDialog>());
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Message.messageText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CouncilPlayLoadsTheCouncilAndCharges()
    {
        Screens.NewGame();
        Screens.BuildHQ().onCouncilClick();
        Engine.Run(0.5f);
        Press(d => d.onPlayClick());
        Assert.True(Kit.RunTo("Council"));
        // The council costs 2000 of the starting 10000 and sets councilDaysLeft to 30.
        Assert.Equal(8000, Common.cash);
        Assert.Equal(30, Common.councilDaysLeft);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CouncilSettleMovesVotesThenWaitsItsDays()
    {
        Screens.NewGame();
        HQ hq = Screens.BuildHQ();
        float votes = Common.getVotes("İSTANBUL");
        hq.onCouncilClick();
        float success = Kit.Settle();
        // Expected change is (success - 50) * weight 1 / 50 in percent, then / 100 as a share. For
        // example, success 75 gives 25 / 50 / 100 = +0.005.
        Assert.Equal(votes + (success - 50) * 1 / 50 / 100, Common.getVotes("İSTANBUL"), 4);
        Assert.Equal(8000, Common.cash);
        Assert.Equal(30, Common.councilDaysLeft);

        // A second council right after the first is refused with the wait message formatted with
        // 5.
        hq.onCouncilClick();
        Engine.Run(0.5f);
        Assert.Null(Kit.Open<EventsDialog>());
        Assert.Equal(string.Format(Kit.Msg("WAIT_FOR_COUNCIL"), 5), Message.messageText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OppositionGetsNoCouncilNorBalance()
    {
        // With bus: 1, both the council and balance clicks are refused with the ruler-required
        // messages, and nothing is charged.
        Screens.NewGame(bus: 1);
        HQ hq = Screens.BuildHQ();
        hq.onCouncilClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("YOU_NEED_TO_BE_RULER_FOR_COUNCIL"), Message.messageText.text);
        // Dismisses the first message so that the one read next belongs to the balance click.
        Kit.Answer();
        hq.onBalanceClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("YOU_NEED_TO_BE_RULER_FOR_BALANCE"), Message.messageText.text);
        Assert.Null(Kit.Open<EventsDialog>());
        Assert.Null(Kit.Open<BalanceDialog>());
        Assert.Equal(10000, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BoardDayCannotBeSkippedAndSettleMovesVotes()
    {
        Screens.NewGame();
        // With daysLeft at 25, just building the HQ opens the board event, with no click.
        Common.daysLeft = 25;
        Screens.BuildHQ();
        EventsDialog board = Kit.Open<EventsDialog>();
        Assert.Equal("KURULTAY", board.titleText.text);
        Assert.False(board.cancelButton.activeSelf);
        float votes = Common.getVotes("İSTANBUL");
        float success = Kit.Settle();
        Assert.Equal(votes + (success - 50) * 1 / 50 / 100, Common.getVotes("İSTANBUL"), 4);
        // Settling records boardDay as 15, and checkBoardDay then reports false, so the board is
        // not offered again.
        Assert.Equal(15, Common.boardDay);
        Assert.False(Common.checkBoardDay());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BoardPlayLoadsTheBoard()
    {
        Screens.NewGame();
        Common.daysLeft = 25;
        Screens.BuildHQ();
        Press(d => d.onPlayClick());
        Assert.True(Kit.RunTo("Board"));
        // Playing the board instead records boardDay as 25, the daysLeft set above.
        Assert.Equal(25, Common.boardDay);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------- Map events

    static Map MapWith(string city)
    {
        // Builds the map and selects the named city's GameObject, so the road trip and HQ buttons
        // act on that city.
        Map map = Screens.BuildMap();
        map.selectCityByGameObject(GameObject.Find(city));
        return map;
    }

    [Fact]
    public void RoadTripPlayLoadsTheRaceToTheCity()
    {
        Screens.NewGame();
        MapWith("İZMİR").onRoadTripClick();
        Engine.Run(0.5f);
        Press(d => d.onPlayClick());
        Assert.True(Kit.RunTo("Game"));
        // The trip to İZMİR loads the race at level 3, costs 500 of the 10000 and uses a day.
        Assert.Equal("İZMİR", GameManager.goingToCityName);
        Assert.Equal(3, Common.selectedLevel);
        Assert.Equal(9500, Common.cash);
        Assert.Equal(29, Common.daysLeft);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RoadTripSettleMovesThereAndMarksTheCity()
    {
        Screens.NewGame();
        float votes = Common.getVotes("İZMİR");
        MapWith("İZMİR").onRoadTripClick();
        Engine.Run(0.5f);
        float success = Kit.Settle();
        Assert.True(Kit.RunTo("Map"));
        // The road trip weight is 2: success 75 gives 25 * 2 / 50 / 100 = +0.01 for İZMİR.
        Assert.Equal(votes + (success - 50) * 2 / 50 / 100, Common.getVotes("İZMİR"), 4);
        Assert.Equal("İZMİR", Common.currentCity);
        Assert.Equal(29, Common.daysLeft);
        // Arriving in a new city resets mitingDone, so the rally is available again.
        Assert.False(Map.mitingDone);
        Assert.True(Screens.Node("İZMİR").roadDone.activeSelf);
        Assert.True(Map.instance.leftMenuItems[1].activeSelf); // the rally is offered in the new city
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RallyPlayLoadsTheRallyOfTheCurrentCity()
    {
        Screens.NewGame();
        // The rally uses the current city, ANKARA at a new game, and that city's level. It costs
        // 1000.
        Screens.BuildMap().onMitingClick();
        Engine.Run(0.5f);
        Press(d => d.onPlayClick());
        Assert.True(Kit.RunTo("Miting"));
        Assert.Equal(Common.getCityLevel("ANKARA"), Common.selectedLevel);
        Assert.Equal(9000, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RallySettleMovesVotesAndIsDoneForTheDay()
    {
        Screens.NewGame(city: "İZMİR"); // no home-town bonus in ANKARA
        float votes = Common.getVotes("ANKARA");
        Map map = Screens.BuildMap();
        Assert.True(map.leftMenuItems[1].activeSelf);
        map.onMitingClick();
        float success = Kit.Settle();
        Assert.True(Kit.RunTo("Map"));
        // The rally weight is 5: success 60 gives 10 * 5 / 50 / 100 = +0.01 for ANKARA.
        Assert.Equal(votes + (success - 50) * 5 / 50 / 100, Common.getVotes("ANKARA"), 4);
        Assert.True(Map.mitingDone);
        Assert.Equal(9000, Common.cash);
        Assert.True(Screens.Node("ANKARA").mitingDone.activeSelf);
        // Once the rally is done, its menu item is hidden for the rest of the day.
        Assert.False(Map.instance.leftMenuItems[1].activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FreeModeRoadTripSettleGivesTheCityTheSettledShare()
    {
        // In mode 2, after the road trip İZMİR's share equals success / 100, and the trip costs no
        // cash.
        Screens.NewGame(mode: 2);
        Screens.BuildMapFree().selectCityByGameObject(GameObject.Find("İZMİR"));
        Assert.True(MapFree.instance.leftMenuItems[0].activeSelf);
        MapFree.instance.onRoadTripClick();
        float success = Kit.Settle();
        Assert.True(Kit.RunTo("MapFree"));
        Assert.Equal(success / 100, Common.getVotes("İZMİR"), 3);
        Assert.Equal("İZMİR", Common.currentCity);
        Assert.Equal(29, Common.daysLeft);
        Assert.Equal(10000, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MapRefreshLabelsEveryCityAndMarksHqTripAndRally()
    {
        // Property flags are set before the map is built, so its refresh has to reflect them.
        Screens.NewGame(leader: 0);
        Common.setPropertyForCity("İZMİR", "roadTrip");
        Common.setPropertyForCity("BURSA", "miting");
        Common.setPropertyForCity("BURSA", "roadTrip");
        Common.setPropertyForCity("KONYA", "cityHQ1");
        Map map = Screens.BuildMap();
        // Every city node is labelled with its own name.
        foreach (string city in Screens.Cities) Assert.Equal(city, Screens.Node(city).nodeText.text);
        MapNode ankara = Screens.Node("ANKARA"), izmir = Screens.Node("İZMİR"), bursa = Screens.Node("BURSA"),
            konya = Screens.Node("KONYA"), adana = Screens.Node("ADANA");
        Assert.True(ankara.spriteHQ.gameObject.activeSelf);
        // ANKARA's HQ flag has the base scale, while KONYA's cityHQ1 flag is stretched to 125 in
        // y.
        Assert.Equal(new Vector3(100, 100, 100), ankara.spriteHQ.transform.localScale);
        Assert.Equal(new Vector3(100, 125, 100), konya.spriteHQ.transform.localScale);
        Assert.True(izmir.roadDone.activeSelf && !izmir.mitingDone.activeSelf && !izmir.spriteHQ.gameObject.activeSelf);
        Assert.True(!bursa.roadDone.activeSelf && bursa.mitingDone.activeSelf);
        Assert.False(adana.roadDone.activeSelf || adana.mitingDone.activeSelf || adana.spriteHQ.gameObject.activeSelf);
        // The leader figure is parented to ANKARA, and with leader 0 the second gender object
        // stays hidden.
        Assert.Equal(GameObject.Find("ANKARA").transform, map.liderTransform.parent);
        Assert.False(map.liderGenders[1].activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BuildingACityHqChargesMarksAndThenOpensTheCity()
    {
        Screens.NewGame();
        Map map = MapWith("İZMİR");
        // Building needs a confirmation, answered by Kit.Answer, and costs 3000, leaving 7000. The
        // button text then switches from building to viewing the city.
        Assert.Equal("İL MERKEZİ KUR", map.buildHQButtonText.text);
        map.onBuildHQClick();
        Engine.Run(0.5f);
        Kit.Answer();
        Engine.Run(0.5f);
        Assert.Equal(7000, Common.cash);
        Assert.True(Common.hasPropertyForCity("İZMİR", "cityHQ"));
        Transform flag = Screens.Node("İZMİR").spriteHQ.transform;
        Assert.True(flag.gameObject.activeSelf);
        Assert.Equal(new Vector3(100, 100, 100), flag.localScale);
        Assert.Equal("ŞEHRİ GÖR", map.buildHQButtonText.text);

        // The second click on the same button opens the City scene for İZMİR without a further
        // charge.
        map.onBuildHQClick();
        Assert.True(Kit.RunTo("City"));
        Assert.Equal("İZMİR", City.selectedCity);
        Assert.Equal(7000, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------- Leader

    [Fact]
    public void LeaderChosenFromSelectBusGoesOnToHq()
    {
        Screens.HQScene();
        Screens.BuildSelectBus().onSelectBusClick();
        Engine.Run(0.5f);
        LeaderSelect select = Kit.Open<LeaderSelect>();
        // A name of only spaces is rejected, and the selector stays open.
        select.nameField.text = "  ";
        select.onOkClick();
        Engine.Run(0.5f);
        Assert.NotNull(Kit.Open<LeaderSelect>());

        select.onLeaderClick(1);
        // The name is expected to be trimmed to "ALİ", and onNextCityClick moves the leader city
        // on to İZMİR.
        select.nameField.text = " ALİ ";
        select.onNextCityClick();
        select.onOkClick();
        Assert.True(Kit.RunTo("HQ"));
        Assert.Equal(1, Common.selectedLeader);
        Assert.Equal("ALİ", Common.selectedLeaderName);
        Assert.Equal("İZMİR", Common.selectedLeaderCity);
        Assert.Null(Kit.Open<LeaderSelect>());
        Assert.True(HQ.instance.leaderGamobjects[1].activeSelf && !HQ.instance.leaderGamobjects[0].activeSelf);
        Assert.True(Common.hasPropertyForCity("ANKARA", "cityHQ"));
        // The startGame.php request goes out after the scene change, so the code polls for up to 5
        // seconds. Requests is read under its lock, both while polling and while taking the last
        // body.
        Assert.True(Engine.RunUntil(() => { lock (Kit.Server.Requests) return Kit.Server.Requests.Any(r => r.path.EndsWith("startGame.php")); }, 5));
        JSONObject sent;
        lock (Kit.Server.Requests) sent = JSONObject.Create(Kit.Server.Requests.Last(r => r.path.EndsWith("startGame.php")).json);
        Assert.Equal("ALİ", sent["leaderName"].str);
        Assert.Equal("İZMİR", sent["leaderCity"].str);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HqFirstStartAsksForTheLeadersName()
    {
        // An empty leaderName makes the HQ open the leader selector on start, with the stored
        // leader 1's image at full scale.
        Screens.NewGame(leader: 1, leaderName: "");
        HQ hq = Screens.BuildHQ();
        Engine.Run(0.5f);
        LeaderSelect select = Kit.Open<LeaderSelect>();
        Assert.Equal(Vector3.one, select.leaderImages[1].transform.localScale);
        int gameId = Common.gameId;
        select.nameField.text = "AYŞE";
        select.onLeaderClick(0);
        select.onOkClick();
        Engine.Run(0.5f);
        Assert.Null(Kit.Open<LeaderSelect>());
        Assert.Equal("AYŞE", Common.selectedLeaderName);
        Assert.Equal(0, Common.selectedLeader);
        Assert.True(hq.leaderGamobjects[0].activeSelf && !hq.leaderGamobjects[1].activeSelf);
        // Naming the leader here keeps the existing gameId, which is already set and not -1.
        Assert.Equal(gameId, Common.gameId);
        Assert.NotEqual(-1, gameId);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------- Message

    [Fact]
    public void MessageShownWhileAnotherShrinksStillResumesTheGame()
    {
        Kit.Open("HQ");
        MessageDialog.show("first");
        Engine.Run(0.5f);
        Message.oOkClick();
        MessageDialog.show("second"); // comes while the first one shrinks
        Engine.Run(0.5f);
        // The second show arrived while the first was closing. It is expected to be displayed,
        // with time kept paused at scale 0 until it is answered.
        Assert.Equal("second", Kit.Shown());
        Assert.Equal(0f, Time.timeScale);
        Kit.Answer();
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------- Balance and leaderboard

    [Fact]
    public void BalanceListsBuildingsAndTakesExtraTaxOnceADay()
    {
        Screens.NewGame();
        // Expected table: one OKUL at -30, two PARK rows merged into count 2 at 40, and one
        // STADYUM at 100, sorted by name. Their sum gives the daily income of 110.
        Common.setBuildingForCity("İZMİR", "slot0", "park", 30, 2);
        Common.setBuildingForCity("İZMİR", "slot1", "school", 30, 1);
        Common.setBuildingForCity("BURSA", "slot0", "park", 30, 2);
        Common.setBuildingForCity("BURSA", "bigSlot0", "stadium", 30, 1);
        BalanceDialog prefab = Kit.Prefabs.balanceDialogPrefab;
        // Gives the prefab a row template whose rows hold three texts, matching what Rows reads.
        prefab.rowTemplate = Screens.Row(prefab.transform, 3);
        HQ hq = Screens.BuildHQ();
        hq.onBalanceClick();
        Engine.Run(0.5f);
        BalanceDialog balance = Kit.Open<BalanceDialog>();
        Assert.Equal(new[] { new[] { "OKUL", "1", "-30" }, new[] { "PARK", "2", "40" }, new[] { "STADYUM", "1", "100" } }, Rows(balance.rowTemplate));
        Assert.Equal("110", balance.dailyIncomeText.text);
        Assert.True(balance.extraTaxButton.interactable);
        // Two clicks add 110 only once (10000 + 110 = 10110), and the button becomes
        // non-interactable. Reopening on the same day keeps it disabled.
        balance.onExtraTaxClick();
        balance.onExtraTaxClick();
        Assert.Equal(10110, Common.cash);
        Assert.False(balance.extraTaxButton.interactable);
        balance.onCloseClick();
        Engine.Run(0.5f);
        hq.onBalanceClick();
        Engine.Run(0.5f);
        Assert.False(Kit.Open<BalanceDialog>().extraTaxButton.interactable);
        Kit.Open<BalanceDialog>().onCloseClick();
        Engine.Run(0.5f);

        // After the day ends, the extra tax is offered again. Cash is captured first because
        // ending the day also pays the city HQ.
        hq.onEndTurnClick();
        Engine.Run(0.5f);
        Kit.Answer();
        Assert.Equal(29, Common.daysLeft);
        hq.onBalanceClick();
        Engine.Run(0.5f);
        int cash = Common.cash;
        Kit.Open<BalanceDialog>().onExtraTaxClick();
        Assert.Equal(cash + 110, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Sets up and opens the SelectMode scene and returns the menu found in it.
    /// </summary>
    static SelectMode OpenSelectMode()
    {
        Screens.SelectModeScene();
        Kit.Open("SelectMode");
        return UnityEngine.Object.FindObjectOfType<SelectMode>();
    }

    [Fact]
    public void LeaderboardShowsTheServersScoresOfTheMode()
    {
        Screens.NewGame(leaderName: "ALİ");
        LeaderboardDialog prefab = Kit.Prefabs.leaderboardDialogPrefab;
        prefab.rowTemplate = Screens.Row(prefab.transform, 4);
        SelectMode menu = OpenSelectMode();
        bool sent = false;
        // The player's 500 score is posted and awaited first, so the server holds it before the
        // board asks for scores.
        DBManager.sendScore(500, 0.4f, r => sent = r.state);
        Assert.True(Engine.RunUntil(() => sent, 5));
        lock (Kit.Server.Scores)
        {
            // Only mode 0 entries are expected on the board, sorted by score: VELİ's 900 first,
            // then the player's 500. The mode 1 entry of 9999 is left out.
            Kit.Server.Scores.Add(new GameServer.ScoreEntry { mode = 0, score = 900, leader = "VELİ", party = "YENİ", partyId = 11 });
            Kit.Server.Scores.Add(new GameServer.ScoreEntry { mode = 1, score = 9999, leader = "KOLAY", party = "" });
        }
        menu.onLeaderboardClick();
        LeaderboardDialog board = Kit.Open<LeaderboardDialog>();
        // Rows appear only after the server answers, so the code polls for up to 5 seconds.
        Assert.True(Engine.RunUntil(() => Rows(board.rowTemplate).Length > 0, 5));
        Assert.Equal(new[] { new[] { "1", "VELİ", "YENİ", "900" }, new[] { "2", "ALİ", "KYP", "500" } }, Rows(board.rowTemplate));
        Assert.Null(Kit.Open<ActivityIndicator>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LeaderboardOfflineClosesAndSaysSo()
    {
        SelectMode menu = OpenSelectMode();
        // With no network, the board is expected to close and show the error message, with no
        // activity indicator left open.
        Application.internetReachability = NetworkReachability.NotReachable;
        menu.onLeaderboardClick();
        Engine.Run(0.5f);
        Assert.Null(Kit.Open<LeaderboardDialog>());
        Assert.Null(Kit.Open<ActivityIndicator>());
        Assert.Equal("HATA", Message.titleText.text);
        Assert.Equal(Kit.Msg("CHECK_CONNECTIVITY"), Message.messageText.text);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------- Player-made party

    static PartyCreator Creator => Kit.Open<PartyCreator>();

    /// <summary>
    /// Sets both party name fields and fires each end-edit handler, as a user's edit would.
    /// </summary>
    static void NameParty(string shortName, string longName)
    {
        Creator.partyNameFields[0].text = shortName;
        Creator.onPartyShortFieldEndEdit();
        Creator.partyNameFields[1].text = longName;
        Creator.onPartyLongFieldEndEdit();
    }

    [Fact]
    public void SelectBusChecksTheNewPartysName()
    {
        SelectBusMenu menu = Screens.BuildSelectBus();
        // onLeftClick selects bus 11, which these tests use as the player-made party.
        menu.onLeftClick();
        Assert.Equal(11, Common.selectedBus);
        menu.onSelectBusClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("PARTY_NAME_EMPTY"), Message.messageText.text);
        Kit.Answer();

        // " kyp" is refused as an existing name, so the check must ignore the leading space and
        // letter case.
        NameParty(" kyp", "Kırmızı Yol Partisi");
        menu.onSelectBusClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("PARTY_NAME_ALREADY_EXIST"), Message.messageText.text);
        Kit.Answer();
        // Four seconds later there is still no leader selector, and the scene is still SelectBus.
        Engine.Run(4f);
        Assert.Null(Kit.Open<LeaderSelect>());
        Assert.Equal("SelectBus", Kit.Scene);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Simulates a relaunch: quits the engine, resets the kit and points persistentDataPath at the
    /// saved data. It then registers scenes and runs the splash until the given scene loads or 30
    /// seconds pass. It returns the scene actually reached, so callers can compare.
    /// </summary>
    static string NextStart(string dataPath, string scene)
    {
        Engine.Quit();
        Kit.Fresh();
        Application.persistentDataPath = dataPath;
        Screens.HQScene();
        Screens.SelectModeScene();
        Screens.OpenSplash();
        Kit.RunTo(scene, 30);
        return Kit.Scene;
    }

    [Fact]
    public void PlayerMadePartyImagesAreFoundOnTheNextStart()
    {
        Screens.HQScene();
        Screens.SelectModeScene();
        Screens.SelectBusScene();
        Screens.OpenSplash();
        Assert.True(Kit.RunTo("SelectMode"));
        UnityEngine.Object.FindObjectOfType<SelectMode>().onSelectModeClick(0);
        Assert.True(Kit.RunTo("SelectBus"));
        UnityEngine.Object.FindObjectOfType<SelectBusMenu>().onLeftClick();
        NameParty("YENİ", "Yeni Parti");
        Creator.onTabClick(0);
        // Clicks child 2 + 3 of the colour tab, and the assert confirms it selects colour 3.
        Creator.contents.GetChild(2 + 3).GetComponent<PartyCreatorItem>().onClick();
        Assert.Equal(3, PartyCreator.selectedColor1);
        UnityEngine.Object.FindObjectOfType<SelectBusMenu>().onSelectBusClick();
        Engine.Run(0.5f);
        Kit.Open<LeaderSelect>().nameField.text = "ALİ";
        Kit.Open<LeaderSelect>().onOkClick();
        Assert.True(Kit.RunTo("HQ"));
        // The new party's bus texture is 512 wide, and the logo, bus and flag images are written
        // as _0 PNG files in persistentDataPath.
        Assert.Equal(512, PrefabsCache.instance.busTextures[11].width);
        string data = Application.persistentDataPath;
        foreach (string f in new[] { "partyLogo_0.png", "partyBus_0.png", "partyFlag_0.png" })
            Assert.True(File.Exists(Path.Combine(data, f)), f);
        Assert.Empty(Engine.Exceptions);

        // On relaunch, slot 11 is restored with its textures and name, and the start goes straight
        // to HQ with no leader prompt.
        Assert.Equal("HQ", NextStart(data, "HQ"));
        Assert.Equal(11, Common.selectedBus);
        Assert.Equal(512, PrefabsCache.instance.busTextures[11].width);
        Assert.Equal(256, PrefabsCache.instance.partyLogoSprites[11].texture.width);
        Assert.Equal(256, PrefabsCache.instance.partyFlags[11].height);
        Assert.Equal("YENİ", Data.parties.list[11]["name"].str);
        Assert.Null(Kit.Open<LeaderSelect>());
        Assert.Empty(Engine.Exceptions);

        // Without the flag file, the next start stops at SelectMode instead of HQ.
        File.Delete(Path.Combine(data, "partyFlag_0.png"));
        Assert.Equal("SelectMode", NextStart(data, "SelectMode"));
        Assert.Empty(Engine.Exceptions);
    }
}
