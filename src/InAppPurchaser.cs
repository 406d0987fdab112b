/*
 * Sets up Unity IAP with consumable products read from a CSV resource and starts purchases by
 * product id. Each outcome is reported through onCallback as success, product id and receipt.
 * Initialization is asynchronous: buying and restoring are ignored until OnInitialized has stored
 * the controller and extension provider. Both are static and so shared by every instance. When
 * buyPopup is assigned, success and failure also show it with a status message.
 */
using System.Text;

using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Purchasing;

using UnityEngine.UI;

public class InAppPurchaser : MonoBehaviour, IStoreListener
{
	private static IStoreController storeController;          
    private static IExtensionProvider extensionProvider;
    
    public delegate void InAppPurchaserResult(bool success, string productId, string receipt);
    [NonSerialized] public InAppPurchaserResult onCallback;

    public GameObject buyPopup;
	#region Unity Life			
	void Start()
	{
		initializePurchasing();
	}

	void Update()
	{
	}
	#endregion

	#region Initialize
	void initializePurchasing()
	{
		// Because the store references are static, a second instance whose Start runs after
		// initialization has finished does nothing here.
		if (initialized)
			return;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		#region Read Product Data
        // The file is read with code page 949. Only rows whose ID begins with "gold" are
        // registered, each as a consumable under the same id for Google Play and the Apple App
        // Store.
        fgCSVReader.LoadFromResourceFile("Data/PurchaseConcept", Encoding.GetEncoding(949), delegate(Dictionary<string, string> line)
        {
		    string productId = line["ID"];
            if (productId.StartsWith("gold") == false)
                return;

			#region Add User Product from PlayStore, AppleAppStore
			 builder.AddProduct(productId, ProductType.Consumable, new IDs
			{
 				{productId, GooglePlay.Name},
 				{productId, AppleAppStore.Name},
  			});
			#endregion
        });
		#endregion

		UnityPurchasing.Initialize(this, builder);
	}

    bool initialized
    {
		get { return storeController != null && extensionProvider != null; }
	}
    #endregion
   
    #region Buy
    public void buyProductId(string productId)
    {   
        // Before initialization finishes, this returns without calling onCallback, so callers get
        // no result at all.
        if (!initialized)
            return;

        Product product = storeController.products.WithID(productId);

        // An unknown or unavailable product reports failure at once with an empty receipt;
        // otherwise the result arrives later through ProcessPurchase or OnPurchaseFailed.
        if (product == null || !product.availableToPurchase)
        {
            if (onCallback != null)
                onCallback(false, product != null ? product.definition.id : productId, string.Empty);

            return;
        }

        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
        storeController.InitiatePurchase(product);
    }
    #endregion

    #region Restore purchase
    public void restorePurchase()
	{
		if (!initialized)
			return;

		// Restoring is only tried on iOS and macOS players. The callback only logs; restored
		// purchases arrive through ProcessPurchase.
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");

			IAppleExtensions apple = extensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	#endregion

	#region IStoreListener
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized : PASS");
		
		// Overall Purchasing system, configured with products for this application.
		storeController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		extensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason failureReason)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + failureReason);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{   
		Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", e.purchasedProduct.ToString()));

        if (buyPopup != null)
        {
            buyPopup.SetActive(true);
            buyPopup.transform.Find("Text").GetComponent<Text>().text = "결제에 성공했습니다";
        }

        if(onCallback != null)
            onCallback(true, e.purchasedProduct.definition.id, e.purchasedProduct.receipt);

        // Returning Complete rather than Pending tells Unity IAP the transaction is finished at
        // once.
        return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	
        if (buyPopup != null)
        {
            buyPopup.SetActive(true);
            buyPopup.transform.Find("Text").GetComponent<Text>().text = "결제에 실패했습니다";
        }

         if(onCallback != null)
            onCallback(false, product.definition.id, string.Empty);
    }
	#endregion
}
