/*
 * Keeps one persistent sound manager that owns the music AudioSource and applies two stored on/off
 * settings, music and effects, to the scene's audio. Startup either loads a chosen song file or
 * goes straight to setPrefs. setPrefs writes the stored values back through the static properties,
 * so their setters start the music and set effect volumes.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Sounds : MonoBehaviour {
    public static Sounds instance;
	public AudioClip defaultClip;

    /// <summary>
    /// The first instance is kept across scene loads, and later copies destroy their own
    /// GameObject.
    /// </summary>
    void Awake(){
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
		} else {
            Destroy (this.gameObject);
		}
	}
    public AudioSource music;

    void Start() {
        // selectedSong is one-based, with 0 meaning no custom song: a value of 2 reads entry 1 of
        // the selected party's songs list, and a missing mp3 keeps the current clip.
        if(Common.selectedSong > 0) {
            if(System.IO.File.Exists(Application.persistentDataPath + "/" + Data.parties.list[Common.selectedBus]["songs"].list[Common.selectedSong - 1]["file"].str + ".mp3")) {
                StartCoroutine(loadSong());
            } else {
                setPrefs();
            }
        } else {
            setPrefs();
        }
    }

    /// <summary>
    /// Assigning musicState here starts the music when the setting is on; when it is off nothing is
    /// assigned, so this call does not stop a playing source.
    /// </summary>
    void setPrefs() {
        if(!SecuredPlayerPrefs.HasKey("musicOn")) {
            SecuredPlayerPrefs.SetInt("musicOn", 1);
        }

        if(SecuredPlayerPrefs.GetInt("musicOn") == 1) {
            musicState = true;
        }

        if(!SecuredPlayerPrefs.HasKey("soundFXOn")) {
            SecuredPlayerPrefs.SetInt("soundFXOn", 1);
        }

        fxState = SecuredPlayerPrefs.GetInt("soundFXOn") == 1 ? true : false;
    }

    public void loadSelectedSongClass() {
        StartCoroutine(loadSong());
    }

    IEnumerator loadSong() {
        string _path = Application.persistentDataPath + "/" + Data.parties.list[Common.selectedBus]["songs"].list[Common.selectedSong - 1]["file"].str + ".mp3";
        WWW www = new WWW("file://" + _path);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            music.clip = www.GetAudioClip();
            Debug.Log("music loaded on start");
        } else {
            Debug.Log("eror oldu: " + www.error);
        }
        setPrefs();
    }

    public static bool musicState{
        get {
            if(!SecuredPlayerPrefs.HasKey("musicOn")) {
                SecuredPlayerPrefs.SetInt("musicOn", 1);
            }
            return SecuredPlayerPrefs.GetInt("musicOn") == 1 ? true : false;
        }
        set {
            SecuredPlayerPrefs.SetInt("musicOn", value == false ? 0 : 1);
            if(instance != null) {
                if(value) {
                    if(!instance.music.isPlaying) {
                        instance.music.Play();
                    }
                } else {
                    instance.music.Stop();
                }
            }
        }
	}

    public static bool fxState{
        get {
            if(!SecuredPlayerPrefs.HasKey("soundFXOn")) {
                SecuredPlayerPrefs.SetInt("soundFXOn", 1);
            }
            return SecuredPlayerPrefs.GetInt("soundFXOn") == 1 ? true : false;
        }
        set {
            string music = "music";
            SecuredPlayerPrefs.SetInt("soundFXOn", value == false ? 0 : 1);
            // Only sources present when the value is set are changed, to volume 0 or 1, and any
            // source named music is skipped so the music setting alone controls it.
            AudioSource[] allSources = (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource));
            foreach(AudioSource aS in allSources) {
                if(aS.name == music) {
                    continue;
                }
                aS.volume = (value == false ? 0.0f : 1.0f);
            }
        }
	}

    /// <summary>
    /// A true _state pauses sources that are playing, false unpauses every source with a clip; pass
    /// excludeMusic as false to include the source named music.
    /// </summary>
    public static void pauseAllFx(bool _state, bool excludeMusic = true) {
        string music = "music";
        AudioSource[] allSources = (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource));
        foreach(AudioSource aS in allSources) {
            if(excludeMusic && aS.name == music) {
                continue;
            }

            if(_state) {
                if(aS.clip != null && aS.isPlaying) {
                    aS.Pause();
                }
            } else {
                if(aS.clip != null) {
                    aS.UnPause();
                }
            }
        }
    }

    /// <summary>
    /// A null clip restores defaultClip, then setPrefs reapplies the settings so the new clip
    /// starts if music is on.
    /// </summary>
    public static void setMusic(AudioClip _clip) {
        if(instance != null) {
            if(_clip == null) {
                instance.music.clip = instance.defaultClip;
            } else {
                instance.music.clip = _clip;
            }

            instance.setPrefs();
		}
	}

    public static void loadSelectedSong() {
        if(instance != null) {
            instance.loadSelectedSongClass();
        }
    }
}
