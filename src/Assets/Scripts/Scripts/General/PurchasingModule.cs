// Stand-in for the game's store module (Unity IAP): there is no store here. It answers unpaid: it never initialises,
// owns no product, and a purchase fails with the billing-unavailable message. Only a test's own call
// (TestOnlyMarkProductBought) may mark a product bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PurchasingModule : MonoBehaviour
{
    static readonly List<PurchasingModule> modules = new List<PurchasingModule>();

    public event Action<string> OnPurchaseSuccess;
    public event Action OnIAPInitialized;
    public event Action OnPurchasesRestored;

    protected abstract string ContactingStoreText { get; }
    protected abstract string BillingFailedText { get; }
    protected abstract string DuplicateTransactionText { get; }
    protected abstract string BillingUnavailableText { get; }
    protected abstract string RestorePurchasesFailedText { get; }

    public bool IsInitialized()
    {
        return false;
    }

    public void InitiatePurchase(string productId)
    {
        DisplayBillingUnavailableMessage();
    }

    public void DisplayBillingUnavailableMessage()
    {
        InformationDialog.Create(BillingUnavailableText);
    }

    // For tests only: records the product as bought, as a store purchase would, and tells the live modules.
    public static void TestOnlyMarkProductBought(string productId)
    {
        Userdata.AddItem(productId);
        Userdata.Save();
        foreach (PurchasingModule module in modules.ToArray())
        {
            module.OnPurchaseSuccess?.Invoke(productId);
        }
    }

    void OnEnable()
    {
        modules.Add(this);
    }

    void OnDisable()
    {
        modules.Remove(this);
    }
}
