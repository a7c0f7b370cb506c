/*
 * Button that shows a store price and buys one product. Init must run first to fetch the
 * PurchaseManager, which both UpdateView and Purchase use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;


public class PurchaseButton:MonoBehaviour
{

    private PurchaseManager _purchaseManager;
    public Text thisLabel;
    public string thisProductId = "com.welrevo.candycroc.pencil_01";

    public void Init()
    {
        _purchaseManager = ApplicationManager.instance.GetPurchaseManager;
    }
	
    public void UpdateView(string text = null)
    {
        Debug.Log("thisProductId "+thisProductId);
        if (thisLabel != null)
        {
            if (text == null)
            {
                thisLabel.text = _purchaseManager.getPrice(thisProductId);
            }
            else
            {
                // For example, text "Buy" yields "Buy 0.99 USD", or "Buy -1" when the store is not
                // initialized.
                thisLabel.text = text+" "+_purchaseManager.getPrice(thisProductId);
            }
        }
    }

    public void Purchase()
    {
        _purchaseManager.BuyProductID(thisProductId);
    }
}
