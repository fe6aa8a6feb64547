/*
 * Drives the four mini-games (the Miting rally, the TV show, the Board congress and the Council)
 * from start to finish. It checks how each result changes the player's votes, cash, city flags and
 * scores. The Build methods assemble each scene's manager with the prefabs, animators and
 * components it reads, and Kit.Open or Kit.Scenes registers them as the scene to load. Rally, Show
 * and Congress feed input from inside the Engine.RunUntil predicate until a result dialog is open,
 * then give it a further Engine.Run(0.6f). Home leaves through the GameOver dialog, and every test
 * ends by asserting that the engine recorded no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MiniGameTests : GameTest
{
    /// <summary>
    /// This matches Play.Campaign's default city, so the votes read before and after each game are
    /// those of the city the game was played for.
    /// </summary>
    const string City = "ERZURUM";

    /// <summary>
    /// LeaderClips reads the Animator this adds, so Animate has to run on the leaders first.
    /// </summary>
    static void Animate(GameObject[] objects) { foreach (GameObject g in objects) g.AddComponent<Animator>(); }

    /// <summary>
    /// The prompter item prefab carries a RectTransform wired into rect, the button prefab carries
    /// an Image, and the manager gets two Secmen prefabs.
    /// </summary>
    static MitingManager BuildMiting()
    {
        Screens.MainCamera();
        return Kit.Make<MitingManager>(m =>
        {
            m.promterItemPrefab = Kit.Prefab<PromterItem>(p => p.rect = p.gameObject.AddComponent<RectTransform>());
            m.promterButtonPrefab = Kit.Prefab<PromterButton>(b => b.gameObject.AddComponent<Image>());
            m.secmenPrefabs = new[] { Kit.Prefab<Secmen>(), Kit.Prefab<Secmen>() };
        });
    }

    /// <summary>
    /// The finishPanel starts hidden because Show treats the panel becoming active, together with a
    /// dialog, as the end of a practice show.
    /// </summary>
    static TV BuildTV()
    {
        Camera cam = Screens.MainCamera();
        return Kit.Make<TV>(t =>
        {
            t.mainCamera = cam;
            t.finishPanel.SetActive(false);
            t.tvItemPrefab = Kit.Prefab<TVitem>();
            Animate(t.leaderGamobjects);
            // Six jurnal nodes; each gets its own Animator, collected in the same order into
            // jurnalAnimator.
            t.jurnalNodes = Enumerable.Range(0, 6).Select(i => (Transform)SplashScene.Child(t.transform, "jurnal" + i)).ToArray();
            t.jurnalAnimator = t.jurnalNodes.Select(n => n.gameObject.AddComponent<Animator>()).ToArray();
            // Each of the six answer buttons gets an Image. The Image on its icon child is the one
            // answerImages holds.
            t.answerImages = Enumerable.Range(0, 6).Select(i =>
            {
                RectTransform button = SplashScene.Child(t.transform, "answer" + i);
                button.gameObject.AddComponent<Image>();
                return SplashScene.Child(button, "icon").gameObject.AddComponent<Image>();
            }).ToArray();
        });
    }

    /// <summary>
    /// The BoxCollider on the Muhalif prefab is what Congress's raycast handler reports as hit. Its
    /// enabled flag is how Congress tells a standing opponent.
    /// </summary>
    static Board BuildBoard()
    {
        Screens.MainCamera();
        return Kit.Make<Board>(b => b.muhalifPrefab = Kit.Prefab<Muhalif>(m => m.gameObject.AddComponent<BoxCollider>()));
    }

    static Council BuildCouncil()
    {
        Camera cam = Screens.MainCamera();
        return Kit.Make<Council>(c =>
        {
            c.mainCamera = cam;
            // The order matters here: Animate adds the Animators that LeaderClips then gives clip
            // events.
            Animate(c.leaderGamobjects);
            foreach (GameObject leader in c.leaderGamobjects) LeaderClips(leader);
        });
    }

    /// <summary>The leader model's script and its clips' events (engine data): the hit of a punch or a
    /// kick, and the end of every move.</summary>
    static void LeaderClips(GameObject leader)
    {
        leader.AddComponent<CouncilLeader>();
        Animator animator = leader.GetComponent<Animator>();
        // Punch hits fire 0.15 into the left and right clips with argument 0 or 1, and the kick's
        // hit fires at 0.3. Every move ends at 0.4. The kick-and-punch test relies on these times:
        // canLeaderPunch returns within 0.5 of a kick, and a punched deputy is out 0.3 after the
        // press.
        animator.AddClipEvent("left", 0.15f, "punchHit", 0);
        animator.AddClipEvent("right", 0.15f, "punchHit", 1);
        animator.AddClipEvent("kick", 0.3f, "kickHit");
        foreach (string move in new[] { "left", "right", "kick", "duck", "leftPunched", "rightPunched" })
            animator.AddClipEvent(move, 0.4f, "moveEnd");
    }

    /// <summary>Plays the rally: each time the prompter buttons are up, presses for the oldest unchecked
    /// item its button (right) or another one, one press a frame.</summary>
    static MitingManager Rally(bool right)
    {
        Kit.Open("Miting", () => BuildMiting());
        MitingManager m = MitingManager.instance;
        Assert.True(Engine.RunUntil(() =>
        {
            // This is the first prompter item not yet checked, in hierarchy order; it is null once
            // all are checked.
            PromterItem item = m.promterItemRoot.GetComponentsInChildren<PromterItem>().FirstOrDefault(i => !i.isChecked);
            // An interactable hint button is taken as the sign that the buttons are up. With right
            // set, the button with the same itemId is clicked; otherwise the first button with a
            // different id is clicked.
            if (m.hintButton.interactable && item != null)
                m.promterButtonRoot.GetComponentsInChildren<PromterButton>().First(b => (b.itemId == item.itemId) == right).onClick();
            // Campaign rallies end at GameOver; the practice and mode 3 rallies in these tests end
            // at a MessageDialog.
            return Kit.Open<GameOver>() != null || Kit.Open<MessageDialog>() != null;
        }, 120));
        Engine.Run(0.6f);
        return m;
    }

    /// <summary>Plays the TV show, loaded as HQ loads it: the start dialog, opened during the load, shows
    /// and its OK plays the show at time scale 1; answers each question as soon as it is asked (answer)
    /// or never; closes the ad-break dialog.</summary>
    static TV Show(bool answer)
    {
        // The builder is registered rather than opened, because the scene is reached through
        // SceneTransition.load, the path HQ takes.
        Kit.Scenes["TVShow"] = () => BuildTV();
        SceneTransition.load("TVShow", 3f, true);
        Assert.True(Kit.RunTo("TVShow"));
        TV tv = TV.instance;
        // The start dialog must already be at full scale, i.e. it finished opening while the scene
        // loaded.
        Assert.Equal(Vector3.one, Kit.Open<MessageDialog>().insideBgr.localScale);
        Kit.Answer(true);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Engine.RunUntil(() =>
        {
            // An open dialog after gameEndState but before the finish panel shows is accepted, so
            // the show can go on past it.
            if (Kit.Open<MessageDialog>() != null && tv.gameEndState && !tv.finishPanel.activeSelf) Kit.Answer(true);
            // Any item with a pending selection (selectedItemId of 0 or more) is answered with
            // that id; null entries in allItems are skipped.
            TVitem item = tv.allItems.FirstOrDefault(i => i != null && i.selectedItemId >= 0);
            if (answer && item != null) tv.onAnswerClick(item.selectedItemId);
            return Kit.Open<GameOver>() != null || (tv.finishPanel.activeSelf && Kit.Open<MessageDialog>() != null);
        }, 150));
        Engine.Run(0.6f);
        return tv;
    }

    /// <summary>Plays the party congress: hammers every opponent that stands (hammer), or none.</summary>
    static Board Congress(bool hammer)
    {
        Kit.Open("Board", () => BuildBoard());
        Board board = Board.instance;
        // The handler below captures target, so setting it in the loop decides what the next
        // raycast hits.
        Muhalif target = null;
        // Any raycast reports a hit on target's BoxCollider while a target is set, and no hit
        // otherwise. The ray, distance and mask are ignored.
        Physics.RaycastHandler = (Ray ray, float max, int mask, out RaycastHit hit) =>
        {
            hit = new RaycastHit { collider = target ? target.GetComponent<BoxCollider>() : null };
            return target != null;
        };
        Assert.True(Engine.RunUntil(() => Kit.Open<MessageDialog>() != null, 5));
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Engine.RunUntil(() =>
        {
            // Releasing first and pressing only when there is a target makes each pass with a
            // target a new press.
            Input.SetMouseButton(0, false);
            // Only standing opponents (collider enabled) that are not supporters are struck, the
            // first one found each pass.
            target = hammer ? Object.FindObjectsOfType<Muhalif>().FirstOrDefault(m => m.GetComponent<BoxCollider>().enabled && !m.isSupporter) : null;
            if (target) Input.SetMouseButton(0, true);
            return Kit.Open<GameOver>() != null;
        }, 80));
        Engine.Run(0.6f);
        return board;
    }

    /// <summary>Opens the council and closes its start dialog.</summary>
    static Council OpenCouncil()
    {
        Kit.Open("Council", () => BuildCouncil());
        // Waits up to 5 for the start dialog and gives it 0.5 before pressing OK, as the exit test
        // does for every game.
        Assert.True(Engine.RunUntil(() => Kit.Open<MessageDialog>() != null, 5));
        Engine.Run(0.5f);
        Kit.Answer(true);
        return Council.instance;
    }

    static void Pass(Council council, int taps)
    {
        // There is one frame between taps, so no two taps land in the same frame.
        for (int i = 0; i < taps; i++) { council.onLawPromterClick(); Engine.Frame(); }
    }

    /// <summary>Presses the result dialog's home button and runs to the next scene.</summary>
    static void Home(string scene)
    {
        Kit.Open<GameOver>().onHomeClick();
        Assert.True(Kit.RunTo(scene));
    }

    [Fact]
    public void RallyAppliesItsVotesForAWinAndALoss()
    {
        Play.Campaign();
        // With two guards the rally's vote change gets +1 in either outcome. A win gives 5 + 2 ×
        // 0.5 = +6 points and a loss gives −5 + 1 = −4.
        Common.guards = 2;
        float votes = Play.Votes(City);
        MitingManager m = Rally(true);
        // Pressing every right button keeps health at 100 and counts every item as true.
        Assert.Equal(100, m.health, 1);
        Assert.Equal(m.totalItemCount, m.trueItemCount);
        Assert.Equal(City, m.resultCityNameText.text);
        Home("Map");
        Assert.Equal(votes + 5 + 2 * 0.5f, Play.Votes(City), 2);
        // A win also marks the rally done for the city and counts one perfect rally.
        Assert.True(Map.mitingDone && Common.hasPropertyForCity(City, "miting"));
        Assert.Equal(1, ScoreUtils.playerData["mitingPerfect"].i);

        votes = Play.Votes(City);
        m = Rally(false);
        Assert.Equal(0, m.health, 1);
        Home("Map");
        Assert.Equal(votes - 5 + 1, Play.Votes(City), 2);

        // Mode 3 ends its rally through a dialog that leads to MapFree, not through GameOver to
        // Map.
        Screens.NewGame(mode: 3);
        Common.currentCity = "KONYA"; // level 3: each prompt stops at exactly 400
        Common.selectedLevel = Common.getCityLevel("KONYA");
        Rally(true);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("MapFree"));
        Assert.Equal(100f, Play.Votes("KONYA"), 2); // the perfect rally's share in percent
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RallyHintChargesTheCostItShows()
    {
        Play.Campaign();
        Kit.Open("Miting", () => BuildMiting());
        MitingManager m = MitingManager.instance;
        // Waits up to 30 for the hint button to become usable.
        Assert.True(Engine.RunUntil(() => m.hintButton.interactable, 30));
        // Cash is set to exactly the cost the button shows, then refreshed, so the button must
        // still be usable at that boundary.
        Common.cash = int.Parse(m.hintButtonText.text);
        m.hintButtonRefresh();
        Assert.True(m.hintButton.interactable);
        // Paying leaves 0 cash; afterwards the button text reads 2 and the button is disabled.
        m.onHintButtonClick();
        Assert.Equal(0, Common.cash);
        Assert.Equal("2", m.hintButtonText.text);
        Assert.False(m.hintButton.interactable);
    }

    [Fact]
    public void TVShowAppliesItsVotesToEveryCityForAWinAndALoss()
    {
        Play.Campaign();
        float votes = Play.Votes(City);
        TV tv = Show(true);
        float health = tv.health;
        Assert.True(health > 60);
        Home("HQ");
        // The change is (health − 50) / 50 points. For example, health 80 gives +0.6, and the loss
        // below at health 0 gives −1.
        Assert.Equal(votes + (health - 50) / 50, Play.Votes(City), 2);

        votes = Play.Votes(City);
        tv = Show(false);
        Assert.Equal(0, tv.health, 1);
        // Not answering lets health fall to 0, and the ad break has been shown by then.
        Assert.True(tv.adShown);
        Home("HQ");
        Assert.Equal(votes - 1, Play.Votes(City), 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CongressAppliesItsVotesToEveryCityForAWinAndALoss()
    {
        Play.Campaign();
        // The previousVotes value is set 20 below the current getVotesForTurkiye value before the
        // congress.
        Common.previousVotes = Common.getVotesForTurkiye() - 20;
        float votes = Play.Votes(City);
        Board board = Congress(true);
        // The congress is played at level 0, whatever the city's level is.
        Assert.Equal(0, Common.selectedLevel);
        float health = board.health;
        Assert.True(health > 60);
        Home("HQ");
        Assert.Equal(votes + (health - 50) / 50, Play.Votes(City), 2);
        // After a win boardDay is 15; after the loss below it is 5.
        Assert.Equal(15, Common.boardDay);

        votes = Play.Votes(City);
        board = Congress(false);
        Assert.True(board.health < 10);
        Home("HQ");
        // The loss uses the same formula with the final health; for example, health 5 gives (5 −
        // 50) / 50 = −0.9 points.
        Assert.Equal(votes + (board.health - 50) / 50, Play.Votes(City), 2);
        Assert.Equal(5, Common.boardDay);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CouncilAppliesItsVotesToEveryCityForAWinAndALoss()
    {
        Play.Campaign();
        float votes = Play.Votes(City);
        Council council = OpenCouncil();
        // The council is played at level 4 in this campaign.
        Assert.Equal(4, Common.selectedLevel);
        // Sixty taps end the game. The ending goes through a MessageDialog (waited for up to 6),
        // not GameOver.
        Pass(council, 60);
        Assert.True(council.isGameEnd);
        Assert.True(Engine.RunUntil(() => Kit.Open<MessageDialog>() != null, 6));
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("HQ"));
        Assert.Equal(votes + 1, Play.Votes(City), 2);
        Assert.Equal(5, ScoreUtils.playerData["councilPerfect"].i);

        votes = Play.Votes(City);
        council = OpenCouncil();
        // One tap short of the level's clickCount; the game then ends on its own within 70 with
        // health 0.
        Pass(council, council.levelData["clickCount"].i - 1);
        Play.Result(70);
        Assert.Equal(0, council.health, 1);
        Home("HQ");
        Assert.Equal(votes - 1, Play.Votes(City), 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CouncilLeaderKicksTheFarDeputyAndPunchesTheNearOneOnTheirSidesAndMovesAgain()
    {
        Play.Campaign();
        Council council = OpenCouncil();
        council.StopCoroutine(council.deputyGeneratorCoroutine); // the deputies come when the test sends them
        // Spawns one deputy and treats the last Deputy that FindObjectsOfType lists as the one
        // just sent.
        Deputy Send() { council.spawnDeputy(); return Object.FindObjectsOfType<Deputy>().Last(); }
        // A deputy counts as out once its animator has received the defeated trigger.
        bool Out(Deputy d) => d.animator.triggers.Contains("defeated");
        void Press(Deputy d) { if (d.side == 0) council.onLeftClick(); else council.onRightClick(); }
        // The leader is the Animator of the leader object that is active.
        Animator leader = council.leaderGamobjects.First(g => g.activeSelf).GetComponent<Animator>();

        Deputy near = Send();
        // The near deputy gets 1.5 of lead; far is sent again until it lands on the other side.
        Engine.Run(1.5f);
        Deputy far;
        do far = Send(); while (far.side == near.side);
        // The near deputy must be past z 3.5 before the far side is pressed.
        Assert.True(Engine.RunUntil(() => near.transform.localPosition.z > 3.5f, 2));
        Press(far); // no deputy is near on the far one's side
        Assert.Equal("kick", leader.triggers.Last());
        Assert.False(council.canLeaderPunch);
        // The kick blocks punching until its moveEnd event at 0.4, so canLeaderPunch must return
        // within 0.5.
        Assert.True(Engine.RunUntil(() => council.canLeaderPunch, 0.5f));
        Assert.True(Out(far));
        Assert.False(Out(near));

        Press(near);
        Assert.Equal(near.side == 0 ? "left" : "right", leader.triggers.Last());
        // The punch's hit event fires at 0.15, so 0.3 is enough for the near deputy to be out.
        Engine.Run(0.3f);
        Assert.True(Out(near));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachMiniGameInPracticeReturnsToSelectMode()
    {
        Play.Practice();
        Rally(true);
        // The result names DENEME in practice, not the campaign city.
        Assert.Equal("DENEME", MitingManager.instance.resultCityNameText.text);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("SelectMode"));

        Show(true);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("SelectMode"));

        Pass(OpenCouncil(), 60);
        Assert.True(Engine.RunUntil(() => Kit.Open<MessageDialog>() != null, 6));
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.True(Kit.RunTo("SelectMode"));

        OpenCouncil();
        // With no taps, the council ends on its own and returns to SelectMode within 70.
        Assert.True(Kit.RunTo("SelectMode", 70));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ExitThroughSettingsDialogAppliesEachGamesPenalty()
    {
        SettingsDialog dialog = Kit.Prefabs.settingsDialogPrefab;
        // The settings dialog prefab's musicImage is placed under its MusicButton child before any
        // dialog is opened.
        dialog.musicImage.transform.SetParent(SplashScene.Child(dialog.transform, "MusicButton"), false);
        Play.Campaign();
        Common.guards = Data.json["defaults"]["guard"]["max"].i; // a quit costs votes even with every guard
        // Each row holds the scene, its builder, the pause call, the scene the exit returns to and
        // the expected vote change in points.
        var games = new (string scene, Func<MonoBehaviour> build, Action pause, string back, float penalty)[]
        {
            ("Miting", BuildMiting, () => MitingManager.instance.onPauseClick(), "Map", -5 + 4),
            ("TVShow", BuildTV, () => TV.instance.onPauseClick(), "HQ", -1),
            ("Board", BuildBoard, () => Board.instance.onPauseClick(), "HQ", -1),
            ("Council", BuildCouncil, () => Council.instance.onPauseClick(), "HQ", -1),
        };
        foreach (var game in games)
        {
            float votes = Play.Votes(City);
            Kit.Open(game.scene, () => game.build());
            // Four units of play let a start dialog appear; it is answered only if one is open.
            Engine.Run(4);
            if (Kit.Open<MessageDialog>() != null) Kit.Answer(true);
            game.pause();
            Engine.Run(0.5f);
            Assert.Equal(0, Time.timeScale);
            Kit.Open<SettingsDialog>().onHomeClick();
            Engine.Run(0.5f);
            // This confirms the exit question the home button raises.
            Kit.Answer(true);
            Assert.True(Kit.RunTo(game.back));
            // For Miting the change is −5 + 4 with every guard, against −5 + 1 with two guards in
            // the rally test.
            Assert.Equal(votes + game.penalty, Play.Votes(City), 2);
        }
        // Quitting still marks the rally for the city and sets boardDay to 15, the value a
        // congress win gives.
        Assert.True(Common.hasPropertyForCity(City, "miting"));
        Assert.Equal(15, Common.boardDay);
        Assert.Empty(Engine.Exceptions);
    }
}
