using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Firebase.Analytics;

/// <summary>
/// The shop's store: coins and remove-ads are granted only in ProcessPurchase, once the store has
/// confirmed the payment.
/// </summary>
public class UnittyIAP : MonoBehaviour, IStoreListener
{
    public static UnittyIAP Instance;
    IStoreController m_StoreController;
    IExtensionProvider m_StoreExtensionProvider;

    public const string PRODUCT_10kc = "coin_10000";
    public const string PRODUCT_20kc = "coin_20000";
    public const string PRODUCT_50kc = "coin_50000";
    public const string PRODUCT_RMADS = "remove_ads";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(PRODUCT_10kc, ProductType.Consumable);
        builder.AddProduct(PRODUCT_20kc, ProductType.Consumable);
        builder.AddProduct(PRODUCT_50kc, ProductType.Consumable);
        builder.AddProduct(PRODUCT_RMADS, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Buy(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
                return;
            }
        }
        PopupCtr.instance.callNotifyPn("Store is not available!");
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            PopupCtr.instance.callNotifyPn("Store is not available!");
            return;
        }
        m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            PopupCtr.instance.callNotifyPn(result ? "Restore finished!" : "Restore failed!");
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP init failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        FirebaseAnalytics.LogEvent("iap_" + id, "percent", 1);
        if (String.Equals(id, PRODUCT_10kc, StringComparison.Ordinal))
            addCoin(10000);
        else if (String.Equals(id, PRODUCT_20kc, StringComparison.Ordinal))
            addCoin(20000);
        else if (String.Equals(id, PRODUCT_50kc, StringComparison.Ordinal))
            addCoin(50000);
        else if (String.Equals(id, PRODUCT_RMADS, StringComparison.Ordinal))
        {
            PlayerPrefs.SetInt(GameLoad._ADS, 0);
            PopupCtr.instance.offBoxBuyAds();
            if (NetworkCtr.bannerView != null)
            {
                NetworkCtr.bannerView.Destroy();
                NetworkCtr.bannerView = null;
            }
            PopupCtr.instance.callNotifyPn("Ads removed!");
        }
        return PurchaseProcessingResult.Complete;
    }

    void addCoin(int coin)
    {
        PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) + coin);
        Play.instance.setTx(4);
        PopupCtr.instance.ssetTextCoin();
        PopupCtr.instance.callNotifyPn("+" + coin + " coin");
        FScript._play(AudioCtr.instance.bonus);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        PopupCtr.instance.callNotifyPn("Purchase failed!");
    }
}
