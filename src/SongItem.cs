/*
 * One row of the song list, owned by a SongSelector. init stores the title, id and price and turns
 * a buyable row into an owned one when a purchase is already recorded under "song" plus the id;
 * setState then shows the buy widgets or the active marker. buy either charges and selects, or
 * selects directly, and playTestSong hands the id to the owner for preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour
{
    public Color[] selectionColors;
    public GameObject[] buyObjects;
    public Image soundPlayImage;

    public SongSelector owner;

    public int itemId;

    public Image buyImage;
    public Text titleText;
    public Text priceText;

    public int price;

    /// <summary>
    /// Only 0, 1 and 2 are drawn by setState; any other value leaves the row as it was.
    /// </summary>
    public int state; // 0 -> alinir; 1 -> pasif ; 2 -> aktif

    public void init(string _text, int _id, int _state, int _price)
    {
        itemId = _id;
        titleText.text = _text;
        priceText.text = _price + string.Empty;
        state = _state;
        price = _price;
        if (state == 0)
        {
            if (Common.checkItem("song" + itemId))
            {
                state = 1;
            }
        }
        setState();
    }

    public void setState()
    {
        // buyObjects needs three entries: the first two appear only while buyable, the third only
        // while active.
        if (state == 0)
        {
            buyImage.color = selectionColors[0];
            buyObjects[0].SetActive(true);
            buyObjects[1].SetActive(true);
            buyObjects[2].SetActive(false);
        }
        else if (state == 1)
        {
            buyImage.color = selectionColors[1];
            buyObjects[0].SetActive(false);
            buyObjects[1].SetActive(false);
            buyObjects[2].SetActive(false);
        }
        else if (state == 2)
        {
            buyImage.color = selectionColors[1];
            buyObjects[0].SetActive(false);
            buyObjects[1].SetActive(false);
            buyObjects[2].SetActive(true);
        }
    }

    public void buy()
    {
        if (state == 0)
        {
            // The charge is the configured song cost read at click time, not the price field; with
            // too little cash only a warning is shown.
            if (Common.cash >= Data.json["defaults"]["song"]["cost"].i)
            {
                MessageDialog.show(Data.getMsg("BUY_SONG_MESSAGE"), delegate (bool _result) {
                    if (_result) {
                        Common.cash -= Data.json["defaults"]["song"]["cost"].i;
                        Common.buyItem("song" + itemId);
                        owner.setSelectedItem(this);
                        YetiAnalytics.sendEvent("partySong", "added", titleText.text, 0, 0, 0, 0);
                    }
                }, string.Empty, true);
            }
            else
            {
                MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null, "UYARI", false);
            }
            return;
        }

        owner.setSelectedItem(this);
    }

    public void playTestSong()
    {
        owner.playMusic(itemId);
    }
}
