/*
 * Create loads the shared prefab and stores four callbacks. It sets which of Continue, Back and
 * Exit are visible, wires every button, and fills the licence and purchase captions from Language.
 * Continue and Back close the dialog and then call their callback. Subclasses fill in the licence
 * and purchase handlers and call OnAppUnlocked once unlocking succeeds.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// "How to unlock": continue as a trial, a licence, a purchase, back or exit. onUnlocked runs once the full version is unlocked.
// playFromDemo: opened from inside the trial, so there is no "continue as a trial" to offer.
public abstract class UnlockFullVersionDialogBase : Dialog
{
    [Header("Unlock Full Version Dialog Base")]
    [SerializeField]
    protected PurchasingModule purchasingModule;
    [SerializeField]
    Button continueButton;
    [SerializeField]
    Button licenseButton;
    [SerializeField]
    TextMeshProUGUI licenseButtonText;
    [SerializeField]
    Button purchaseButton;
    [SerializeField]
    TextMeshProUGUI purchaseButtonText;
    [SerializeField]
    Button backButton;
    [SerializeField]
    Button exitButton;

    Action onUnlocked;
    Action onContinue;
    Action onBack;
    Action onExit;

    protected abstract bool HasFullVersion { get; }

    public static UnlockFullVersionDialogBase Create(Action onUnlocked = null, Action onContinue = null, Action onBack = null, Action onExit = null,
        bool enableContinue = true, bool enableBack = true, bool enableExit = false, bool playFromDemo = false)
    {
        var dialog = Create<UnlockFullVersionDialogBase>("Dialogs/Unlock Full Version Dialog");

        dialog.onUnlocked = onUnlocked;
        dialog.onContinue = onContinue;
        dialog.onBack = onBack;
        dialog.onExit = onExit;

        // playFromDemo wins over enableContinue: when it is true, Continue stays hidden whatever
        // enableContinue says.
        dialog.continueButton.gameObject.SetActive(enableContinue && !playFromDemo);
        dialog.backButton.gameObject.SetActive(enableBack);
        dialog.exitButton.gameObject.SetActive(enableExit);

        dialog.continueButton.onClick.AddListener(dialog.OnContinueButtonClick);
        dialog.licenseButton.onClick.AddListener(dialog.OnLicenseButtonClick);
        dialog.purchaseButton.onClick.AddListener(dialog.OnPurchaseButtonClick);
        dialog.backButton.onClick.AddListener(dialog.OnBackButtonClick);
        dialog.exitButton.onClick.AddListener(dialog.OnExitButtonClick);

        dialog.licenseButtonText.text = Language.Get("i-have-a-license");
        dialog.purchaseButtonText.text = Language.Get("i-want-to-purchase-app");

        return dialog;
    }

    /// <summary>
    /// Both handlers are empty here, so the purchase and licence buttons do nothing unless a
    /// subclass overrides them.
    /// </summary>
    protected virtual void OnPurchaseButtonClick()
    {
    }

    protected virtual void OnLicenseButtonClick()
    {
    }

    void OnContinueButtonClick()
    {
        if (!IsInteractive)
        {
            return;
        }

        Close();
        onContinue?.Invoke();
    }

    void OnBackButtonClick()
    {
        if (!IsInteractive)
        {
            return;
        }

        Close();
        onBack?.Invoke();
    }

    /// <summary>
    /// Like Exit in the licence dialog, this handler has no IsInteractive check, so it works during
    /// the fade-in.
    /// </summary>
    protected virtual void OnExitButtonClick()
    {
        Close();
        onExit?.Invoke();
    }

    /// <summary>
    /// Closes only while still interactive, so a dialog that is already closing is not closed
    /// twice; onUnlocked runs either way, without waiting for any fade-out.
    /// </summary>
    protected void OnAppUnlocked()
    {
        if (IsInteractive)
        {
            Close();
        }
        onUnlocked?.Invoke();
    }
}
