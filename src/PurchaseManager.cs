/*
 * Wraps Android in-app billing in static methods. init hooks the purchase and setup callbacks and
 * loads the store. A successful setup requests product details, and IsInitialized is set only when
 * those arrive; subscribeItem requires that flag. Successful purchases are forwarded by name to
 * CElabController.OnProcessingPurchasedProduct, and failures are shown in a native dialog.
 */
using UnityEngine;
using System;


public class PurchaseManager : MonoBehaviour 
{	
    public static bool IsInitialized = false;
	
	public static void init(){
        // The callbacks are added only while IsInitialized is false, but loadStore runs on every
        // call.
        if (!IsInitialized)
        {
            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased; 
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        }

		SA_Singleton<AndroidInAppPurchaseManager>.Instance.loadStore();
	}

    void Start()
    {
    }
	
	
	/// <summary>
	/// Until product details have arrived, this shows an error dialog instead of starting a
	/// purchase.
	/// </summary>
	public static void subscribeItem(string productId) {
		if(IsInitialized) {
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.Subscribe(productId);
		}
		else {
			Debug.LogError("Google In-App Billing is not initialised!");
            AndroidMessage.Create("Google Error", "Google In-App Billing was not initialized!\nTry again later.");
		}
				
	}

    public static void BuyItem()
    {
		subscribeItem(CElabController.Instance.INAPP_SKU);
	}

	
	private static void OnBillingConnected(BillingResult result) {
		// Removes itself, so each store load is handled once; on success, the product-details
		// handler is then hooked.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.isSuccess) {
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.retrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
			Debug.LogError("BillingConnected!");

        } else {
			Debug.LogError("Billing NOT CONNECTED!");
        }
		
		Debug.LogError("Connection Responce: "+ result.response.ToString() +  " " + result.message);
		Debug.LogError("RESPONSE.Message: " + result.message);
	}
	
	private static void OnRetriveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;
        if (result.isSuccess) {
			// The only place where purchasing becomes available.
			IsInitialized = true;
			Debug.LogError("PRODUCTS RETRIEVED-Products count: " + SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Purchases.Count);
        } else {
			Debug.LogError("FAILED TO RETRIEVE PRODUCTS! In-App Purchasing will not be available. RESPONSE: " + result.message);
        }
		
		Debug.LogError("Connection Responce: "+ result.response.ToString() +  " " + result.message);
	}
	
	
	private static void OnProductPurchased(BillingResult result) {
        Debug.LogError("------- OnProductPurchased(): result.isSuccess: " + result.isSuccess);
        if (result.isSuccess)
        {
            // SendMessage finds the method by name on the controller's object, so a renamed method
            // is missed without any compile error.
            CElabController.Instance.SendMessage("OnProcessingPurchasedProduct", result.purchase);
        }
        else
        {
            AndroidMessage.Create("Product Purchase Failed", result.response.ToString() + " " + result.message);
        }
        Debug.LogError("Purchased Responce: " + result.response.ToString() + " " + result.message);
    }
}
