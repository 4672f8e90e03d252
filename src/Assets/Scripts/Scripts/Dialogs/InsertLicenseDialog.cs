/*
 * Main license-key dialog that uses the main license checker. Its exit button asks for
 * confirmation, and only after the confirm animation ends does it run the base exit handling and
 * then quit the application, in that order.
 */
using TMPro;

public class InsertLicenseDialog : InsertLicenseDialogBase
{
    protected override ILicenseChecker LicenseChecker
    {
        get
        {
            return LicenseCheck.LicenseChecker;
        }
    }

    protected override void OnExitButtonClick()
    {
        if (!IsInteractive)
        {
            return;
        }

        var dialog = ConfirmationDialog.Create(string.Format(Language.Get("flute-master/main-menu/exit"), Language.Get("app-name")));

        dialog.OnEndAnimationAfterConfirm += base.OnExitButtonClick;
        dialog.OnEndAnimationAfterConfirm += UnityUtils.ExitApplication;
    }
}
