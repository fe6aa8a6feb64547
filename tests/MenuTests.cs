/*
 * Runs the two menus before a game: mode selection (SelectMode) and party selection
 * (SelectBusMenu). Each test builds the menu through Screens, calls its click handlers and checks
 * Common's selection, the carousel position, the texts and which scene Kit.RunTo reaches.
 * GameInProgress sets up a started game for the SelectBus tests. Every test ends by asserting that
 * Engine.Exceptions is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static SelectMode OpenSelectMode()
    {
        // Registers the scene's builder first. Kit.Open then loads it and steps two frames so that
        // Awake and Start have run.
        Screens.SelectModeScene();
        Kit.Open("SelectMode");
        return Object.FindObjectOfType<SelectMode>();
    }


    /// <summary>
    /// Starting from mode 0, two right clicks reach mode 2.
    /// </summary>
    [Fact]
    public void SelectMode_BrowseAndChooseGoesToSelectBus()
    {
        SelectMode m = OpenSelectMode();
        m.onRightClick();
        m.onRightClick();
        Engine.Run(0.6f);
        Assert.Equal(2, Common.selectedGameMode);
        // Each mode moves the carousel by 800, so mode 2 sits at -1600 once the 0.6-second move
        // ends.
        Assert.Equal(-1600f, m.gamemodesRoot.anchoredPosition.x, 1);
        m.onLeftClick();
        // The argument -1 keeps the mode already selected, here 1 after one left click.
        m.onSelectModeClick(-1);
        Assert.True(Kit.RunTo("SelectBus"));
        Assert.Equal(1, Common.selectedGameMode);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SelectMode_CarouselStopsAtItsEndsAndStartFallsBackToAPlayableMode()
    {
        // Opening with -1 falls back to mode 0, and a left click at mode 0 stays there.
        Common.selectedGameMode = -1;
        SelectMode m = OpenSelectMode();
        Assert.Equal(0, Common.selectedGameMode);
        m.onLeftClick();
        Assert.Equal(0, Common.selectedGameMode);
        // Five right clicks stop at the last mode, 3, which sits at -2400 (3 × -800) and stays
        // selectable.
        for (int i = 0; i < 5; i++) m.onRightClick();
        Engine.Run(0.6f);
        Assert.Equal(3, Common.selectedGameMode);
        Assert.Equal(-2400f, m.gamemodesRoot.anchoredPosition.x, 1);
        Assert.True(m.selectButton.interactable);

        // An out-of-range mode (4) also falls back to 0 on open.
        Common.selectedGameMode = 4;
        AdManager.removeAdsPurchased = true;
        m = OpenSelectMode();
        Assert.Equal(0, Common.selectedGameMode);
        // Compared with == so Unity's overloaded equality also counts a destroyed button as null.
        Assert.True(m.removeAdsButton == null);
        m.onSelectModeClick(3);
        Assert.Equal(3, Common.selectedGameMode);
        Assert.True(Kit.RunTo("SelectBus"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Debug-only buttons follow Data.json's debugMode, and the wipe asks before deleting.
    /// </summary>
    [Fact]
    public void SelectMode_DebugButtonsFollowDataAndDeleteAllDataAsksFirst()
    {
        SelectMode m = OpenSelectMode();
        Assert.False(m.particeButton.activeSelf);
        Assert.False(m.deleteAllDataButton.activeSelf);
        Assert.NotNull(m.removeAdsButton);

        Data.json.SetField("debugMode", true);
        m = OpenSelectMode();
        Assert.True(m.particeButton.activeSelf);
        Assert.True(m.deleteAllDataButton.activeSelf);

        Common.cash = 1234;
        // The key name is built as "cash" plus Common.prefSuffix.
        string cashKey = "cash" + Common.prefSuffix;
        m.onDeleteAllDataClick();
        Engine.Run(0.5f);
        Assert.Equal("DEBUG MODE ONLY", Object.FindObjectOfType<MessageDialog>().titleText.text);
        // Cancel keeps the data (cash stays 1234). OK deletes the cash key and resets cash to
        // startCash.
        Kit.Answer(false);
        Assert.Equal(1234, Common.cash);
        m.onDeleteAllDataClick();
        Engine.Run(0.5f);
        Kit.Answer(true);
        Assert.False(SecuredPlayerPrefs.HasKey(cashKey));
        Assert.Equal(Data.json["defaults"]["startCash"].i, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    static void GameInProgress(int mode, int bus)
    {
        // Clears the hasStarted flag that NewGame leaves, so the tests can check that choosing the
        // bus sets it again.
        Screens.NewGame(mode, bus, 1, "Deniz", "KONYA");
        Common.hasStarted = false;
    }

    [Fact]
    public void SelectBus_ChoosingAPartyInProgressGoesOnToItsScreenByMode()
    {
        GameInProgress(1, 3);
        // One right click from bus 2 lands on bus 3, the party with the game in progress.
        Common.selectedBus = 2;
        SelectBusMenu menu = Screens.BuildSelectBus();
        menu.onRightClick();
        Engine.Run(1.2f);
        Assert.Equal(Data.json["parties"].list[3]["title"].str.Replace("ı", "I").Replace("i", "İ").ToUpper(), menu.partNameText.text);
        Assert.Same(menu.modeSprites[1], menu.resetButtonImage.sprite);
        // Mode 1 uses modeSprites[1] and its mode and role line.
        Assert.StartsWith("KOLAY MOD\nMUHALEFET " + Data.json["parties"].list[3]["name"].str, menu.votesDateText.text);
        // A party with a game in progress goes straight to HQ in mode 1, without a LeaderSelect.
        menu.onSelectBusClick();
        Assert.True(Kit.RunTo("HQ"));
        Assert.Null(Object.FindObjectOfType<LeaderSelect>());
        Assert.True(Common.hasStarted);
        Assert.Equal(3, Common.selectedBus);
        Assert.Equal("Deniz", Common.selectedLeaderName);

        GameInProgress(2, 3);
        // In mode 2, the same choice goes to MapFree instead.
        Screens.BuildSelectBus().onSelectBusClick();
        Assert.True(Kit.RunTo("MapFree"));
        Assert.True(Common.hasStarted);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SelectBus_BrowsingWrapsAroundAndANewPartyAsksForItsLeaderFirst()
    {
        SelectBusMenu menu = Screens.BuildSelectBus();
        // A fresh start shows mode 0, party 0 as ruler and 30 days left.
        Assert.Equal("GERÇEKÇİ MOD\nİKTİDAR " + Data.json["parties"].list[0]["name"].str + "\nYIL 2023 SEÇİME 30 GÜN KALDI", menu.votesDateText.text);
        // Left from bus 0 wraps to 11, and right from 11 wraps back to 0. Only bus 11 shows the
        // created-party logo.
        menu.onLeftClick();
        Engine.Run(1.2f);
        Assert.Equal(11, Common.selectedBus);
        Assert.True(menu.partyCreator.createdLogoRawImage.activeSelf);
        // One bus object stays under busRoot, textured from PrefabsCache's bus texture at the
        // selected index.
        Assert.Equal(1, menu.busRoot.childCount);
        Assert.Same(PrefabsCache.instance.busTextures[11], menu.selectedBus.GetComponent<MeshRenderer>().material.mainTexture);
        menu.onRightClick();
        Engine.Run(1.2f);
        Assert.Equal(0, Common.selectedBus);
        Assert.False(menu.partyCreator.createdLogoRawImage.activeSelf);
        Assert.Same(PrefabsCache.instance.busTextures[0], menu.selectedBus.GetComponent<MeshRenderer>().material.mainTexture);

        // A party with no game opens LeaderSelect and stays on SelectBus, with hasStarted still
        // false.
        menu.onSelectBusClick();
        Engine.Run(4f);
        Assert.NotNull(Object.FindObjectOfType<LeaderSelect>());
        Assert.Equal("SelectBus", Kit.Scene);
        Assert.False(Common.hasStarted);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SelectBus_ResetPartyDataAsksThenStartsThePartyAfresh()
    {
        GameInProgress(0, 2);
        Common.cash = 77;
        Common.daysLeft = 12;
        Common.setPropertyForCity("İZMİR", "cityHQ");
        SelectBusMenu menu = Screens.BuildSelectBus();
        Assert.EndsWith("SEÇİME 12 GÜN KALDI", menu.votesDateText.text);

        menu.onResetPartyDataClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("RESET_SELECTED_PARTY_DATA"), Kit.Shown());
        // Cancel leaves cash at 77 and the leader at 1.
        Kit.Answer(false);
        Assert.Equal(77, Common.cash);
        Assert.Equal(1, Common.selectedLeader);

        menu.onResetPartyDataClick();
        Engine.Run(0.5f);
        // OK restores startCash, clears the leader and the game id, drops İZMİR's HQ (ANKARA still
        // has one), restores 30 days and keeps bus 2 with one bus model.
        Kit.Answer(true);
        Engine.Run(1.2f);
        Assert.Equal(Data.json["defaults"]["startCash"].i, Common.cash);
        Assert.Equal(-1, Common.selectedLeader);
        Assert.Equal(-1, Common.gameId);
        Assert.False(Common.hasPropertyForCity("İZMİR", "cityHQ"));
        Assert.True(Common.hasPropertyForCity("ANKARA", "cityHQ"));
        Assert.EndsWith("SEÇİME 30 GÜN KALDI", menu.votesDateText.text);
        Assert.Equal(2, Common.selectedBus);
        Assert.Equal(1, menu.busRoot.childCount);
        Assert.Empty(Engine.Exceptions);
    }
}
