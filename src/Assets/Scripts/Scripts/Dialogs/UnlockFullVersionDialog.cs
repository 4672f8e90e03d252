/*
 * Full version unlock dialog built on a shared base, with purchase, license and exit routes.
 * IsNonStoreVersion returns true, so the purchase button always takes the confirmed web redirect
 * and returns before the store branch. Store purchase and restore events both lead to
 * CheckAppUnlockViaPurchase. When user data grants the full version, it shows the unlock message,
 * then closes any purchases dialog and runs OnAppUnlocked. A successful license closes this dialog
 * and shows the license unlock messages before OnAppUnlocked.
 */
using System;
using TMPro;
using UnityEngine;

public class UnlockFullVersionDialog : UnlockFullVersionDialogBase
{
    [Header("Unlock Full Version Dialog")]
    [SerializeField]
    TextMeshProUGUI titleText;

	[SerializeField]
	GameObject purchaseButtonParent;

    PurchasesDialog purchasesDialog;

    protected override bool HasFullVersion => Userdata.HasFeature(AppFeatures.FullVersion);
    protected override void Start()
    {
        base.Start();

        // setup title text
        titleText.text = string.Format(Language.Get("how-to-unlock-app"), Language.Get("app-name"));

        //add iap callbacks
        purchasingModule.OnPurchaseSuccess += OnPurchaseSuccess;
        purchasingModule.OnPurchasesRestored += OnPurchasesRestored;
    }

    protected override void OnPurchaseButtonClick()
    {
        if (!IsInteractive)
        {
            return;
        }

        if (IsNonStoreVersion())
        {
            ConfirmationDialog.Create(Language.Get("url-redirection"),
            () => Application.OpenURL("https://www.musicapps.example/flutemaster/iap-purchase/flutemaster"));

            return;
        }

        // In the store branch, "fullmaingame" is bought only once the purchasing module is
        // initialized; otherwise a billing-unavailable message is shown.
        if (purchasingModule.IsInitialized())
        {
            purchasingModule.InitiatePurchase("fullmaingame");
        }
        else
        {
            purchasingModule.DisplayBillingUnavailableMessage();
        }
    }

    bool IsNonStoreVersion()
    {
        return true;
    }

    protected override void OnLicenseButtonClick()
    {
        if (!IsInteractive)
        {
            return;
        }

        InsertLicenseDialog.Create((response) => 
        {
            Close();

            UnlockMessages.DisplayFullVersionUnlockedViaLicenseMessage(OnAppUnlocked);
        });
    }

    protected override void OnExitButtonClick()
    {
        if (!IsInteractive)
        {
            return;
        }

        var dialog = ConfirmationDialog.Create(string.Format(Language.Get("flute-master/main-menu/exit"), Language.Get("app-name")));

        // This subscribes to OnConfirm, not to the end of the confirm animation. Base exit
        // handling, then application exit, run in that order.
        dialog.OnConfirm += base.OnExitButtonClick;
        dialog.OnConfirm += UnityUtils.ExitApplication;
    }

    void OnPurchaseSuccess(string storeID)
	{
		if (ShouldProcessPurchase(storeID))
		{
			CheckAppUnlockViaPurchase();
		}
	}

	bool ShouldProcessPurchase(string storeID)
	{
		// Case-insensitive suffix match on three main-game ids, so "x.FullMainGame" passes. Other
		// ids, such as sheet music, are ignored.
		return storeID.EndsWith("basicmaingame", StringComparison.OrdinalIgnoreCase)
                || storeID.EndsWith("fullmaingame", StringComparison.OrdinalIgnoreCase)
                || storeID.EndsWith("extramaingame", StringComparison.OrdinalIgnoreCase);
	}

	void OnPurchasesRestored()
	{
		CheckAppUnlockViaPurchase();
	}

	void CheckAppUnlockViaPurchase()
	{
		if (HasFullVersion) 
		{ //an app purchase was successful
            UnlockMessages.DisplayFullVersionUnlockedViaPurchaseMessage(FinishUnlock);
		}
	}

	void FinishUnlock()
	{
		if (purchasesDialog != null)
		{
			purchasesDialog.Close();
		}
		OnAppUnlocked();
	}
}
