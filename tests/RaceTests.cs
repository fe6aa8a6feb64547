/*
 * Holds Play, the shared starting state for the game tests, and the race tests that drive the Game
 * scene BuildGame assembles. Play.Campaign and Play.Practice set Common and related statics
 * through the game's own fields, Play.Votes reads a city's share in percent, and Play.Result waits
 * for the GameOver dialog. The race tests open the scene with a stored controller choice, then
 * steer, crash, pause or call the escort through the TouchController. They check health, sandik,
 * votes, cash and the city flags once the result dialog or the exit leads back to a map or menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Game state the mini-games start from, set through the game's own code.</summary>
public static class Play
{
    /// <summary>A campaign (mode 0) for party 2 as SelectBusMenu and LeaderSelect start it, with the
    /// city the map chose (Map.onRoadTripClick / onMitingClick).</summary>
    public static void Campaign(string city = "ERZURUM")
    {
        Common.selectedGameMode = 0;
        Common.selectedBus = 2;
        Common.resetGame();
        Common.selectedLeader = 0;
        Common.selectedLeaderName = "LİDER";
        Common.selectedLeaderCity = "ANKARA";
        Common.hasStarted = true;
        Common.currentCity = city;
        // The level comes from the chosen city, so each game is played at that city's level.
        Common.selectedLevel = Common.getCityLevel(city);
        GameManager.goingToCityName = city;
        GameOver.hasRevived = false;
    }

    /// <summary>Practice as PracticeDialog.onGameSelectClick sets it.</summary>
    public static void Practice()
    {
        Common.selectedGameMode = GameMode.TEST;
        Common.selectedLevel = 0;
    }

    /// <summary>The player's share in a city, in percent.</summary>
    public static float Votes(string city) => Common.getVotes(city) * 100f;

    /// <summary>
    /// Fails the test unless GameOver opens within maxSeconds, then runs 0.6 more before returning
    /// the dialog.
    /// </summary>
    public static GameOver Result(float maxSeconds)
    {
        Assert.True(Engine.RunUntil(() => Kit.Open<GameOver>() != null, maxSeconds));
        Engine.Run(0.6f);
        return Kit.Open<GameOver>();
    }
}

public class RaceTests : GameTest
{
    /// <summary>
    /// A vehicle prefab whose rBody is a Rigidbody added to it.
    /// </summary>
    static T Vehicle<T>() where T : Vehicle => Kit.Prefab<T>(v => v.rBody = v.gameObject.AddComponent<Rigidbody>());

    /// <summary>The Game scene: camera, HUD controls, the player's bus and the GameManager with its prefabs.</summary>
    static GameManager BuildGame()
    {
        Camera cam = Screens.MainCamera();
        TouchController touch = Kit.Make<TouchController>();
        Police police = Vehicle<Police>();
        // Each police siren gets a SpriteRenderer.
        foreach (CameraFacingBillboard siren in police.sirens) siren.gameObject.AddComponent<SpriteRenderer>();
        Bus bus = Kit.Make<Bus>(b =>
        {
            b.cam = cam;
            b.controller = touch;
            // The bus starts with no police; the escort test expects bus.police to be set only
            // after the escort button.
            b.police = null;
            b.policePrefab = police;
            b.rBody = b.gameObject.AddComponent<Rigidbody>();
        }, "Bus");
        return Kit.Make<GameManager>(g =>
        {
            g.busPlayer = bus;
            g.carPrefabs = new[] { Vehicle<Car>(), Vehicle<Car>() };
            g.rivalBusPrefab = Vehicle<RivalBus>();
            g.tabelaPrefab = Kit.Prefab<Tabela>();
        });
    }

    /// <summary>Opens the race for a player who chose the button controls (as SettingsMenu stores it).</summary>
    static GameManager OpenRace()
    {
        // Stored as SettingsMenu stores a button choice. The first race test opens Game without it
        // and finds the SettingsMenu open.
        SecuredPlayerPrefs.SetInt("controllerTypeSelected", 1);
        Common.controllerType = 1;
        Kit.Open("Game", () => BuildGame());
        return GameManager.instance;
    }

    static TouchController Controls(GameManager gm) => (TouchController)gm.busPlayer.controller;

    /// <summary>A crash as the engine delivers it: both sides get OnCollisionEnter.</summary>
    static void Crash(GameManager gm)
    {
        // The car is parented to carRoot and named Car so the revive check can find it among
        // carRoot's children.
        Car car = Object.Instantiate(gm.carPrefabs[0], gm.carRoot);
        car.name = "Car";
        car.SendMessage("OnCollisionEnter", new Collision(gm.busPlayer.gameObject));
        gm.busPlayer.SendMessage("OnCollisionEnter", new Collision(car.gameObject));
    }

    [Fact]
    public void RaceReachesTheCityAndTheMapChoiceAppliesTheResult()
    {
        Play.Campaign();
        float votes = Play.Votes("ERZURUM");
        Kit.Open("Game", () => BuildGame());
        GameManager gm = GameManager.instance;
        SettingsMenu menu = Kit.Open<SettingsMenu>();
        Assert.NotNull(menu);
        menu.onButtonsSelect();
        menu.onSelectlick();
        Engine.Run(0.5f);
        TouchController touch = Controls(gm);
        Assert.Equal(1, Common.controllerType);
        Assert.True(touch.controllerRoots[1].activeSelf && !touch.controllerRoots[0].activeSelf);
        float x = gm.busPlayer.transform.position.x;
        // Holding the right control for 0.5 lowers the bus's x.
        touch.onRightDown();
        Engine.Run(0.5f);
        touch.onRightUp();
        Assert.True(gm.busPlayer.transform.position.x < x);

        GameOver dialog = Play.Result(80);
        Assert.True(gm.isFinishing);
        Assert.Equal("ERZURUM\nİL SINIRI", Object.FindObjectOfType<Tabela>().insideText.text);
        float sandik = gm.sandik;
        // No revive is offered when the race reaches the city.
        Assert.False(dialog.reviveRect.gameObject.activeSelf);
        dialog.onHomeClick();
        Assert.True(Kit.RunTo("Map"));
        // The change is (sandik − 50) × 2 / 50 points; for example, sandik 75 gives +1.
        Assert.Equal(votes + (sandik - 50) * 2 / 50, Play.Votes("ERZURUM"), 2);
        Assert.True(Common.hasPropertyForCity("ERZURUM", "roadTrip"));
        Assert.Equal("ERZURUM", Common.currentCity);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FinishDialogRallyChoicePaysTheRallyAndLoadsMitingOrFallsBackToMap()
    {
        Play.Campaign();
        float votes = Play.Votes("ERZURUM");
        int cash = Common.cash;
        GameManager gm = OpenRace();
        GameOver dialog = Play.Result(80);
        float sandik = gm.sandik;
        dialog.onContinueClick();
        Assert.True(Kit.RunTo("Miting"));
        Assert.Equal(votes + (sandik - 50) * 2 / 50, Play.Votes("ERZURUM"), 2);
        // The rally costs 1000, and 150 is added on leaving the race, as the pause-exit test also
        // sees.
        Assert.Equal(cash - 1000 + 150, Common.cash);
        Assert.True(Common.hasPropertyForCity("ERZURUM", "miting"));

        // With 800 the rally can't be paid: a dialog is answered and the game falls back to Map,
        // with only the 150 added.
        Common.cash = 800;
        votes = Play.Votes("ERZURUM");
        gm = OpenRace();
        dialog = Play.Result(80);
        sandik = gm.sandik;
        dialog.onContinueClick();
        Engine.Run(1);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("Map"));
        Assert.Equal(800 + 150, Common.cash);
        Assert.Equal(votes + (sandik - 50) * 2 / 50, Play.Votes("ERZURUM"), 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CrashesCostHealthAndZeroHealthOffersTheReviveOnce()
    {
        Play.Campaign();
        Advertisement.fill = true;
        GameManager gm = OpenRace();
        Engine.Run(1);
        Crash(gm);
        Engine.Frame();
        // One crash takes health from 100 to 90, so the nine that follow reach 0.
        Assert.Equal(90, gm.health, 1);
        for (int i = 0; i < 9; i++) Crash(gm);
        GameOver dialog = Play.Result(1);
        Assert.True(dialog.reviveRect.gameObject.activeSelf);
        dialog.onReviveClick();
        Engine.Run(1);
        Assert.Null(Kit.Open<GameOver>());
        // The revive restores health 100 and time scale 1, and no crashed car named Car remains.
        Assert.Equal(100, gm.health, 1);
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain(gm.carRoot.GetComponentsInChildren<Car>(), c => c.name == "Car" && c.hasCrashed);

        for (int i = 0; i < 10; i++) Crash(gm);
        dialog = Play.Result(1);
        // A second fall to 0 in the same race offers no revive.
        Assert.False(dialog.reviveRect.gameObject.activeSelf);
        dialog.onHomeClick();
        Assert.True(Kit.RunTo("Map"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PoliceEscortRunsItsCourse()
    {
        Play.Campaign();
        Common.policeEscort = 1;
        GameManager gm = OpenRace();
        Bus bus = gm.busPlayer;
        TouchController touch = Controls(gm);
        // With one escort in stock, the button is shown and usable.
        Assert.True(touch.policeEscortButton.gameObject.activeSelf && touch.policeEscortButton.interactable);
        Assert.True(Engine.RunUntil(() => bus.speed > 0.99f, 15));
        touch.onPoliceEscortClick();
        Police police = bus.police;
        Assert.NotNull(police);
        Assert.False(touch.policeEscortButton.interactable);
        // The escort's car is the only child of carRoot.
        Assert.Equal(new[] { "CarPolis" }, gm.carRoot.Cast<Transform>().Select(t => t.name));

        Assert.True(Engine.RunUntil(() => police.firstEscortStart, 5));
        Engine.Run(5);
        // Five after the escort starts, its timer is between 0.3 and 0.7 full, and the bus drives
        // at the police car's speed.
        Assert.InRange(touch.policeTimerImage.fillAmount, 0.3f, 0.7f);
        Assert.Equal(police.speed, bus.speed, 3);
        // The escort ends within 6, its timer nearly empty, and the police object is gone within 5
        // more.
        Assert.True(Engine.RunUntil(() => bus.police == null, 6));
        Assert.True(touch.policeTimerImage.fillAmount < 0.1f);
        Assert.True(Engine.RunUntil(() => police == null, 5));
        touch.onPoliceEscortClick();
        // With the one escort spent, pressing again leaves bus.police null.
        Assert.Null(bus.police);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RivalDuelIsWonByVotingAndLostWithout()
    {
        // The city is ANTALYA, where a rival duel starts within 60.
        Play.Campaign("ANTALYA");
        GameManager gm = OpenRace();
        Bus bus = gm.busPlayer;
        TouchController touch = Controls(gm);
        Assert.True(Engine.RunUntil(() => bus.challangeMode, 60));
        RivalBus rival = bus.rivalBus;
        float sandik = gm.sandik;
        // The button controls are hidden during the duel and shown again once it ends.
        Assert.False(touch.controllerRoots[1].activeSelf);
        // Voting on every check wins the duel: sandik gains 20, passOthers reaches 3 and the rival
        // is destroyed.
        Assert.True(Engine.RunUntil(() => { bus.onVoteButtonClick(); return !bus.challangeMode; }, 20));
        Assert.Equal(sandik + 20, gm.sandik, 2);
        Assert.Equal(3, ScoreUtils.playerData["passOthers"].i);
        Assert.True(rival == null);
        Assert.True(touch.controllerRoots[1].activeSelf);

        Assert.True(Engine.RunUntil(() => bus.challangeMode, 60));
        sandik = gm.sandik;
        Assert.True(Engine.RunUntil(() => !bus.challangeMode, 30));
        // Losing the second duel without voting takes 20, floored at 0.
        Assert.Equal(Mathf.Max(sandik - 20, 0), gm.sandik, 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PauseHoldsTheRaceUntilTheCountdownAndExitCostsTheDay()
    {
        Play.Campaign();
        int cash = Common.cash;
        GameManager gm = OpenRace();
        Bus bus = gm.busPlayer;
        Engine.Run(2);
        gm.onPauseClick();
        Engine.Run(0.5f);
        float z = bus.transform.position.z;
        Engine.Run(2);
        // While paused, time is stopped and the bus does not move.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(z, bus.transform.position.z);
        Kit.Open<SettingsDialog>().oBackClick();
        Engine.Run(0.5f);
        // Going back shows a countdown with time still stopped; about 3 later time runs again and
        // the bus moves on in negative z.
        Assert.True(gm.countDownText.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Engine.Run(3.2f);
        Assert.False(gm.countDownText.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Engine.Run(1);
        Assert.True(bus.transform.position.z < z - 0.1f);

        gm.onPauseClick();
        Engine.Run(0.5f);
        Kit.Open<SettingsDialog>().onHomeClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("Map"));
        // Leaving through settings adds 150 but does not mark the road trip for the city.
        Assert.Equal(cash + 150, Common.cash);
        Assert.False(Common.hasPropertyForCity("ERZURUM", "roadTrip"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PracticeRaceReturnsToSelectMode()
    {
        Play.Practice();
        GameManager gm = OpenRace();
        Assert.True(Engine.RunUntil(() => Kit.Open<MessageDialog>() != null, 80));
        // In practice the sign reads DENEME, and the race ends through a MessageDialog that leads
        // to SelectMode.
        Assert.Equal("DENEME", Object.FindObjectOfType<Tabela>().insideText.text);
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("SelectMode"));
        Assert.Empty(Engine.Exceptions);
    }
}
