/*
 * Lists special offers fetched from the server, builds an OfferItem row for each one and credits
 * cash when the user comes back from an offer link. show creates the dialog under the Canvas once,
 * and refreshList requests the offers. On success it applies the server's send_butce, rebuilds the
 * rows and scales the panel in; on failure it shows a connectivity message that closes the dialog.
 * OfferItem.onClick stores its row in validateOfferItem, and OnApplicationPause uses that row on
 * resume, crediting either at once or after a server check.
 */
using UnityEngine;
using DG.Tweening;

/*
 * A dynamic dialog can find on the scene by this script .
 * 
 * */

public class OffersDialog : MonoBehaviour
{
    public delegate void ResultAction();
    public ResultAction resultAction;

    public RectTransform insideBgr;

    public RectTransform contentsRoot;
    public OfferItem offerItemPrefab;
    public Transform indicator;

    public GameObject debugResetTestButton;

    private JSONObject json;

    /// <summary>
    /// Set by OfferItem.onClick and cleared as soon as a resume handles it, so each link visit
    /// credits at most once.
    /// </summary>
    public OfferItem validateOfferItem = null;

    private static OffersDialog m_instance;

    /// <summary>
    /// Check Dialog Manager Instance.
    /// </summary>
    /// <returns></returns>
    private static OffersDialog getInstance()
    {
        if (m_instance == null)
        {
            OffersDialog _dialog = Instantiate(PrefabsCache.instance.offersDialogPrefab, GameObject.Find("Canvas").transform);
            _dialog.name = "OffersDialog";
            m_instance = _dialog; // save us:
        }
        return m_instance;
    }

    public static void show(ResultAction _resultAction)
    {
        getInstance().showClass(_resultAction);
    }

    //

    public void showClass(ResultAction _resultAction)
    {
        debugResetTestButton.SetActive(Data.json["debugMode"].b);

        resultAction = _resultAction;

        // The panel stays hidden at zero scale until the offers arrive, and refreshList then
        // scales it in.
        insideBgr.localScale = Vector3.zero;

        refreshList();
    }

    /// <summary>
    /// Playing with data in here.
    /// </summary>
    private void refreshList()
    {
        DBManager.offers((_result) =>
        {
            // When send_butce equals the positive sentinel the ads flag is set, and when it equals
            // its negative the flag is cleared. Any other value, zero included, is added to
            // Common.cash on every successful refresh.
            if (_result.state)
            { // do with succ data
                //
                if (_result.json["send_butce"].i == 18811938) // seel ads slot hack! remove ads!
                {
                    AdManager.removeAdsPurchased = true;
                }
                else if (_result.json["send_butce"].i == -18811938) // buy ads slot hack!
                {
                    AdManager.removeAdsPurchased = false;
                }
                else
                {
                    Common.cash += _result.json["send_butce"].i; // get it from the 'special offers', if any..
                }
                //
                json = _result.json;
                indicator.parent.gameObject.SetActive(false);
                // Destroy only takes effect at frame end, so DetachChildren empties contentsRoot
                // at once and the new rows are its only children.
                for (int i = 0; i < contentsRoot.childCount; i++)
                {
                    Destroy(contentsRoot.GetChild(i).gameObject);
                }
                contentsRoot.DetachChildren();

                for (int i = 0; i < _result.json["offers"].Count; i++)
                {
                    JSONObject _offer = _result.json["offers"].list[i];
                    OfferItem _offerItem = Instantiate(offerItemPrefab, contentsRoot);
                    _offerItem.init(_offer, this);
                }

                insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    // Scrolls the list to the top; this expects contentsRoot to sit two levels
                    // below the ScrollRect.
                    contentsRoot.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
                });
            }
            else
            {
                // The dialog closes whatever the user answers, because the callback ignores the
                // result.
                MessageDialog.show(Data.getMsg("CHECK_CONNECTIVITY"), (_msgResult) =>
                {
                    hideClass(); // check connection key and internet connection.
                }, "UYARI", false);
            }
        });
    }
    
	private void Update () {
        // Turns the loading indicator 100 degrees per second, clockwise on screen.
        indicator.Rotate(0f, 0f, -Time.deltaTime * 100); // loading indicator
    }

    //

    public void onOkClick()
    {
        hideClass();
    }

    public void onResetTextClick()
    {
        // Clears the stored offer_tag of every listed offer so that all rows show as untaken, then
        // fetches again; this button is shown only when debugMode is set.
        for (int i = 0; i < json["offers"].Count; i++)
        {
            SecuredPlayerPrefs.DeleteKey(json["offers"].list[i]["offer_tag"].str);
        }
        refreshList();
    }

    //

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (resultAction != null)
            {
                resultAction();
                resultAction = null;
            }
            Destroy(gameObject);
        }
        );
    }

    /// <summary>
    /// Called when user return to the game
    /// </summary>
    /// <param name="pauseStatus"></param>
    private void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus false means the app has resumed, for example when the user comes back from
        // the offer link.
        if (!pauseStatus && validateOfferItem != null)
        {
            // An offer with no validate_link is credited without asking the server.
            if (validateOfferItem.json["validate_link"].str == string.Empty)
            {
                SecuredPlayerPrefs.SetInt(validateOfferItem.json["offer_tag"].str, 1); // wihtout validate!
                Common.cash += validateOfferItem.butce;
                validateOfferItem.state = 1;
                validateOfferItem.setState();
                validateOfferItem = null;

                MessageDialog.show(Data.getMsg("OFFER_SUCCEED"), null, "TEBRİKLER", false);
            }
            else
            {
                //
                indicator.parent.gameObject.SetActive(true);
                OfferItem _offerItem = validateOfferItem; // this request's item; a later return asks no second time
                validateOfferItem = null;
                // The indicator shows until the server answers. Only a successful reply whose
                // validated field is the string "true" marks the offer taken and adds its butce;
                // any other reply shows the failure message.
                DBManager.validateOffer(_offerItem.json["validate_link"].str, (_result) =>
                {
                    bool _validated = false;
                    if (_result.state && _result.json["validated"].str == "true")
                    {
                        SecuredPlayerPrefs.SetInt(_offerItem.json["offer_tag"].str, 1);
                        Common.cash += _offerItem.butce;
                        _offerItem.state = 1;
                        _offerItem.setState();
                        _validated = true;
                    }
                    if (_validated)
                    {
                        MessageDialog.show(Data.getMsg("OFFER_SUCCEED"), null, "TEBRİKLER", false);
                    }
                    else
                    {
                        MessageDialog.show(Data.getMsg("OFFER_FAIL"), null, string.Empty, false);
                    }
                    indicator.parent.gameObject.SetActive(false);
                });
            }
        }
    }
}
