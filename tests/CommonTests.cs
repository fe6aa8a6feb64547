/*
 * Checks the campaign rules kept in Common against the game's JSON data. It covers resetting a
 * game, the daily tick that pays cash and moves vote shares, vote redistribution, city and
 * national surveys, random events, restarting a voting period, the board-day cycle and the final
 * score. Every test starts from NewGame, or from resetGame through it, which sets mode and bus
 * before the reset. Share turns the fractions from getVotes into percentages, so 0.188 is compared
 * as 18.8. Each test ends by asserting that Engine.Exceptions is empty, so any exception logged
 * during the scenario fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CommonTests : GameTest
{
    /// <summary>
    /// Party short names in party-id order. Tests use its Length as the party count, and Skip(1) as
    /// every party except id 0.
    /// </summary>
    static readonly string[] Parties = { "KYP", "ÇSP", "GYP", "BÇP", "YOP", "ŞKP", "TÖP", "HAP", "ÜBP", "PMP", "EKP" };

    /// <summary>
    /// Mode and bus are assigned before resetGame because the reset result depends on them:
    /// NewGame(3, 1) starts with empty cities, while the default call does not.
    /// </summary>
    static void NewGame(int bus = 0, int mode = 0)
    {
        Common.selectedGameMode = mode;
        Common.selectedBus = bus;
        Common.setPrivateTurkeyNull();
        Common.resetGame();
    }

    /// <summary>
    /// With the default -1 this reads the player's own party, because that is the share addVotes
    /// moves and the share the tests check against it.
    /// </summary>
    static float Share(string city, int party = -1) => Common.getVotes(city, party) * 100f;
    /// <summary>
    /// After any redistribution, a city's shares across all party ids should add up to 100 within
    /// two decimals.
    /// </summary>
    static float Sum(string city) => Enumerable.Range(0, Data.parties.Count).Sum(p => Share(city, p));
    static float[] Shares(string city) => Enumerable.Range(0, Data.parties.Count).Select(p => Share(city, p)).ToArray();

    /// <summary>
    /// A ratio of 100 makes randomEvent fire whenever it is allowed to. A one-element randomEvents
    /// array makes the given event the only one it can pick.
    /// </summary>
    static void OnlyEvent(string json)
    {
        Data.json["defaults"]["events"].SetField("ratio", 100);
        Data.json.SetField("randomEvents", JSONObject.Create("[" + json + "]"));
    }

    /// <summary>
    /// Returns null when no newspaper is open, which the opposition test relies on.
    /// </summary>
    static NewsPaperDialog News() => Kit.Open<NewsPaperDialog>();

    [Fact]
    public void NewGameStartsFromDefaults()
    {
        // Dirty the state first, so the asserts after NewGame prove that the reset clears cash,
        // days, city, items, buildings, votes and board day.
        Common.selectedBus = 1;
        Common.cash = 5; Common.daysLeft = 3; Common.currentCity = "SİNOP";
        Common.buyItem("skin1");
        Common.setBuildingForCity("BURSA", "slot0", "park", 30, 2);
        Common.addVotes(20, "BURSA");
        Common.nextBoardDay();

        NewGame(1);

        Assert.Equal(10000, Common.cash);
        Assert.Equal(30, Common.daysLeft);
        Assert.Equal(0, Common.daysPassed);
        Assert.Equal("ANKARA", Common.currentCity);
        Assert.True(Common.hasPropertyForCity("ANKARA", "cityHQ"));
        Assert.False(Common.hasPropertyForCity("BURSA", "cityHQ"));
        Assert.False(Common.checkItem("skin1"));
        Assert.Null(Common.getBuildingForCity("BURSA", "slot0"));
        // This is Bursa's seeded starting share; the 20 points added before the reset are gone.
        Assert.Equal(18.8f, Share("BURSA"), 3);
        Assert.False(Common.iAmTheRuler);
        Assert.Equal(0, Common.theRulerPartyId);
        Assert.Equal(25, Common.boardDay);
        Assert.Equal(-1, Common.selectedLeader);
        Assert.False(Common.hasStarted);
        // Surveys are tagged with the daysLeft value at the time they are taken, so at the start
        // every city and the national survey read 30.
        Assert.Equal(30, Common.latestSurveyDay());
        foreach (string city in Common.turkiye.keys)
        {
            Assert.Equal(30, Common.latestSurveyDay(city));
            Assert.Equal(Common.getCityChamp(city), Common.getCityChampSurvey(city));
            Assert.Equal(Common.getVotes(city), Common.getVotesSurvey(city), 4);
        }
        // The reset stores the national share both as startVotes and as previousVotes; the score
        // later measures gains from startVotes.
        float national = Common.getVotesForTurkiye();
        Assert.Equal(national, ScoreUtils.playerData["startVotes"].f, 3);
        Assert.Equal(national, Common.previousVotes, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NextDayPaysHqAndBuildingsAndMovesVotes()
    {
        NewGame();
        // Putting the leader city in Sinop keeps the leader-city bonus out of every city checked
        // below.
        Common.selectedLeaderCity = "SİNOP";
        Common.setBuildingForCity("İZMİR", "slot0", "park", 30, 2);
        Common.setBuildingForCity("İZMİR", "bigSlot0", "stadium", 60, 0);
        Common.setPropertyForCity("BURSA", "cityHQ");
        Common.setPropertyForCity("BURSA", "cityHQ2");
        float ankara = Share("ANKARA"), izmir = Share("İZMİR"), bursa = Share("BURSA"), konya = Share("KONYA");
        int cash = Common.cash;

        Common.nextDay();

        // Of the expected gain, 2 * 150 still arrives after iAmTheRuler is set to false. The extra
        // 20 + 100 stops once the player no longer rules, together with İzmir's building-driven
        // vote gain.
        Assert.Equal(cash + 2 * 150 + 20 + 100, Common.cash);
        Assert.Equal(ankara + 0.2f, Share("ANKARA"), 3);
        Assert.Equal(bursa + 0.2f, Share("BURSA"), 3);
        Assert.Equal(izmir + 0.2f + 0.6f, Share("İZMİR"), 3);
        // Konya has neither an HQ nor a building, so its share does not move.
        Assert.Equal(konya, Share("KONYA"), 3);
        Assert.Equal(100f, Sum("İZMİR"), 2);

        Common.iAmTheRuler = false;
        cash = Common.cash; izmir = Share("İZMİR");
        Common.nextDay();
        Assert.Equal(cash + 2 * 150, Common.cash);
        Assert.Equal(izmir, Share("İZMİR"), 3);

        konya = Share("KONYA");
        // Passing true costs Konya 2 percent of its own share, not 2 points. For example, 20
        // becomes 19.6.
        Common.nextDay(true);
        Assert.Equal(konya - konya * 0.02f, Share("KONYA"), 3);

        // In mode 2, with the extra-tax flag set, the day pays nothing and clears the flag.
        Common.isExtraTaxTaken = true;
        Common.selectedGameMode = 2;
        cash = Common.cash;
        Common.nextDay();
        Assert.False(Common.isExtraTaxTaken);
        Assert.Equal(cash, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AddVotesKeepsSharesAt100AndRespectsTheCap()
    {
        NewGame();
        Common.selectedLeaderCity = "ERZURUM";
        float[] before = Shares("İZMİR");
        Common.addVotes(5, "İZMİR");
        float[] after = Shares("İZMİR");
        // Party 0 gains exactly 5 points, and the other parties shrink in proportion. Example:
        // party 0 going from 20 to 25 turns a 16 share into 75 * 16 / 80 = 15.
        Assert.Equal(before[0] + 5, after[0], 3);
        for (int p = 1; p < Parties.Length; p++)
            Assert.Equal((100 - after[0]) * before[p] / (100 - before[0]), after[p], 3);

        // Without a city argument, addVotes uses currentCity. Minus 100 clamps at 0, and the rest
        // is refilled to 100.
        Common.currentCity = "BURSA";
        Common.addVotes(-100);
        Assert.Equal(0f, Share("BURSA"));
        Assert.Equal(100f, Sum("BURSA"), 2);

        // A +100 push stops near 79, so there is a cap. The third argument raises the cap to 90,
        // and once a city sits at its cap a further gain changes nothing.
        Common.addVotes(100, "KONYA");
        Assert.InRange(Share("KONYA"), 78f, 80f);
        Assert.Equal(100f, Sum("KONYA"), 2);
        Common.addVotes(100, "KONYA", 90);
        float high = Share("KONYA");
        Assert.InRange(high, 88f, 90f);
        Common.addVotes(1, "KONYA");
        Assert.Equal(high, Share("KONYA"), 3);

        Common.addVotes(1, "ERZURUM");
        // The extra 0.5 over the 1 point added comes from ERZURUM being selectedLeaderCity.
        Assert.Equal(27.2f + 1 + 0.5f, Share("ERZURUM"), 3);
        Assert.Equal(100f, Sum("ERZURUM"), 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EmptyCitiesOutsideCasualAreSeededBySplit()
    {
        // Mode 1 is not casual, so every city starts with no votes at all.
        NewGame(3, 1);
        Assert.All(Common.turkiye.keys, c => Assert.False(Common.hasVotesForCity(c)));
        Assert.Equal(3, Common.getCityChampSurvey("İSTANBUL"));

        // Adding votes to an empty city gives the player exactly 10 and spreads the remaining 90
        // over the other parties, each getting a positive share.
        Common.addVotes(10, "ANTALYA");
        Assert.Equal(10f, Share("ANTALYA"), 3);
        Assert.All(Shares("ANTALYA"), s => Assert.True(s > 0));
        Assert.Equal(100f, Sum("ANTALYA"), 2);

        // Filling the still-empty cities makes each of them sum to 100 but gives the player
        // nothing, as Sinop shows.
        Common.checkAndFillEmptyCities();
        foreach (string city in Common.turkiye.keys)
            Assert.Equal(100f, Sum(city), 2);
        Assert.Equal(0f, Share("SİNOP"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CityAndNationalSurveys()
    {
        NewGame(1);
        Common.daysLeft = 29;
        // A city survey retags only that city with day 29; Bursa and the national latest day stay
        // at 30.
        Common.makeSurvey("İZMİR");
        Assert.Equal(29, Common.latestSurveyDay("İZMİR"));
        Assert.Equal(30, Common.latestSurveyDay("BURSA"));
        Assert.Equal(30, Common.latestSurveyDay());
        // The survey differs from the true fraction by at most 0.03, which is 3 points.
        Assert.InRange(Common.getVotesSurvey("İZMİR") - Common.getVotes("İZMİR"), -0.03f, 0.03f);
        Assert.Equal(0, Common.getCityChampSurvey("İZMİR"));
        // The sorted survey lists every party by descending "oran", with party 0 first in İzmir.
        JSONObject sorted = Common.getAllVotesForCitySurvey("İZMİR");
        Assert.Equal(Parties.Length, sorted.Count);
        Assert.Equal(0, sorted[0]["id"].i);
        for (int k = 1; k < sorted.Count; k++) Assert.True(sorted[k - 1]["oran"].f >= sorted[k]["oran"].f);

        Common.addVotes(100, "SİNOP", 100);
        Common.daysLeft = 28;
        // A national survey retags every city with the current day.
        Common.makeSurvey();
        Assert.Equal(28, Common.latestSurveyDay());
        Assert.All(Common.turkiye.keys, c => Assert.Equal(28, Common.latestSurveyDay(c)));
        Assert.InRange(Common.getVotesSurvey("SİNOP") * 100, 78f, 80f);
        Assert.Equal(1, Common.getCityChampSurvey("SİNOP"));
        // Every city except Sinop gets the same survey offset as Ankara, within 0.02.
        float shift = Common.getVotesSurvey("ANKARA") - Common.getVotes("ANKARA");
        Assert.InRange(shift, -0.02f, 0.02f);
        foreach (string city in Common.turkiye.keys.Where(c => c != "SİNOP"))
            Assert.Equal(shift, Common.getVotesSurvey(city) - Common.getVotes(city), 4);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RandomEventCityLeaksMakesASurvey()
    {
        Kit.Open("HQ");
        NewGame();
        OnlyEvent("{\"event\":\"cityLeaks\",\"title\":\"{0} İLİNDE SIZAN ANKET\",\"detail\":\"{1} kulisi {0}\"}");
        // randomEvent does nothing on day 30; lowering daysLeft lets it run once.
        Common.daysLeft = 29;
        Common.randomEvent();
        Engine.Run(1);

        NewsPaperDialog news = News();
        Assert.NotNull(news);
        // The title template fills {0} with the city, so the leaked city is found by matching the
        // title.
        string city = Common.turkiye.keys.Single(c => news.titleText.text == c + " İLİNDE SIZAN ANKET");
        Assert.Equal(29, Common.latestSurveyDay(city));
        // Exactly one city moves to day 29, and the other 11 keep 30.
        Assert.Equal(11, Common.turkiye.keys.Count(c => Common.latestSurveyDay(c) == 30));
        // {1} names a party other than id 0, and it is the first word of the detail.
        string bad = news.detailText.text.Split(' ')[0];
        Assert.Contains(bad, Parties.Skip(1));
        Assert.Equal(news.detailText.text, bad + " kulisi " + city);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RandomEventDonationPaysOncePerDay()
    {
        Kit.Open("HQ");
        NewGame();
        // A min of 700 and a max of 701 pin the donation to the 700 asserted.
        OnlyEvent("{\"event\":\"donation\",\"min\":700,\"max\":701,\"title\":\"{0} BAĞIŞ\",\"detail\":\"{0} {1} {2}\"}");
        int cash = Common.cash;
        // On the starting day nothing is paid.
        Common.randomEvent();
        Assert.Equal(cash, Common.cash);

        Common.daysLeft = 29;
        Common.randomEvent();
        Assert.Equal(cash + 700, Common.cash);
        Engine.Run(1);
        Assert.EndsWith(" KYP 700", News().detailText.text);
        Assert.Contains(News().titleText.text.Replace(" BAĞIŞ", ""), Common.turkiye.keys);

        // A second call on the same day pays nothing, even after daysLeft is reassigned the same
        // value; only a new day, 28, pays again.
        Common.randomEvent();
        Common.daysLeft = 29;
        Common.randomEvent();
        Assert.Equal(cash + 700, Common.cash);
        Common.daysLeft = 28;
        Common.randomEvent();
        Assert.Equal(cash + 1400, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RandomEventNewsPaper()
    {
        Kit.Open("HQ");
        NewGame();
        OnlyEvent("{\"event\":\"newsPaper\"}");
        // Narrowing the data to one big building and one big slot makes the stadium the only
        // choice.
        Data.json.SetField("buildings", JSONObject.Create("{\"big\":[\"stadium\"]}"));
        Data.json.SetField("buildingSlots", JSONObject.Create("{\"big\":[\"bigSlot0\"]}"));
        Common.daysLeft = 29;
        Common.randomEvent();
        Engine.Run(1);
        Assert.EndsWith(" HAKKINDA KONUŞTU", News().titleText.text);
        Assert.Contains("STADYUM", News().detailText.text);
        // When the player rules, the paper only reports the stadium and nothing is built.
        Assert.All(Common.turkiye.keys, c => Assert.Null(Common.getBuildingForCity(c, "bigSlot0")));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RandomEventNewsPaperAsOppositionRulerBuilds()
    {
        Kit.Open("HQ");
        NewGame(1);
        OnlyEvent("{\"event\":\"newsPaper\"}");
        Data.json.SetField("buildings", JSONObject.Create("{\"big\":[\"stadium\"]}"));
        Data.json.SetField("buildingSlots", JSONObject.Create("{\"big\":[\"bigSlot0\"]}"));
        // With no ruling party, no paper appears.
        Common.theRulerPartyId = -1;
        Common.daysLeft = 29;
        Common.randomEvent();
        Engine.Run(1);
        Assert.Null(News());

        // A ruling party of 2 (GYP in Parties) builds a stadium with life 60 in exactly one city,
        // and the title names that party.
        Common.theRulerPartyId = 2;
        Common.daysLeft = 28;
        Common.randomEvent();
        Engine.Run(1);
        string city = Common.turkiye.keys.Single(c => Common.getBuildingForCity(c, "bigSlot0") != null);
        JSONObject b = Common.getBuildingForCity(city, "bigSlot0");
        Assert.Equal(("stadium", 60), (b["building"].str, b["life"].i));
        Assert.Equal("GYP GENEL BAŞKANI " + city + " ŞEHRİNDE", News().titleText.text);
        Assert.Contains("STADYUM", News().detailText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NextVotesPeriodKeepsCashAndBuildingsAndRestartsTheCampaign()
    {
        NewGame();
        Common.setPropertyForCity("İZMİR", "cityHQ");
        Common.setPropertyForCity("İZMİR", "miting");
        Common.setPropertyForCity("İZMİR", "roadTrip");
        Common.setBuildingForCity("İZMİR", "slot0", "park", 30, 2);
        Common.addVotes(10, "İZMİR");
        // Set up state that the new period must either keep or reset.
        Common.cash = 4321; Common.guards = 2; Common.policeEscort = 1;
        Common.daysLeft = 2; Common.daysPassed = 28; Common.currentCity = "SİNOP";
        Common.nextBoardDay(); Common.councilDaysLeft = 12; Common.resultShown = true; Common.isExtraTaxTaken = true;
        ScoreUtils.addData("racePerfect", 1);
        float izmir = Share("İZMİR");

        // Cash, HQs, buildings and votes carry over. Guards, escort, days, city, board day,
        // council days and flags reset, and the miting and roadTrip properties are removed.
        Common.nextVotesPeriod(false);

        Assert.Equal(4321, Common.cash);
        Assert.Equal((0, 0, 30, 0), (Common.guards, Common.policeEscort, Common.daysLeft, Common.daysPassed));
        Assert.Equal("ANKARA", Common.currentCity);
        Assert.Equal(25, Common.boardDay);
        Assert.Equal(1000, Common.councilDaysLeft);
        Assert.False(Common.resultShown || Common.isExtraTaxTaken || Common.iAmTheRuler);
        Assert.False(Common.hasPropertyForCity("İZMİR", "miting") || Common.hasPropertyForCity("İZMİR", "roadTrip"));
        Assert.True(Common.hasPropertyForCity("İZMİR", "cityHQ") && Common.hasPropertyForCity("ANKARA", "cityHQ"));
        Assert.NotNull(Common.getBuildingForCity("İZMİR", "slot0"));
        Assert.Equal(izmir, Share("İZMİR"), 3);
        // Surveys restart from the true votes at day 30.
        Assert.Equal(30, Common.latestSurveyDay("İZMİR"));
        Assert.Equal(Common.getVotes("İZMİR"), Common.getVotesSurvey("İZMİR"), 4);
        float national = Common.getVotesForTurkiye();
        Assert.Equal(national, Common.previousVotes, 3);
        // Score data is cleared, except that startVotes is set again to the new national share.
        Assert.False(ScoreUtils.playerData.HasField("racePerfect"));
        Assert.Equal(national, ScoreUtils.playerData["startVotes"].f, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BoardDaysCycle()
    {
        NewGame();
        Assert.Equal(25, Common.boardDay);
        Common.daysLeft = 25;
        // checkBoardDay is true when daysLeft equals boardDay. The argument is added first, so 27
        // with -2 gives 25.
        Assert.True(Common.checkBoardDay());
        Common.daysLeft = 27;
        Assert.False(Common.checkBoardDay());
        Assert.True(Common.checkBoardDay(-2));
        int[] seen = new int[4];
        for (int i = 0; i < 4; i++) { Common.nextBoardDay(); seen[i] = Common.boardDay; }
        // The board day steps down by 10 and wraps from 5 back to 25.
        Assert.Equal(new[] { 15, 5, 25, 15 }, seen);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ColorReduceDarkensTheCallersColor()
    {
        Color c = new Color(0.8f, 0.4f, 0.2f);
        // Every channel is multiplied by 0.5 on the caller's own variable: 0.8 becomes 0.4.
        c.reduce(0.5f);
        Assert.Equal(new Color(0.4f, 0.2f, 0.1f), c);
    }

    [Fact]
    public void SmoothCloseDiffWithinToleranceGivesTheRestOfTheWay()
    {
        // A frame is run first so that frame time is set.
        Engine.Frame();
        // The gap of 0.01 is within the 0.1 tolerance, so the whole remaining 0.01 is returned.
        Assert.Equal(0.01f, Helpers.smoothCloseDiff(9.99f, 10f, 1f, 0.1f), 4);
    }

    [Fact]
    public void ResultTalliesScoreFromPlayerData()
    {
        Result2023Dialog prefab = Kit.Prefabs.result2023DialogPrefab;
        // The result dialog reads twelve PartiItem slots, so each slot is created and wired on the
        // prefab before it opens.
        prefab.partyStats = new PartiItem[12];
        for (int i = 0; i < 12; i++)
        {
            PartiItem item = SplashScene.Child(prefab.transform, "party" + i).gameObject.AddComponent<PartiItem>();
            Kit.Wire(item);
            item.percentageRect.gameObject.AddComponent<UnityEngine.UI.Image>();
            prefab.partyStats[i] = item;
        }
        Kit.Open("HQ");
        NewGame();
        float start = ScoreUtils.playerData["startVotes"].f;
        Common.addVotes(10, "İSTANBUL");
        // addData adds up: racePerfect totals 2 + 3 = 5, and passOthers is 4.
        ScoreUtils.addData("racePerfect", 2);
        ScoreUtils.addData("racePerfect", 3);
        ScoreUtils.addData("passOthers", 4);

        Result2023Dialog.show(null);
        // Forty seconds give the dialog time to finish its tally.
        Engine.Run(40);

        float votes = Common.getVotesForTurkiye();
        Assert.Equal(votes, ScoreUtils.votesTotal, 3);
        // Score = votes * 100 + gain since start * 200 + 5 racePerfect * 50 + 4 passOthers * 20.
        Assert.Equal(votes * 100 + (votes - start) * 200 + 5 * 50 + 4 * 20, ScoreUtils.scoreTotal, 1);
        Assert.Equal(0, Common.theRulerPartyId);
        Assert.Empty(Engine.Exceptions);
    }
}
