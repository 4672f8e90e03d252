/*
 * Options panel section that shows license state and lets the user unlock the full game or refresh
 * the license from the server. It is a serializable plain class held by a MonoBehaviour: Setup
 * must receive that host before a refresh, because the host runs the check and cooldown
 * coroutines. UpdateData shows exactly one of the unlock and change-license buttons and rebuilds
 * the license text below it. A refresh shows a wait dialog and starts the server check. The
 * response closes the dialog, reports the result, and starts a 10-second cooldown during which the
 * refresh button fills up and cannot be clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using static LicenseCheck;
using TMPro;
using DG.Tweening;
using System.Collections;

[Serializable]
public class OptionsFullGameInfo
{
	[SerializeField] private Transform licenseInformationParent;
	[SerializeField] private Button licenseUpdateButton;
	[SerializeField] private TextMeshProUGUI licenseInformation;
	[SerializeField] private Button unlockFullGameButton;
	[SerializeField] private Button changeLicenseButton;

	private MonoBehaviour behaviour;
	private Dialog pleaseWaitDialog;
	
	/// <summary>
	/// Handle of the running cooldown coroutine, kept so a new refresh can stop the old one before
	/// starting another.
	/// </summary>
	private Coroutine routine_TimeoutRefreshLicenseButton;
	private const float LicenseUpdateButtonTimeoutDuration = 10f;

	public void Setup(MonoBehaviour behaviour)
    {
		this.behaviour = behaviour;
    }

	public void UpdateData()
	{
		// User is Full Game
		bool hasFullVersion = Userdata.HasFeature(AppFeatures.FullVersion);
		unlockFullGameButton.gameObject.SetActive(!hasFullVersion);
		changeLicenseButton.gameObject.SetActive(hasFullVersion);

		// License Info & Refresh button
		UpdateLicenseInfoAndRefreshButton(hasFullVersion);
    }

    private void UpdateLicenseInfoAndRefreshButton(bool hasFullVersion)
    {
        bool hasLicenseData = Userdata.HasLicenseData();
        licenseInformationParent.gameObject.SetActive(hasLicenseData);
        if (!hasLicenseData)
            return;

        // Moving the panel to the end first puts it after both buttons, so the button index read
        // on the next line is not shifted by where the panel used to sit.
        licenseInformationParent.SetAsLastSibling();

        // Hierarchy: unlockFullGameButton, changeLicenseButton, licenseInformationParent
        if (hasFullVersion)
            licenseInformationParent.SetSiblingIndex(changeLicenseButton.transform.GetSiblingIndex() + 1);
        else
            licenseInformationParent.SetSiblingIndex(unlockFullGameButton.transform.GetSiblingIndex() + 1);

        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

		string licenseExpirationDate = Userdata.HasLicenseExpirationDate()
			? Userdata.License.ExpirationDate.Value.ToString("yyyy-MM-dd")
			: Language.Get("no-expiration-date");
		// The date gets a leading newline so it shows on its own line under the localized label.
		// When there is no expiration date, the localized no-expiration-date text is used in its
		// place.
		stringBuilder.AppendLine(string.Format(Language.Get("license-expiration-date"), "\n" + licenseExpirationDate));

        // The DLC line is added only when a DLC expiration date exists.
        if (Userdata.HasLicenseDLCExpirationDate())
        {
            string dlcExpirationDate = Userdata.License.DlcExpirationDate.Value.ToString("yyyy-MM-dd");
            stringBuilder.AppendLine(string.Format(Language.Get("dlc-expiration-date"), "\n" + dlcExpirationDate));
        }

        licenseInformation.text = stringBuilder.ToString();
    }

    public void OnBeginUnlock()
	{
		// UpdateData is handed to the dialog as its first callback.
		UnlockFullVersionDialogBase.Create(UpdateData, null, null, null, true, true, false, true);
	}

	public void OnBeginRefreshingLicense()
    {
		// Does nothing without stored license data, since the check needs the stored license ID
		// and key.
		if (!Userdata.HasLicenseData())
			return;

		pleaseWaitDialog = InformationDialog_WithoutInteraction.Create(Language.Get("key-checker/connecting"));
		behaviour.StartCoroutine(LicenseChecker.CheckLicenseWithServer(Userdata.License.ID, Userdata.License.Key, OnLicenseCheckResponse));
    }

	private void OnLicenseCheckResponse(LicenseCheckMessage message, LicenseCheckResponse response)
    {
		// The wait dialog opened in OnBeginRefreshingLicense is closed on every response, whether
		// it is an error or not.
		pleaseWaitDialog.Close(false);

		if(!message.IsError)
        {
			UpdateData();
			InformationDialog.Create(Language.Get("license-updated"), null);
		}
        else
			InformationDialog.Create(message.Message, null);

		// The cooldown restarts after every response, success or error, replacing any cooldown
		// still running.
		behaviour.StopAndNullCoroutine(ref routine_TimeoutRefreshLicenseButton);
        routine_TimeoutRefreshLicenseButton = behaviour.StartCoroutine(TimeoutRefreshLicenseButton());
    }

	private IEnumerator TimeoutRefreshLicenseButton()
    {
		licenseUpdateButton.interactable = false;
		licenseUpdateButton.image.fillAmount = 0; 
		// A linear fill from 0 to 1 over LicenseUpdateButtonTimeoutDuration acts as a visible
		// countdown; the button becomes clickable again only after the tween completes.
		yield return licenseUpdateButton.image.DOFillAmount(1, LicenseUpdateButtonTimeoutDuration).SetEase(Ease.Linear).WaitForCompletion();
		licenseUpdateButton.interactable = true;
    }
}
