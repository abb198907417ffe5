/*
 * Runs in-app purchases of a full-version unlock and three coin packs through one shared
 * IAPProcessor component, and checks each receipt with a remote server before granting anything.
 * Init creates the processor once, and when initialization completes an owned ID0 receipt is
 * verified again. Purchase first awaits an echo check from the server, then StartPurchase asks the
 * processor to buy. OnBuyComplete hands the product to VerifyPurchase, which encrypts the receipt
 * and signature with PSK and sends them with an encrypted random session key; the reply is
 * decrypted with that key. OnVerifyComplete grants the product only when the reply equals the
 * receipt's purchase token, and otherwise downgrades the account through SetWildVersion.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Purchasing;
using System.Text;
using System.Security.Cryptography;

public class IAP : ObjBase {
	/// <summary>
	/// Endpoint that VerifyPurchase posts the encrypted receipt to.
	/// </summary>
	private const string URL = "http://purchase-server.example/verifyGooglePurchase.php";
    public const string ID0 = "mobi.fenvanex.summer.full";
    public const string ID1 = "mobi.fenvanex.summer.1";
    public const string ID3 = "mobi.fenvanex.summer.3";
    public const string ID5 = "mobi.fenvanex.summer.5";
	public const string MESSAGE_PURCHASE_COMPLETE = "IAP_PURCHASE_COMPLETE";
	public const string MESSAGE_PURCHASE_FAILED = "IAP_PURCHASE_FAILED";
	public const string MESSAGE_RESTORE_COMPLETE = "IAP_RESTORE_COMPLETE";
	public const string MESSAGE_RESTORE_FAILED = "IAP_RESTORE_FAILED";

	/// <summary>
	/// CheckServer must read a positive integer from this address before any purchase starts.
	/// </summary>
	private const string ECHO_URL = "http://purchase-server.example/echo.php";
	/// <summary>
	/// Key for the receipt, the signature and the session key; the server has to decrypt with the
	/// same key.
	/// </summary>
	private const string PSK = "YOUR_PRE_SHARED_KEY";

    /// <summary>
    /// Holds the coin pack last granted by OnConsumeComplete; nothing in this class resets it.
    /// </summary>
    public static Money purchasedMoney = null;

    /// <summary>
    /// GetMoney never returns this entry, because ID0 grants the full version rather than coins.
    /// </summary>
    public static Money MONEY_ID0 = new Money{ ingame = 0 };
    public static Money MONEY_ID1 = new Money { ingame = 150 };
    public static Money MONEY_ID3 = new Money { ingame = 500 };
    public static Money MONEY_ID5 = new Money { ingame = 850 };
	
	/// <summary>
	/// Purchase and VerifyPurchase dereference this without a null check, so Init must run first.
	/// </summary>
	private static IAPProcessor processor = null; //processor google play

	public static bool IsReady() {
		return (processor!=null && processor.IsReady()); 
	}

	/// <summary>
	/// The body is empty, so every debug call discards its message, although callers still build
	/// the strings.
	/// </summary>
	private static void OutDebug (object obj){
	}

	public static void Init(){
		OutDebug("$$$$$$$$$$$$$$ IAB init");

		// Repeated Init calls reuse the existing component instead of adding a second one.
		if(processor == null){
            processor = Root.AddComponent<IAPProcessor>();
            processor.onInitComplete = OnInitComplete;
			// Only ID0 is registered, as a non-consumable; the consumable list is null.
			processor.InitializePurchasing(new string[] {ID0}, null, "GooglePlay");
		}
    }

    /// <summary>
    /// The success flag is not read. After a failed initialization the controller is unset,
    /// GetProdicts returns null and the loop is skipped.
    /// </summary>
    private static void OnInitComplete (bool success)
    {
		OutDebug("$$$$$$$$$$$$$$ IAB init Complete!");

		// Check for restore purchase
        Product productOwned = null;
        if (processor.GetProdicts() != null) {
            foreach (Product prod in processor.GetProdicts().all) {
                // A product counts as owned when the store kept a receipt for it.
                if (prod.definition.storeSpecificId == ID0 && prod.receipt != null) {
                    productOwned = prod;
                    break;
                }
            }
        }
        if (productOwned != null) {
            OutDebug("$$$$$$$$$$$$$$ product owned=" + productOwned);
			// Re-verification uses the same OnVerifyComplete path as a new purchase, so a failed
			// check at startup also calls SetWildVersion.
			VerifyPurchase(productOwned, OnVerifyComplete);
        } 

    }
    
    /// <summary>
    /// Returns null for ID0 and for any unknown id.
    /// </summary>
    public static Money GetMoney(string product_id){
        switch (product_id) {
            case ID1: return MONEY_ID1;
            case ID3: return MONEY_ID3;
            case ID5: return MONEY_ID5;
        }
        return null;
    }
    
    /// <summary>
    /// Replaces each of two currency symbols in a price string with a word; all other text passes
    /// through unchanged.
    /// </summary>
    public static string CorrectPrice(string price){
        string wu = '₽'.ToString();
        price = price.Replace(wu, "руб");
        string eur = '₫'.ToString();
        price = price.Replace(eur, "euro");
        return price;
    }

    /// <summary>
    /// Prefers the store's localized price when the product is in the catalog, then falls back to
    /// fixed prices, and returns null for an unknown id.
    /// </summary>
    public static string GetProductPrice(string product_id){
        if(processor != null && processor.GetProdicts() != null){
            foreach (Product prod in processor.GetProdicts().all) {
                if (prod.definition.storeSpecificId == product_id) {
                    return CorrectPrice(prod.metadata.localizedPriceString);
                }
            }
        }

		switch (product_id) {
		case ID0: return "$0.99";
		case ID1: return "$0.99";
		case ID3: return "$2.99";
		case ID5: return "$4.99";
		}
		return null;
	}

    public static void Purchase(string purchase_id){
		// The purchase runs only after the server echo succeeds; otherwise OnBuyFail receives
		// "server echo failed".
		processor.StartCoroutine(CheckServer(StartPurchase, OnBuyFail, purchase_id));
	}

    public static void StartPurchase (string purchase_id) {
        OutDebug("$$$$$$$$$$$$$$ IAB.Purchase: " + purchase_id + ", IsReady=" + IsReady());
        
        if (IsReady()) {
            FLURRY.bufferEvent ("IABRequest", purchase_id);
            processor.Purchase (purchase_id, OnBuyComplete);
            // This flag stays set while a purchase is pending, and OnConsumeComplete or OnBuyFail
            // clears it.
            ObjBase.hack = true;
        } else {
            // This path sends the failure message directly, so no fail event is buffered and hack
            // is left unchanged.
            PUBLIC.SendMessageDown (MESSAGE_PURCHASE_FAILED);
            ObjBase.phoophell = true;
        }
    }

    public static void RestorePurchase (string purchase_id) {
        OutDebug("$$$$$$$$$$$$$$ IAB.Purchase: " + purchase_id + ", IsReady=" + IsReady());
        
        if (IsReady()) {
            FLURRY.bufferEvent ("IAP Restore", purchase_id);
            processor.RestorePurchase (purchase_id, OnBuyComplete);
            ObjBase.hack = true;
        } else {
            PUBLIC.SendMessageDown (MESSAGE_PURCHASE_FAILED);
            ObjBase.phoophell = true;
        }
    }

    /// <summary>
    /// The processor passes a null product when the store failed or the id was not in the catalog.
    /// </summary>
    public static void OnBuyComplete (string product_id, Product product)
    {
		if (product != null) {
            OutDebug ("$$$$$$$$ OnBuyComplete: " + product_id + " transactionID=" + product.transactionID + " product=" + product);
            VerifyPurchase (product, OnVerifyComplete);
		} else {
            OnBuyFail ("product is null");
		}
    }


	/// <summary>
	/// The response is the decrypted server reply, or null when the POST failed.
	/// </summary>
	private static void OnVerifyComplete (Product product, String response){
        OutDebug ("OnVerifyComplete responce=" + response);
        
        UnityChannelPurchaseReceipt stockReceipt = GetReceipt (product);
        
        Hashtable receiptHT = (Hashtable)MiniJsonExtensions.hashtableFromJson (stockReceipt.json);
        // purchaseToken is read from the receipt JSON that was sent to the server, so a matching
        // reply shows that the server processed this receipt.
        string token = (receiptHT != null) ? (string)receiptHT ["purchaseToken"] : null;

        OutDebug ("OnVerifyComplete token=" + token);
        
		if (response == token) {
            OutDebug ("$$$$$$$$$$ onVerifyComplete successfilly");
            OnConsumeComplete (product.definition.storeSpecificId);
		} else {
            OutDebug ("$$$$$$$$$$ onVerifyComplete failed");
            OnBuyFail ("verification failed");
            SetWildVersion ();
		}
	}
    
    

    /// <summary>
    /// Grants by id: ID0 unlocks the full account and closes the banner, and the coin ids add
    /// money. For example, ID3 adds the 500-coin pack and stores MONEY_ID3 in purchasedMoney.
    /// </summary>
    private static void OnConsumeComplete(string id){
		bool success = true;

        Money money = null;

        switch (id) {
            case ID0:
				ACCOUNT.SetFull ();
				BANNER.Close ();
				break;

            case ID1: money = MONEY_ID1; break;
            case ID3: money = MONEY_ID3; break;
            case ID5: money = MONEY_ID5; break;
            // An unknown id grants nothing, yet MESSAGE_PURCHASE_COMPLETE below is still sent.
            default: success = false; break;
        }

        if (money != null) {
            ACCOUNT.AddMoney(money);
			// purchasedMoney refers to the shared static pack object.
			purchasedMoney = money;
            ObjBase.phoophell = false;
        }

        if (success) {
			FLURRY.bufferEvent ("IABSuccess", id);
        } else {
            ObjBase.phoophell = false;
		}

        ObjBase.hack = false;

        PUBLIC.SendMessageDown (MESSAGE_PURCHASE_COMPLETE);
		OutDebug ("$$$$$$$$$ IAB.onConsumeComplete: " + id);
	}

	/// <summary>
	/// Clears the pending flag, broadcasts the failure and buffers the error text as an event.
	/// </summary>
	private static void OnBuyFail(string error){
        ObjBase.hack = false;
		PUBLIC.SendMessageDown(MESSAGE_PURCHASE_FAILED);
		FLURRY.bufferEvent("IABFail", error);
		OutDebug("$$$$$$$$$$$ BUY-FAIL: " + error);
	}


    /// <summary>
    /// Shortens the level list, shows the banner if it is hidden, and then saves the account as the
    /// WILD version.
    /// </summary>
    private static void SetWildVersion () {
        LEVELS.CutLevels();
        if (!BANNER.IsVisible ()) {
            BANNER.Create();
        }
        ACCOUNT.SetVersion(RecordAccount.Version.WILD);
        ACCOUNT.Save ();
    }


    /// <summary>
    /// product.receipt holds the unified receipt JSON, whose Payload is parsed again to reach the
    /// store's json and signature fields.
    /// </summary>
    private static UnityChannelPurchaseReceipt GetReceipt (Product product) {
        UnifiedReceipt unifiedReceipt = JsonUtility.FromJson<UnifiedReceipt>(product.receipt);
        UnityChannelPurchaseReceipt stockReceipt = JsonUtility.FromJson<UnityChannelPurchaseReceipt>(unifiedReceipt.Payload);

        return stockReceipt;
    }

    /// <summary>
    /// Returns the raw Payload string without parsing it as a store receipt.
    /// </summary>
    private static string GetReceiptSting (Product product) {
        Hashtable receiptWrapper = (Hashtable)MiniJsonExtensions.hashtableFromJson (product.receipt);
        UnifiedReceipt unifiedReceipt = JsonUtility.FromJson<UnifiedReceipt>(product.receipt);

        return unifiedReceipt.Payload;
    }
    
    

	public static IEnumerator CheckServer(Action<string> callbackOk, Action<string> callbackFail, string id){
		WWW www = new WWW (ECHO_URL);
		yield return www;
		
		// Non-numeric echo text makes Convert.ToInt32 throw inside the coroutine, so neither
		// callback runs.
		if (www.error == null && Convert.ToInt32(www.text) > 0) {
			callbackOk (id);
		} else {
			callbackFail ("server echo failed");
		}
	}



	#region Validate purchase on server

	/// <summary>
	/// Verifies the purchase.
	/// </summary>
	/// <param name="product">Product to verify.</param>
	/// <param name="onComplete">Complete verify callback with success (not null) or failed (null).</param>
	private static void VerifyPurchase(Product product, Action<Product, String> onComplete){

        // The receipt and signature are encrypted separately, and each is Base64-encoded for the
        // form post.
        UnityChannelPurchaseReceipt stockReceipt = GetReceipt (product);
        
		// Encrypt content byte[] with AES pre-shared key (PSK)
		byte[] encryptedStockReceiptBytes = CryptoHelper.EncryptUTF8(stockReceipt.json, PSK);
		string encryptedStockReceiptString = Convert.ToBase64String(encryptedStockReceiptBytes);

		// Encrypt signature byte[] with AES pre-shared key (PSK)
		byte[] encryptedStockSignatureBytes = CryptoHelper.EncryptUTF8(stockReceipt.signature, PSK);
		string encryptedStockSignatureString = Convert.ToBase64String(encryptedStockSignatureBytes);

		// Generate random number
		byte[] sessionKey = CryptoHelper.GetRandomBytes(32);
		
		// Encrypt random number with PSK
		byte[] encryptedSessionKey = CryptoHelper.Encrypt(sessionKey, PSK);
		string encryptedSessionKeyString = Convert.ToBase64String(encryptedSessionKey);
		
		// The request runs as a coroutine on the processor because this class is static.
		processor.StartCoroutine(DoPOSTRequest(URL, encryptedStockReceiptString, encryptedStockSignatureString, encryptedSessionKeyString, product, sessionKey, onComplete));
	}

	private static IEnumerator DoPOSTRequest (string url, string encryptedReceiptBase64, string encryptedSignatureBase64, string encryptedSessionKeyBase64, Product product, byte[] sessionKey, Action<Product,String> onComplete){
		// Create our POST body in the form
		WWWForm form = new WWWForm();
		// The server reads the receipt, the key and the signature from the fields named r, k and
		// s.
		form.AddField("r", encryptedReceiptBase64);
		form.AddField("k", encryptedSessionKeyBase64);
		form.AddField("s", encryptedSignatureBase64);
		
		// Create a download object
		WWW post = new WWW(url, form);
		
		// Wait until the download is done
		yield return post;
		
		if(post.error != null) {
			// A network error reports a null response without any decryption.
			onComplete(product, null);
		} else {

			// The body is read as ASCII Base64 text.
			string response = Encoding.ASCII.GetString(post.bytes);
			verifyResponse(response, product, sessionKey, onComplete);
		}
		
	}

	/// <summary>
	/// Decodes the Base64 reply and decrypts it with the session key of this request. Malformed
	/// Base64 makes Convert.FromBase64String throw before onComplete runs.
	/// </summary>
	private static void verifyResponse(string responseBase64, Product product, byte[] sessionKey, Action<Product,string> onComplete){

		// Encrypted response
		byte[] encryptedResponse = Convert.FromBase64String(responseBase64);
		
		// Decrypt response
		string response = CryptoHelper.DecryptUTF8(encryptedResponse, sessionKey);

		onComplete(product, response);
	}

	#endregion

}
