/*
 * Drives the party selection screen, where the player cycles through buses, one per party texture.
 * Each change slides the old bus out and a new one in, retitles the party name, shows or hides the
 * party creator and rewrites the mode and date line. Dragging outside the UI orbits the camera
 * round a target. Choosing a bus checks a custom party's names, asks for a leader when none is
 * set, then loads the scene that suits the game mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectBusMenu : MonoBehaviour
{
    public Transform camTarget;
    public GameObject menuBusPrefab;
    public Transform selectedBus;
    public Transform busRoot;
    public RectTransform partyNameRect;
    public Text partNameText;

    float mx;
    int currentSelectedBus = -1;
    
    public PartyCreator partyCreator;
    public Image resetButtonImage;

    public Sprite[] modeSprites;
    public Text votesDateText;

    public GameObject removeAdsButton;

    private Tweener partyNameTweener;

    void Start()
    {
        if (AdManager.removeAdsPurchased)
        {
            Destroy(removeAdsButton);
        }

        if (Common.selectedBus == Data.NEW_PARTY_BUS)
        {
            Data.cleanNewParty();
        }

        resetButtonImage.sprite = modeSprites[Common.selectedGameMode];
        Common.setPrivateTurkeyNull();

        // The raw value is kept before a value of -1 is replaced by bus 0.
        currentSelectedBus = Common.selectedBus;
        if (Common.selectedBus == -1)
            Common.selectedBus = 0;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        partyCreator.init();

        changeBus();

        // Later texture changes from the creator repaint the current bus with its texture.
        partyCreator.onChangeTextureAction = onTextureChanged;
    }

    void onTextureChanged()
    {
        selectedBus.GetComponent<MeshRenderer>().material.mainTexture = PrefabsCache.instance.busTextures[Common.selectedBus];
    }

    // Update is called once per frame
    void Update()
    {
        // Any pointer or touch over the UI ends the frame early, so drags on buttons never turn
        // the camera, and LookAt is skipped too.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        foreach (Touch touch in Input.touches)
        {
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return;
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            mx = Input.mousePosition.x;
        }

        // An mx of 0 means no drag is in progress. Each frame turns the camera by the horizontal
        // mouse travel since the last frame, scaled by frame time and 10.
        if (Input.GetMouseButton(0) && mx != 0)
        {
            Camera.main.transform.RotateAround(camTarget.position, Vector3.up, -(mx - Input.mousePosition.x) * Time.deltaTime * 10);
            mx = Input.mousePosition.x;
        }

        if (Input.GetMouseButtonUp(0))
        {
            mx = 0;
        }

        // Re-aiming every frame keeps the target centred after the orbit.
        Camera.main.transform.LookAt(camTarget);
    }

    public void changeBus()
    {
        if (selectedBus != null)
        {
            // The old object is captured before selectedBus is replaced, so the delayed Destroy
            // hits the outgoing bus.
            var _busToDestroy = selectedBus.gameObject;
            selectedBus.DOLocalMoveZ(-6f, 1).OnComplete(delegate
            {
                Destroy(_busToDestroy);
            });
        }

        selectedBus = Instantiate(menuBusPrefab, busRoot).transform;
        selectedBus.GetComponent<MeshRenderer>().material.mainTexture = PrefabsCache.instance.busTextures[Common.selectedBus];
        selectedBus.localPosition = new Vector3(-0f, 0, 6);
        selectedBus.DOLocalMoveZ(0f, 1);

        // Killing the running name tween stops a quick second change from resizing the box against
        // the first one.
        if(partyNameTweener != null)
            partyNameTweener.Kill();

        if (Common.selectedBus != Data.NEW_PARTY_BUS)
        {
            partyNameTweener = partyNameRect.DOSizeDelta(new Vector2(partyNameRect.sizeDelta.x, 0), 0.2f).OnComplete(delegate {
                // Lower-case ı and i are replaced first so the Turkish dotless and dotted forms
                // stay distinct after ToUpper.
                partNameText.text = Data.json["parties"].list[Common.selectedBus]["title"].str.Replace("ı", "I").Replace("i", "İ").ToUpper();
                partyNameTweener = partyNameRect.DOSizeDelta(new Vector2(partyNameRect.sizeDelta.x, 120), 0.2f);
            });
        }
        else
        {
            // A custom party gets no title, so the box just collapses.
            partyNameTweener = partyNameRect.DOSizeDelta(new Vector2(partyNameRect.sizeDelta.x, 0), 0.2f);
        }

        if (Common.selectedBus == Data.NEW_PARTY_BUS)
        {
            partyCreator.createdLogoRawImage.SetActive(true);
            // The creator panel slides up into view only for a custom party and down to -300
            // otherwise.
            partyCreator.GetComponent<RectTransform>().DOAnchorPosY(20, 0.3f);
        }
        else
        {
            partyCreator.createdLogoRawImage.SetActive(false);
            partyCreator.GetComponent<RectTransform>().DOAnchorPosY(-300, 0.3f);
        }

        // Mode 0, or any value not matched below, keeps the first label.
        var _modeString = "GERÇEKÇİ MOD";
        if(Common.selectedGameMode == 1) {
            _modeString = "KOLAY MOD";
        } else if(Common.selectedGameMode == 2) {
            _modeString = "YARIŞ MODU";
        } else if(Common.selectedGameMode == 3) {
            _modeString = "MİTİNG MODU";
        }

        if(Common.selectedBus == Data.NEW_PARTY_BUS) {
            _modeString += "\n" + (!Common.iAmTheRuler ? "MUHALEFET " : "İKTİDAR ") + PartyCreator.selectedShortName + "\n";
        } else {
            _modeString += "\n" + (!Common.iAmTheRuler ? "MUHALEFET " : "İKTİDAR ") + Data.json["parties"].list[Common.selectedBus]["name"].str + "\n";
        }
        // The year shown is five after votesYear.
        votesDateText.text = _modeString + "YIL " + (Common.votesYear + 5) + " SEÇİME " + Common.daysLeft + " GÜN KALDI";
    }

    public void onLeftClick()
    {
        Common.selectedBus--;
        // Stepping left from bus 0 wraps to the last texture index; with 12 textures that is 11.
        if (Common.selectedBus == -1)
        {
            Common.selectedBus = PrefabsCache.instance.busTextures.Length - 1;
        }

        changeBus();
    }

    public void onRightClick()
    {
        Common.selectedBus++;
        // Stepping right past the last index wraps to 0.
        if (Common.selectedBus == PrefabsCache.instance.busTextures.Length)
        {
            Common.selectedBus = 0;
        }

        changeBus();
    }

    public void onSettingsClick()
    {
        SettingsMenu.show(null);
    }

    public void onSelectBusClick()
    {
        if (Common.selectedBus == Data.NEW_PARTY_BUS)
        {
            // A custom party needs both names, and its short name must not match an existing
            // party, before play starts.
            if (PartyCreator.selectedShortName == string.Empty || PartyCreator.selectedLongName == string.Empty)
            {
                MessageDialog.show(Data.getMsg("PARTY_NAME_EMPTY"), null, "UYARI");
                return;
            }
            else if (Data.checkPartyName(PartyCreator.selectedShortName))
            {
                MessageDialog.show(Data.getMsg("PARTY_NAME_ALREADY_EXIST"), null, "UYARI");
                return;
            }
        }

        // A selectedLeader of -1 opens leader selection first, which continues to gotoHQ when it
        // calls back.
        if (Common.selectedLeader == -1)
        {
            LeaderSelect.show(delegate
            {
                gotoHQ();
            });
        }
        else
        {
            gotoHQ();
        }
    }

    void gotoHQ()
    {
        Common.hasStarted = true;
        // Modes 0 and 1 start at HQ and modes 2 and 3 on the free map; any other mode marks the
        // game started but loads nothing.
        if (Common.selectedGameMode == 0 || Common.selectedGameMode == 1)
        {
            SceneTransition.load("HQ", 3f);
        }
        else if (Common.selectedGameMode == 2 || Common.selectedGameMode == 3)
        {
            SceneTransition.load("MapFree", 3f);
        }
    }

    public void onBackToModeSelectClick()
    {
        SceneTransition.load("SelectMode", 3f);
    }

    public void onResetPartyDataClick()
    {
        MessageDialog.show(Data.getMsg("RESET_SELECTED_PARTY_DATA"), delegate (bool _result)
        {
            // Only a confirmed reset clears the game and redraws the bus and texts.
            if (_result)
            {
                Common.resetGame();
                changeBus();
            }
        }, "UYARI", true);
    }

    public void onSettingsDialogClick()
    {
        SettingsDialog.show();
    }

    public void onLeaderboardClick()
    {
        LeaderboardDialog.show(Common.selectedGameMode);
    }

    public void onRemoveAdsClick()
    {
        RemoveAdsDialog.show(delegate
        {
            // The button is removed only if the purchase flag is set once the dialog has closed.
            if (AdManager.removeAdsPurchased)
            {
                Destroy(removeAdsButton);
            }
        });
    }
}
