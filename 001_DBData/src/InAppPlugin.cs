/*
 * Handles in-app purchases through Unity IAP as a scene-persistent singleton that registers a
 * fixed list of consumable product ids on Awake. Public calls return at once and do their work in
 * coroutines, which first wait in CheckInit for the store to initialize or fail. PurchaseCoroutine
 * starts a purchase, then polls itemsEnded each frame until ProcessPurchase or OnPurchaseFailed
 * writes a result for that product id. It then reports the result and removes the entry. Receipts
 * are checked with the cross-platform validator, and a purchase is marked successful only when
 * validation does not throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;

public class InAppPlugin : MonoBehaviour, IStoreListener
{
    private IStoreController m_storeController;
    private IExtensionProvider m_storeExtensionProvider;

    public static InAppPlugin s_instance = null;

    /// <summary>
    /// Set when initialization fails so that waiting coroutines stop and purchases report false;
    /// reset on success.
    /// </summary>
    private bool m_forceFinish;

    /// <summary>
    /// Hand-off between the store callbacks and PurchaseCoroutine: maps a product id to whether its
    /// purchase succeeded. The waiting coroutine reads the entry and then removes it.
    /// </summary>
    private Dictionary<string, bool> itemsEnded = new Dictionary<string, bool>();

    /// <summary>
    /// Each id here is registered as a consumable on Awake; starterPack is added separately after
    /// the loop.
    /// </summary>
    private string[] consumables = new string[]
    {
        //COINS
        "kingboom_coins_1",
        "kingboom_coins_2",
        "kingboom_coins_3",
        "kingboom_coins_4",

        //SPINS
        "kingboom_spins_1",
        "kingboom_spins_2",
        "kingboom_spins_3",
        "kingboom_spins_4",

        //GEMS
        "kingboom_gems_1",
        "kingboom_gems_2",
        "kingboom_gems_3",
        "kingboom_gems_4",
        "kingboom_gems_5",
        "kingboom_gems_6",

        // VIP
        "kingboom_vip_2",

        // OFFERS DAILY
        "kingboom_offer_vip_2",
        "kingboom_offer_spinscoins_1",
        "kingboom_offer_gemsupgrade_1",
        "kingboom_offer_petsgems_1",
        "kingboom_offer_gems_3",

    };

    public const string starterPack = "kingboom_offer_starter1";

    public static InAppPlugin Instance
    {
        get
        {
            if(s_instance==null)
            {
                GameObject go = new GameObject("InAppPlugin");
                s_instance = go.AddComponent<InAppPlugin>();
                DontDestroyOnLoad(go);
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Adopts this component as the instance when none is set, then starts store initialization;
    /// the outcome arrives later in OnInitialized or OnInitializeFailed. When the object is created
    /// through Instance, AddComponent runs Awake before s_instance is assigned, so both refer to
    /// the same component.
    /// </summary>
    void Awake()
	{
		if (!s_instance)
			s_instance = this;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string consumable in consumables)
        {
            builder.AddProduct(consumable, ProductType.Consumable);
        }

        builder.AddProduct(starterPack, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Looks up the product by store-specific id, unlike BuyProduct, which uses the product id. The
    /// untyped callback result is cast back to Product.
    /// </summary>
    public void GetProduct(string id, System.Action <Product> productCB)
    {
        StartCoroutine(GetProductsCoroutine(delegate (object result) {
            productCB((Product)result);
        }, id));
    }

    public void GetProducts(System.Action<Product []> productsCB)
    {
        StartCoroutine(GetProductsCoroutine(delegate (object result) {
            productsCB((Product[])result);
        }, string.Empty));
    }

    public void BuyProduct(string itemId , System.Action<string ,bool> purchaseCB)
    {
        StartCoroutine(PurchaseCoroutine(itemId, purchaseCB)); 
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_forceFinish = false;
        this.m_storeController = controller;
        this.m_storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        m_forceFinish = true;

        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed : " + failureReason);

        itemsEnded.Add(product.definition.id, false);

    }

    /// <summary>
    /// Records the outcome under the product id from the first receipt the validator returns, or
    /// under the purchased product's own id when none is listed. Complete is returned even for an
    /// invalid receipt, so the store treats the transaction as finished either way.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        bool validate = true;
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        // On Google Play, result has a single product ID.
        // On Apple stores, receipts contain multiple products.
        // The first receipt will be for the actual purchase
        string receiptProductId = args.purchasedProduct.definition.id;

        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                receiptProductId = productReceipt.productID;
                break;
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validate = false;
        }

        if (validate)
        {
            itemsEnded.Add(receiptProductId, true);
        }else
        {
            itemsEnded.Add(receiptProductId, false);
        }
        // Return ProcessPurchaseResult.Complete to tell Unity IAP that the purchase has been processed.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Yields each frame while the controller and the extension provider are both null and init has
    /// not failed.
    /// </summary>
    private IEnumerator CheckInit()
    {
        while (m_storeController == null && m_storeExtensionProvider == null && !m_forceFinish)
        {
            yield return null;
        }
    }

    private IEnumerator GetProductsCoroutine( System.Action <object> productsCB,  string id = "")
    {
        yield return CheckInit();

        if (string.IsNullOrEmpty(id))
        {
            productsCB(m_storeController.products.all);
        }
        else
        {
            productsCB(m_storeController.products.WithStoreSpecificID(id));
        }
    }
 
    /// <summary>
    /// When init has failed, the callback gets false at once. An unknown or unavailable product
    /// writes false itself, so the wait below ends without yielding: buying an unknown id calls
    /// purchaseCB(id, false) immediately. A started purchase waits for a store callback to write
    /// the result.
    /// </summary>
    private IEnumerator PurchaseCoroutine(string id, System.Action <string,bool> purchaseCB)
    {
        string itemId = id;
        yield return CheckInit();

        if (m_forceFinish)
        {
            purchaseCB(id, false);
            // Clears any result an earlier callback left for this id.
            itemsEnded.Remove(itemId);
            yield break;
        }

        Product product = m_storeController.products.WithID(itemId);
        if (product != null && product.availableToPurchase)
        {
            m_storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            itemsEnded.Add(itemId, false);
        }

        while (!itemsEnded.ContainsKey(itemId))
        {
            yield return null;
        }

        purchaseCB(id, itemsEnded[id]);
        // Removing the entry lets the same product be bought again, because the next result is
        // written with Add.
        itemsEnded.Remove(itemId);
    }

}
