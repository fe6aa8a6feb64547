/*
 * Covers the screens and services around the games. These are the settings dialog's audio
 * switches, the controller choice menu, leaving a TV show through settings, the practice dialog, a
 * newspaper event, the offline warning, push-message logging and analytics events. Scenes are
 * opened with Kit.Open, usually with a builder for the one object a test needs. Dialogs are then
 * found with FindObjectOfType after Engine.Run(0.5f) has let them open. Each test asserts the
 * state it changed in Common, SecuredPlayerPrefs, the time scale, votes or cash, and that the
 * engine logged no exceptions.
 */
using System.Linq;
using Firebase.Analytics;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

public class MiscScreenTests : GameTest
{

    /// <summary>
    /// Clicks OK on the open MessageDialog whose text equals message. First throws if none matches,
    /// which fails the test.
    /// </summary>
    static void Press(string message)
    {
        Object.FindObjectsOfType<MessageDialog>().First(d => d.messageText.text == message).oOkClick();
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Registers a TVShow builder whose answerImages are the Images on six answer children.
    /// </summary>
    static void TVShowScene() => Kit.Scenes["TVShow"] = () => Kit.Make<TV>(t =>
        t.answerImages = Enumerable.Range(0, 6).Select(i => Screens.Child<UnityEngine.UI.Image>(t.transform, "answer" + i)).ToArray());

    /// <summary>
    /// Sounds is built with its music on the default clip, then HQ opens with an AudioSource named
    /// horn. The horn goes through the local h because a lambda cannot assign an out parameter.
    /// </summary>
    static Sounds MusicAndHorn(out AudioSource horn)
    {
        Sounds sounds = Kit.Make<Sounds>(s => s.music.clip = s.defaultClip);
        AudioSource h = null;
        Kit.Open("HQ", () => h = Kit.Make<AudioSource>(name: "horn"));
        horn = h;
        return sounds;
    }

    [Fact]
    public void MusicAndSoundSwitchesPersistAndApplyToTheAudioSources()
    {
        Sounds sounds = MusicAndHorn(out AudioSource horn);
        Assert.True(sounds.music.isPlaying);
        SettingsDialog.show();
        Engine.Run(0.5f);
        SettingsDialog d = Object.FindObjectOfType<SettingsDialog>();
        // The open dialog stops time; music sprite 1 is the one shown while music is on.
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(d.musicSprites[1], d.musicImage.sprite);
        d.onMusicClick();
        d.onSoundFxClick();
        // Turning music off stops the source but leaves its volume at 1. Turning sound effects off
        // mutes the horn to 0.
        Assert.False(sounds.music.isPlaying);
        Assert.Equal(0f, horn.volume);
        Assert.Equal(1f, sounds.music.volume);
        Assert.Same(d.fxSprites[0], d.soundFxImage.sprite);
        d.oBackClick();
        Engine.Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
        // Closing the dialog restores time, and both switches read back as 0 from
        // SecuredPlayerPrefs.
        Assert.Equal((0, 0), (SecuredPlayerPrefs.GetInt("musicOn"), SecuredPlayerPrefs.GetInt("soundFXOn")));

        SettingsDialog.show();
        Engine.Run(0.5f);
        d = Object.FindObjectOfType<SettingsDialog>();
        // The reopened dialog shows the off sprite, and the two clicks turn music and sound back
        // on.
        Assert.Same(d.musicSprites[0], d.musicImage.sprite);
        d.onMusicClick();
        d.onSoundFxClick();
        Assert.True(sounds.music.isPlaying);
        Assert.Equal(1f, horn.volume);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ControllerChoiceIsStoredOnlyWhenConfirmed()
    {
        Kit.Open("SelectMode");
        SettingsDialog.show();
        Engine.Run(0.5f);
        Object.FindObjectOfType<SettingsDialog>().onControllerClick();
        Engine.Run(0.5f);
        SettingsMenu menu = Object.FindObjectOfType<SettingsMenu>();
        // The selected option is drawn at scale 1 and the others at 0.8; the first option is
        // selected here.
        Assert.Equal(new[] { 1f, 0.8f, 0.8f }, menu.selectionImages.Take(3).Select(i => i.transform.localScale.x));
        menu.onSteerSelect();
        // Steer then select stores controllerType 2, marks the choice as made and closes the menu.
        menu.onSelectlick();
        Engine.Run(0.5f);
        Assert.Equal(2, Common.controllerType);
        Assert.Equal(1, SecuredPlayerPrefs.GetInt("controllerTypeSelected"));
        Assert.Null(Object.FindObjectOfType<SettingsMenu>());

        bool? confirmed = null;
        // The callback receives the outcome: cancel passes false and leaves the stored 2 in place.
        SettingsMenu.show(r => confirmed = r);
        Engine.Run(0.5f);
        menu = Object.FindObjectOfType<SettingsMenu>();
        // When reopened, the stored choice (index 2) is the highlighted one.
        Assert.Equal(1f, menu.selectionImages[2].transform.localScale.x);
        menu.onButtonsSelect();
        menu.onCancelClick();
        Engine.Run(0.5f);
        Assert.False(confirmed);
        Assert.Equal(2, Common.controllerType);

        SettingsMenu.show();
        Engine.Run(0.5f);
        Object.FindObjectOfType<SettingsMenu>().onSelectlick(); // the saved choice confirmed as shown
        Engine.Run(0.5f);
        Assert.Equal(2, Common.controllerType);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HomeLeavesAPracticeShowFreelyButACampaignShowCostsVotesAndADay()
    {
        Screens.NewGame(city: "SİNOP");
        // A practice show (mode −1). İSTANBUL's share is read to see whether leaving changes any
        // votes.
        Common.selectedGameMode = -1;
        TVShowScene();
        Kit.Open("TVShow");
        float votes = Common.getVotes("İSTANBUL");
        TV.instance.onPauseClick();
        Engine.Run(0.5f);
        SettingsDialog d = Object.FindObjectOfType<SettingsDialog>();
        // The pause dialog offers the home button during a TV show.
        Assert.True(d.homeButton.activeSelf);
        d.onHomeClick();
        Engine.Run(0.5f);
        Press(Kit.Msg("EXIT_TVSHOW_MESSAGE"));
        Assert.True(Kit.RunTo("SelectMode"));
        Assert.Equal(1f, Time.timeScale);
        // Leaving a practice show changes neither votes nor cash.
        Assert.Equal(votes, Common.getVotes("İSTANBUL"));
        Assert.Equal(10000, Common.cash);

        // The same exit in a campaign (mode 0) goes to HQ instead.
        Common.selectedGameMode = 0;
        Kit.Open("TVShow");
        TV.instance.onPauseClick();
        Engine.Run(0.5f);
        Object.FindObjectOfType<SettingsDialog>().onHomeClick();
        Engine.Run(0.5f);
        Press(Kit.Msg("EXIT_TVSHOW_MESSAGE"));
        Assert.True(Kit.RunTo("HQ"));
        float vote = Data.json["defaults"]["TVShow"]["vote"].f;
        // Votes are compared in percent: İSTANBUL loses the TVShow vote default, and cash grows by
        // the cityHQ cash default.
        Assert.Equal(votes * 100 - vote, Common.getVotes("İSTANBUL") * 100, 2);
        Assert.Equal(10000 + Data.json["defaults"]["cityHQ"]["cash"].i, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PracticeStartsTheChosenGameInModeMinusOneAtTheChosenDifficulty()
    {
        Screens.NewGame();
        // The first colour marks a chosen star and the second an unchosen one. At the start
        // difficulty only the first star is yellow.
        Kit.Prefabs.practiceDialogPrefab.starColors = new[] { Color.yellow, Color.gray };
        TVShowScene();
        SelectMode mode = null;
        Kit.Open("SelectMode", () => mode = Kit.Make<SelectMode>());
        mode.onPracticeClick();
        Engine.Run(0.5f);
        PracticeDialog p = Object.FindObjectOfType<PracticeDialog>();
        Assert.Equal(new[] { Color.yellow, Color.gray, Color.gray }, p.starImages.Take(3).Select(i => i.color));
        // Difficulty 2 turns stars 0 to 2 yellow and leaves the fourth grey.
        p.onDifficultyClick(2);
        Assert.Equal(new[] { Color.yellow, Color.yellow, Color.yellow, Color.gray }, p.starImages.Select(i => i.color));
        p.onGameSelectClick("TVShow");
        Assert.True(Kit.RunTo("TVShow"));
        Assert.Equal(-1, Common.selectedGameMode);
        Assert.Equal(2, Common.selectedLevel);
        Assert.NotNull(TV.instance);
        Assert.Equal(2, PracticeDialog.difficulty);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ANewsPaperEventOnTheNextDayShowsTheNewspaper()
    {
        Screens.NewGame();
        // Events ratio 100 and a random event list holding only newsPaper make the newspaper the
        // only event defined for the day change.
        Data.json["defaults"]["events"].SetField("ratio", 100);
        Data.json.SetField("randomEvents", JSONObject.Create("[{\"event\":\"newsPaper\"}]"));
        HQ hq = Screens.BuildHQ();
        Assert.Null(Object.FindObjectOfType<NewsPaperDialog>());
        hq.onEndTurnClick();
        Engine.Run(0.5f);
        // The end-turn prompt is answered, and the newspaper must be open a second later.
        Kit.Answer();
        Engine.Run(1f);
        NewsPaperDialog news = Object.FindObjectOfType<NewsPaperDialog>();
        Assert.EndsWith(" HAKKINDA KONUŞTU", news.titleText.text);
        // The title's first word is a party name. Its id must be nonzero and must pick the logo
        // texture from partyFlags.
        int bad = Common.getPartyIdName(news.titleText.text.Split(' ')[0]);
        Assert.NotEqual(0, bad);
        Assert.Same(PrefabsCache.instance.partyFlags[bad], news.logoMaterial.mainTexture);
        news.hideClass();
        Engine.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<NewsPaperDialog>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OfflinePlayersAreWarnedUntilTheNetReturnsUnlessAdsAreRemoved()
    {
        Screens.SelectModeScene();
        Kit.Open("SelectMode");
        // Online, 2.5 pass with no message; 2.5 after the connection drops, the CHECK_CONNECTIVITY
        // message is shown.
        Engine.Run(2.5f);
        Assert.Null(Kit.Shown());
        Application.internetReachability = NetworkReachability.NotReachable;
        Engine.Run(2.5f);
        Assert.Equal(Kit.Msg("CHECK_CONNECTIVITY"), Kit.Shown());
        // Answering while still offline brings the warning back. Once the net returns, answering
        // clears it and 5 pass without another.
        Kit.Answer();
        Assert.Equal(Kit.Msg("CHECK_CONNECTIVITY"), Kit.Shown());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Kit.Answer();
        Engine.Run(5f);
        Assert.Null(Kit.Shown());

        Application.internetReachability = NetworkReachability.NotReachable;
        // With ads removed, going offline raises no warning.
        AdManager.removeAdsPurchased = true;
        Engine.Run(5f);
        Assert.Null(Kit.Shown());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PushTokensAndMessagesAreLoggedAcrossScenes()
    {
        // CloudMessagingUtils is created in Splash and the token arrives there. The message
        // arrives only after HQ is loaded, and both must reach the log.
        Kit.Open("Splash", () => Kit.Make<CloudMessagingUtils>());
        FirebaseMessaging.RaiseTokenReceived("tok-1");
        SceneManager.LoadScene("HQ");
        Engine.Frame();
        FirebaseMessaging.RaiseMessageReceived(new FirebaseMessage { From = "/topics/secim" });
        Assert.Contains(Engine.LogLines, l => l.EndsWith("Received Registration Token: tok-1"));
        Assert.Contains(Engine.LogLines, l => l.EndsWith("Received a new message from: /topics/secim"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnalyticsEventsCarryTheGameStateToFirebaseAndUnityAnalytics()
    {
        Screens.NewGame();
        Kit.Open("Convoy");
        // The event parameters are taken from this state. The test expects cash 10000 and city
        // ANKARA from the new game, days 4 for daysLeft 26, and guards 2.
        Common.daysLeft = 26;
        Common.guards = 2;
        YetiAnalytics.sendEvent("guard", "added", "x", 2);
        FirebaseAnalytics.Event fb = FirebaseAnalytics.Events.Last();
        Analytics.Event ua = Analytics.Events.Last();
        Assert.Equal(FirebaseAnalytics.EventSelectContent, fb.name);
        Assert.Equal("event_guard_added", ua.name);
        // Each pair must appear with the same string form in both the Firebase parameters and the
        // Unity Analytics data.
        foreach (var p in new (string, object)[] { ("scene", "Convoy"), ("cash", 10000), ("days", 4), ("guards", 2), ("city", "ANKARA"), ("event", "guard"), ("str_val", "x"), ("float_val1", 2.0) })
        {
            Assert.Equal(p.Item2.ToString(), fb.parameters[p.Item1].ToString());
            Assert.Equal(p.Item2.ToString(), ua.data[p.Item1].ToString());
        }

        // game() sends newGame to Unity Analytics and game to Firebase, and sets the parti user
        // property.
        YetiAnalytics.game();
        Assert.Equal("newGame", Analytics.Events.Last().name);
        Assert.Equal("game", FirebaseAnalytics.Events.Last().name);
        Assert.Equal("KYP", FirebaseAnalytics.UserProperties["parti"]);
        Assert.Empty(Engine.Exceptions);
    }
}
