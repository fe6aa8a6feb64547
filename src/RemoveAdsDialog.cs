/*
 * Runs the dialog for the remove_ads product. show creates one instance under the Canvas, stores a
 * callback, puts the localized price on the buy button and scales the panel in. Buying or
 * restoring goes through IAPUtils, with a spinner visible during a purchase, and the outcome is
 * reported in a message dialog and an analytics event. A successful purchase closes the dialog;
 * hideClass scales out, runs the stored callback once and destroys the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RemoveAdsDialog : MonoBehaviour
{
    public delegate void ResultAction();
    private static RemoveAdsDialog m_instance;

    public ResultAction resultAction;
	
    public RectTransform insideBgr;

    public GameObject restoreButton;

    public Transform indicator;

	public Text buyWithPriceButton;

	static RemoveAdsDialog getInstance()
	{
		if (m_instance == null)
		{
			RemoveAdsDialog dialog = Instantiate(PrefabsCache.instance.removeAdsDialogPrefab, GameObject.Find("Canvas").transform);
			dialog.name = "RemoveAdsDialog";
			m_instance = dialog;
		}

		return m_instance;
	}

    public static void show(ResultAction _resultAction)
    {
        getInstance().showClass(_resultAction);
    }

    public void showClass(ResultAction _resultAction)
	{
        resultAction = _resultAction;

		var _loc = IAPUtils.instance.getProductLocalizedString("remove_ads");

		// The price line is added only when the lookup returned something other than the plain
		// label text.
		if(_loc != "SATIN AL")
		{
			buyWithPriceButton.text = "SATIN AL\n" + _loc;
		}
		
        // The restore button and the spinner's parent start hidden on every show.
        restoreButton.SetActive(false);
        indicator.parent.gameObject.SetActive(false);

        insideBgr.localScale = Vector3.zero;
		insideBgr.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    void Update()
    {
        // Turns the spinner 100 degrees per second; the negative sign makes it turn clockwise on
        // screen.
        indicator.Rotate(0, 0, -Time.deltaTime * 100);
    }

    public void onCancelClick()
	{
		hideClass();
    }

    public void onBuyClick()
    {
        indicator.parent.gameObject.SetActive(true);

        IAPUtils.instance.purchaseItem("remove_ads", (_result, _data) =>
        {
            if (_result)
            {
                AdManager.removeAds();
                MessageDialog.show(Data.getMsg("REMOVE_ADS_SUCCEED"), null, "SATIN ALMA BAŞARILI");
                YetiAnalytics.sendEvent("IAP", "success", "remove_ads");
                hideClass();
            }
            else
            {
                // A failed result with no data gets the general failure message; any data selects
                // the server-check failure message and event instead.
                if (_data == null) {
                    MessageDialog.show(Data.getMsg("PURCHASE_FAILED"), null, "HATA");
                    YetiAnalytics.sendEvent("IAP", "failed", "remove_ads");
                } else {
                    MessageDialog.show(Data.getMsg("PURCHASE_CHECK_SERVER_FAILED"), null, "HATA");
                    YetiAnalytics.sendEvent("IAP", "serverFailed", "remove_ads");
                }
            }
            // The spinner is hidden after every outcome, including after hideClass has started.
            indicator.parent.gameObject.SetActive(false);
        });
    }

    public void onRestoreClick()
    {
        IAPUtils.instance.RestorePurchases((_result, _data) =>
        {
            // A successful restore removes ads but leaves the dialog open.
            if (_result)
            {
                AdManager.removeAds();
                MessageDialog.show(Data.getMsg("REMOVE_ADS_SUCCEED"), null, "GERİ YÜKLEME BAŞARILI");
                YetiAnalytics.sendEvent("IAP", "restored", "remove_ads");
            }
            else
            {
                if (_data == null) {
                    MessageDialog.show(Data.getMsg("PURCHASE_FAILED"), null, "HATA");
                    YetiAnalytics.sendEvent("IAP", "restoreFailed", "remove_ads");
                } else {
                    MessageDialog.show(Data.getMsg("PURCHASE_CHECK_SERVER_FAILED"), null, "HATA");
                    YetiAnalytics.sendEvent("IAP", "restoreServerFailed", "remove_ads");
                }
            }
        });
    }

    public void hideClass()
	{
		insideBgr.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
		{
            // The callback is cleared after running, so it fires only once.
            if (resultAction != null)
            {
                resultAction();
                resultAction = null;
            }
            Destroy(gameObject);
		});
	}
}
