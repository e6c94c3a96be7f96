/*
 * Sets up Unity IAP with three non-consumable unlock products and answers purchase and restore
 * requests that arrive through Signals. Start initializes the store only once, because the
 * controller and extension provider are static and shared; OnInitialized stores them and
 * IsInitialized checks both. OnRequestPurchase sends the restore option to RestorePurchases and
 * every other name to BuyProductID. Each outcome from ProcessPurchase, OnPurchaseFailed or the
 * restore callback is reported through CompletePurchaseFlow, which raises RequestPurchaseComplete
 * after a delay.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Prime31.ZestKit;

public class IAPManager : MonoBehaviour, IStoreListener
{
    #region Product Identifiers
    /// <summary>
    /// Generic product ids, registered with the builder and compared in ProcessPurchase; the
    /// store-specific ids below are mapped to them per store.
    /// </summary>
    private static string PRODUCT_UNLOCK_1 = "Option 1";
    private static string PRODUCT_UNLOCK_2 = "Option 2";
    private static string PRODUCT_UNLOCK_3 = "Option 3";
    /// <summary>
    /// Not a store product: OnRequestPurchase treats this name as a request to restore purchases.
    /// </summary>
    private static string PRODUCT_RESTORE = "Restore";
    /// <summary>
    /// Sent as the product id when a flow ends without a recognised purchase, such as an
    /// unrecognised product or a failed or empty restore.
    /// </summary>
    private static string PRODUCT_ESCAPE_PURCHASE_FLOW = "Escape Purchase Flow";

    private static string PRODUCT_UNLOCK_1_IOS = "com.alrirel.crossyword.unlockoption1";
    private static string PRODUCT_UNLOCK_2_IOS = "com.alrirel.crossyword.unlockoption2";
    private static string PRODUCT_UNLOCK_3_IOS = "com.alrirel.crossyword.unlockoption3";

    private static string PRODUCT_UNLOCK_1_ANDROID = "com.alrirel.crossyword.unlockoption1";
    private static string PRODUCT_UNLOCK_2_ANDROID = "com.alrirel.crossyword.unlockoption2";
    private static string PRODUCT_UNLOCK_3_ANDROID = "com.alrirel.crossyword.unlockoption3";
    #endregion

    private static IAPManager instance;
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;
    /// <summary>
    /// Set by ProcessPurchase so the restore callback can tell whether any product was delivered.
    /// </summary>
    private bool hasValidatedPurchase;

    public static IAPManager Instance {
        get {
            // Found lazily the first time it is read; it stays null if no IAPManager exists in the
            // scene.
            if (instance == null) {
                instance = FindObjectOfType<IAPManager>();
            }
            return instance;
        }
    }
    
    /*
     * Init
    */

    public void Awake()
    {
        Signals.OnRequestPurchase += OnRequestPurchase;
    }

    public void Start()
    {
        // The static controller outlives this object, so a later instance does not initialize the
        // store again.
        if (storeController == null)
        {
            InitializePurchasing();
        }
    }
    
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        // Each product is added under its generic id together with the id each store uses, so
        // purchases are reported back under the generic id.
        builder.AddProduct(PRODUCT_UNLOCK_1, ProductType.NonConsumable, new IDs {
            { PRODUCT_UNLOCK_1_IOS, AppleAppStore.Name }, 
            { PRODUCT_UNLOCK_1_ANDROID, GooglePlay.Name }
        });

        builder.AddProduct(PRODUCT_UNLOCK_2, ProductType.NonConsumable, new IDs {
            { PRODUCT_UNLOCK_2_IOS, AppleAppStore.Name }, 
            { PRODUCT_UNLOCK_2_ANDROID, GooglePlay.Name }
        });

        builder.AddProduct(PRODUCT_UNLOCK_3, ProductType.NonConsumable, new IDs {
            { PRODUCT_UNLOCK_3_IOS, AppleAppStore.Name }, 
            { PRODUCT_UNLOCK_3_ANDROID, GooglePlay.Name }
        });

        // Initialization is asynchronous: OnInitialized or OnInitializeFailed is called later, and
        // purchases and restores fail the IsInitialized check until then.
        UnityPurchasing.Initialize(this, builder);
    }
    
    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    /*
     * Purchase
    */
    
    private void BuyProductID(string productId)
    {
        try {
            if (IsInitialized())
            {
                Product product = storeController.products.WithID(productId);
                
                // Only products the store knows and offers for purchase are bought; the result
                // arrives later in ProcessPurchase or OnPurchaseFailed.
                if (product != null && product.availableToPurchase) {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    storeController.InitiatePurchase(product);
                }
                else {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e) {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    private void CompletePurchaseFlow(bool isSuccess, string productId)
    {
        // Waits Constants.TRANSITION_1 before raising RequestPurchaseComplete, so listeners hear
        // every result only after that delay.
        ActionTask.afterDelay(Constants.TRANSITION_1, this, task => {
            Signals.RequestPurchaseComplete(isSuccess, productId);
        });
    }

    /*
     * Restore Purchases
    */

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        
        // Restoring runs only on iPhone and macOS players, through the Apple extension; on other
        // platforms it is only logged.
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer) {
            
            Debug.Log("RestorePurchases started ...");
            
            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                // Restored products arrive through ProcessPurchase, which already completes the
                // flow with success; this closes the flow with the escape id only if the restore
                // failed or no purchase was validated.
                if (!result || !hasValidatedPurchase)
                {
                    CompletePurchaseFlow(false, PRODUCT_ESCAPE_PURCHASE_FLOW);
                }
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    
    /*
     * Listeners
    */

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Matches the generic id with an ordinal comparison, so any other id, including one that
        // differs only in case, takes the failure branch.
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_UNLOCK_1, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, PRODUCT_UNLOCK_2, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, PRODUCT_UNLOCK_3, StringComparison.Ordinal)) {
            
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            hasValidatedPurchase = true;
            CompletePurchaseFlow(true, args.purchasedProduct.definition.id);
        }
        else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            CompletePurchaseFlow(false, PRODUCT_ESCAPE_PURCHASE_FLOW);
        }

        // Complete is returned for recognised and unrecognised products alike, so the store treats
        // every delivered purchase as finished.
        return PurchaseProcessingResult.Complete;
    }

    private void OnRequestPurchase(string optionName)
    {
        if (optionName == PRODUCT_RESTORE)
        {
            RestorePurchases();
        }
        else
        {
            BuyProductID(optionName);
        }
    }
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        storeController = controller;
        storeExtensionProvider = extensions;
    }
    
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }
    
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // Reports the failure with the product's generic id rather than the escape id.
        CompletePurchaseFlow(false, product.definition.id);
    }
}
