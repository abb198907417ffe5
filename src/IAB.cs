/*
 * Wraps in-app purchasing for one full-version product and three money packs. Init adds an
 * IAPProcessor to ObjBase.Root, whose init callback checks whether the full product already holds
 * a receipt. A purchase first passes an echo check in CheckServer, then runs through
 * processor.Purchase. A completed purchase, or an already owned full product, is sent encrypted to
 * a verification endpoint. The decrypted reply must equal the receipt's purchaseToken: a match
 * grants the product in OnConsumeComplete, anything else reports failure and applies
 * SetWildVersion. Results reach the game through PUBLIC.SendMessageDown messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.Purchasing;

public class IAB : ObjBase {

	public const string 
		ID0 = "mobi.fenvanex.summer.full",
		ID1 = "mobi.fenvanex.summer.1",
		ID3 = "mobi.fenvanex.summer.3",
		ID5 = "mobi.fenvanex.summer.5";

	
	private const string
		ECHO_URL 		= "http://server.example/echo.php",
		URL 			= "http://server.example/verifyGooglePurchase.php",
		PSK 				= "YOUR_PRE_SHARED_KEY";

	private static Dictionary<string, int> fp, fq, fr;
	
	// A reference to the IAP Processor
	private static IAPProcessor processor = null;
	
	/// <summary>
	/// Ready only after Init has created the processor and the processor itself reports ready.
	/// </summary>
	public static bool IsReady() {
		return processor != null && processor.IsReady();
	}

	public static void Init() {
		Debug.Log ("$$$$$$$$$$$$$$ IAB init");

		// We need our own object to derive coroutines from
		if (processor == null) {
			processor = ObjBase.Root.AddComponent<IAPProcessor>();
			
			// When we've verified the purchase that was owned on startup, vend it to the game
			processor.onInitComplete = OnInitComplete;

			// Only the full-version ID is registered at initialization.
			processor.InitializePurchasing( new string [] {ID0}, null, "GooglePlay" );
		}
	}

	/// <summary>
	/// Looks for the full-version product with a receipt; if found, it is verified as if just
	/// bought, so ownership is rechecked on every start.
	/// </summary>
	static void OnInitComplete(bool success) {
		Debug.Log ("$$$$$$$$$$$$$$ IAB init Complete!");
		if(!success)
			return;
		Product product = null;
		foreach(Product p in processor.GetProdicts().all)
		{
			if(p.definition.storeSpecificId == ID0 && p.receipt != null)
			{
				product = p;
				break;
			}
		}
		if(product != null)
		{
			Debug.Log ("$$$$$$$$$$$$$$ product owned="+product);
			VerifyGooglePurchase(product, OnVerifyComplete);
		}
	}

	/// <summary>
	/// Returns null for the full-version ID and for unknown IDs.
	/// </summary>
	public static Money GetMoney(string product_id) {
		
		switch(product_id)
		{
			case ID1: return IAP.MONEY_ID1; 
			case ID3: return IAP.MONEY_ID3; 
			case ID5: return IAP.MONEY_ID5; 
		}

		return null;
	}

	/// <summary>
	/// Replaces two currency characters in the store's price string with words before display.
	/// </summary>
	public static string CorrectPrice(string price)
	{
		string ruble_signe = '₽'.ToString();
		price = price.Replace(ruble_signe, "руб");

		string ruble_signe2 = '₫'.ToString();
		price = price.Replace(ruble_signe2, "euro");

		return price;
	}
	
	/// <summary>
	/// Prefers the store's localized price once products are loaded, otherwise falls back to fixed
	/// strings; unknown IDs give null.
	/// </summary>
	public static string GetProductPrice(string product_id) {

		if(processor != null && processor.GetProdicts() != null)
		{
			foreach(Product p in processor.GetProdicts().all)
			{
				if(p.definition.storeSpecificId == product_id)
				{
					return CorrectPrice( p.metadata.localizedPriceString );
				}
			}
		}

		switch(product_id)
		{
			case ID0: return "$0.99";
			case ID1: return "$0.99"; 
			case ID3: return "$2.99"; 
			case ID5: return "$4.99"; 
		}

		return null;
	}

	/// <summary>
	/// Needs Init first, since the processor hosts the coroutine; only a positive echo reaches
	/// StartPurchase, anything else goes to OnBuyFail.
	/// </summary>
	public static void Purchase(string purchase_id) {
		processor.StartCoroutine(CheckServer(StartPurchase, OnBuyFail, purchase_id));
	}
	public static void StartPurchase(string purchase_id) {
		Debug.Log ("$$$$$$$$$$$$$$ IAB.Purchase: " + purchase_id + ", IsReady=" + IsReady());
		if(IsReady()) {
			FLURRY.bufferEvent("IABRequest", purchase_id);
			processor.Purchase(purchase_id, OnBuyComplete);
			// ObjBase.hack stays set until OnConsumeComplete or OnBuyFail clears it.
			ObjBase.hack = true;
		}
		else {
			PUBLIC.SendMessageDown("IAP_PURCHASE_FAILED");
			ObjBase.phoophell = true;
		}
	}

	public static void OnBuyComplete(string product_id, Product product) {
		if(product != null) {
			VerifyGooglePurchase(product, OnVerifyComplete);
		} else {
			OnBuyFail("product is null");
			return;
		}
	}
	
	/// <summary>
	/// The server reply must equal the purchaseToken from the receipt JSON; any other reply fails
	/// the purchase and also runs SetWildVersion.
	/// </summary>
	static void OnVerifyComplete(Product product, string response) {
		UnityChannelPurchaseReceipt receipt = GetReceipt(product);
		Hashtable dict = MiniJsonExtensions.hashtableFromJson(receipt.json);
		string verifiedKey = dict != null ? (string)dict["purchaseToken"] : null;

		if(response == verifiedKey) {
			Debug.Log ("$$$$$$$$$$ onVerifyComplete successfilly");
			OnConsumeComplete(product.definition.storeSpecificId);
		} else {
			Debug.Log ("$$$$$$$$$$ onVerifyComplete failed");
			OnBuyFail("verification failed");
			SetWildVersion();
		}
	}

	/// <summary>
	/// The receipt is a JSON wrapper whose Payload is itself JSON, so it is parsed twice.
	/// </summary>
	static UnityChannelPurchaseReceipt GetReceipt(Product product)
	{
		UnifiedReceipt wrapper 					= JsonUtility.FromJson<UnifiedReceipt>(product.receipt);
		UnityChannelPurchaseReceipt receipt 	= JsonUtility.FromJson<UnityChannelPurchaseReceipt>(wrapper.Payload);
		return receipt;
	}
	
	/// <summary>
	/// The full-version ID unlocks the game and closes the banner; money IDs add money and record
	/// purchasedMoney. An unknown ID counts as failure for analytics but still sends the complete
	/// message.
	/// </summary>
	static void OnConsumeComplete(string id) {
		bool success = true;
		Money currMoney = null;

		switch(id) {
			case ID0:	
				ACCOUNT.SetFull();
				BANNER.Close();
				break;
			case ID1: currMoney = IAP.MONEY_ID1; break;
			case ID3: currMoney = IAP.MONEY_ID3; break;
			case ID5: currMoney = IAP.MONEY_ID5; break;
			default: success = false; break;
		}

		if(currMoney != null) {
			ACCOUNT.AddMoney (currMoney);
			IAP.purchasedMoney = currMoney;
			phoophell = false;
		}

		if(success)
			FLURRY.bufferEvent("IABSuccess", id);
		else
			phoophell = false;
		
		hack = false;
		PUBLIC.SendMessageDown ("IAP_PURCHASE_COMPLETE");

		Debug.Log ("$$$$$$$$$ IAB.onConsumeComplete: " + id);
	}
	
	static void OnBuyFail(string error) {
		hack = false;
		PUBLIC.SendMessageDown ("IAP_PURCHASE_FAILED");
		FLURRY.bufferEvent("IABFail", error);
		
		Debug.Log ("$$$$$$$$$$$ BUY-FAIL: " + error);
	} 

	/// <summary>
	/// Cuts the levels, ensures a banner is shown and saves the account with the WILD version.
	/// </summary>
	static void SetWildVersion() {	
		LEVELS.CutLevels ();
		if (!BANNER.IsVisible ()) {
			BANNER.Create();
		}
		ACCOUNT.SetVersion(RecordAccount.Version.WILD);
		ACCOUNT.Save();
	}
	
	
	// методы серверной верификации

	public static IEnumerator CheckServer(Action<string> callbackOk, Action<string> callbackFail, string id) {

		Debug.Log ("~~~~~~ CheckServer id=" + id);

		WWW www = new WWW(ECHO_URL);
		yield return www;
		if(www.error == null && System.Convert.ToInt32(www.text) > 0) {
			callbackOk(id);
		}
		else
		{
			callbackFail("server echo failed");
		}
	}

	/// <summary>
	/// The receipt JSON and the signature are each encrypted with PSK. A random 32-byte session key
	/// is also encrypted with PSK for the server, while the plain key is kept to decrypt the reply.
	/// </summary>
	private static void VerifyGooglePurchase(Product product, Action<Product, string> onComplete) 
	{
		UnityChannelPurchaseReceipt receipt = GetReceipt(product);

		// Encrypt the receipt data
		byte[] receiptBytes = CryptoHelper.EncryptUTF8(receipt.json, PSK);
		string encryptedReceiptBase64 = Convert.ToBase64String(receiptBytes);
		
		// Encrypt the signature
		byte[] signatureBytes = CryptoHelper.EncryptUTF8(receipt.signature, PSK);
		string encryptedSignatureBase64 = Convert.ToBase64String(signatureBytes);
		
		// Create a session key iv+aes
		byte[]  aesKey = CryptoHelper.GetRandomBytes(32);
		byte[] encryptedSessionKey = CryptoHelper.Encrypt(aesKey, PSK);  
		string encryptedSessionKeyBase64 = Convert.ToBase64String(encryptedSessionKey);
		
		processor.StartCoroutine(DoPOSTRequest(URL, encryptedReceiptBase64, encryptedSignatureBase64, encryptedSessionKeyBase64, product, aesKey, onComplete));
	}
	
	/// <summary>
	/// Posts the three base64 values as fields r, k and s. A network error passes a null response
	/// to onComplete; otherwise the body is read as ASCII base64.
	/// </summary>
	private static IEnumerator DoPOSTRequest(string url, string encryptedReceiptBase64, string encryptedSignatureBase64, string encryptedSessionKeyBase64, Product product, byte[] sessionKey, Action<Product, string> onComplete) {
		WWWForm form = new WWWForm();
		form.AddField( "r", encryptedReceiptBase64);
		form.AddField( "k", encryptedSessionKeyBase64 );
		form.AddField( "s", encryptedSignatureBase64 );
		
		WWW www = new WWW(url, form);
		yield return www;
		
		if (www.error != null) 
		{
			onComplete(product, null);
		}
		else 
		{
			byte[] responseBytes = www.bytes;
			string response = Encoding.ASCII.GetString(responseBytes);
			
			verifyResponse(response, product, sessionKey, onComplete);
		}
	}

	/// <summary>
	/// Base64-decodes the reply and decrypts it with this request's session key; OnVerifyComplete
	/// then compares the result with the purchase token.
	/// </summary>
	private static void verifyResponse(string responseBase64, Product product, byte[] sessionKey, Action<Product, string> onComplete) {
		byte[] buffer = System.Convert.FromBase64String(responseBase64);
		string decrypted = CryptoHelper.DecryptUTF8 (buffer, sessionKey);

		onComplete (product, decrypted);
	}  
}
