/*
 * Adapts Unity Purchasing as a MonoBehaviour store listener. InitializePurchasing builds the
 * product catalog and starts initialization, and OnInitialized stores the controller and extension
 * provider that IsReady checks. Purchase and RestorePurchase keep one pending callback and product
 * id. ProcessPurchase, OnPurchaseFailed and the early-failure paths all go through
 * OnPurchaseComplete, which calls that callback once and then clears it. A new request overwrites
 * the stored callback, so only one purchase is tracked at a time.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class IAPProcessor : MonoBehaviour, IStoreListener {
	public Action<bool> onInitComplete;
	private IStoreController controller;					// The Unity Purchasing system
	private IExtensionProvider extensionProvider;			// The store-specific Purchasing subsystems

	public bool  IsReady(){
		return (controller!=null && extensionProvider!=null); 
	}

	public ProductCollection GetProdicts(){
		if (controller != null) {
			return controller.products;
		} else {
			return null;
		}
	}

	public IExtensionProvider Extention{
		get { return extensionProvider; }
	}
	
	
	/// <summary>
	/// OnPurchaseFailed reports this id, because the failure event arrives after the request has
	/// been made.
	/// </summary>
	private string curr_product_id;
	private Action<string, Product> onPurchaseComplete;
	
	/// <summary>
	/// Looks the product up by its store-specific id and starts the purchase with the catalog id.
	/// When the processor is not ready or the product is missing, the callback gets a null product
	/// at once.
	/// </summary>
	public void Purchase (string product_id, Action<string, Product> onPurchaseComplete) 
	{
		this.onPurchaseComplete = onPurchaseComplete;

		if (IsReady ()) {
			Product prod = controller.products.WithStoreSpecificID (product_id);
			if (prod != null) {
				curr_product_id = product_id;
				controller.InitiatePurchase (prod.definition.id);
				return;
			}
		} 

		OnPurchaseComplete (product_id, null);
	}

    public void RestorePurchase (string product_id, Action<string, Product> onPurchaseComplete) {
        this.onPurchaseComplete = onPurchaseComplete;
        
        if (IsReady ()) {
            Product prod = controller.products.WithStoreSpecificID (product_id);
            if (prod != null) {
                curr_product_id = product_id;
                // This uses the Apple restore extension, and OnRestorePurchaseComplete is empty,
                // so a result reaches the callback only if the store calls ProcessPurchase.
                extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnRestorePurchaseComplete);
                return;
            }
        } 
        
        OnPurchaseComplete (product_id, null);
    }
	
	private void OnRestorePurchaseComplete(bool result) {
		
	}

	void OnPurchaseComplete (string product_id, Product product)
	{
		if (onPurchaseComplete != null) {
			onPurchaseComplete(product_id, product);
		}
		// Clearing the callback keeps later store events from calling a finished request again.
		this.onPurchaseComplete = null;
	}


    public void InitializePurchasing (string[] nonconsumable_ids, string[] consumable_ids, string store_name) {
		// Skipped once initialized, so the catalog is built only one time.
		if (IsReady ()) 
			return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        if (nonconsumable_ids != null) {
            foreach (string id in nonconsumable_ids) {
                builder.AddProduct (id, ProductType.NonConsumable);
            }
        }

        if (consumable_ids != null) {
            foreach (string id in consumable_ids) {
                builder.AddProduct (id, ProductType.Consumable);
            }
        }

        UnityPurchasing.Initialize(this, builder);
    }


   	/// <summary>
   	/// Restores only on iPhone and macOS players, and the result is ignored.
   	/// </summary>
   	public void RestorePurchases() {
		if (!IsReady()) 
			return;

		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
			var apple = extensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
			});
		}

	}
	
	
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		this.extensionProvider = extensions;

		if (onInitComplete != null) {
			// Reports IsReady rather than true, so a null controller or provider counts as a
			// failure.
			onInitComplete (IsReady ());
		}
	}
	
	public void OnInitializeFailed (InitializationFailureReason error) {
		if (onInitComplete != null) {
			onInitComplete (false);
		}
	}
	
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
	{
		OnPurchaseComplete (args.purchasedProduct.definition.storeSpecificId, args.purchasedProduct);
		// The transaction is marked complete at once, before the caller's server verification
		// finishes.
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) {
		OnPurchaseComplete (curr_product_id, null);
	}

}
