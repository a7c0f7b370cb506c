using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;

#if UNITY_IOS
using System.Security.Policy;
#endif

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public delegate void Initialized(bool success);
    public delegate void PurchaseResponse(string productId);

    public static IStoreController m_StoreController;          
    private static IExtensionProvider m_StoreExtensionProvider;

    public PurchaseResponse successful;
    public PurchaseResponse failed;
    public Initialized onInitialized;

    void Start()
    {
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void InitializePurchasing()
    {
        if (IsInitialized() == true)
        {
            //... we are done here.
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Ask for the products list for non consumable product types
        List<ResourceDescription> resourceDescs = ApplicationManager.instance.DataBank.GetResourceDescriptionsByBehavior(BehaviorNames.BEHAVIOUR_PURCHASE);

        foreach (ResourceDescription desc in resourceDescs)
        {
            builder.AddProduct(desc.purchaseBehavior.externalShopId, ProductType.NonConsumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall managed purchasing
        m_StoreController = controller;
        // Platform specific purchasing
        m_StoreExtensionProvider = extensions;

        if(onInitialized != null)
        {
            onInitialized(true);
        }

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        if (onInitialized != null)
        {
            onInitialized(false);
        }
    }
    
   
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        if(failed != null)
        {
            failed(product.definition.storeSpecificId);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase Success: Product: " + args.purchasedProduct.definition.storeSpecificId + " transactionId " + args.purchasedProduct.transactionID);
        List<ResourceDescription> resourceDescs = ApplicationManager.instance.DataBank.GetResourceDescriptionsByBehavior(BehaviorNames.BEHAVIOUR_PURCHASE);

        // inform the purchase behaviour to start the purchase
        foreach (ResourceDescription desc in resourceDescs)
        {
            if (desc.purchaseBehavior.externalShopId == args.purchasedProduct.definition.id)
            {
                desc.purchaseBehavior.finished += onFinishedTransactionHandler;
                // Remeber the receipt
                desc.purchaseBehavior.purchaseItem(desc, 1, true, args.purchasedProduct.receipt, args.purchasedProduct.transactionID);            
            }
        }
        return PurchaseProcessingResult.Complete;
    }

    void onFinishedTransactionHandler(bool success, ResourceDescription desc)
    {
        desc.purchaseBehavior.finished -= onFinishedTransactionHandler;
        Debug.Log("onFinishedTransactionHandler "+success);
        if (success == true)
        {
            if(successful != null)
            {
                successful(desc.purchaseBehavior.externalShopId);
            }
        }
        else
        {
            if (failed != null)
            {
                failed(desc.purchaseBehavior.externalShopId);
            }
        }
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public string getPrice(string productId)
    {
        if(this.IsInitialized() == true)
        {
            return m_StoreController.products.WithID(productId).metadata.localizedPrice.ToString()+" "+ m_StoreController.products.WithID(productId).metadata.isoCurrencyCode;
        }
        return "-1";
    }


}
