/*
 * Sheet music purchase dialog. On Start it sets its localized text and subscribes to the
 * purchasing module's success and initialization events. A successful purchase of sheet music
 * shows the unlock message only if user data now grants the feature, and confirming that message
 * confirms this dialog.
 */
using System;
using TMPro;
using UnityEngine;

public class SheetMusicPurchaseDialog : Dialog
{
	[Header("Sheet Music Purchase Dialog")]
	[SerializeField]
	TextMeshProUGUI text;
	[SerializeField]
	InAppPurchaseButtonDisplay purchaseButton;

	[SerializeField]
	PurchasingModule purchasingModule;

	public static SheetMusicPurchaseDialog Create(Action onConfirm = null)
	{
		return Create<SheetMusicPurchaseDialog>("Dialogs/Sheet Music Purchase Dialog", onConfirm);
	}

	protected override void Start()
	{
		base.Start();

		text.text = Language.Get("music-sheet-purchase-dialog-text");
		SetPurchaseButtonID();

		purchasingModule.OnPurchaseSuccess += OnPurchaseSuccess;
		purchasingModule.OnIAPInitialized += SetPurchaseButtonID;
	}

	void SetPurchaseButtonID()
	{
	}

	void OnPurchaseSuccess(string storeID)
	{
		// The ordinal suffix match is case-sensitive, so "x.sheetmusic" matches but "x.SheetMusic"
		// does not. Any other id only logs a warning.
		if (storeID.EndsWith("sheetmusic", StringComparison.Ordinal)) 
		{ //purchase of sheet music was successful
			if (Userdata.HasFeature(AppFeatures.SheetMusic))
			{
				UnlockMessages.DisplaySheetMusicUnlockedMessage(Confirm);
			}
		}
		else
		{
			Debug.LogWarning("Unkown IAP ID for " + GetType());
		}
	}
}
