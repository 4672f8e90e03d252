/// <summary>
/// Creates the privacy policy accept dialog with a localized title and accept text, and shows its
/// confirm button only while the toggle is on.
/// </summary>
public class PrivacyPolicyDialog : AcceptDialog
{
	public static PrivacyPolicyDialog Create(System.Action onConfirm = null)
	{
		string title = Language.Get("privacy-policy-dialog-title");
		string confirmText = Language.Get("privacy-policy-dialog-accept");
		string acceptedTermsUrl = "https://www.flutelessons.example/privacy";

		return AcceptDialog.Create("Dialogs/Privacy Policy Dialog", title, confirmText, acceptedTermsUrl, onConfirm) as PrivacyPolicyDialog;
	}

	protected override void OnToggleValueChanged(bool value)
	{
		base.OnToggleValueChanged(value);

		// While the toggle is off the confirm button stays hidden, so accepting requires checking
		// the toggle.
		ConfirmButton.gameObject.SetActive(value);
	}
}
