/*
 * Song picker for the selected bus's party. showClass stops game music and fills contentsRoot with
 * a row for the built-in song (id 0) and one per configured song (id i + 1), so a row's child
 * index equals its id, which loadSong and setPlayingItem rely on. Previewing a song not yet on
 * disk downloads it into persistentDataPath first and then plays it; tapping the same id while it
 * plays stops it. Selection is written to Common.selectedSong, and hideClass applies it to the
 * game music before closing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SongSelector : MonoBehaviour
{
    private static SongSelector m_instance;

    public AudioSource musicPlayer;

    public RectTransform insideBgr;
    public RectTransform contentsRoot;
    /// <summary>
    /// Index 0 is the play icon, 1 the icon of the row now playing, and 2 the mark for a song not
    /// yet downloaded.
    /// </summary>
    public Sprite[] soundStopPlay;
    public SongItem songItemPrefab;
    public GameObject waitForLoadPanel;
    public GameObject downloadItem;
    public Text downloadItemText;
    public RectTransform downloadProgressRect;
    public Text downloadProgressText;

    private Coroutine downloadCoroutine;
    /// <summary>
    /// Held so cancelDownload can abort and dispose the running transfer.
    /// </summary>
    private UnityWebRequest downloadRequest;

    /// <summary>
    /// -1 until a clip first plays; compared in playMusic so a second tap on the playing row stops
    /// it.
    /// </summary>
    private int playingMusicId = -1;

    private string currentSelectedPath;

    private static SongSelector getInstance()
    {
        if (m_instance == null)
        {
            SongSelector _selector;
            _selector = Instantiate(PrefabsCache.instance.songSelectorPrefab, GameObject.Find("Canvas").transform);
            _selector.name = "SongSelector";
            m_instance = _selector;
        }
        return m_instance;
    }

    public static void show()
    {
        getInstance().showClass();
    }

    public void showClass()
    {
        waitForLoadPanel.SetActive(false);
        downloadItem.SetActive(false);

        if (Sounds.instance != null)
        {
            Sounds.instance.music.Stop();
        }

        var _item = Instantiate(songItemPrefab, contentsRoot);
        _item.owner = this;
        // The built-in song is always owned: active when selectedSong is 0, otherwise owned but
        // inactive.
        _item.init("SEÇİM OYUNU MÜZİĞİ", 0, Common.selectedSong != 0 ? 1 : 2, Data.json["defaults"]["song"]["cost"].i);
        _item.soundPlayImage.sprite = soundStopPlay[0];

        for (int i = 0; i < Data.parties.list[Common.selectedBus]["songs"].Count; i++)
        {
            _item = Instantiate(songItemPrefab, contentsRoot);
            _item.owner = this;
            // Party songs start buyable unless selected; init moves a bought one to owned. For the
            // third song (i = 2) the id is 3 and the row is child 3.
            _item.init(Data.parties.list[Common.selectedBus]["songs"].list[i]["title"].str, i + 1, Common.selectedSong != i + 1 ? 0 : 2, Data.json["defaults"]["song"]["cost"].i);

            if (System.IO.File.Exists(Application.persistentDataPath + "/" + Data.parties.list[Common.selectedBus]["songs"].list[i]["file"].str + ".mp3"))
            {
                _item.soundPlayImage.sprite = soundStopPlay[0];
            }
            else
            {
                _item.soundPlayImage.sprite = soundStopPlay[2];
            }
        }

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    public void cancelDownload()
    {
        StopCoroutine(downloadCoroutine);
        // The transfer is stopped and its file released before the file is deleted.
        downloadRequest.Abort();
        downloadRequest.Dispose();
        System.IO.File.Delete(Application.persistentDataPath + "/" + currentSelectedPath + ".mp3");
        waitForLoadPanel.SetActive(false);
        downloadItem.SetActive(false);
    }

    public void setSelectedItem(SongItem _songItem)
    {
        // Buyable rows keep state 0; every other row drops to owned, and the chosen row becomes
        // active.
        for (int i = 0; i < contentsRoot.childCount; i++)
        {
            var _item = contentsRoot.GetChild(i).GetComponent<SongItem>();
            if (_item == _songItem)
            {
                _item.state = 2;
                _item.setState();
            }
            else
            {
                if (_item.state != 0)
                {
                    _item.state = 1;
                    _item.setState();
                }
            }
        }

        Common.selectedSong = _songItem.itemId;
    }
    /// <summary>
    /// Passing null resets every row to the play icon. Child i &gt; 0 maps to song i - 1 of the
    /// list, and its icon is replaced by the not-downloaded mark when the file is missing, even for
    /// the playing row.
    /// </summary>
    public void setPlayingItem(SongItem _songItem)
    {
        for (int i = 0; i < contentsRoot.childCount; i++)
        {
            var _item = contentsRoot.GetChild(i).GetComponent<SongItem>();
            if (_item == _songItem)
            {
                _item.soundPlayImage.sprite = soundStopPlay[1];
            }
            else
            {
                _item.soundPlayImage.sprite = soundStopPlay[0];
            }

            if (i > 0 && !System.IO.File.Exists(Application.persistentDataPath + "/" + Data.parties.list[Common.selectedBus]["songs"].list[i - 1]["file"].str + ".mp3"))
            {
                _item.soundPlayImage.sprite = soundStopPlay[2];
            }
        }
        if (_songItem != null)
        {
            YetiAnalytics.sendEvent("partySong", "selected", string.Empty, _songItem.itemId, 0, 0, 0);
        }
    }

    public void playMusic(int _id)
    {
        if (_id > 0)
        {
            var _path = Data.parties.list[Common.selectedBus]["songs"].list[_id - 1]["file"].str;

            // A missing file is fetched instead of played; downloadSong calls playMusic again
            // after success, and that second pass finds the file and goes on to load it.
            if (!System.IO.File.Exists(Application.persistentDataPath + "/" + _path + ".mp3"))
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MessageDialog.show(Data.getMsg("NO_INTERNET_FOR_SONGS"), null, "HATA", false);
                    return;
                }

                currentSelectedPath = _path;
                downloadItemText.text = Data.parties.list[Common.selectedBus]["songs"].list[_id - 1]["title"].str;
                downloadCoroutine = StartCoroutine(downloadSong(_path, _id));
                return;
            }
        }

        if (musicPlayer.clip != null)
        {
            // A repeated tap on the row that is playing stops playback and clears the icons; any
            // other tap stops the current clip and loads the new one.
            if (playingMusicId == _id && musicPlayer.isPlaying)
            {
                musicPlayer.Stop();
                musicPlayer.clip = null;
                setPlayingItem(null);
                return;
            }
            musicPlayer.Stop();
            musicPlayer.clip = null;
        }
        StartCoroutine(loadSong(_id));
    }

    IEnumerator downloadSong(string _path, int _id)
    {
        downloadProgressRect.sizeDelta = new Vector3(0, 100);
        waitForLoadPanel.SetActive(true);
        downloadItem.SetActive(true);

        yield return new WaitForEndOfFrame();

        UnityWebRequest uwr = downloadRequest = new UnityWebRequest(Common.SITE_ROOT + "mp3/" + _path + ".mp3", "GET");
        uwr.downloadHandler = new DownloadHandlerFile(Application.persistentDataPath + "/" + _path + ".mp3");
        uwr.SendWebRequest();

        while (!uwr.isDone)
        {
            // The bar is 250 units wide at full progress: at 0.4 it is 100 wide and the label
            // reads %40.
            downloadProgressRect.sizeDelta = new Vector3(250 * uwr.downloadProgress, 100);
            downloadProgressText.text = "%" + (uwr.downloadProgress * 100).ToString("F0");
            yield return new WaitForEndOfFrame();
        }

        // Sent once the request finishes, whether it succeeded or not.
        YetiAnalytics.sendEvent("partySong", "downloaded", _path, 0, 0, 0, 0);

        downloadItem.SetActive(false);
        waitForLoadPanel.SetActive(false);

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.LogError(uwr.error);
            uwr.Dispose();
            // A partial file or an error page is not kept as the song.
            System.IO.File.Delete(Application.persistentDataPath + "/" + _path + ".mp3");
        }
        else
        {
            Debug.Log("File successfully downloaded and saved to " + _path);
            uwr.Dispose();
            playMusic(_id);
        }
    }

    IEnumerator loadSong(int _id)
    {
        waitForLoadPanel.SetActive(true);
        yield return new WaitForEndOfFrame();
        // Id 0 loads the built-in clip from Resources at songs/main.
        if (_id < 1)
        {
            ResourceRequest _clipResource = Resources.LoadAsync("songs/main", typeof(AudioClip));
            yield return _clipResource.isDone;
            musicPlayer.clip = _clipResource.asset as AudioClip;
        }
        else
        {
            string path = Application.persistentDataPath + "/" + Data.parties.list[Common.selectedBus]["songs"].list[_id - 1]["file"].str + ".mp3";

            WWW www = new WWW("file://" + path);
            yield return www;
            // On a read error the clip stays null, so the panel is hidden and nothing plays.
            if (string.IsNullOrEmpty(www.error))
            {
                musicPlayer.clip = www.GetAudioClip();
            }
            else
            {
                Debug.Log("eror oldu: " + www.error);
            }
        }
        if (musicPlayer.clip != null)
        {
            musicPlayer.Play();
            // GetChild(_id) picks the row for this id because rows were added in id order.
            setPlayingItem(contentsRoot.GetChild(_id).GetComponent<SongItem>());
            playingMusicId = _id;
            yield return new WaitForEndOfFrame();
            waitForLoadPanel.SetActive(false);
        }
        else
        {
            waitForLoadPanel.SetActive(false);
        }
    }

    public void oOkClick()
    {
        hideClass();
    }

    /// <summary>
    /// selectedSong 0 sends null to Sounds.setMusic; any other id asks Sounds to load the selected
    /// song.
    /// </summary>
    public void hideClass()
    {
        if (Common.selectedSong == 0)
        {
            Sounds.setMusic(null);
        }
        else
        {
            Sounds.loadSelectedSong();
        }
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
