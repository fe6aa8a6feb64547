/*
 * Runs a store popup for four cash packs, created on demand as one instance under the scene's
 * Canvas. show() builds or reuses it, fills localized prices and pops it in. Picking a pack shows
 * an activity overlay until the purchase callback returns, credits cash on success, shows the
 * outcome and logs it. Closing shrinks the dialog and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoreDialog : MonoBehaviour
{
    private static StoreDialog m_instance = null;

    public RectTransform insideBgr;
    public GameObject activity;
    public Transform indicator;
    public Text[] priceTexts;

    static private StoreDialog getInstance()
    {
        // A destroyed Unity object compares equal to null, so a fresh dialog is made after each
        // close.
        if (m_instance == null)
        {
            StoreDialog newDialog = Instantiate(PrefabsCache.instance.storeDialogPrefab, GameObject.Find("Canvas").transform);
            newDialog.name = "StoreDialog";
            m_instance = newDialog;
        }

        return m_instance;
    }

    static public void show()
    {
        getInstance().showClass();
    }

    //Show dialog
    public void showClass()
    {
        activity.SetActive(false);

        // priceTexts needs at least four entries, matching product ids pack1 to pack4.
        for (int i = 0; i < 4; i++)
        {
            priceTexts[i].text = IAPUtils.instance.getProductLocalizedString("pack" + (i + 1));
        }

        // Starting from zero scale lets the tween grow the panel in with an overshoot.
        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack);
    }

    public void onSelectStoreItem(int _id)
    {
        activity.SetActive(true);
        // _id is one-based: _id 2 buys pack2 and reads cash from IAP list index 1.
        IAPUtils.instance.purchaseItem("pack" + _id, delegate (bool _result, JSONObject _data)
        {
            if (_result)
            {
                //Buy ok
                Common.cash += Data.json["IAP"].list[_id - 1]["cash"].i;
                MessageDialog.show(Data.getMsg("PURCHASE_COMPLETE"), null, "SATIN ALMA BAŞARILI");
                YetiAnalytics.sendEvent("IAP", "success", "pack" + _id, _id, Data.json["IAP"].list[_id - 1]["cash"].i);
            }
            else
            {
                // A failure with null data counts as a failed purchase; a failure with data counts
                // as a failed server check.
                if (_data == null)
                {
                    //Buy failed
                    MessageDialog.show(Data.getMsg("PURCHASE_FAILED"), null, "HATA");
                    YetiAnalytics.sendEvent("IAP", "failed", "pack" + _id, _id, Data.json["IAP"].list[_id - 1]["cash"].i);
                }
                else {
                    //Server check failed
                    MessageDialog.show(Data.getMsg("PURCHASE_CHECK_SERVER_FAILED"), null, "HATA");
                    YetiAnalytics.sendEvent("IAP", "serverFailed", "pack" + _id, _id, Data.json["IAP"].list[_id - 1]["cash"].i);
                }
            }
            // The overlay is cleared after every outcome.
            activity.SetActive(false);
        });

    }

    //Close button
    public void oOkClick()
    {
        hideClass();
    }

    private void Update()
    {
        // Spins the indicator clockwise at 100 degrees per second.
        indicator.Rotate(0, 0, -Time.deltaTime * 100);


    }


    //Hide dialog
    public void hideClass()
    {
        insideBgr.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate ()
        {
            // Time scale is set back to normal speed before the dialog is removed.
            Time.timeScale = 1f;
            Destroy(gameObject);
        });
    }

}
