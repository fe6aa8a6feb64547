/*
 * Covers the game's purchases and offers. Store and remove-ads purchases pay only when
 * StandInStore.pay is set and the server validates. A restore with a paying store still fails, and
 * offers come from the server and are validated when the app resumes. The constructor adds the
 * parents the dialog prefabs need, starts a mode-0, bus-0 game and opens HQ with an IAPUtils.
 * Asked waits for a message, and Kit.Answer dismisses it. Offer builds one offer's JSON,
 * ShowOffers serves a list and opens it, and TakeOffer leaves the app and comes back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    public StoreTests()
    {
        // Spinner puts each indicator under a new "Loading" child. The remove-ads test then checks
        // that parent's active state before buying.
        Spinner(Kit.Prefabs.removeAdsDialogPrefab.indicator);
        Spinner(Kit.Prefabs.offersDialogPrefab.indicator);
        OffersDialog offers = Kit.Prefabs.offersDialogPrefab;
        RectTransform scroll = SplashScene.Child(offers.transform, "Scroll");
        scroll.gameObject.AddComponent<ScrollRect>();
        // Nests contentsRoot as Scroll/Viewport/contents, with a ScrollRect on Scroll.
        offers.contentsRoot.SetParent(SplashScene.Child(scroll, "Viewport"), false);
        Common.selectedGameMode = 0;
        Common.selectedBus = 0;
        Common.resetGame();
        // IAPUtils is made while HQ opens, so the store is set up before any dialog is shown.
        Kit.Open("HQ", () => Kit.Make<IAPUtils>());
    }

    static void Spinner(Transform indicator) => indicator.SetParent(SplashScene.Child(indicator.parent, "Loading"), false);

    /// <summary>
    /// True once any message is shown, with a limit of 10.
    /// </summary>
    static bool Asked() => Engine.RunUntil(() => Kit.Shown() != null, 10);

    [Fact]
    public void ACashPackIsPaidOnlyWhenTheStoreAndTheServerAgree()
    {
        StoreDialog.show();
        // Half a second lets the dialog appear and fill its prices from the store.
        Engine.Run(0.5f);
        StoreDialog store = Object.FindObjectOfType<StoreDialog>();
        Assert.Equal("0.99 USD", store.priceTexts[1].text);
        // With a store that doesn't pay, pack 2 shows the activity spinner, then PURCHASE_FAILED.
        // Cash stays at the reset game's 10000, and the spinner is hidden again.
        store.onSelectStoreItem(2);
        Assert.True(store.activity.activeSelf);
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("PURCHASE_FAILED"), Kit.Shown());
        Assert.Equal(10000, Common.cash);
        Assert.False(store.activity.activeSelf);
        Kit.Answer();

        // Only with both the store paying and the server validating does pack 2 pay: 10000 + 15000
        // = 25000. Its productId reaches validatePurchase.php.
        StandInStore.pay = true;
        Kit.Server.validatePurchase = true;
        store.onSelectStoreItem(2);
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("PURCHASE_COMPLETE"), Kit.Shown());
        Assert.Equal(25000, Common.cash);
        string sent;
        lock (Kit.Server.Requests) sent = Kit.Server.Requests.Last(r => r.path == "validatePurchase.php").json;
        Assert.Equal("pack2", new JSONObject(sent)["productId"].str);
        Assert.Contains(FirebaseEvents(), e => e == "IAP/success/pack2");
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Joins each analytics event's event, action and str_val parameters with "/", as in
    /// "IAP/success/pack2".
    /// </summary>
    static string[] FirebaseEvents() => Firebase.Analytics.FirebaseAnalytics.Events
        .Select(e => e.parameters["event"] + "/" + e.parameters["action"] + "/" + e.parameters["str_val"]).ToArray();

    [Fact]
    public void APurchaseTheServerRejectsOrCannotCheckAddsNothing()
    {
        StandInStore.pay = true;
        StoreDialog.show();
        Engine.Run(0.5f);
        StoreDialog store = Object.FindObjectOfType<StoreDialog>();
        // The store pays, but the server's validatePurchase answer is false by default, so the
        // purchase fails.
        store.onSelectStoreItem(1);
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("PURCHASE_FAILED"), Kit.Shown());
        Kit.Answer();

        // Offline, PURCHASE_CHECK_SERVER_FAILED is shown without waiting. The single
        // InitiatePurchase over both attempts shows that the offline attempt never reached the
        // store.
        Application.internetReachability = NetworkReachability.NotReachable;
        Kit.Server.validatePurchase = true;
        store.onSelectStoreItem(1);
        Assert.Equal(Kit.Msg("PURCHASE_CHECK_SERVER_FAILED"), Kit.Shown());
        Kit.Answer();
        Assert.Equal(10000, Common.cash);
        Assert.Single(StandInStore.Calls, c => c.StartsWith("InitiatePurchase"));

        // Closing the dialog must leave Time.timeScale at 1.
        store.oOkClick();
        Engine.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<StoreDialog>());
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RemovingAdsIsPaidOnlyWithThePayingStore()
    {
        bool closed = false;
        RemoveAdsDialog.show(() => closed = true);
        Engine.Run(0.5f);
        RemoveAdsDialog dialog = Object.FindObjectOfType<RemoveAdsDialog>();
        // The buy button joins its label and the store price on two lines.
        Assert.Equal("SATIN AL\n0.99 USD", dialog.buyWithPriceButton.text);
        Assert.False(dialog.indicator.parent.gameObject.activeSelf);
        dialog.onBuyClick();
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("PURCHASE_FAILED"), Kit.Shown());
        Assert.False(AdManager.removeAdsPurchased);
        Kit.Answer();
        // A failed purchase leaves the dialog open for another try.
        Assert.NotNull(Object.FindObjectOfType<RemoveAdsDialog>());

        StandInStore.pay = true;
        Kit.Server.validatePurchase = true;
        dialog.onBuyClick();
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("REMOVE_ADS_SUCCEED"), Kit.Shown());
        Kit.Answer();
        // After the success message is answered, the dialog closes, calls back and marks ads
        // removed. An interstitial then resumes at once, with no AdsManager object.
        Engine.Run(0.5f);
        Assert.True(AdManager.removeAdsPurchased);
        Assert.True(closed);
        Assert.Null(Object.FindObjectOfType<RemoveAdsDialog>());

        bool resumed = false;
        AdManager.showInterstitial(() => resumed = true);
        Assert.True(resumed);
        Assert.Null(GameObject.Find("AdsManager"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RestoringOnAndroidAnswersFailed()
    {
        // Even with a paying store, a restore answers PURCHASE_FAILED and logs restoreFailed for
        // remove_ads.
        RemoveAdsDialog.show(null);
        Engine.Run(0.5f);
        StandInStore.pay = true;
        Object.FindObjectOfType<RemoveAdsDialog>().onRestoreClick();
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("PURCHASE_FAILED"), Kit.Shown());
        Assert.False(AdManager.removeAdsPurchased);
        Assert.Contains(FirebaseEvents(), e => e == "IAP/restoreFailed/remove_ads");
        Assert.Empty(Engine.Exceptions);
    }

    static string Offer(string tag, string butce, string link, bool valid) =>
        "{\"title\":\"Uygulamayı/nindir\",\"butce\":\"" + butce + "\",\"offer_tag\":\"" + tag + "\",\"image_link\":\"" + Kit.Server.Url + "img/" + tag + ".png\"," +
        "\"android_offer_link\":\"https://example.org/" + tag + "\",\"validate_link\":\"" + link + "\",\"valid\":" + (valid ? "true" : "false") + "}";

    OfferItem[] ShowOffers(params string[] offers)
    {
        Kit.Server.SetOffers("[" + string.Join(",", offers) + "]");
        OffersDialog.show(null);
        // Waits for the first item, then half a second for the rest. Sorting by offer_tag makes
        // the index follow the tags, so "a_" comes before "b_".
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<OfferItem>() != null, 10));
        Engine.Run(0.5f);
        return Object.FindObjectsOfType<OfferItem>().OrderBy(o => o.json["offer_tag"].str).ToArray();
    }

    static void TakeOffer(OfferItem item)
    {
        // The click opens the offer's link. The pause and resume then make the app check the offer
        // on return.
        item.onClick();
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
    }

    [Fact]
    public void AnOfferIsListedFromTheServerAndValidatedOnReturn()
    {
        // Before the offer is taken its state is 0. Afterwards it is 1, cash is 10000 + 750 =
        // 10750, and a prefs key named by the tag records it.
        OfferItem offer = ShowOffers(Offer("a_app", "750", Kit.Server.Url + "validateOffer.php?tag=a", true))[0];
        Assert.Equal("Uygulamayı\nindir", offer.titleText.text);
        Assert.Equal("750", offer.butceText.text);
        Assert.Equal(0, offer.state);

        TakeOffer(offer);
        Assert.Equal("https://example.org/a_app", Application.openedURLs.Last());
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("OFFER_SUCCEED"), Kit.Shown());
        Assert.Equal(10750, Common.cash);
        Assert.True(SecuredPlayerPrefs.HasKey("a_app"));
        Assert.Equal(1, offer.state);
        Assert.Contains(Kit.Server.Requests.ToArray(), r => r.path == "validateOffer.php?tag=a");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OffersPayOnceNeedAValidAnswerAndTheNet()
    {
        // a_free has an empty validate link and pays 100 at once with no server request. Taking it
        // again shows nothing, so it pays once. b_bad's server answers invalid, giving OFFER_FAIL
        // with no cash and state 0.
        OfferItem[] offers = ShowOffers(Offer("a_free", "100", "", false), Offer("b_bad", "200", Kit.Server.Url + "validateOffer.php?tag=b", false));
        TakeOffer(offers[0]);
        Assert.Equal(Kit.Msg("OFFER_SUCCEED"), Kit.Shown());
        Assert.Equal(10100, Common.cash);
        Kit.Answer();
        TakeOffer(offers[0]);
        Assert.Null(Kit.Shown());
        TakeOffer(offers[1]);
        Assert.True(Asked());
        Assert.Equal(Kit.Msg("OFFER_FAIL"), Kit.Shown());
        Assert.Equal(10100, Common.cash);
        Assert.Equal(0, offers[1].state);
        Kit.Answer();

        Object.FindObjectOfType<OffersDialog>().onOkClick();
        Engine.Run(0.5f);
        // When the list is reopened, a_free is still marked taken.
        offers = ShowOffers(Offer("a_free", "100", "", false));
        Assert.Equal(1, offers[0].state);

        Object.FindObjectOfType<OffersDialog>().onOkClick();
        Engine.Run(0.5f);
        // Offline, opening offers shows CHECK_CONNECTIVITY. Answering it closes the dialog.
        Application.internetReachability = NetworkReachability.NotReachable;
        OffersDialog.show(null);
        Engine.Run(0.5f);
        Assert.Equal(Kit.Msg("CHECK_CONNECTIVITY"), Kit.Shown());
        Kit.Answer();
        Engine.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<OffersDialog>());
        Assert.Empty(Engine.Exceptions);
    }
}
