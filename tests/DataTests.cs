/*
 * Checks persistence and the game data tables. It covers saved game state and SecuredPlayerPrefs
 * surviving a simulated app restart, that prefs never store keys or values as plain text, the
 * custom party on bus 11, which keys practice mode uses, that every message key in src has text,
 * and that the level and lane data hold what races and rallies read. Restart ends the engine and
 * the game statics but keeps the data folder, so whatever was saved before is loaded after.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    /// <summary>The app quits and starts again on the same data folder: fresh engine and game statics.</summary>
    static void Restart()
    {
        // The folder is captured first and set back after Kit.Fresh, so the new session reads the
        // same saved files.
        string folder = Application.persistentDataPath;
        Engine.Quit();
        Kit.Fresh();
        Application.persistentDataPath = folder;
    }

    [Fact]
    public void SavedProgressSurvivesRestart()
    {
        Common.selectedGameMode = 1;
        Common.selectedBus = 2;
        Common.resetGame();
        // Mode 1 starts with empty cities, so they are filled before the map snapshot is taken.
        Common.checkAndFillEmptyCities();
        Common.hasStarted = true;
        Common.cash = 7777;
        Common.daysLeft = 22;
        Common.daysPassed = 8;
        Common.currentCity = "İZMİR";
        Common.selectedLeaderName = "Çağla Işıkgöz";
        Common.setBuildingForCity("İZMİR", "slot1", "school", 30, 1);
        Common.buyItem("skin1");
        Common.addVotes(4, "KONYA");
        Common.previousVotes = 12.375f;
        ScoreUtils.addData("racePerfect", 2);
        // The whole map is compared as text after the restart.
        string map = Common.turkiye.ToString();

        Restart();

        Assert.Equal(1, Common.selectedGameMode);
        Assert.Equal(2, Common.selectedBus);
        Assert.True(Common.hasStarted);
        Assert.Equal((7777, 22, 8), (Common.cash, Common.daysLeft, Common.daysPassed));
        Assert.Equal("İZMİR", Common.currentCity);
        Assert.Equal("Çağla Işıkgöz", Common.selectedLeaderName);
        Assert.Equal("school", Common.getBuildingForCity("İZMİR", "slot1")["building"].str);
        Assert.True(Common.checkItem("skin1"));
        Assert.Equal(map, Common.turkiye.ToString());
        Assert.Equal(4f, Common.getVotes("KONYA") * 100, 3);
        Assert.True(Common.hasPropertyForCity("ANKARA", "cityHQ"));
        Assert.Equal(12.375f, Common.previousVotes);
        Assert.Equal(2, ScoreUtils.playerData["racePerfect"].i);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PrefsAreEncryptedDeterministicallyAndRoundTripUnicode()
    {
        // The key and text mix several scripts, emoji, quotes, braces and a newline to test the
        // Unicode round trip.
        const string key = "plainKey_şehir_İĞÜ_ключ_🚌", text = "plainText Çağrı \"Öz\" 日本 🗳️\n|{}";
        SecuredPlayerPrefs.SetString(key, text);
        SecuredPlayerPrefs.SetFloat("plainFloat_ı", 12.75f);
        SecuredPlayerPrefs.SetInt("plainInt_ş", -42);
        Restart();

        Assert.Equal(text, SecuredPlayerPrefs.GetString(key));
        Assert.Equal(12.75f, SecuredPlayerPrefs.GetFloat("plainFloat_ı"));
        Assert.Equal(-42, SecuredPlayerPrefs.GetInt("plainInt_ş"));
        SecuredPlayerPrefs.SetString(key, text);
        SecuredPlayerPrefs.Save();
        // The file must not contain "plain" anywhere, so no key or value appears in clear text.
        string file = File.ReadAllText(PlayerPrefs.FilePath);
        Assert.DoesNotContain("plain", file);
        using (JsonDocument doc = JsonDocument.Parse(file))
            Assert.Equal(3, doc.RootElement.EnumerateObject().Count());

        Assert.False(SecuredPlayerPrefs.HasKey("missing"));
        // A missing key reads as an empty string or as 0.
        Assert.Equal("", SecuredPlayerPrefs.GetString("missing"));
        Assert.Equal(0, SecuredPlayerPrefs.GetInt("missing"));
        SecuredPlayerPrefs.DeleteKey(key);
        // The deletion is saved, while the other keys survive the restart.
        Restart();
        Assert.False(SecuredPlayerPrefs.HasKey(key));
        Assert.Equal(-42, SecuredPlayerPrefs.GetInt("plainInt_ş"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CustomPartyIsBusEleven()
    {
        PartyCreator.selectedShortName = "YNP";
        PartyCreator.selectedLongName = "Yeni Nesil Partisi";
        PartyCreator.selectedColor1 = 3;
        // Bus 11 adds the party from PartyCreator as party 11, for 12 in all, and stores the list
        // under partiesWithNew_0.
        Common.selectedBus = 11;
        Common.resetGame();

        JSONObject parties = Data.parties;
        Assert.Equal(12, parties.Count);
        Assert.Equal("KYP", parties.list[0]["name"].str);
        Assert.Equal(("YNP", "Yeni Nesil Partisi", "3490DC"), (parties.list[11]["name"].str, parties.list[11]["title"].str, parties.list[11]["color"].str));
        Assert.Equal("YNP", JSONObject.Create(SecuredPlayerPrefs.GetString("partiesWithNew_0")).list[11]["name"].str);
        // The new party starts with no votes in any city.
        Assert.All(Common.turkiye.keys, c => Assert.Equal(0f, Common.getVotes(c)));
        Assert.False(Common.iAmTheRuler);

        Common.addVotes(10, "BURSA");
        Assert.Equal(0.1f, Common.getVotes("BURSA"), 4);
        Assert.Equal(0f, Common.getVotes("İZMİR"));

        // Renaming through PartyCreator changes Data.parties at once.
        // checkAndSetNewPartyNameToTurkiye then rekeys the city shares under the new name, keeping
        // the 0.1.
        PartyCreator.selectedShortName = "ÖZP";
        Assert.Equal("ÖZP", Data.parties.list[11]["name"].str);
        Common.checkAndSetNewPartyNameToTurkiye();
        Assert.True(Common.turkiye["BURSA"]["oranlar"].HasField("ÖZP"));
        Assert.Equal(0.1f, Common.getVotes("BURSA"), 4);

        // The base party names match regardless of case and surrounding spaces, while ÖZP and the
        // empty string do not.
        Assert.True(Data.checkPartyName(" kyp "));
        Assert.True(Data.checkPartyName("çsp"));
        Assert.False(Data.checkPartyName("ÖZP"));
        Assert.False(Data.checkPartyName(""));
        // cleanNewParty removes the stored list, and bus 3 gets the base 11 parties.
        Data.cleanNewParty();
        Assert.False(SecuredPlayerPrefs.HasKey("partiesWithNew_0"));
        Common.selectedBus = 3;
        Assert.Equal(11, Data.parties.Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PracticeModeUsesCasualKeys()
    {
        Common.selectedBus = 3;
        Common.cash = 4444;
        Restart();

        // TEST mode uses prefSuffix _3_0 for bus 3, so it reads cash saved in mode 0, and a value
        // set in TEST mode shows up again in mode 0.
        Common.selectedGameMode = GameMode.TEST;
        Assert.Equal(3, Common.selectedBus);
        Assert.Equal("_3_0", Common.prefSuffix);
        Assert.Equal(4444, Common.cash);
        Common.daysLeft = 17;
        Common.selectedGameMode = 0;
        Assert.Equal(17, Common.daysLeft);
        Assert.Empty(Engine.Exceptions);
    }

    static string SrcFolder()
    {
        // Walks up from the test binaries to the first folder that has src/Common.cs, and throws
        // once the root is passed.
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "src", "Common.cs"))) return Path.Combine(d.FullName, "src");
        throw new DirectoryNotFoundException("src");
    }

    [Fact]
    public void EveryMessageTheGameAsksForHasText()
    {
        // Collects each literal key passed as Data.getMsg("KEY") across src.
        var keys = Directory.GetFiles(SrcFolder(), "*.cs")
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Data\\.getMsg\\(\"([A-Z0-9_]+)\"\\)").Select(m => m.Groups[1].Value))
            .Distinct().ToList();
        // More than 50 keys shows that the pattern matched real calls.
        Assert.True(keys.Count > 50);
        foreach (string key in keys)
        {
            string msg = Data.getMsg(key);
            // A blank message, or one equal to its key, means the key has no text.
            Assert.False(string.IsNullOrWhiteSpace(msg) || msg == key, key);
            // Formatting with three arguments throws for placeholders above {2} or for malformed
            // braces.
            string.Format(msg, "a", "b", "c");
        }
        Assert.DoesNotContain(Engine.LogLines, l => l.Contains("no message"));
    }

    [Fact]
    public void EveryLevelHasWhatTheRaceAndRallyRead()
    {
        int lanes = Data.json["lanes"].Count;
        for (int level = 0; level < 5; level++)
        {
            Common.selectedLevel = level;
            Assert.True(Data.levelsJson("time").f > 0 && Data.levelsJson("distance").f > 0);
            Assert.True(Data.levelsJson("rivalCount").i >= 0 && Data.levelsJson("rivalCarCounter").i > 0);
            // traffic is later passed to getLanes as an index into lanes, so it must stay within
            // range.
            Assert.InRange(Data.levelsJson("traffic").i, 0, lanes - 1);
            Assert.Equal(3, Data.levelsJson("challangeSpeeds").Count);
            JSONObject miting = Data.levelsJson("miting");
            Assert.True(miting["count"].i > 0 && miting["items"].i > 0 && miting["speed"].i > 0);
            // timerMin must lie between 0.1 and timerMax.
            Assert.InRange(miting["timerMin"].f, 0.1f, miting["timerMax"].f);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LaneRowsLeaveTheRoadPassable()
    {
        // A fixed seed makes the 100 random rows repeat from run to run.
        UnityEngine.Random.InitState(5);
        for (int traffic = 0; traffic < Data.json["lanes"].Count; traffic++)
        {
            int cars = 0;
            for (int i = 0; i < 100; i++)
            {
                JSONObject row = Data.getLanes(traffic);
                Assert.Equal(4, row.Count);
                // Each row has 4 lanes holding 0 or 1, and at least one 0, so a free lane is
                // always left.
                Assert.All(row.list, l => Assert.InRange(l.i, 0, 1));
                Assert.Contains(row.list, l => l.i == 0);
                cars += row.list.Sum(l => l.i);
            }
            // Over 100 rows at least one car must appear at every traffic level.
            Assert.True(cars > 0);
        }
        Assert.Empty(Engine.Exceptions);
    }
}
