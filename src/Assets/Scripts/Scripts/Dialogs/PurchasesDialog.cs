/*
 * Dialog holding three inspector-assigned bundle displays, created from the "Dialogs/Purchases
 * Dialog" path. Start adds nothing beyond the base dialog setup.
 */
using TMPro;
using UnityEngine;

public class PurchasesDialog : Dialog
{
	[Header("Purchases Dialog")]
	[SerializeField]
	InAppPurchaseBundleDisplay starterPurchaseButton;
	[SerializeField]
	InAppPurchaseBundleDisplay advancedPurchaseButton;
	[SerializeField]
	InAppPurchaseBundleDisplay prodigyPurchaseButton;

	public static PurchasesDialog Create(PurchasingModule purchasingModule)
	{
		var dialog = Create<PurchasesDialog>("Dialogs/Purchases Dialog");
		
		return dialog;
	}

	protected override void Start()
	{
		base.Start();
	} 
}
