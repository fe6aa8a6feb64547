/*
 * Runs the bus customization screen for the party in Common.selectedBus. Start styles the flag and
 * sign from party data, fills the cost labels, builds a texture list whose index 0 is the party's
 * default bus texture followed by any extra skins, and hides the skin or song buttons the party
 * lacks. tempSkin indexes that list and is cycled by the arrow handlers, each of which calls
 * changeBus to swap the displayed bus and show the buy button for unowned skins. The buy handlers
 * deduct cash only after confirmation, and onBackClick saves tempSkin as the chosen skin when it
 * is owned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Convoy : MonoBehaviour
{
    public Camera mainCam;
    public GameObject[] skinSelectButtons;
    public TextMesh tabelaText;
    public GameObject songSelectButton;
    public GameObject buysSkinButton;
    public Transform selectedBus;
    public GameObject menuBusPrefab;
    public Transform busRoot;
    int tempSkin;
    /// <summary>
    /// Index 0 is the default texture; index i + 1 holds skins[i], so tempSkin also names the owned
    /// item as "skin" + tempSkin.
    /// </summary>
    List<Texture2D> allskins = new List<Texture2D>();
    public Material flagMaterial;
    public GameObject[] guardObjects;
    public Transform policeCar;
    public Material tabelaMat;

    private void Start()
    {
        mainCam.transform.DORotate(new Vector3(13.31f, -90, 0), 5, RotateMode.Fast);
        flagMaterial.mainTexture = PrefabsCache.instance.partyFlags[Common.selectedBus];
        tabelaMat.SetColor("_Color", Helpers.HexToColor(Data.parties.list[Common.selectedBus]["color"].str));

        if (Common.selectedBus == Data.NEW_PARTY_BUS)
        {
            tabelaText.text = Data.parties.list[Common.selectedBus]["title"].str + "\nGenel Merkezi";
        }
        else
        {
            // The stored sign text marks line breaks with the literal two characters "/n", which
            // are turned into real newlines here.
            tabelaText.text = Data.parties.list[Common.selectedBus]["tabela"].str.Replace("/n", "\n");
        }

        Common.setTexts();

        findAndSetText("guard");
        findAndSetText("escort");
        findAndSetText("skin");
        findAndSetText("song");

        tempSkin = 0;

        // With no extra skins, the list holds only the default texture, so the arrows are hidden
        // and tempSkin stays 0.
        if (Common.selectedBus == Data.NEW_PARTY_BUS || !Data.parties.list[Common.selectedBus].HasField("skins"))
        {
            skinSelectButtons[0].SetActive(false);
            skinSelectButtons[1].SetActive(false);
            allskins.Add(PrefabsCache.instance.busTextures[Common.selectedBus]);
        }
        else
        {
            // Restores the previously chosen skin; it must be a valid index into allskins once the
            // loop below has filled it.
            tempSkin = Common.selectedSkin;
            allskins.Add(PrefabsCache.instance.busTextures[Common.selectedBus]);
            for (int i = 0; i < Data.parties.list[Common.selectedBus]["skins"].Count; i++)
            {
                Texture2D tex = (Texture2D)Resources.Load("bus_skins/" + Data.parties.list[Common.selectedBus]["skins"].list[i].str, typeof(Texture2D));
                allskins.Add(tex);
            }
        }

        if (!Data.parties.list[Common.selectedBus].HasField("songs"))
        {
            songSelectButton.SetActive(false);
        }

        // Runs after allskins is filled, because changeBus reads allskins[tempSkin].
        changeBus();
        setGuardObjects();
        setPoliceCar();
    }

    public void setGuardObjects()
    {
        // Shows the first Common.guards of the four guard objects, e.g. guards = 2 turns on 0 and
        // 1 and turns off 2 and 3.
        for (int i = 0; i < 4; i++)
        {
            if (Common.guards > i)
            {
                guardObjects[i].SetActive(true);
            }
            else
            {
                guardObjects[i].SetActive(false);
            }
        }
    }

    public void setPoliceCar()
    {
        // Slides the police car into place once at least one escort is owned.
        if (Common.policeEscort > 0)
        {
            policeCar.DOLocalMoveZ(0.0349f, 1, false);
        }
    }

    public void changeBus()
    {
        if (selectedBus != null)
        {
            // Kept in a local because selectedBus is reassigned below, before the exit tween
            // finishes and destroys the old bus.
            var _busToDestroy = selectedBus.gameObject;
            selectedBus.DOLocalMoveZ(-6, 1, false).OnComplete(() => { Destroy(_busToDestroy); });
        }

        selectedBus = Instantiate(menuBusPrefab, busRoot).transform;
        selectedBus.GetComponent<MeshRenderer>().material.mainTexture = allskins[tempSkin];
        // The new bus starts at z = 6 and slides to 0 while the old one slides out to -6.
        selectedBus.localPosition = new Vector3(-0, 0.014f, 6);
        selectedBus.DOLocalMoveZ(0, 1, false);

        // The default skin is free, so the buy button appears only for an index above 0 that
        // checkItem does not report as owned.
        if (tempSkin == 0 || Common.checkItem("skin" + tempSkin))
        {
            buysSkinButton.SetActive(false);
        }
        else
        {
            buysSkinButton.SetActive(true);
        }

    }

    public void onLeftClick()
    {
        tempSkin--;
        // Wraps from the first skin to the last, e.g. with 3 textures index 0 goes to 2.
        if (tempSkin == -1)
        {
            tempSkin = allskins.Count - 1;
        }
        changeBus();
    }
    public void onRightClick()
    {
        tempSkin++;
        if (tempSkin == allskins.Count)
        {
            tempSkin = 0;
        }

        changeBus();
    }

    void findAndSetText(string _text)
    {
        GameObject go = GameObject.Find(_text);
        if (go != null && go.GetComponent<Text>() != null)
        {
            // Writes the cost from defaults into a UI Text found by a scene object named exactly
            // like the key.
            go.GetComponent<Text>().text = Data.json["defaults"][_text]["cost"].i.ToString();
        }
    }

    public void onBuyGuardClick()
    {
        // The max check runs before the cash check, so a player at the limit sees the max message
        // even when short of cash.
        if (Common.guards >= Data.json["defaults"]["guard"]["max"].i)
        {
            MessageDialog.show(Data.getMsg("MAX_GUARD_MESSAGE"));
            return;
        }
        if (Common.cash >= Data.json["defaults"]["guard"]["cost"].i)
        {
            MessageDialog.show(Data.getMsg("BUY_GUARD_MESSAGE"), (bool _result) =>
            {
                if (_result)
                {
                    // Cash is deducted only inside the confirmation callback, when the player
                    // accepts.
                    Common.cash -= Data.json["defaults"]["guard"]["cost"].i;
                    Common.guards++;
                    setGuardObjects();

                    YetiAnalytics.sendEvent("guard", "added", string.Empty, Common.guards);
                }
            }, "KORUMA AL", true);
        }
        else
        {
            MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"));
        }
    }

    public void onBuyPoliceEscortClick()
    {
        if (Common.policeEscort >= Data.json["defaults"]["escort"]["max"].i)
        {
            MessageDialog.show(Data.getMsg("MAX_POLICE_ESCORT_MESSAGE"));
            return;
        }

        if (Common.cash >= Data.json["defaults"]["escort"]["cost"].i)
        {
            MessageDialog.show(Data.getMsg("BUY_POLICE_ESCORT_MESSAGE"), (bool _result) =>
            {
                if (_result)
                {
                    Common.cash -= Data.json["defaults"]["escort"]["cost"].i;
                    Common.policeEscort++;
                    setPoliceCar();

                    YetiAnalytics.sendEvent("escort", "added", string.Empty, Common.policeEscort);
                }
            }, "POLİS ESKORTU AL", true);
        }
        else
        {
            MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"));
        }
    }

    public void onBuyskinClick()
    {
        if (Common.cash >= Data.json["defaults"]["skin"]["cost"].i)
        {
            MessageDialog.show(Data.getMsg("BUY_SKIN_MESSAGE"), (bool _result) =>
            {
                if (_result)
                {
                    Common.cash -= Data.json["defaults"]["skin"]["cost"].i;
                    Common.buyItem("skin" + tempSkin);
                    buysSkinButton.SetActive(false);

                    YetiAnalytics.sendEvent("busSkin", "added", "skin" + tempSkin, tempSkin);
                }
            }, string.Empty, true);
        }
        else
        {
            MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"));
        }
    }

    public void onBuySongClick()
    {
        SongSelector.show();
    }

    public void onBackClick()
    {
        // A hidden buy button means the shown skin is owned, so only then is it stored as the
        // selected skin.
        if (!buysSkinButton.activeSelf)
        {
            Common.selectedSkin = tempSkin;
        }
        SceneTransition.load("HQ", 3, true);
    }

    public void onCashClick()
    {
        StoreDialog.show();
    }

    public void onSettingsClick()
    {
        SettingsDialog.show();
    }
}
