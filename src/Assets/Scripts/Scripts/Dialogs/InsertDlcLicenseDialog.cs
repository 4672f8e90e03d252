/*
 * License-key dialog variant for DLC keys. It checks with the DLC license checker and sends only
 * the trimmed key, with no id. On success it shows a DLC-unlocked message for the response's
 * product id, then hands the response to the caller's callback.
 */
using System;

public class InsertDlcLicenseDialog : InsertLicenseDialog
{
    protected override ILicenseChecker LicenseChecker
    {
        get
        {
            return LicenseCheck.DLCLicenseChecker;
        }
    }

    public static InsertDlcLicenseDialog Create(Action<LicenseCheckResponse> onSuccess = null, Action onBack = null, Action onExit = null, bool enableBack = true, bool enableExit = false)
    {
        InsertDlcLicenseDialog dialog = Create<InsertDlcLicenseDialog>("Dialogs/Insert DLC License Dialog");

        // The caller's onSuccess is wrapped so the unlock message shows first. A null onSuccess is
        // allowed and simply skipped.
        dialog.Setup(delegate (LicenseCheckResponse response) { SuccessCallback(response, onSuccess); }, onBack, onExit, enableBack, enableExit);

        return dialog;
    }

    protected override void Start()
    {
        KeyInput.ActivateInputField();

        DescriptionLabel.text = string.Format(Language.Get("key-checker/dlc/insert"), Language.Get("app-name"));
    }

    protected override void GetIdAndKey(out string id, out string key)
    {
        //no ids for DLC-only keys
        id = null;

        // Surrounding whitespace is stripped, so a pasted " ABC " is sent as "ABC".
        key = KeyInput.text.Trim();
    }

    static void SuccessCallback(LicenseCheckResponse response, Action<LicenseCheckResponse> onSuccess)
    {
        UnlockMessages.DisplayDlcUnlockedMessage(response.ProductId);

        if (onSuccess != null)
        {
            onSuccess(response);
        }
    }
}
