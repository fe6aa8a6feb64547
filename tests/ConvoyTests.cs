/*
 * Drives the convoy screen through its button handlers. It covers buying guards and police escorts
 * behind confirmation dialogs, browsing and buying bus skins, and the song selector that buys,
 * downloads, plays and selects songs, including no network, a cancelled download and an unreadable
 * file. OpenConvoy resets a mode-0 game, creates one Sounds per test instance, and opens the
 * Convoy scene with a new Convoy built from a MenuBus asset. Each purchase is followed by a short
 * Engine.Run so the dialog appears; Kit.Shown reads its message and Kit.Answer confirms or
 * declines it.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ConvoyTests : GameTest
{
    /// <summary>
    /// Assigned by the Convoy scene callback in OpenConvoy; it points at the latest opened screen.
    /// </summary>
    Convoy convoy;
    Sounds sounds;

    void OpenConvoy(int bus = 0)
    {
        Common.selectedGameMode = 0;
        Common.selectedBus = bus;
        Common.resetGame();
        Common.selectedLeaderName = "Lider";
        // Created only once per test instance, with music on the default clip; the song tests
        // compare against that clip later.
        if (sounds == null) sounds = Kit.Make<Sounds>(s => s.music.clip = s.defaultClip);
        GameObject bus3d = Engine.Asset("MenuBus");
        bus3d.AddComponent<MeshRenderer>();
        // selectedBus starts as null; BusSkin reads it only after the convoy has filled it.
        Kit.Open("Convoy", () => convoy = Kit.Make<Convoy>(c => { c.selectedBus = null; c.menuBusPrefab = bus3d; }));
    }

    /// <summary>
    /// Name of the texture on the bus currently shown, used to tell the skins apart.
    /// </summary>
    string BusSkin => convoy.selectedBus.GetComponent<MeshRenderer>().material.mainTexture.name;

    [Fact]
    public void BuyingAGuardAndAPoliceEscort()
    {
        OpenConvoy();
        convoy.onBuyGuardClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("BUY_GUARD_MESSAGE"), Kit.Shown());
        Kit.Answer();
        // A guard costs 800 (10000 to 9200), and one guard object is shown per guard bought.
        Assert.Equal(9200, Common.cash);
        Assert.Equal(1, Common.guards);
        Assert.True(convoy.guardObjects[0].activeSelf);
        Assert.False(convoy.guardObjects[1].activeSelf);

        convoy.onBuyPoliceEscortClick();
        Engine.Run(0.5f);
        Kit.Answer();
        Engine.Run(1f);
        // An escort costs 600 (9200 to 8600). After a second, the police car has moved to its
        // escort position.
        Assert.Equal(8600, Common.cash);
        Assert.Equal(1, Common.policeEscort);
        Assert.Equal(0.0349f, convoy.policeCar.localPosition.z, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GuardsAndEscortsStopAtTheirCapsAndNeedCash()
    {
        OpenConvoy();
        convoy.onBuyGuardClick();
        Engine.Run(0.5f);
        // Declining the dialog charges and adds nothing.
        Kit.Answer(false);
        Assert.Equal(0, Common.guards);
        Assert.Equal(10000, Common.cash);

        // At 4 guards and 3 escorts, the max messages appear even with no cash, so the caps are
        // checked before cash.
        Common.guards = 4;
        Common.policeEscort = 3;
        Common.cash = 0;
        convoy.onBuyGuardClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("MAX_GUARD_MESSAGE"), Kit.Shown());
        Kit.Answer();
        convoy.onBuyPoliceEscortClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("MAX_POLICE_ESCORT_MESSAGE"), Kit.Shown());
        Kit.Answer();

        // One below each cap, 599 is less than either price, so both purchases stop at
        // NOT_ENOUGH_CASH and nothing changes.
        Common.guards = 3;
        Common.policeEscort = 2;
        Common.cash = 599;
        convoy.onBuyGuardClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Kit.Answer();
        convoy.onBuyPoliceEscortClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Kit.Answer();
        Assert.Equal(3, Common.guards);
        Assert.Equal(2, Common.policeEscort);
        Assert.Equal(599, Common.cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BrowsingAndBuyingASkinThatIsKeptOnTheWayBack()
    {
        OpenConvoy();
        Assert.Equal("bus0", BusSkin);
        Assert.False(convoy.buysSkinButton.activeSelf);
        // Left from the first skin wraps to the last one; two steps right reach skin 1. The buy
        // button shows only for a skin that is not owned.
        convoy.onLeftClick();
        Assert.Equal("kyp_gece", BusSkin);
        convoy.onRightClick();
        convoy.onRightClick();
        Assert.Equal("kyp_altin", BusSkin);
        Assert.True(convoy.buysSkinButton.activeSelf);

        convoy.onBuyskinClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("BUY_SKIN_MESSAGE"), Kit.Shown());
        Kit.Answer();
        // The skin costs 2000, after which the buy button hides.
        Assert.Equal(8000, Common.cash);
        Assert.True(Common.checkItem("skin1"));
        Assert.False(convoy.buysSkinButton.activeSelf);
        Engine.Run(1.5f);
        // Once the swap animation ends, only one bus remains under busRoot.
        Assert.Single(convoy.busRoot.Cast<Transform>());

        convoy.onBackClick();
        // Leaving keeps the bought skin as selectedSkin and as the active bus texture.
        Assert.True(Kit.RunTo("HQ"));
        Assert.Equal(1, Common.selectedSkin);
        Assert.Equal("kyp_altin", PrefabsCache.instance.getActiveBusTexture().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnUnboughtSkinIsNotKeptAndPartiesWithoutSkinsOrSongsHideTheirButtons()
    {
        OpenConvoy();
        Common.cash = 100;
        // With 100 cash, buying skin 1 fails, so going back keeps skin 0.
        convoy.onRightClick();
        convoy.onBuyskinClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NOT_ENOUGH_CASH"), Kit.Shown());
        Kit.Answer();
        convoy.onBackClick();
        Assert.True(Kit.RunTo("HQ"));
        Assert.Equal(0, Common.selectedSkin);

        // Bus 2 has no skins or songs, so their buttons stay hidden and the default bus texture
        // shows.
        OpenConvoy(2);
        Assert.False(convoy.skinSelectButtons[0].activeSelf);
        Assert.False(convoy.skinSelectButtons[1].activeSelf);
        Assert.False(convoy.songSelectButton.activeSelf);
        Assert.Equal("bus2", BusSkin);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Looked up again on every use, so each read reflects the rows shown at that moment.
    /// </summary>
    static SongItem[] Rows => Object.FindObjectOfType<SongSelector>().contentsRoot.GetComponentsInChildren<SongItem>();

    [Fact]
    public void SongsAreBoughtDownloadedPlayedAndSelected()
    {
        OpenConvoy();
        convoy.onBuySongClick();
        Engine.Run(0.5f);
        SongSelector selector = Object.FindObjectOfType<SongSelector>();
        Assert.Equal(new[] { "SEÇİM OYUNU MÜZİĞİ", "Kervan Marşı" }, Rows.Select(r => r.titleText.text));
        // Row states are 0 for not owned, 1 for owned and 2 for selected. Buying row 1 turns {2,
        // 0} into {1, 2}.
        Assert.Equal(new[] { 2, 0 }, Rows.Select(r => r.state));
        Assert.Same(selector.soundStopPlay[2], Rows[1].soundPlayImage.sprite);
        Assert.False(sounds.music.isPlaying);

        Rows[1].buy();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("BUY_SONG_MESSAGE"), Kit.Shown());
        Kit.Answer();
        // A song costs 1500, and buying it also selects it.
        Assert.Equal(8500, Common.cash);
        Assert.Equal(1, Common.selectedSong);
        Assert.Equal(new[] { 1, 2 }, Rows.Select(r => r.state));

        // Playing downloads kyp_marsi.mp3 into persistentDataPath first, which is why the wait
        // allows up to 10 seconds.
        Rows[1].playTestSong();
        string file = Path.Combine(Application.persistentDataPath, "kyp_marsi.mp3");
        Assert.True(Engine.RunUntil(() => selector.musicPlayer.isPlaying, 10));
        Assert.True(File.Exists(file));
        Assert.Equal("kyp_marsi", selector.musicPlayer.clip.name);
        Assert.Same(selector.soundStopPlay[1], Rows[1].soundPlayImage.sprite);
        Assert.False(selector.waitForLoadPanel.activeSelf);

        // A second tap on the playing row stops it and switches its sprite from index 1 to 0.
        Rows[1].playTestSong();
        Assert.False(selector.musicPlayer.isPlaying);
        Assert.Same(selector.soundStopPlay[0], Rows[1].soundPlayImage.sprite);

        // OK hands the selected song to Sounds and closes the selector.
        selector.oOkClick();
        Assert.True(Engine.RunUntil(() => sounds.music.clip?.name == "kyp_marsi", 5));
        Engine.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<SongSelector>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SongsNeedTheNetToDownloadAndTheBuiltInSongClearsTheChoice()
    {
        OpenSongs();
        // Song 1 is owned but not selected, so the built-in row stays at 2.
        Assert.Equal(new[] { 2, 1 }, Rows.Select(r => r.state));
        // Without network the row shows NO_INTERNET_FOR_SONGS and writes no file.
        Application.internetReachability = NetworkReachability.NotReachable;
        Rows[1].playTestSong();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("NO_INTERNET_FOR_SONGS"), Kit.Shown());
        Kit.Answer();
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "kyp_marsi.mp3")));

        // Buying a song that is already owned just selects it, with no dialog. Buying row 0, the
        // built-in song, sets selectedSong back to 0.
        Rows[1].buy();
        Assert.Equal(1, Common.selectedSong);
        Assert.Equal(new[] { 1, 2 }, Rows.Select(r => r.state));
        Rows[0].buy();
        Assert.Equal(0, Common.selectedSong);
        Rows[0].playTestSong();
        SongSelector selector = Object.FindObjectOfType<SongSelector>();
        Assert.True(Engine.RunUntil(() => selector.musicPlayer.isPlaying, 5));
        Assert.Same(selector.soundStopPlay[1], Rows[0].soundPlayImage.sprite);
        Assert.Same(selector.soundStopPlay[2], Rows[1].soundPlayImage.sprite);
        selector.oOkClick();
        Engine.Run(0.5f);
        // With the built-in song chosen, OK restores the default clip and keeps the music playing.
        Assert.Same(sounds.defaultClip, sounds.music.clip);
        Assert.True(sounds.music.isPlaying);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Opens the song list with song 1 bought.</summary>
    SongSelector OpenSongs()
    {
        OpenConvoy();
        Common.buyItem("song1");
        convoy.onBuySongClick();
        Engine.Run(0.5f);
        return Object.FindObjectOfType<SongSelector>();
    }

    [Fact]
    public void ACancelledSongDownloadLeavesNoFile()
    {
        SongSelector selector = OpenSongs();
        // Port 0 lets the OS pick a free port. SITE_ROOT then sends song downloads to this local
        // listener.
        var slow = new TcpListener(IPAddress.Loopback, 0); // a server that answers 0.5 s after the request
        slow.Start();
        Common.SITE_ROOT = "http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port + "/";
        var asked = new ManualResetEventSlim();
        Task answer = Task.Run(() =>
        {
            using TcpClient client = slow.AcceptTcpClient();
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            // Reads the request headers up to the blank line, then signals that the request
            // arrived.
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            asked.Set();
            Thread.Sleep(500);
            byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 4\r\n\r\nsong");
            // If the download was cancelled the client has closed the connection, so the write may
            // throw IOException.
            try { stream.Write(reply, 0, reply.Length); } catch (IOException) { } // the request was aborted
        });
        Rows[1].playTestSong();
        // One frame starts the request.
        Engine.Frame();
        Assert.True(asked.Wait(5000));
        Assert.True(selector.downloadItem.activeSelf);
        selector.cancelDownload();
        // Wait for the server's late reply, then give it 300 ms to land, so a file written from it
        // would show up in the check.
        answer.Wait();
        slow.Stop();
        Thread.Sleep(300);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "kyp_marsi.mp3")));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASongFileThatCannotBeReadLeavesTheListUsable()
    {
        SongSelector selector = OpenSongs();
        string file = Path.Combine(Application.persistentDataPath, "kyp_marsi.mp3");
        // An existing file means playTestSong skips the download and goes straight to loading.
        File.WriteAllBytes(file, new byte[4]);
        Rows[1].playTestSong();
        Assert.True(selector.waitForLoadPanel.activeSelf);
        // Deleting the file makes the load fail: no clip is set, and the wait panel still closes.
        File.Delete(file); // gone before it is read
        Engine.Run(1);
        Assert.Null(selector.musicPlayer.clip);
        Assert.False(selector.waitForLoadPanel.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
