// Stand-in for the Prime31 Android billing plug-in (GoogleIAB): a store that takes no payment. Billing is
// supported, the inventory holds only purchases a test accepted and nobody consumed yet, and every purchase
// fails unless a test's own call accepted it. Answers arrive on the next frame through GoogleIABManager.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    const int BillingUnavailableResponse = 3;

    static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
    static GooglePurchase acceptedPurchase;

    static GoogleIAB()
    {
        Engine.ResetHooks.Add(Clear);
    }

    static void Clear()
    {
        owned.Clear();
        acceptedPurchase = null;
    }

    public static void init(string publicKey)
    {
        GoogleIABManager.PostBillingSupported();
    }

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
        // Nothing is paid here, so there is no signature to verify either way.
    }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.PostInventory(new List<GooglePurchase>(owned), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku)
    {
        GooglePurchase purchase = acceptedPurchase;
        acceptedPurchase = null;
        if (purchase == null)
        {
            GoogleIABManager.PostPurchaseFailed("Billing unavailable: this build takes no payment for " + sku, BillingUnavailableResponse);
            return;
        }
        if (purchase.productId == null)
        {
            purchase.productId = sku;
        }
        owned.Add(purchase);
        GoogleIABManager.PostPurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        owned.RemoveAll(p => p.productId == sku);
    }

    public static void consumeProducts(string[] skus)
    {
        foreach (string sku in skus)
        {
            consumeProduct(sku);
        }
    }

    // Test-only: the next purchaseProduct succeeds with this purchase (its productId is filled from the call
    // when empty). Neither the game nor the host calls it.
    public static void TestAcceptNextPurchase(GooglePurchase purchase)
    {
        acceptedPurchase = purchase;
    }
}
