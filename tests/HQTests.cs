/*
 * Checks the HQ screen's own buttons: ending the day, the board and election days it can lead to,
 * the video reward fallback, the offers badge, and the store and main menu exits. Tests build the
 * HQ through Screens after NewGame, drive it with clicks, Engine.Run and Kit.Answer, and then read
 * Common state and scene objects. NoRandomEvents sets the events ratio to 0 so an ended day opens
 * no random event. Sent counts fake-server requests for one path under the Requests lock.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class HQTests : GameTest
{
    static void NoRandomEvents() => Data.json["defaults"]["events"].SetField("ratio", 0);

    static int Sent(string path)
    {
        lock (Kit.Server.Requests) return Kit.Server.Requests.FindAll(r => r.path == path).Count;
    }

    [Fact]
    public void HQ_EndDayAsksThenPaysTheCityHqAndCountsTheDayDown()
    {
        Screens.NewGame();
        NoRandomEvents();
        HQ hq = Screens.BuildHQ();
        hq.onEndTurnClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("ARE_YOU_SURE_TO_END_DAY"), Kit.Shown());
        // Answering no leaves both the day count and cash untouched.
        Kit.Answer(false);
        Assert.Equal(30, Common.daysLeft);
        Assert.Equal(10000, Common.cash);

        float istanbul = Common.getVotes("İSTANBUL");
        hq.onEndTurnClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.Equal(29, Common.daysLeft);
        Assert.Equal(0, Common.daysPassed);
        // Answering yes pays the city HQ cash from the defaults and shrinks İSTANBUL's share by 2
        // percent.
        Assert.Equal(10000 + Data.json["defaults"]["cityHQ"]["cash"].i, Common.cash);
        Assert.Equal(istanbul * 0.98f, Common.getVotes("İSTANBUL"), 4);
        // A day counter showing 30 appears and is removed within the next 2.5 seconds.
        Assert.Equal("30", hq.daysRoot.GetChild(0).GetChild(0).GetComponent<Text>().text);
        Engine.Run(2.5f);
        Assert.Equal(0, hq.daysRoot.childCount);
        Assert.Null(Object.FindObjectOfType<EventsDialog>());
        Assert.Equal("HQ", Kit.Scene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQ_EndingTheDayBeforeTheBoardOrTheElectionOpensThatDay()
    {
        Screens.NewGame();
        NoRandomEvents();
        // With daysLeft at 26, ending the day lands on the board day, which opens the board event
        // with no cancel button.
        Common.daysLeft = 26;
        HQ hq = Screens.BuildHQ();
        Assert.Null(Object.FindObjectOfType<EventsDialog>());
        hq.onEndTurnClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        EventsDialog board = Object.FindObjectOfType<EventsDialog>();
        Assert.Equal(Kit.Msg("START_BOARD_EVENT"), board.messageText.text);
        Assert.False(board.cancelButton.activeSelf);
        board.onSettleClick();
        Engine.Run(0.5f);

        // From daysLeft 1, ending the day reaches 0. That opens the uncancellable election
        // message, whose yes sets both map result flags and loads Map.
        Common.daysLeft = 1;
        hq.onEndTurnClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.Equal(0, Common.daysLeft);
        MessageDialog votes = Object.FindObjectOfType<MessageDialog>();
        Assert.Equal(Kit.Msg("LET_THE_VOTES_BEGIN"), votes.messageText.text);
        Assert.Equal("SEÇİM GÜNÜ", votes.titleText.text);
        Assert.False(votes.cancelButton.activeSelf);
        Kit.Answer(true);
        Assert.True(Map.isResultScreen);
        Assert.True(Map.dontShowResultMessage);
        Assert.True(Kit.RunTo("Map"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQ_StartAfterTheLastDayAsksForTheVotesOnce()
    {
        Screens.NewGame();
        // Starting the HQ with daysLeft 1 and a day already passed asks for the votes at once,
        // with exactly one message.
        Common.daysLeft = 1;
        Common.daysPassed = 1;
        Screens.BuildHQ();
        Assert.Equal(Kit.Msg("LET_THE_VOTES_BEGIN"), Assert.Single(Object.FindObjectsOfType<MessageDialog>()).messageText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQ_WatchVideoWithNoAdReadyStillPaysThroughTheFallback()
    {
        Screens.NewGame();
        HQ hq = Screens.BuildHQ();
        // With no ad ready, the button is disabled, yet the click still pays 3 through the
        // fallback without showing an ad. After 4.5 seconds no more is paid.
        Assert.False(hq.watchVideoButton.interactable);
        hq.onWatchVideoClick();
        Assert.Equal(10003, Common.cash);
        Assert.False(hq.watchVideoButton.interactable);
        Assert.DoesNotContain("Show rewardedVideo", Advertisement.Calls);
        Engine.Run(4.5f);
        Assert.False(hq.watchVideoButton.interactable);
        Assert.Equal(10003, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQ_OffersBadgeShowsOnlyWhileAnOfferIsUnseen()
    {
        // The server offers one offer tagged spring, and the badge shows once offers.php answers.
        Kit.Server.SetOffers("[{\"title\":\"BAHAR\",\"butce\":\"500\",\"offer_tag\":\"spring\",\"image_link\":\"\",\"android_offer_link\":\"\",\"validate_link\":\"v.php\"}]");
        Screens.NewGame();
        HQ hq = Screens.BuildHQ();
        Assert.False(hq.offerBadgeObject.activeSelf);
        Assert.True(Engine.RunUntil(() => hq.offerBadgeObject.activeSelf, 5));

        // Marking spring as seen keeps the badge hidden after the second fetch. When offline, no
        // third request is sent.
        SecuredPlayerPrefs.SetInt("spring", 1);
        hq = Screens.BuildHQ();
        Assert.True(Engine.RunUntil(() => Sent("offers.php") == 2, 5));
        Engine.Run(0.5f);
        Assert.False(hq.offerBadgeObject.activeSelf);

        SecuredPlayerPrefs.DeleteKey("spring");
        Application.internetReachability = NetworkReachability.NotReachable;
        hq = Screens.BuildHQ();
        Engine.Run(1f);
        Assert.False(hq.offerBadgeObject.activeSelf);
        Assert.Equal(2, Sent("offers.php"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQ_StoreOpensAndMainMenuLeavesTheGame()
    {
        Screens.NewGame();
        // Creates IAPUtils before the store opens; the store is expected to fill in a price text.
        Kit.Make<IAPUtils>();
        HQ hq = Screens.BuildHQ();
        hq.onCashClick();
        Engine.Run(0.5f);
        StoreDialog store = Object.FindObjectOfType<StoreDialog>();
        Assert.NotNull(store);
        Assert.Equal(Vector3.one, store.insideBgr.localScale);
        Assert.False(string.IsNullOrEmpty(store.priceTexts[3].text));

        // The main menu clears hasStarted and goes to SelectBus with cash unchanged.
        hq.onMainMenuClick();
        Assert.False(Common.hasStarted);
        Assert.True(Kit.RunTo("SelectBus"));
        Assert.Equal(10000, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }
}
