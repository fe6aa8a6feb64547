/*
 * Fills one row of the offers list from a JSON offer: its title, its reward amount and an icon
 * downloaded from the offer's image link. A stored key named by offer_tag records whether the
 * offer was already taken, and the row shows buy or bought controls to match. A click records the
 * row on its OffersDialog owner when the offer is not yet taken, then opens the offer link.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferItem : MonoBehaviour {

    private OffersDialog owner;

    public Color[] selectionColors;
    public GameObject[] buyObjects;

    public RawImage iconImage;
    public Image buyImage;
    public Text titleText;
    public Text butceText;

    public int butce;

    /// <summary>
    /// 0 means not yet taken and 1 means taken; init sets it from the stored key, and OffersDialog
    /// sets it after a credit.
    /// </summary>
    public int state;

    public JSONObject json;

    private Texture2D iconTexture;

    //

    public void init(JSONObject _json, OffersDialog _owner) {
        owner = _owner;
        json = _json;
        titleText.text = json["title"].str.Replace("/n", "\n");
        butce = json["butce"].str.toInt();
        butceText.text = butce.ToString();

        if (SecuredPlayerPrefs.HasKey(json["offer_tag"].str))
        {
            state = 1;
        }
        else
        {
            state = 0;
        }

        //
        iconImage.gameObject.SetActive(false);
        // The icon stays hidden until the download succeeds, and stays hidden if the download
        // fails.
        StartCoroutine(loadPngImage(json["image_link"].str));


        setState();
    }

    /// <summary>
    /// DownLoad PNG File from Internet
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator loadPngImage(string _url)
    {
        WWW www = new WWW(json["image_link"].str);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("eror: " + www.error);
            www.Dispose();
        }
        else
        {
            // The zero size is only a start; LoadImageIntoTexture resizes the texture to the
            // downloaded image.
            Texture2D newTex = iconTexture = new Texture2D(0, 0, Helpers.preferedFormat, false);
            www.LoadImageIntoTexture(newTex);

            DestroyImmediate(www.texture);
            www.Dispose();

            iconImage.texture = newTex;
            iconImage.gameObject.SetActive(true);
        }
    }

    // The icon's texture was made at runtime, so it goes with the item.
    void OnDestroy()
    {
        Destroy(iconTexture);
    }

    public void setState()
    {
        if (state == 0)
        {
            buyImage.color = selectionColors[0]; // open to buy!
            buyObjects[0].SetActive(true);
            buyObjects[1].SetActive(true);
            buyObjects[2].SetActive(false);
        }
        else
        {
            buyImage.color = selectionColors[1]; // buyed
            buyObjects[0].SetActive(false);
            buyObjects[1].SetActive(false);
            buyObjects[2].SetActive(true);
        }
    }

    public void onClick()
    {
        if (state == 0)
        {
            // Only an untaken offer is recorded, so coming back after opening an already taken
            // offer credits nothing.
            owner.validateOfferItem = this;
        }
        else
        {
            owner.validateOfferItem = null;
        }
        Application.OpenURL(json["android_offer_link"].str); // validated in OffersDialog.OnApplicationPause() when the user returns.
    }
}
