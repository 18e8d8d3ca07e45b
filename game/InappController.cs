/*
 * Wraps Google Play in-app billing for the game. It initializes billing, queries product details
 * once the game server reports a login, hands localized prices to waiting callbacks, and runs one
 * purchase at a time through the store and then server confirmation. Price requests are answered
 * from cachedProducts at once, or they register callbacks in idCallBackInfoFormatPrice that fire
 * when the inventory query returns. A purchase sets currentPurchase, the store success event sends
 * the receipt to the server, and the confirmation callback reports to analytics, invokes the
 * caller's callback and consumes the product. All state is static, so it is shared by every
 * instance and persists across scene loads.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

class InappController : MonoBehaviour
{
    /// <summary>
    /// When false, most diagnostic logging here is suppressed, though several warnings are logged
    /// regardless.
    /// </summary>
    private static bool Log = true;

    /// <summary>
    /// Raised with the error text when an inventory query fails and then cleared, so a subscriber
    /// hears of at most one failure.
    /// </summary>
    public static Action<string> onReceiveError;

    /// <summary>
    /// Receives the restored count, or -1 on failure, from FinishRestoringPurchases and is then
    /// cleared.
    /// </summary>
    private static Action<int> onRestoreCompleted;
    /// <summary>
    /// Dollar prices from the server login response, keyed by product ID. ParseRealPrices fills it,
    /// and ServerPrice reads it for analytics.
    /// </summary>
    private static Dictionary<string, float> serverRealPriceInDollars = new Dictionary<string, float>();
    /// <summary>
    /// Price callbacks waiting for an inventory result, keyed by full product ID. An entry is
    /// removed once its callbacks have been invoked.
    /// </summary>
    private static Dictionary<string, IDCallbackInfo> idCallBackInfoFormatPrice = new Dictionary<string, IDCallbackInfo>();
    /// <summary>
    /// Maps each full product ID to whether buying it grants game currency. GetAndCacheAllInAppsID
    /// fills it, and it decides the amount sent to the server on success.
    /// </summary>
    private static Dictionary<string, EInAppType> inAppTypeForProductID = new Dictionary<string, InappController.EInAppType>();
    /// <summary>
    /// Null until the first successful inventory query. After that, AppendNewProducts merges newly
    /// received products into it.
    /// </summary>
    private static List<GoogleSkuInfo> cachedProducts;
    /// <summary>
    /// Full product IDs already sent to queryInventory. Entries are only ever added, which lets
    /// RequestProductData skip IDs that were queried before.
    /// </summary>
    private static List<string> requestedPids = new List<string>();

    /// <summary>
    /// The one purchase in flight. Purchase refuses to start another while it is set, and it is
    /// cleared on failure, on cancellation and after server confirmation.
    /// </summary>
    private static PurchaseInfo currentPurchase = null;
    /// <summary>
    /// Set by Start once products have been queried after server login. canMakePayments returns
    /// false until then.
    /// </summary>
    private static bool requested = false;
    /// <summary>
    /// True while a restore runs. It makes a confirmed payment apply location unlocks instead of
    /// the normal purchase callback.
    /// </summary>
    private static bool isRestoringPurchases = false;
    /// <summary>
    /// Counts location unlocks applied by RestorePotentialLocationUnlock. FinishRestoringPurchases
    /// resets it.
    /// </summary>
    private static int restoredPurchasesCount = 0;
    private static string currentTransactionId;

    public static bool RestorePurchaseIsAvailable { get { return false; } }
    /// <summary>
    /// Set by the billing-supported events. canMakePayments requires it together with requested.
    /// </summary>
    private static bool isPurchaseAvailable = false;

    private class PurchaseInfo
    {
        /// <summary>
        /// Holds the full product ID, which the confirmation callback passes back to the caller.
        /// </summary>
        public string inAppID;
        public string transactionID;
        public Action<string> callBack;
    }

    /// <summary>
    /// Decides the amount reported on success. GameCurrency uses the profile's money for the
    /// product, and Other uses 1.
    /// </summary>
    private enum EInAppType
    {
        GameCurrency,
        Other,
    }

    /// <summary>
    /// Collects every price callback registered for one product ID before its price is known.
    /// </summary>
    private class IDCallbackInfo
    {
        protected List<Action<string>> callBackList;

        public IDCallbackInfo( Action<string> callBack)
        {
            callBackList = new List<Action<string>>();
            callBackList.Add(callBack);
        }

        public List<Action<string>> CallBackList {
            get { return callBackList; }
            set { callBackList = value; }
        }
    }

    /// <summary>
    /// Starts billing at once, then polls every frame until the game server reports a login. Only
    /// then are products queried and purchase events subscribed, and requested is set so the loop
    /// ends and canMakePayments can succeed.
    /// </summary>
    IEnumerator Start()
    {
        RequestStatusAndSubscribe();

        while (!requested)
        {
            if (ServerInteraction.Server.IsLogin)
            {
                RequestProductsData();
                SubscribeOnPurchaseEvents();
                requested = true;
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Queries every product listed by the profile in one inventory call. Each full ID is recorded
    /// in requestedPids without duplicates, so later price requests for it wait instead of querying
    /// again.
    /// </summary>
    private static void RequestProductsData()
    {
        string[] allInapps = GetAndCacheAllInAppsID();
        string[] fullInapps = GetFullInAppID(allInapps);

        
        foreach (string pid in fullInapps)
        {
            if (!requestedPids.Contains(pid))
            {
                requestedPids.Add(pid);
            }
        }

        StringBuilder sb = new StringBuilder("RequestProductsData ");
        foreach (string v in requestedPids)
        {
            sb.AppendFormat("{0} ", v);
        }

        if (Log)Debug.LogWarning(sb.ToString());

        // Subscribing routes the result to the cache and to waiting price callbacks. The handlers
        // remove themselves after one result.
        SubscribeOnListEvents();
        GoogleIAB.queryInventory(fullInapps);
    }

    void RequestStatusAndSubscribe()
    {
        // Subscribing before init means the supported or not-supported result reaches this object
        // however quickly init reports it.
        SubscribeOnBillingSupported();

        GoogleIAB.setAutoVerifySignatures(true);

        GoogleIAB.init(AppConfig.GOOGLE_PUBLIC_KEY);
    }

    void SubscribeOnBillingSupported()
    {
        GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_billingNotSupportedEvent;
        GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
    }

    void UnsubscribeOnBillingSupported()
    {
        GoogleIABManager.billingNotSupportedEvent -= GoogleIABManager_billingNotSupportedEvent;
        GoogleIABManager.billingSupportedEvent -= GoogleIABManager_billingSupportedEvent;
    }

    /// <summary>
    /// Either billing outcome ends the check: the flag is set and both handlers are removed, so
    /// later events are ignored.
    /// </summary>
    void GoogleIABManager_billingSupportedEvent()
    {
        Debug.LogWarning("Billing is supported: ");
        isPurchaseAvailable = true;
        UnsubscribeOnBillingSupported();
    }

    void GoogleIABManager_billingNotSupportedEvent(string obj)
    {
        Debug.LogWarning("Billing not supported: " + obj);
        isPurchaseAvailable = false;
        UnsubscribeOnBillingSupported();
    }

    private static void RestoreCompletedAndFinishPendingTransactions()
    {
    }

    private static void CheckAndLogSavedTransactions()
    {
    }

    /// <summary>
    /// Removes the first two-zero decimal part that is not followed by another digit, accepting ','
    /// or '.' as the separator and always deleting three characters. For "9,00 €" the comma at
    /// index 1 is followed by "00" and then a space, giving "9 €". For "1,000.00" the comma is
    /// skipped because a digit follows its "00", and the period at index 5 goes with its zeros,
    /// giving "1,000". Prices such as "4.99" come back unchanged, and null returns null.
    /// </summary>
    public static string GetShortPrice(string price)
    {
        const string twoZeroSuffix = ",00";

        if (price == null)
        {
            return null;
        }
        for (int i = 0; i < price.Length; i++)
        {
            if (price[i] == ',' || price[i] == '.')
            {
                // The length test keeps the next two index reads inside the string.
                if (i + twoZeroSuffix.Length <= price.Length && price[i + 1] == '0' && price[i + 2] == '0')
                {
                    // A digit after the two zeros marks a thousands group such as the "000" in
                    // "1,000", so the search moves on.
                    if (i + twoZeroSuffix.Length < price.Length && Char.IsDigit(price[i + twoZeroSuffix.Length]))
                    {
                        continue;
                    }
                    return price.Remove(i, twoZeroSuffix.Length);
                }
            }
        }
        return price;
    }

    public static void Unsubscribe(string inAppID, Action<string> callBack)
    {
    }

    /// <summary>
    /// Batch form of the single-ID overload. Each key is expanded with AppConfig.FullInapp and
    /// answered from cachedProducts when possible. A key whose ID was already queried is registered
    /// to wait for the result. Any other key is registered and gathered, so all unknown IDs go out
    /// in one RequestProductData call.
    /// </summary>
    public static void GetFormattedPrice(Dictionary<string, Action<string>> onSuccess)
    {
        List<string> productList = new List<string>();

        foreach (KeyValuePair<string, Action<string>> pair in onSuccess)
        {
            bool productIsPresent = false;
            string fullInapp = AppConfig.FullInapp(pair.Key);
            if (ProductsListIsCached())
            {
                foreach (var product in cachedProducts)
                {
                    if (product.productId == fullInapp)
                    {
                        productIsPresent = true;
                        if (pair.Value != null)
                        {
                            pair.Value(GetShortPrice(product.price));
                        }
                        break;
                    }
                }
            }

            // An ID that was queried earlier also gets its callback queued. If the inventory
            // result has not arrived yet, this is how the callback receives the price.
            if (requestedPids.Contains(fullInapp))
            {
                productIsPresent = true;
                AddCallbackForInAppID(fullInapp, pair.Value);
            }

            if (!productIsPresent)
            {
                Debug.LogWarning("Inapp Id not found: " + fullInapp);
                AddCallbackForInAppID(fullInapp, pair.Value);
            }

            if (!productIsPresent)
            {
                productList.Add(fullInapp);
            }
        }
        // Nothing new to query when every ID was cached or already requested.
        if (productList.Count < 1)
        {
            return;
        }
        
        RequestProductData(productList);
    }


    /// <summary>
    /// Returns true when the price is cached or its ID was already queried. Returns false when a
    /// new query has just been started, in which case onSuccess fires later from the inventory
    /// result.
    /// </summary>
    public static bool GetFormattedPrice(string inAppID, Action<string> onSuccess)
    {
        bool productIsPresent = false;
        string fullInapp = AppConfig.FullInapp(inAppID);
        if (ProductsListIsCached())
        {
            foreach (var product in cachedProducts)
            {
                if (product.productId == fullInapp)
                {
                    productIsPresent = true;
                    if (onSuccess != null)
                    {
                        onSuccess(GetShortPrice(product.price));
                        break;
                    }
                }
            }
        }

        if (requestedPids.Contains(fullInapp))
        {
            productIsPresent = true;
            AddCallbackForInAppID(fullInapp, onSuccess);
        }




        if (!productIsPresent)
        {
            Debug.LogWarning("Inapp Id not found: " + fullInapp);

            AddCallbackForInAppID(fullInapp, onSuccess);

            RequestProductData(fullInapp);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Null callbacks are stored as well; they are skipped when the list is invoked.
    /// </summary>
    private static void AddCallbackForInAppID(string idAppID, Action<string> callBackInputFormatPrice)
    {
        if (idCallBackInfoFormatPrice.ContainsKey(idAppID))
        {
            idCallBackInfoFormatPrice[idAppID].CallBackList.Add(callBackInputFormatPrice);
        }
        else
        {
            idCallBackInfoFormatPrice.Add(idAppID, new IDCallbackInfo(callBackInputFormatPrice));
        }
    }

    /// <summary>
    /// Only IDs not yet in requestedPids are recorded and sent, so repeated price requests for one
    /// ID send it only once.
    /// </summary>
    private static void RequestProductData(IEnumerable<string> fullInapps) //GET PRICE
    {
        List<string> requestedInapps = new List<string>();
        foreach (string fullInApp in fullInapps)
        {
            if (requestedPids.Contains(fullInApp))
            {
                continue;
            }
            requestedPids.Add(fullInApp);
            requestedInapps.Add(fullInApp);
        }
        GoogleIAB.queryInventory(requestedInapps.ToArray());
        SubscribeOnListEvents();
    }

    private static void RequestProductData(string fullInapp)
    {
        if (requestedPids.Contains(fullInapp))
        {
            return;
        }
        requestedPids.Add(fullInapp);
        GoogleIAB.queryInventory(new[] { fullInapp });
        SubscribeOnListEvents();
    }

    /// <summary>
    /// Starts a store purchase for one product if billing is ready and no other purchase is in
    /// flight. The caller's callback is kept in currentPurchase and is called with the full product
    /// ID only after the server confirms payment. Failure paths clear currentPurchase without
    /// calling it.
    /// </summary>
    public static void Purchase(string inAppID, Action<string> callBackInputInAppID)
    {
        if (string.IsNullOrEmpty(inAppID))
        {
            Debug.LogWarning("String.IsNullOrEmpty(inAppID)");
            return;
        }



        string fullInapp = AppConfig.FullInapp(inAppID);

        // Returns silently before requested is set or when billing is not supported.
        if (!canMakePayments())
        {
            return;
        }

        if (Log) Debug.LogWarning("Purchase started " + inAppID);
        if (currentPurchase != null)
        {
            if (Log) Debug.LogWarning("Request already in progress. ID = " + currentPurchase.inAppID + " Transaction id = " + currentPurchase.transactionID);
            return;
        }
        currentPurchase = new PurchaseInfo();

        if (currentPurchase.inAppID == fullInapp)
        {
            if (Log) Debug.LogWarning("InAppID KEY = " + fullInapp + " already is being purchased");
            return;
        }
        if (!string.IsNullOrEmpty(currentPurchase.inAppID))
        {
            if (Log) Debug.LogWarning("Can't purchase " + fullInapp + " while purchasing " + currentPurchase.inAppID);
            return;
        }
        currentPurchase.inAppID = fullInapp;
        currentPurchase.callBack = callBackInputInAppID;

        GoogleIAB.purchaseProduct(fullInapp);
    }

    private static bool ProductsListIsCached()
    {
        return cachedProducts != null;
    }

    private static string[] GetFullInAppID(string[] inAppsID)
    {
        List<string> res = new List<string>();
        foreach (string id in inAppsID)
        {
            res.Add(AppConfig.FullInapp(id));
        }
        return res.ToArray();
    }

    /// <summary>
    /// Fills inAppTypeForProductID on the first call only. Later calls find the map non-empty and
    /// just return the profile's IDs, which callers expand with GetFullInAppID.
    /// </summary>
    private static string[] GetAndCacheAllInAppsID()
    {
        var inapps = Profile.GetAllInapps();

        if (inAppTypeForProductID.Count != 0)
        {
            return inapps.ToArray();
        }

        foreach (string inapp in inapps)
        {
            string fullInapp = AppConfig.FullInapp(inapp);
            if (inAppTypeForProductID.ContainsKey(fullInapp))
            {
                continue;
            }
            if (Profile.IsCurrencyInapp(inapp))
            {
                inAppTypeForProductID.Add(fullInapp, EInAppType.GameCurrency);
            }
            else
            {
                inAppTypeForProductID.Add(fullInapp, EInAppType.Other);
            }
        }

        return inapps.ToArray();
    }

    private static void SubscribeOnListEvents()
    {
        if (Log) Debug.Log("+SubscribeOnListEvents");
        GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += PurchasesListRequestFailedEvent;
    }

    private static void UnsubscribeOnListEvents()
    {
        if (Log) Debug.Log("-UnsubscribeOnListEvents");
        GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= PurchasesListRequestFailedEvent;
    }

    /// <summary>
    /// Handles a successful inventory query. Owned products are consumed and re-applied as unlocks,
    /// prices are cached and delivered, and then the list handlers are removed.
    /// </summary>
    private static void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> inventory, List<GoogleSkuInfo> purchasesList)
    {
        LogPurchases(inventory);

        CacheProductsListAndCallResponceCallbacks(purchasesList);

        UnsubscribeOnListEvents();
    }

    /// <summary>
    /// Besides logging, this consumes every owned product returned by the query and re-applies any
    /// tier unlock tied to it, so owned unlocks are restored whenever inventory is queried.
    /// </summary>
    private static void LogPurchases(List<GooglePurchase> inventory)
    {
        StringBuilder sb = new StringBuilder("Purchases: ");

        GoogleIAB.consumeProducts(inventory.Select(i => i.productId).ToArray());

        foreach (GooglePurchase purchase in inventory)
        {
            sb.AppendFormat("{0}, ", purchase.ToString());
            RestorePotentialLocationUnlock(purchase.productId);
        }

        if (Log) Debug.LogWarning(sb.ToString());
    }

    /// <summary>
    /// A null list leaves the cache and the waiting callbacks untouched.
    /// </summary>
    private static void CacheProductsListAndCallResponceCallbacks(List<GoogleSkuInfo> purchasesList)
    {
        if (purchasesList == null)
        {
            Debug.LogWarning("CacheProductsListAndCallResponceCallbacks purchasesList = null");
            return;
        }
        LogReceivedProducts("Received list:", purchasesList);
        AppendNewProducts<GoogleSkuInfo>(ref cachedProducts, purchasesList);

        // Walks the whole merged cache, not only the new list, so callbacks for a product cached
        // earlier are answered here too. Each entry's callbacks run once, and then the entry is
        // removed.
        foreach (var product in cachedProducts)
        {
            string fullInapp = product.productId;
            if (idCallBackInfoFormatPrice.ContainsKey(fullInapp))
            {
                var callBackList = idCallBackInfoFormatPrice[fullInapp].CallBackList;
                foreach (Action<string> callBack in callBackList)
                {
                    if (callBack != null)
                    {
                        callBack(GetShortPrice(product.price));
                    }
                }
                idCallBackInfoFormatPrice.Remove(fullInapp);
            }
        }
        LogReceivedProducts("Cached list:", cachedProducts);
    }

    private static void LogReceivedProducts(string title, List<GoogleSkuInfo> obj)
    {
        var sb = new StringBuilder(title);
        foreach (var product in obj)
        {
            sb.AppendFormat("{0}\n", product.ToString());
        }
        if (Log) Debug.LogWarning(sb.ToString());
    }

    /// <summary>
    /// On failure, waiting price callbacks stay registered. onReceiveError is raised once and the
    /// list handlers are removed.
    /// </summary>
    private static void PurchasesListRequestFailedEvent(string obj)
    {
        Debug.LogWarning("Purchases list request failed " + obj);
        if (onReceiveError != null)
        {
            onReceiveError(obj);
            onReceiveError = null;
        }

        UnsubscribeOnListEvents();
    }

    private static void SubscribeOnPurchaseEvents()
    {
        if (Log) Debug.Log("+SubscribeOnPurchaseEvents");
        GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += GoogleIABManager_purchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
    }

    /// <summary>
    /// Only logs; this event does not change currentPurchase.
    /// </summary>
    static void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string arg1, string arg2)
    {
        Debug.LogWarning("GoogleIABManager_purchaseCompleteAwaitingVerificationEvent: arg1 = " + arg1+" \n\n arg2 = "+arg2);
    }

    /// <summary>
    /// Clears currentPurchase so a new purchase can start. Response code -1005 skips the alert, and
    /// every other code shows the store's message under the no-internet title.
    /// </summary>
    static void GoogleIABManager_purchaseFailedEvent(string arg1, int arg2)
    {
        if (Log) Debug.LogWarning("Google purchase failed: " + arg2 + " reason " + arg1);
        LogPurchaseFail(arg1);
        currentPurchase = null;
        if (arg2 != -1005)
        {
            AndroidNativeDialog.showAlertDialog(Text.Get(EText.DialogNoInternetTitle), arg1, Text.Get(EText.Ok));
        }
    }

    /// <summary>
    /// Products missing from inAppTypeForProductID are ignored. For currency products the amount is
    /// the profile's money for the product's short ID, and for others it is 1. The receipt JSON and
    /// signature go to the server only when the product matches currentPurchase, and the answer
    /// arrives in ServerInteraction_PaymentConfirmCallback.
    /// </summary>
    static void GoogleIABManager_purchaseSucceededEvent(GooglePurchase obj)
    {
        if (!inAppTypeForProductID.ContainsKey(obj.productId))
        {
            return;
        }
        var key = inAppTypeForProductID[obj.productId];
        int amount = 0;
        switch (key)
        {
            case EInAppType.GameCurrency:
                amount = Profile.GetMoneyForInApp(AppConfig.ConvertToShortInApp(obj.productId));
				PageStandSounds.PlayInAppPurchaseSound();

                break;
            case EInAppType.Other:
                amount = 1;
                break;
            default:
                Debug.LogWarning("Unknown key type! Key Type=" + key + " ID=" + obj.productId);
                break;
        }

        if (Log) Debug.Log("purchase " + amount + " successful on GooglePlay, started server confirmation request");

        if (currentPurchase.inAppID == obj.productId)
        {
            ServerInteraction.Server.PaymentConfirm(obj.productId, obj.originalJson, obj.signature, amount, ServerInteraction_PaymentConfirmCallback);
        }
    }

    private static void UnsubscribeOnPurchaseEvents()
    {
        if (Log) Debug.Log("-UnsubscribeOnPurchaseEvents");
        GoogleIABManager.purchaseSucceededEvent -= GoogleIABManager_purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= GoogleIABManager_purchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
    }

    /// <summary>
    /// With no purchase in flight, or during a restore, a confirmed product is treated as a
    /// location unlock. Otherwise analytics record the sale with the server dollar price and the
    /// store price, and the caller's callback receives the full product ID. A failure is only
    /// logged.
    /// </summary>
    private static void ServerInteraction_PaymentConfirmCallback(string inapp, bool success, int amount, string reason)
    {
        if (success)
        {
            if (Log) Debug.Log("Inapp payment success for " + amount);
            if (isRestoringPurchases || currentPurchase == null)
            {
                RestorePotentialLocationUnlock(inapp);
            }
            else
            {
                Statistics.Analytics.BuyMoney(amount, ServerPrice(currentPurchase.inAppID), StoreFormattedPrice(inapp), inapp, currentPurchase.transactionID);
                if (currentPurchase.callBack != null)
                {
                    currentPurchase.callBack(currentPurchase.inAppID);
                    if (Log) Debug.Log("payment for " + amount + " successful");
                }
            }
        }
        else
        {
            Debug.Log("payment for " + amount + " failed: " + reason);
        }

       
        // The in-flight product is consumed whether or not the server accepted it. currentPurchase
        // is then cleared so another purchase can start.
        if (currentPurchase != null)
        {
            GoogleIAB.consumeProduct(currentPurchase.inAppID);
        }

        currentPurchase = null;
    }

	/// <summary>
	/// Returns the store price string of the last cached product whose ID ends with the given ID,
	/// or an empty string when none matches. The suffix test lets a full cached ID match a shorter
	/// argument.
	/// </summary>
	private static string StoreFormattedPrice(string inapp)
	{
	    string result = string.Empty;
	    foreach (var info in cachedProducts)
	    {
	        if (info.productId.EndsWith(inapp))
	        {
	            result = info.price;
	        }
	    }
	    return result;
	}

	/// <summary>
	/// Checks each tier from 0 to NUM_TIERS - 1, passing both IDs through AppConfig.FullInapp
	/// before comparing. Each match records the tier unlock, refreshes the visible stands and adds
	/// one to restoredPurchasesCount.
	/// </summary>
	static void RestorePotentialLocationUnlock(string inapp)
	{
		for (int i = 0; i < AppConfig.NUM_TIERS; i++) {

			string unlockInAppID = Profile.GetUnlockLocationInAppID(i);
			
			if (string.IsNullOrEmpty(unlockInAppID))
			{
				continue;
			}
			if (AppConfig.FullInapp(unlockInAppID) == AppConfig.FullInapp(inapp))
			{
				Debug.Log("restoring location unlock for tier " + i + " inapp " + inapp);
				Persistence.BuyTierUnlock(i);
				BookMesh.RefreshAllStandsOnCurrentPage();
				restoredPurchasesCount++;
			}
		}
	}

    /// <summary>
    /// Same cleanup as the Google failure handler, without the alert.
    /// </summary>
    static void StoreKitManager_purchaseFailedEvent(string obj)
    {
        if(Log) Debug.LogWarning("Purchase failed " + obj);
        LogPurchaseFail(obj);
        currentPurchase = null;

    }

    /// <summary>
    /// Reports a failed purchase to analytics with the in-flight product's money amount, server
    /// price and store price. With nothing in flight it reports zeros and placeholder strings, so
    /// callers must call it before clearing currentPurchase.
    /// </summary>
    private static void LogPurchaseFail(string obj)
    {
        if (currentPurchase != null)
        {
            Statistics.Analytics.FailBuyMoney(Profile.GetMoneyForInApp(AppConfig.ConvertToShortInApp(currentPurchase.inAppID)), ServerPrice(currentPurchase.inAppID), StoreFormattedPrice(currentPurchase.inAppID), currentPurchase.inAppID, currentPurchase.transactionID, obj);
        }
        else
        {
            Statistics.Analytics.FailBuyMoney(0, 0, string.Empty, string.Empty, "no current purchase", obj);
        }
    }

    static void StoreKitManager_purchaseCancelledEvent(string obj)
    {
        if(Log) Debug.LogWarning("Purchase cancelled " + obj);
        LogPurchaseFail(obj);
        currentPurchase = null;
    }


    /// <summary>
    /// creates exisitng to exisiting+received merge, appends new elements to existing
    /// </summary>
    private static void AppendNewProducts<T>(ref List<T> existing, List<T> received)
    {
        // With no cache yet, the received list itself becomes the cache.
        if (existing == null)
        {
            existing = received;
            return;
        }

        // A received item whose ID matches one already cached is dropped, so the first copy stays.
        // For n cached and m received items this compares up to n times m pairs.
        var uniqueReceived = new List<T>();

        foreach (var obj in received)
        {
            var processed = false;
            foreach (var el in existing)
            {
                if (GetID(obj) == GetID(el))
                {
                    processed = true;
                    break;
                }
            }
            if (!processed)
            {
                uniqueReceived.Add(obj);
            }
        }

        existing.AddRange(uniqueReceived);
    }

    /// <summary>
    /// Only GoogleSkuInfo yields an ID here; any other type gives null.
    /// </summary>
    static string GetID<T>(T info)
    {
        if (info is GoogleSkuInfo)
        {
            return (info as GoogleSkuInfo).productId;
        }
        else
        {
            return null;
        }
    }

    static string GetFormattedPrice<T>(T info)
    {
        if (info is GoogleSkuInfo)
        {
            return (info as GoogleSkuInfo).productId;
        }
        Debug.LogWarning("Unknown product in GetFormattedPrice: " + SafeString(info));
        return null;
    }

    /// <summary>
    /// Used for logging, so a null product prints as "(null)" instead of throwing.
    /// </summary>
    static string SafeString<T>(T info)
    {
        return info == null ? "(null)" : info.GetType().Name + " " + info.ToString();
    }

    internal static bool canMakePayments()
    {
        if (!requested)
        {
            return false;
        }
        return isPurchaseAvailable;
    }

    /// <summary>
    /// Marks a restore as running, which routes later confirmed payments to
    /// RestorePotentialLocationUnlock.
    /// </summary>
    internal static void RestorePurchasesOfUnlocks(Action<int> onRestoreCompleted)
    {
		isRestoringPurchases = true;
    }

    private static void SubscribeOnRestoreEvents()
    {
    }

    private static void UnsubscribeOnRestoreEvents()
    {
    }

    static void StoreKitManager_restoreTransactionsFinishedEvent()
    {
		if(Log) Debug.Log("Restore transactions finished");
        FinishRestoringPurchases(restoredPurchasesCount);
    }


    /// <summary>
    /// Ends a restore by clearing the flag and the counter, then hands count to onRestoreCompleted
    /// once and clears it. The failure path passes -1.
    /// </summary>
    private static void FinishRestoringPurchases(int count)
    {
		UnsubscribeOnRestoreEvents();

		isRestoringPurchases = false;
		restoredPurchasesCount = 0;
        
        if (onRestoreCompleted != null)
        {
            onRestoreCompleted(count);
            onRestoreCompleted = null;
        }
    }

    static void StoreKitManager_restoreTransactionsFailedEvent(string obj)
    {
        Debug.LogWarning("Restore transactions failed: " + obj);
        FinishRestoringPurchases(-1);
    }

    /// <summary>
    /// Copies server dollar prices, keeping only IDs that start with AppConfig.INAPP_PREFIX. An
    /// existing ID is overwritten, so the latest login wins. Null product data leaves the map as it
    /// is.
    /// </summary>
    internal static void ParseRealPrices(ServerInteraction.Objects.LoginResponseObject.Products products)
    {
        if (products.products == null)
        {
            return;
        }

        string prefix = AppConfig.INAPP_PREFIX;

        foreach (var pair in products.products)
        {
            var id = pair.Key;
            var receivedPrice = pair.Value.price;
            if (!id.StartsWith(prefix))
            {
                continue;
            }

            if (serverRealPriceInDollars.ContainsKey(id))
            {
                serverRealPriceInDollars[id] = receivedPrice;
            }
            else
            {
                serverRealPriceInDollars.Add(id, receivedPrice);
            }
        }

        var sb = new StringBuilder("Server Prices Parse: ");
        foreach (var pair in serverRealPriceInDollars)
        {
            sb.AppendFormat("{0} {1} \n", pair.Key, pair.Value);
        }
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Expands the ID with AppConfig.FullInapp before the lookup and returns 0 for an unknown
    /// product, which analytics then receive.
    /// </summary>
    internal static float ServerPrice(string inappId)
    {
        string fullInapp = AppConfig.FullInapp(inappId);

        if (serverRealPriceInDollars.ContainsKey(fullInapp))
        {
            return serverRealPriceInDollars[fullInapp];
        }

        return 0;
    }
}
