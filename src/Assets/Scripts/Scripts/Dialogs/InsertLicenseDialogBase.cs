/*
 * Subclasses supply the ILicenseChecker. Create loads the shared prefab, and Setup stores the
 * callbacks, shows or hides Back and Exit, and wires all three buttons. OK reads the trimmed id
 * and key, opens a wait panel and runs the check as a coroutine on this dialog; the response
 * handler closes that panel before anything else.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Licence entry: the id and key go to LicenseChecker while a wait message shows; a refusal shows its message, an accepted licence closes the dialog.
public abstract class InsertLicenseDialogBase : Dialog
{
    [Header("Insert License Dialog Base")]
    [SerializeField]
    protected TextMeshProUGUI DescriptionLabel;
    [SerializeField]
    protected TMP_InputField IdInput;
    [SerializeField]
    protected TMP_InputField KeyInput;
    [SerializeField]
    Button okButton;
    [SerializeField]
    Button backButton;
    [SerializeField]
    Button exitButton;

    Action<LicenseCheckResponse> onSuccess;
    Action onBack;
    Action onExit;
    Dialog pleaseWaitDialog;

    protected abstract ILicenseChecker LicenseChecker { get; }

    public static InsertLicenseDialogBase Create(Action<LicenseCheckResponse> onSuccess = null, Action onBack = null, Action onExit = null, bool enableBack = true, bool enableExit = false)
    {
        // Create<T> returns the prefab's component cast to this abstract base, so the prefab must
        // carry a concrete subclass; the inherited confirm and cancel callbacks stay null.
        var dialog = Create<InsertLicenseDialogBase>("Dialogs/Insert License Dialog");

        dialog.Setup(onSuccess, onBack, onExit, enableBack, enableExit);

        return dialog;
    }

    /// <summary>
    /// Listeners are added, not replaced, so calling Setup twice on one dialog would run each
    /// handler twice per click.
    /// </summary>
    protected void Setup(Action<LicenseCheckResponse> onSuccess, Action onBack, Action onExit, bool enableBack, bool enableExit)
    {
        this.onSuccess = onSuccess;
        this.onBack = onBack;
        this.onExit = onExit;

        backButton.gameObject.SetActive(enableBack);
        exitButton.gameObject.SetActive(enableExit);

        okButton.onClick.AddListener(OnOkButtonClick);
        backButton.onClick.AddListener(OnBackButtonClick);
        exitButton.onClick.AddListener(OnExitButtonClick);
    }

    protected override void Start()
    {
        base.Start();

        DescriptionLabel.text = string.Format(Language.Get("key-checker/insert"), Language.Get("app-name"));
        IdInput.ActivateInputField();
    }

    protected virtual void GetIdAndKey(out string id, out string key)
    {
        id = IdInput.text.Trim();
        key = KeyInput.text.Trim();
    }

    void OnOkButtonClick()
    {
        // A non-null pleaseWaitDialog marks a check in flight, so repeated clicks start no second
        // request.
        if (!IsInteractive || pleaseWaitDialog != null)
        {
            return;
        }

        string id, key;
        GetIdAndKey(out id, out key);

        pleaseWaitDialog = InformationDialog_WithoutInteraction.Create(Language.Get("key-checker/connecting"));
        // The coroutine runs on this dialog's MonoBehaviour, so destroying the dialog stops it
        // before the callback runs.
        StartCoroutine(LicenseChecker.CheckLicense(id, key, OnLicenseCheckResponse));
    }

    void OnLicenseCheckResponse(LicenseCheckMessage message, LicenseCheckResponse response)
    {
        pleaseWaitDialog.Close(false);
        pleaseWaitDialog = null;

        // On error this dialog stays open with its fields kept, so the player can edit them and
        // try again.
        if (message.IsError)
        {
            InformationDialog.Create(message.Message);
            return;
        }

        // onSuccess runs right away, while this dialog is still fading out.
        Close();
        onSuccess?.Invoke(response);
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
    /// Unlike Back, this handler has no IsInteractive check, so Exit also responds while the dialog
    /// is fading in.
    /// </summary>
    protected virtual void OnExitButtonClick()
    {
        Close();
        onExit?.Invoke();
    }
}
