/*
 * Dialog offering two ways to unlock one DLC product. The purchase button, after a confirmation,
 * opens a web page whose address ends with the product id. The license button opens the DLC key
 * dialog. Create fills the title with the product name, stores the id and unlock callback, then
 * wires the buttons in Setup. A successful key entry runs OnUnlock, if set, and closes this
 * dialog.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockDLCDialog : Dialog
{
    [Header("Unlock DLC Dialog")]
    [SerializeField]
    TextMeshProUGUI topText;
    [SerializeField]
    Button purchaseButton;
    [SerializeField]
    protected TextMeshProUGUI purchaseButtonText;
    [SerializeField]
    Button licenseButton;
    [SerializeField]
    protected TextMeshProUGUI licenseButtonText;
    [SerializeField]
    Button backButton;

    [SerializeField]
    GameObject purchaseButtonParent;

    string productId;

    public Action OnUnlock;

    public static UnlockDLCDialog Create(string productName, string productId, Action onUnlock = null)
    {
        var dialog = Create<UnlockDLCDialog>("Dialogs/Unlock DLC Dialog");

        dialog.topText.text = string.Format(Language.Get("how-to-unlock-app"), productName);
        // The redirect address is built from productId at click time, so it must be set before any
        // purchase click.
        dialog.productId = productId;
        dialog.OnUnlock = onUnlock;
        dialog.Setup();

        return dialog;
    }

    void Setup()
    {
        purchaseButtonParent.gameObject.SetActive(false);

        purchaseButton.onClick.AddListener(OnPurchaseProductClick);
        licenseButton.onClick.AddListener(OnUnlockProductButtonClick);
        backButton.onClick.AddListener(OnBackButtonClick);

        purchaseButtonText.text = Language.Get("i-want-to-purchase-app");
        licenseButtonText.text = Language.Get("i-have-a-license");
    }

    public void OnPurchaseProductClick()
    {
        ConfirmationDialog.Create(Language.Get("url-redirection"),
                                    () => Application.OpenURL("https://www.musicapps.example/flutemaster/iap-purchase/" + productId));
    }

    public void OnUnlockProductButtonClick()
    {
        InsertDlcLicenseDialog.Create((response) =>
            {
                OnUnlock?.Invoke();
                Close();
            });
    }

    public void OnBackButtonClick()
    {
        Close();
    }
}
