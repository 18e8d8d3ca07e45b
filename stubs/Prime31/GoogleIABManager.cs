// Stand-in for the Prime31 Android billing plug-in (GoogleIABManager): the billing events, raised one frame
// after the GoogleIAB call that caused them, as the device's answers arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : Prime31.AbstractManager
{
    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;

    // Never raised here: billing is always supported, the inventory query always answers, and no purchase
    // waits for verification.
    public static event Action<string> billingNotSupportedEvent { add { } remove { } }
    public static event Action<string> queryInventoryFailedEvent { add { } remove { } }
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent { add { } remove { } }

    static readonly List<Action> pending = new List<Action>();

    static GoogleIABManager()
    {
        Engine.ResetHooks.Add(Clear);
    }

    /// <summary>
    /// Unlike the plug-in, this stub is reset through Engine.ResetHooks: a reset drops every
    /// listener and every answer still waiting, so a subscriber must add itself again after a
    /// reset.
    /// </summary>
    static void Clear()
    {
        pending.Clear();
        billingSupportedEvent = null;
        queryInventorySucceededEvent = null;
        purchaseSucceededEvent = null;
        purchaseFailedEvent = null;
    }

    static void Post(Action answer)
    {
        pending.Add(answer);
        initialize(typeof(GoogleIABManager));
    }

    internal static void PostBillingSupported()
    {
        Post(() =>
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        });
    }

    internal static void PostInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Post(() =>
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(purchases, skus);
            }
        });
    }

    internal static void PostPurchaseSucceeded(GooglePurchase purchase)
    {
        Post(() =>
        {
            if (purchaseSucceededEvent != null)
            {
                purchaseSucceededEvent(purchase);
            }
        });
    }

    internal static void PostPurchaseFailed(string error, int response)
    {
        Post(() =>
        {
            if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(error, response);
            }
        });
    }

    void Update()
    {
        if (pending.Count == 0)
        {
            return;
        }
        List<Action> answers = new List<Action>(pending);
        pending.Clear();
        foreach (Action answer in answers)
        {
            answer();
        }
    }
}
