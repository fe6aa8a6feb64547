using System.Linq;
using UnityEngine;
using Xunit;

public class CityTests : GameTest
{
    City city;

    /// <summary>
    /// Bus 0 plays the ruler, and bus 1 plays the opposition, which the opposition test expects to
    /// be warned about. Mode and bus are set before Common.resetGame, and the leader name and city
    /// after it.
    /// </summary>
    static void NewGame(int bus = 0)
    {
        Common.selectedGameMode = 0;
        Common.selectedBus = bus;
        Common.resetGame();
        Common.selectedLeaderName = "Lider";
        Common.selectedLeaderCity = "SİNOP";
    }

    void OpenCity(int bus = 0)
    {
        NewGame(bus);
        Reopen();
    }

    /// <summary>
    /// Does not reset Common, so a second call shows what earlier steps saved; the city field then
    /// points at the newly made City.
    /// </summary>
    void Reopen()
    {
        Kit.Open("City", () =>
        {
            // A camera tagged MainCamera is made in the scene before City.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            city = Kit.Make<City>(c =>
            {
                c.slots = Slots(c.transform, "slot", 4);
                c.slotsBig = Slots(c.transform, "bigSlot", 2);
                c.buildingPrefabs = Buildings("normal");
                c.bigBuildingPrefabs = Buildings("big");
                // Tap reads hit.collider from the tapped object, and an empty slot's first child
                // is expected to be a floor button, so the clones of this prefab need a collider.
                c.floorButtonPrefab.gameObject.AddComponent<BoxCollider>();
                c.floorButtonPrefab.shadowText.gameObject.AddComponent<MeshRenderer>();
            });
        });
    }

    /// <summary>
    /// The slot names matter: tests read saved buildings under the keys "slot0", "slot1" and
    /// "bigSlot0", built here from name plus index.
    /// </summary>
    static Transform[] Slots(Transform root, string name, int n) => Enumerable.Range(0, n).Select(i =>
    {
        var slot = new GameObject(name + i);
        slot.transform.SetParent(root, false);
        slot.AddComponent<MeshRenderer>();
        return slot.transform;
    }).ToArray();

    /// <summary>
    /// Each asset gets a collider for Tap and a BuildingButton whose click is wired as a persistent
    /// call to its own onClick, the way the editor would wire it.
    /// </summary>
    static GameObject[] Buildings(string size) => Data.json["buildings"][size].list.Select(b =>
    {
        GameObject go = Engine.Asset(b.str);
        go.AddComponent<BoxCollider>();
        BuildingButton button = go.AddComponent<BuildingButton>();
        button.onClickEvent = new UnityEngine.Events.UnityEvent();
        button.onClickEvent.AddPersistentListener(button, "onClick");
        return go;
    }).ToArray();

    /// <summary>
    /// Any raycast reports the target hit at the origin, but only when the mask is exactly the
    /// Ground layer. The press and release fall in separate frames, and the handler is cleared
    /// afterwards so later raycasts are not faked.
    /// </summary>
    static void Tap(GameObject target)
    {
        int ground = LayerMask.GetMask("Ground");
        Physics.RaycastHandler = (Ray ray, float d, int mask, out RaycastHit hit) =>
        {
            hit = new RaycastHit { collider = target.GetComponent<Collider>(), point = Vector3.zero };
            return mask == ground;
        };
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
        Physics.RaycastHandler = null;
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Null when no BuildingSelector exists, which tests use to check that the menu has closed.
    /// </summary>
    static BuildingSelector Selector => Object.FindObjectOfType<BuildingSelector>();

    static string[] Items => Selector.contentsRoot.GetComponentsInChildren<BuildingMenuItem>().Select(i => i.titleText.text).ToArray();

    /// <summary>
    /// First throws when no item has this title. OK is pressed right after the item is clicked,
    /// then half a second is run so that messages can appear.
    /// </summary>
    static void Pick(string title)
    {
        BuildingSelector sel = Selector;
        sel.contentsRoot.GetComponentsInChildren<BuildingMenuItem>().First(i => i.titleText.text == title).onClick();
        sel.onOkClick();
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Scaled to percentage points: a change of 0.009 in getVotes reads as 0.9 here.
    /// </summary>
    static float Votes => Common.getVotes("ANKARA") * 100f;

    [Fact]
    public void RulerBuildsAParkOnAnEmptySlot()
    {
        // Cash starts at 10000, so the expected 9000 means the park costs 1000.
        OpenCity();
        Tap(city.slots[0].GetChild(0).gameObject);
        Assert.Equal(new[] { "HASTANE", "OKUL", "PARK", "POLİS MERKEZİ" }, Items);
        Pick("PARK");
        Engine.Run(1f);

        JSONObject saved = Common.getBuildingForCity("ANKARA", "slot0");
        Assert.Equal("park", saved["building"].str);
        Assert.Equal(2, saved["prefabId"].i);
        Assert.Equal(9000, Common.cash);
        Transform park = city.slots[0].Find("park");
        Assert.Equal("PARK", park.GetComponentInChildren<BuildingDescText>().normalText.text);
        Assert.Null(city.slots[0].GetComponentInChildren<FloorButton>());
        Assert.Null(Selector);
        Assert.Equal(1000, ScoreUtils.playerData["buildings"].i);

        Common.selectedGameMode = 1; // City is opened from Map in modes 0 and 1
        city.onBackClick();
        Assert.True(Kit.RunTo("Map"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BuildingWarnsOfANegativeBudgetRefusesWithoutCashAndIsRestoredOnReopen()
    {
        OpenCity();
        Tap(city.slots[0].GetChild(0).gameObject);
        Pick("HASTANE");
        Assert.Equal(Kit.Msg("BALANCE_WILL_MINUS", -50), Kit.Shown());
        // Refusing the warning leaves cash and slot untouched while the selector stays open, so OK
        // is pressed again and accepted: 10000 to 7000 means the hospital costs 3000.
        Kit.Answer(false);
        Assert.Equal(10000, Common.cash);
        Assert.Null(Common.getBuildingForCity("ANKARA", "slot0"));
        Selector.onOkClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Engine.Run(1f);
        Assert.Equal(7000, Common.cash);
        Assert.Equal(0, Common.getBuildingForCity("ANKARA", "slot0")["prefabId"].i);

        Tap(city.slots[1].GetChild(0).gameObject);
        // HASTANE is expected to be missing here, since a hospital already stands in slot0.
        Assert.Equal(new[] { "OKUL", "PARK", "POLİS MERKEZİ" }, Items);
        // With only 1000 the police station is refused and the selector stays open; with 5000 the
        // -90 warning is accepted, and 5000 to 2500 means a cost of 2500.
        Common.cash = 1000;
        Pick("POLİS MERKEZİ");
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Kit.Answer();
        Assert.NotNull(Selector);
        Common.cash = 5000;
        Selector.onOkClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("BALANCE_WILL_MINUS", -90), Kit.Shown());
        Kit.Answer(true);
        Engine.Run(1f);
        Assert.Equal(2500, Common.cash);
        Assert.Equal(3, Common.getBuildingForCity("ANKARA", "slot1")["prefabId"].i);
        Assert.Equal(-1.52f, city.slots[1].Find("policeStation").GetComponentInChildren<BuildingDescText>().transform.localPosition.z, 3);

        Common.cash = 10000;
        Tap(city.slotsBig[0].GetChild(0).gameObject);
        Assert.Equal(new[] { "ÜNİVERSİTE", "STADYUM" }, Items);
        Pick("STADYUM");
        Engine.Run(1f);
        Assert.Equal("stadium", Common.getBuildingForCity("ANKARA", "bigSlot0")["building"].str);

        // Buildings come back from the saved state: slot2 keeps its floor button, and slot0 has
        // none.
        Reopen();
        Assert.NotNull(city.slots[0].Find("hospital"));
        Assert.NotNull(city.slots[1].Find("policeStation"));
        Assert.NotNull(city.slotsBig[0].Find("stadium"));
        Assert.NotNull(city.slots[2].GetComponentInChildren<FloorButton>());
        Assert.Null(city.slots[0].GetComponentInChildren<FloorButton>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OppositionPublishesNewsInsteadOfBuildingWithinTheDailyLimit()
    {
        OpenCity(1);
        float before = Votes;
        Tap(city.slots[0].GetChild(0).gameObject);
        Assert.Equal(Kit.Msg("YOU_NEED_TO_BE_RULER_FOR_BUILDING"), Kit.Shown());
        // Accepting the ruler warning opens the newspaper menu. The hospital news costs 500 (10000
        // to 9500) and adds about 0.9 points, but builds nothing.
        Kit.Answer(true);
        Assert.Equal("GAZETE HABERİ ÇIKAR", Selector.titleText.text);
        Pick("HASTANE");
        Engine.Run(1f);

        NewsPaperDialog news = Object.FindObjectOfType<NewsPaperDialog>();
        Assert.Equal("ÇSP GENEL BAŞKANI ANKARA HAKKINDA KONUŞTU", news.titleText.text);
        Assert.Equal(Kit.Msg("NEWSPAPER_DETAIL", "ÇSP", "ANKARA", "HASTANE"), news.detailText.text);
        Assert.Equal(9500, Common.cash);
        Assert.InRange(Votes - before, 0.89f, 0.91f);
        Assert.Null(Common.getBuildingForCity("ANKARA", "slot0"));
        Assert.NotNull(city.slots[0].GetComponentInChildren<FloorButton>());

        // The first OKUL news costs 400 (9500 to 9100). The second brings the day to three news
        // against the limit of 2, so it is refused at no cost.
        for (int i = 0; i < 2; i++)
        {
            Tap(city.slots[1].GetChild(0).gameObject);
            Kit.Answer(true);
            Pick("OKUL");
        }
        Assert.Equal(Kit.Msg("MAX_BUILDING_NEWS_MESSAGE", 2), Kit.Shown());
        Assert.Equal(9100, Common.cash);
        Kit.Answer();
        Selector.onCancelClick();
        Engine.Run(0.5f);

        Tap(city.slots[2].GetChild(0).gameObject);
        // Declining the ruler warning opens no selector.
        Kit.Answer(false);
        Assert.Null(Selector);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQActionsUpgradeTheHeadquartersTwice()
    {
        OpenCity();
        // The first upgrade costs 5000 (20000 to 15000) and the second 10000 (15000 to 5000); each
        // counts as one of the day's two events.
        Common.cash = 20000;
        Assert.True(city.hqBuildings[0].activeSelf);
        city.onHQClicked();
        Engine.Run(0.5f);
        Assert.Equal("İL BAŞKANLIĞI", Selector.titleText.text);
        Pick("PARTİ MERKEZİNE YÜKSELT");
        Engine.Run(1f);
        Assert.True(Common.hasPropertyForCity("ANKARA", "cityHQ1"));
        Assert.Equal(15000, Common.cash);
        Assert.True(city.hqBuildings[1].activeSelf);
        Assert.False(city.hqBuildings[0].activeSelf);

        city.onHQClicked();
        Engine.Run(0.5f);
        Assert.Equal("PARTİ MERKEZİ", Selector.titleText.text);
        Pick("GENEL MERKEZE YÜKSELT");
        Engine.Run(1f);
        Assert.True(Common.hasPropertyForCity("ANKARA", "cityHQ2"));
        Assert.Equal(5000, Common.cash);
        Assert.True(city.hqBuildings[2].activeSelf);
        Assert.False(city.hqBuildings[1].activeSelf);
        Assert.Equal(2, City.eventCountPerDay);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HQActionsKeepTheDailyLimitThePlaceAndTheCash()
    {
        OpenCity();
        // Away from Ankara, the door-to-door visit is refused, while AŞURE GÜNÜ still runs for 250
        // and about 0.3 points.
        Common.currentCity = "İZMİR";
        float before = Votes;
        city.onHQClicked();
        Engine.Run(0.5f);
        Pick("KAPI KAPI ZİYARET");
        Assert.Equal(Kit.Msg("YOU_NEED_TO_BE_HERE_FOR_THIS_ACTION"), Kit.Shown());
        Kit.Answer();
        Pick("AŞURE GÜNÜ");
        Engine.Run(0.5f);
        Assert.Equal(9750, Common.cash);
        Assert.InRange(Votes - before, 0.29f, 0.31f);

        Common.currentCity = "ANKARA";
        city.onHQClicked();
        Engine.Run(0.5f);
        Pick("KAPI KAPI ZİYARET");
        // Back in Ankara the visit costs 400 (9750 to 9350), which is the second event of the day.
        Assert.Equal(9350, Common.cash);
        city.onHQClicked();
        Engine.Run(0.5f);
        // With zero cash the daily-limit message is expected rather than the cash message.
        Common.cash = 0;
        Pick("AŞURE GÜNÜ");
        Assert.Equal(Kit.Msg("MAX_BUILDING_EVENT_MESSAGE", 2), Kit.Shown());
        Kit.Answer();

        // A new day is expected to reset the event count, so OK now fails on cash instead of the
        // limit.
        Common.daysLeft--;
        Assert.Equal(0, City.eventCountPerDay);
        Selector.onOkClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Assert.Equal(0, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TappingABuiltHospitalOffersItsAction()
    {
        NewGame();
        Common.setBuildingForCity("ANKARA", "slot2", "hospital", 30, 0);
        Reopen();
        float before = Votes;
        Tap(city.slots[2].Find("hospital").gameObject);
        Assert.Equal("HASTANE", Selector.titleText.text);
        // The health screening costs 300, adds about 0.3 points, counts as one event and closes
        // the selector.
        Pick("SAĞLIK TARAMASI");
        Engine.Run(0.5f);
        Assert.Equal(9700, Common.cash);
        Assert.InRange(Votes - before, 0.29f, 0.31f);
        Assert.Equal(1, City.eventCountPerDay);
        Assert.Null(Selector);
        Assert.Empty(Engine.Exceptions);
    }
}
