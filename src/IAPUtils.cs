/*
 * Wraps Unity IAP in a persistent store object. Awake publishes the singleton, registers five
 * consumable products and starts initialization; the store later calls back into OnInitialized or
 * OnInitializeFailed. A purchase goes from purchaseItem through a server check via DBManager to
 * InitiatePurchase, then to ProcessPurchase or OnPurchaseFailed, which report to the caller
 * through the stored OnOkResultAction. ProcessPurchase packs product and receipt data into a JSON
 * object and either sends it for server validation or passes it straight back, depending on a flag
 * that the server check sets. RestorePurchases reuses the same ProcessPurchase path with
 * isRestoring set.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.Purchasing;


public class IAPUtils : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Result callback: true with the purchase JSON on success, false with null or an empty object
    /// on failure.
    /// </summary>
    public delegate void OkResultAction(bool result,JSONObject _data);

    private static System.Action<bool> restoreAction;

    /// <summary>
    /// Set in Awake, so the most recently awakened component is the one other code reaches.
    /// </summary>
    public static IAPUtils instance;
    private int m_SelectedItemIndex = -1;
    private IStoreController m_Controller;

    private IAppleExtensions m_AppleExtensions;

    private bool m_PurchaseInProgress;
    private bool isRestoring;

    public Product[] products;

    /// <summary>
    /// Holds one caller callback at a time; purchaseItem and RestorePurchases assign it with =,
    /// replacing any earlier handler.
    /// </summary>
    private event OkResultAction OnOkResultAction;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;

        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        // Deferred purchases are only logged, through OnDeferred.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        Debug.Log("Available items:");
        // Cached so getProductLocalizedString can look up prices; it stays null until
        // initialization succeeds.
        products = controller.products.all;
        string _all = string.Empty;
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                _all += string.Join(" - ",
                    new[]
                    {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString,
                        item.transactionID,
                        item.receipt,
                        item.definition.id
                    });
                    }
                }


        if (m_Controller.products.all.Length > 0)
        {
            m_SelectedItemIndex = 0; 
        }

        for (var i = 0; i < m_Controller.products.all.Length; i++)
        {
            var product = m_Controller.products.all[i];

            var title = string.Format("{0} - {1}", product.metadata.localizedTitle, product.metadata.localizedPriceString);
        }
    }

    public string getProductLocalizedString(string _localizedTitle)
    {
        Debug.Log(_localizedTitle);
        // Before the store initializes, or when no available product matches, a fixed fallback
        // label is returned.
        if (products == null)
        {
            return "SATIN AL";
        }

        foreach (var item in products)
        {
            // Matches on the product's definition id (such as "pack1"), not its title, and turns a
            // price of 4.99 with code USD into "4.99 USD".
            if (item.availableToPurchase && item.definition.id == _localizedTitle)
            {
                return item.metadata.localizedPrice + " " + item.metadata.isoCurrencyCode;
            }
        }

       return "SATIN AL";
    }

    /// <summary>
    /// Set by purchaseItem from the server check response; ProcessPurchase reads it to choose
    /// between server validation and immediate success.
    /// </summary>
    private bool validateWithYetiServer = false;

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        JSONObject _jsonData = new JSONObject(JSONObject.Type.OBJECT);
        _jsonData.AddField("productId", e.purchasedProduct.definition.id);
        _jsonData.AddField("packageName", e.purchasedProduct.definition.storeSpecificId);
        _jsonData.AddField("transactionID", e.purchasedProduct.transactionID);
        // 1 when the purchase arrives during RestorePurchases, 0 after purchaseItem.
        _jsonData.AddField("restored", (isRestoring)?1:0);
        JSONObject _receiptJson = new JSONObject(JSONObject.Type.OBJECT);
        if (e.purchasedProduct.hasReceipt)
        {
            _jsonData.AddField("hasReceipt", true);
            // The receipt is itself JSON; its Payload field holds a second JSON document as a
            // string, which is parsed again below.
            _receiptJson = JSONObject.Create(e.purchasedProduct.receipt);
            if (_receiptJson.HasField("Payload"))
            {
                Debug.Log("Payload str: "+_receiptJson["Payload"].str);
                _jsonData.AddField("Payload", _receiptJson["Payload"]);
                _receiptJson = JSONObject.Create(_receiptJson["Payload"].str);
            }else
            {
                // _receiptJson is only logged, so this branch affects logging, not the data that
                // is sent or returned.
                _receiptJson = new JSONObject(JSONObject.Type.OBJECT);
            }
        }
        else
        {
            _jsonData.AddField("hasReceipt", false);
        }
        _jsonData.AddField("platform", "google");

        Debug.Log("purchase data :" + _jsonData);


        Debug.Log("receipt: "+e.purchasedProduct.receipt);
        Debug.Log("Payload: " + _receiptJson);

        // The store transaction is marked Complete at the end of this method either way, before
        // any server answer arrives; the callback reports the server's verdict later.
        if (validateWithYetiServer)
        {
            DBManager.validatePurchase(
            _jsonData,
            (ServerResult _result) =>
            {
                Debug.Log(_result.json);
                if (_result.state)
                {
                    // Only the exact string "true" under validated counts; any other value reports
                    // false with null data.
                    if (_result.json["validated"].str == "true")
                    {
                        Debug.Log("validated true");
                        if (OnOkResultAction != null) OnOkResultAction(true, _jsonData);
                    }
                    else
                    {
                        Debug.Log("validated false");
                        if (OnOkResultAction != null) OnOkResultAction(false, null);
                    }
                }
                else
                {
                    Debug.Log("validated false");
                    if (OnOkResultAction != null) OnOkResultAction(false, null);
                }
            });
        }else
        {
            Debug.Log("dont validate with yeti");
            // With validation off, every processed purchase counts as successful and the caller
            // gets the JSON at once.
            if (OnOkResultAction != null) OnOkResultAction(true, _jsonData);
        }

        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        m_PurchaseInProgress = false;

        // Complete tells Unity IAP the purchase is finished, so this consumable is not handed to
        // ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        if (OnOkResultAction != null)
        {
            // Failure reaches the caller as false with null data, whatever the failure reason.
            OnOkResultAction(false,null);
        }
        m_PurchaseInProgress = false;
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");

        // Only logs the reason; no state changes here.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    public void Awake()
    {
        instance = this;
        setup();
        // Keeps the store listener alive across scene loads so Unity IAP callbacks still have a
        // target.
        DontDestroyOnLoad(this.gameObject);
    }

    public void setup()
    {

            var module = StandardPurchasingModule.Instance();

            // The FakeStore supports: no-ui (always succeeding), basic ui (purchase pass/fail), and
            // developer ui (initialization, purchase, failure code setting). These correspond to
            // the FakeStoreUIMode Enum values passed into StandardPurchasingModule.useFakeStoreUIMode.
            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

            var builder = ConfigurationBuilder.Instance(module);

            builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;

            // Our Consumable product
            builder.AddProduct("pack1" , ProductType.Consumable, new IDs{
            {"net.ralsaren.secimYarisi.pack1", AppleAppStore.Name},
            {"net.ralsaren.secimyarisi.pack1", GooglePlay.Name},});

        // Our Consumable product
        builder.AddProduct("pack2", ProductType.Consumable, new IDs{
            {"net.ralsaren.secimYarisi.pack2", AppleAppStore.Name},
            {"net.ralsaren.secimyarisi.pack2", GooglePlay.Name},});

        // Our Consumable product
        builder.AddProduct("pack3", ProductType.Consumable, new IDs{
            {"net.ralsaren.secimYarisi.pack3", AppleAppStore.Name},
            {"net.ralsaren.secimyarisi.pack3", GooglePlay.Name},});

        // Our Consumable product
        builder.AddProduct("pack4", ProductType.Consumable, new IDs{
            {"net.ralsaren.secimYarisi.pack4", AppleAppStore.Name},
            {"net.ralsaren.secimyarisi.pack4", GooglePlay.Name},});

        // Our Consumable product
        builder.AddProduct("remove_ads" , ProductType.Consumable, new IDs{
            {"net.ralsaren.secimYarisi.remove_ads", AppleAppStore.Name},
            {"net.ralsaren.secimyarisi.remove_ads", GooglePlay.Name},});
            // Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
    }

    public void RestorePurchases(OkResultAction _action)
    {
        // Restored transactions come back through ProcessPurchase, which tags them as restored and
        // calls the callback stored here, once per product.
        isRestoring = true;
        this.OnOkResultAction = _action;
        // Transaction restore is only attempted on Apple players; elsewhere the callback gets
        // false right away.
        if (Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("RestorePurchases started ...");
            m_AppleExtensions.RestoreTransactions((bool result) => {
                // The first phase of restoration.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            if (this.OnOkResultAction != null)
            {
                this.OnOkResultAction(false,null);
            }
        }
    }

    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }


        public void purchaseItem(string id,OkResultAction _action)
    {
        isRestoring = false;
        DBManager.checkServer((ServerResult _result) =>
        {
            if (_result.state && _result.json["state"].str == "done")
            {
                // The server answer decides, per purchase, whether ProcessPurchase validates the
                // receipt on the server.
                validateWithYetiServer = (_result.json["validate"].str == "true") ? true : false;
                Debug.Log("server checked continue: " + validateWithYetiServer);
                // Stored only after the check succeeds, so a failed check leaves the previous
                // callback in place.
                this.OnOkResultAction = _action;
                m_Controller.InitiatePurchase(id);
            }
            else
            {
                Debug.Log("server not respond");
                if (_action != null)
                {
                    // On a failed check the purchase never starts, and the caller gets false with
                    // an empty object instead of null.
                    _action(false, new JSONObject(JSONObject.Type.OBJECT));
                }
            }
        }); 
    }
}
