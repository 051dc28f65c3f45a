using System;
using System.Collections;
using System.Collections.Generic;
using CrossPromo.Unity.Game;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Serialization;

/// <summary>
/// Registers the configured bundles with Unity IAP, serves their store data to the shop UI, and
/// validates receipts before granting ad removal and logging the sale.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static so the store connection survives this component being recreated; Start skips setup
    /// when it already exists.
    /// </summary>
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: "convenience" general identifiers for use with Purchasing, and their store-specific identifier counterparts
    // for use with and outside of Unity Purchasing. Define store-specific identifiers also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    public IAPsBundle[]               IAPBundles;

    public static IAPManager instance;


    void Start()
    {
        // Initialise the instance
        instance = this;
        // If we havent already set up Unity Purchasing...
        if (m_StoreController == null)
        {
            // ... continue with the setup
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Config IAP system to handle life cycle of products.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Get each IAP record and add them as purchasable one by one on the store 
        foreach (var bundle in IAPBundles)
        {
            // Every bundle is registered as consumable, including the ad removal one.
            builder.AddProduct(bundle.bundleId, ProductType.Consumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    // ----------------------------------------------
    // Functions called by any view PopupTopView
    #region getter methods
    public bool     GetPopularForIndex(int   index)
    {     
        // Index follows the order of IAPBundles; an out of range index throws.
        return IAPBundles[index].isPopular;
    }

    public bool     GetBestOfferForIndex(int   index)
    {
        return IAPBundles[index].isBestOffer;
    }

    public bool     GetAdsFreeForIndex(int   index)
    {
        return IAPBundles[index].isAdsFree;
    }

    public Sprite   GetImageForIndex(int   index)
    {
        return IAPBundles[index].image;
    }

    public string   GetProductIDForIndex(int   index)
    {
        return IAPBundles[index].bundleId;
    }
    
    public int      GetCoinsForIndex(int  index)
    {
        return IAPBundles[index].nbCoins;
    }

    /// <summary>
    /// Return the localized price for representation
    /// </summary>
    /// <param name="index">Index of the wanted price</param>

    public string   GetPriceForIndex(int   index)
    {
        // Requires initialization; m_StoreController is null before OnInitialized and this call
        // throws.
        string price = m_StoreController.products.WithID(IAPBundles[index].bundleId).metadata.localizedPriceString;
        if (price == null)
        {
            price = "ProductNotFound";
        }
        return price;
    }

    public string   GetNameForIndex(int   index)
    {
        string name = m_StoreController.products.WithID(IAPBundles[index].bundleId).metadata.localizedTitle;
        if (name == null)
        {
            name = "ProductNotFound";
        }
        // Strips any text in parentheses from the store title, non greedily, so two bracketed
        // parts are removed separately.
        System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex($@"\{'('}.*?\{')'}");
        name = rgx.Replace(name, string.Empty);
        return name;
    }
    #endregion
    // ----------------------------------------------

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // The id is logged before the asynchronous purchase starts.
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Nothing is queued; the caller must retry after initialization.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Finds the bundle by exact ordinal id match; index ends as its position in IAPBundles.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        
        bool foundIAP = false;
        int  nbCoins = 0;
        int index = 0;
        float dollarPrice = 0;

        foreach (var IAP in IAPBundles)
        {
            if (String.Equals(args.purchasedProduct.definition.id, IAP.bundleId, StringComparison.Ordinal))
            {
                foundIAP = true;
                nbCoins = IAP.nbCoins;
                dollarPrice = IAP.dollarPrice;
                break;
            }
            index++;
        }

        if (foundIAP == true)
        {
            // Looked up only after a match, so index is in range here.
            bool adsFree = GetAdsFreeForIndex(index);

            Debug.Log("Verifying IAP");
            if (args != null)
            {
                if (args.purchasedProduct != null)
                {
                    Debug.Log("Continuing verifying");
                    // localizedPrice is a decimal in the store currency, not dollars.
                    double price = (double)args.purchasedProduct.metadata.localizedPrice;
                    string name = GetNameForIndex(index);
                    
                    Debug.Log("Launching Coroutine");

                    // Run on UIManager so verification continues regardless of this object's
                    // lifetime.
                    UIManager.instance.StartCoroutine(VerifyPurchase(args.purchasedProduct.receipt,
                        args.purchasedProduct.definition.id,
                        args.purchasedProduct.definition.storeSpecificId,
                        price,
                        args.purchasedProduct.metadata.isoCurrencyCode,
                        dollarPrice,
                        name,
                        adsFree));

                    Debug.Log("Coroutine launched");
                }
                else
                {
                    Debug.Log("args.purchasedProduct null");
                }
            }
            else
            {
                Debug.Log("args null");
            }
        }
        else
        {
            // Reached only for unknown ids; it still dereferences args, so a null args would throw
            // here.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        Debug.Log("Returning purchase result");
        // Always Complete, even before verification finishes or if it fails, so the store will not
        // resend this purchase.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Grants ad removal and logs the purchase only after the receipt passes local signature
    /// validation.
    /// </summary>
    public IEnumerator VerifyPurchase(string receipt, string id, string storeSpecificId, double dprice, string isoCurrencyCode, float dollarPrice, string name, bool adsFree)
    {
        // Waits one second before validating.
        yield return new WaitForSeconds(1);
        
        // Stays true unless Validate throws IAPSecurityException; other exceptions are not caught.
        bool validPurchase = true; // Presume valid for platforms with no R.V.
        bool skipPurchaseValidation = true;

        Debug.Log("RECEIPT : received");
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        Debug.Log("Validator OK");

        string receiptProductID = string.Empty;
        string transactionId = string.Empty;
        string signature = string.Empty;

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts may contain multiple products.
            // Validate signatures and prepare a Unity purchase receipt.
            var result = validator.Validate(receipt);
            Debug.Log("Receipt is valid. Contents:");

            // With several receipts only the last one's id, transaction and token are kept.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                receiptProductID = productReceipt.productID;
                Debug.Log("IAP extracted product id from receipt " + receiptProductID);
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
                transactionId = productReceipt.transactionID;
                var google = productReceipt as GooglePlayReceipt;
                if (null != google)
                {
                    // The Google purchase token is what gets logged as the signature.
                    signature = google.purchaseToken;
                }
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase)
        {
            if (adsFree)
            {
                GameManager.instance.noAds = true;
                AdManager.instance.DestroyBanner();
                // Persisted so the no ads state is restored on next launch.
                PlayerPrefs.SetInt("noAds", 1);
                UIManager.instance.SetNoAdsButton();
            }

            AnalyticsManager.LogPurchase(storeSpecificId, dprice, isoCurrencyCode, dollarPrice, name, adsFree, null, receipt, signature);
        }
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // The purchase has not succeeded. Check failureReason for more information.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
