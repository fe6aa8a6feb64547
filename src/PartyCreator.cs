/*
 * Edits a custom party's look: first color, second color and shape, logo icon and logo color, text
 * color, and short and long names. Each choice is kept in SecuredPlayerPrefs under a key that ends
 * with the current game mode. init loads the stored choices into the preview and opens the first
 * tab. onTabClick fills the contents list with items to pick from for that tab, and setSelection
 * marks the stored choice, updates the preview, renders it through cameraSaver and notifies
 * onChangeTextureAction. Each color choice is an index into the partyCreator colors list of
 * Data.json.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyCreator : MonoBehaviour
{
    public delegate void OnChangeTextureAction();
    /// <summary>
    /// Invoked after setSelection renders, and after a short-name change once the camera saver has
    /// run.
    /// </summary>
    public OnChangeTextureAction onChangeTextureAction;

    public CameraSaver cameraSaver;

    public GameObject createdLogoRawImage;
    public Image createdLogo;

    public Image imageColor1;
    public Image imageColor2;
    public Image flagBgrImage;

    public Text[] partyTexts;

    public Image[] imageLogos;

    public PartyCreatorItem partyCreatorItemPrefab;
    public RectTransform tabsRoot;

    public RectTransform contents;

    public InputField[] partyNameFields;

    /// <summary>
    /// Starts at -1 so that the first onTabClick(0) from init is not skipped as a repeat.
    /// </summary>
    private int selectedTab = -1;

    //

    public static int selectedColor1
    {
        // Reading writes the default on first access, so a missing key reads as 0 here. The key is
        // the property name followed by the game mode's text, so each mode keeps its own choices.
        get {
            if (!SecuredPlayerPrefs.HasKey("selectedColor1_" + Common.selectedGameMode))
            {
                SecuredPlayerPrefs.SetInt("selectedColor1_" + Common.selectedGameMode, 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedColor1_" + Common.selectedGameMode);
        }
        set { SecuredPlayerPrefs.SetInt("selectedColor1_" + Common.selectedGameMode, value); }
    }

    public static int selectedColor2
    {
        get {
            if (!SecuredPlayerPrefs.HasKey("selectedColor2_"+ Common.selectedGameMode))
            {
                // The second color defaults to index 1, so it differs from the first color's
                // default of 0.
                SecuredPlayerPrefs.SetInt("selectedColor2_" + Common.selectedGameMode, 1);
            }
            return SecuredPlayerPrefs.GetInt("selectedColor2_" + Common.selectedGameMode);
        }
        set { SecuredPlayerPrefs.SetInt("selectedColor2_" + Common.selectedGameMode, value); }
    }

    public static int selectedLogo
    {
        get {
            if (!SecuredPlayerPrefs.HasKey("selectedLogo_"+ Common.selectedGameMode))
            {
                SecuredPlayerPrefs.SetInt("selectedLogo_" + Common.selectedGameMode, 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedLogo_" + Common.selectedGameMode);
        }
        set { SecuredPlayerPrefs.SetInt("selectedLogo_" + Common.selectedGameMode, value); }
    }

    public static int selectedLogoColor
    {
        get
        {
            if (!SecuredPlayerPrefs.HasKey("selectedLogoColor_" + Common.selectedGameMode))
            {
                SecuredPlayerPrefs.SetInt("selectedLogoColor_" + Common.selectedGameMode, 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedLogoColor_" + Common.selectedGameMode);
        }
        set { SecuredPlayerPrefs.SetInt("selectedLogoColor_" + Common.selectedGameMode, value); }
    }

    public static int selectedShape
    {
        get
        {
            if (!SecuredPlayerPrefs.HasKey("selectedShape_" + Common.selectedGameMode))
            {
                SecuredPlayerPrefs.SetInt("selectedShape_" + Common.selectedGameMode, 0);
            }
            return SecuredPlayerPrefs.GetInt("selectedShape_" + Common.selectedGameMode);
        }
        set { SecuredPlayerPrefs.SetInt("selectedShape_" + Common.selectedGameMode, value); }
    }
    public static int selectedTextColor
    {
        get
        {
            if (!SecuredPlayerPrefs.HasKey("selectedTextColor_" + Common.selectedGameMode))
            {
                // The text color defaults to index 2 of the colors list.
                SecuredPlayerPrefs.SetInt("selectedTextColor_" + Common.selectedGameMode, 2);
            }
            return SecuredPlayerPrefs.GetInt("selectedTextColor_" + Common.selectedGameMode);
        }
        set { SecuredPlayerPrefs.SetInt("selectedTextColor_" + Common.selectedGameMode, value); }
    }

    public static string selectedShortName
    {
        get
        {
            if (!SecuredPlayerPrefs.HasKey("selectedShortName_" + Common.selectedGameMode))
            {
                SecuredPlayerPrefs.SetString("selectedShortName_" + Common.selectedGameMode, string.Empty);
            }
            return SecuredPlayerPrefs.GetString("selectedShortName_" + Common.selectedGameMode);
        }
        set
        {
            // Strips |, {, }, double quotes and single quotes before storing, so "a|b'c" is stored
            // as "abc". Reading returns the stripped text, not the text that was set.
            string _specification = value.Replace("|", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty).Replace("\"", string.Empty).Replace("'", string.Empty);
            SecuredPlayerPrefs.SetString("selectedShortName_" + Common.selectedGameMode, _specification);
        }
    }

    public static string selectedLongName
    {
        get
        {
            if (!SecuredPlayerPrefs.HasKey("selectedLongName_" + Common.selectedGameMode))
            {
                SecuredPlayerPrefs.SetString("selectedLongName_" + Common.selectedGameMode, string.Empty);
            }
            return SecuredPlayerPrefs.GetString("selectedLongName_" + Common.selectedGameMode);
        }
        set
        {
            // Strips the same characters as the short name.
            string _specification = value.Replace("|", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty).Replace("\"", string.Empty).Replace("'", string.Empty);
            SecuredPlayerPrefs.SetString("selectedLongName_" + Common.selectedGameMode, _specification);
        }
    }

    //

    public void init()
    {
        // The saver stays inactive except while executeCameraSaver runs.
        cameraSaver.gameObject.SetActive(false);
        partyNameFields[0].text = selectedShortName;
        // Pushes the stored short name into every partyTexts label; no render runs here unless a
        // listener is already attached.
        onPartyShortFieldEndEdit();
        partyNameFields[1].text = selectedLongName;

        // 
        createdLogo.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor1].str);
        // Child 0 of createdLogo is the logo icon image, which gets the logo color and the stored
        // icon.
        createdLogo.transform.GetChild(0).GetComponent<Image>().color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedLogoColor].str);
        createdLogo.transform.GetChild(0).GetComponent<Image>().sprite = PrefabsCache.instance.partyCreatorIcons[selectedLogo];
        //
        imageColor1.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor1].str);

        flagBgrImage.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor1].str);

        imageColor2.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor2].str);
        // The second color is drawn with the stored shape sprite, so color 2 and the shape share
        // imageColor2.
        imageColor2.sprite = PrefabsCache.instance.partyCreatorShapes[selectedShape];
        //
        for (int i = 0; i < imageLogos.Length; i++)
        {
            imageLogos[i].sprite = PrefabsCache.instance.partyCreatorIcons[selectedLogo];
            imageLogos[i].color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedLogoColor].str);
        }

        for (int i = 0; i < partyTexts.Length; i++)
        {
            partyTexts[i].color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedTextColor].str);
        }

        //
        onTabClick(0);
    }

    public void onTabClick(int _selectedTab)
    {
        // Clicking the open tab again does nothing, so its items are not rebuilt.
        if (selectedTab == _selectedTab)
            return;

        selectedTab = _selectedTab;

        for (int i = 0; i < tabsRoot.childCount; i++)
        {
            // Greys every tab and lights the chosen one; the tab index must match the child order
            // under tabsRoot.
            tabsRoot.GetChild(i).GetComponent<Image>().color = Color.gray;
        }
        tabsRoot.GetChild(_selectedTab).GetComponent<Image>().color = Helpers.HexToColor("F6F4F6");

        ////
        for (int i = 0; i < contents.childCount; i++)
        {
            // Contents holds the two name InputFields first and the items after them; only the
            // non-InputField children are destroyed.
            if (contents.GetChild(i).GetComponent<InputField>() == null){
                Destroy(contents.GetChild(i).gameObject);
            }
        }

        // Destroy waits until frame end, so the doomed items are moved out under this object. This
        // leaves childCount at 2, and the new items start at index 2, which setSelection relies on
        // when it uses i - 2.
        while (contents.childCount > 2)
        {
            contents.GetChild(2).SetParent(transform);
        }

        // The name fields are hidden on every tab except tab 5.
        partyNameFields[0].gameObject.SetActive(false);
        partyNameFields[1].gameObject.SetActive(false);
        // Tabs 0, 1, 3 and 6 all pick a color, for the first color, second color, logo color and
        // text color; the item's type records which tab made it.
        if (_selectedTab == 0 || _selectedTab == 1 || _selectedTab == 3 || _selectedTab == 6)
        { // colors 
            for (int i = 0; i < Data.json["partyCreator"]["colors"].Count; i++)
            {
                PartyCreatorItem _pci = Instantiate(partyCreatorItemPrefab, contents);
                _pci.id = i;
                _pci.owner = this;
                _pci.type = _selectedTab;

                _pci.insideImage.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[i].str);
                _pci.insideText.gameObject.SetActive(false);
            }
        }
        else if (_selectedTab == 2)
        {
            // Tab 2 lists the logo icons in grey, one item for each cached icon.
            for (int i = 0; i < PrefabsCache.instance.partyCreatorIcons.Length; i++)
            {
                PartyCreatorItem _pci = Instantiate(partyCreatorItemPrefab, contents);
                _pci.id = i;
                _pci.owner = this;
                _pci.type = _selectedTab;

                _pci.insideImage.sprite = PrefabsCache.instance.partyCreatorIcons[i];
                _pci.insideImage.color = Color.gray;
                _pci.insideText.gameObject.SetActive(false);
            }
        }
        else if (_selectedTab == 4)
        {
            // Tab 4 lists the shapes as numbered white tiles, from 1 to the shape count, without
            // setting any shape sprite on them.
            for (int i = 0; i < PrefabsCache.instance.partyCreatorShapes.Length; i++)
            {
                PartyCreatorItem _pci = Instantiate(partyCreatorItemPrefab, contents);
                _pci.id = i;
                _pci.owner = this;
                _pci.type = _selectedTab;

                _pci.insideImage.color = Color.white;
                _pci.insideText.text = (i + 1).ToString();
            }
        }
        else if (_selectedTab == 5)
        {
            // Tab 5 creates no items and only shows the two name fields.
            partyNameFields[0].gameObject.SetActive(true);
            partyNameFields[1].gameObject.SetActive(true);
        }

        setSelection();
    }

    public void setSelection()
    {
        // The name tab has no items, so nothing is marked, rendered or announced.
        if (selectedTab == 5)
            return;

        // Items start at child 2, after the two name fields, so child i is list entry i - 2. For
        // example, with selectedColor1 at 3 on tab 0, child 5 is marked and the preview takes
        // color 3. The stored value is read here, so it must be saved before this call.
        for (int i = 2; i < contents.childCount; i++)
        {
            if (selectedTab == 0 && selectedColor1 == i - 2)
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(true);

                createdLogo.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor1].str);
                imageColor1.color = createdLogo.color;
                flagBgrImage.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor1].str);
            }
            else if (selectedTab == 1 && selectedColor2 == i - 2)
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(true);
                imageColor2.color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedColor2].str);
            }
            else if (selectedTab == 2 && selectedLogo == i - 2)
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(true);
                createdLogo.transform.GetChild(0).GetComponent<Image>().sprite = PrefabsCache.instance.partyCreatorIcons[selectedLogo];

                for (int t = 0; t < imageLogos.Length; t++)
                {
                    imageLogos[t].sprite = PrefabsCache.instance.partyCreatorIcons[selectedLogo];
                }
            }
            else if (selectedTab == 3 && selectedLogoColor == i - 2)
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(true);
                createdLogo.transform.GetChild(0).GetComponent<Image>().color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedLogoColor].str);
                //
                for (int t = 0; t < imageLogos.Length; t++)
                {
                    imageLogos[t].color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedLogoColor].str);
                }
            }
            else if (selectedTab == 4 && selectedShape == i - 2)
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(true);

                imageColor2.sprite = PrefabsCache.instance.partyCreatorShapes[selectedShape];
            }
            else if (selectedTab == 6 && selectedTextColor == i - 2)
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(true);

                for (int t = 0; t < partyTexts.Length; t++)
                {
                    partyTexts[t].color = Helpers.HexToColor(Data.json["partyCreator"]["colors"].list[selectedTextColor].str);
                }
            }
            else
            {
                contents.GetChild(i).GetComponent<PartyCreatorItem>().selectedState(false);
            }
        }
        // Renders the updated preview once per call, after every item has been marked.
        executeCameraSaver();

        if (onChangeTextureAction != null)
        {
            onChangeTextureAction();
        }
    }

    public void setPartyShortName(string _text)
    {
        selectedShortName = _text;
        for (int i = 0; i < partyTexts.Length; i++)
        {
            partyTexts[i].text = _text;
        }

        // With no listener attached, the name is stored and shown but no render runs.
        if (onChangeTextureAction != null)
        {
            executeCameraSaver();
            onChangeTextureAction();
        }
    }

    public void onPartyShortFieldEndEdit()
    {
        // Also called from init, so the stored name reaches the labels before any tab opens.
        setPartyShortName(partyNameFields[0].text);
    }

    public void onPartyLongFieldEndEdit()
    {
        // Only stored; the long name is not applied to any preview label here.
        selectedLongName = partyNameFields[1].text;
    }

    public void executeCameraSaver()
    {
        // The saver object is enabled only for the three saves, which run in order (PNG, bus
        // texture, flag), and is then disabled again.
        cameraSaver.gameObject.SetActive(true);
        cameraSaver.savePngToDocuments();
        cameraSaver.saveBusTexToDocuments();
        cameraSaver.saveFlagToDocuments();
        cameraSaver.gameObject.SetActive(false);
    }
}
