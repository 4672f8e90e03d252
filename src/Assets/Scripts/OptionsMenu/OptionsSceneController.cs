/*
 * Runs the options screen. Start copies the active user profile into the sliders, checkboxes and
 * dropdowns. Each later change is written straight into UserProfile.Active, and the sound toggles
 * also go to the audio mutes. Note delay, note speed, music speed and microphone are saved at open
 * as originals and compared with current values to show a restart warning. Setup tells the screen
 * whether it was opened during play and records the input type then, so the back button can ask to
 * reload the play scene if the type changed. Closing saves the profile, disables the input
 * context, destroys the object and invokes OnExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Classplash;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class OptionsSceneController : MonoBehaviour
{
    #region Input Mode
    [Header("Game Input Mode")]

    [SerializeField] 
    private Toggle noRecorderModeToggle;
    
    [SerializeField]
    private List<GameObject> recorderModeObjects;
    
    [SerializeField]
    private List<GameObject> noRecorderModeObjects;
    #endregion
    
    #region Sound Checkboxes

    [Header("Sound Checkboxes")]

    [SerializeField]
    private Toggle MelodyCheckbox;

    [SerializeField]
    private Toggle BackingCheckbox;

    [SerializeField]
    private Toggle AmbientCheckbox;

    [SerializeField]
    private Toggle SfxCheckbox;

    #endregion

    #region Sliders

    [Header("Sliders")]

    [SerializeField]
    private Slider DelaySlider;

    [SerializeField]
    private TextMeshProUGUI delayValueLabel;

    [SerializeField]
    private Slider batSpeedSlider;

    [SerializeField]
    private TextMeshProUGUI batSpeedValueLabel;
    
    [SerializeField]
    private Slider musicSpeedSlider;

    [SerializeField]
    private TextMeshProUGUI musicSpeedValueLabel;

    #endregion

    #region Buttons

    [Header("Buttons")]
    
    [SerializeField]
    private Button DeleteButton;

    #endregion

    #region Dynamic texts

    [Header("Dynamic Text")]
    [SerializeField]
    private TextMeshProUGUI languageText;
    
    [SerializeField]
    private TextMeshProUGUI needsRestartWarningText;
    
    [SerializeField]
    private TextMeshProUGUI versionText;

    #endregion

    #region Dropdowns

    [Header("Dropdowns")]

    [SerializeField]
    private TMP_Dropdown VampyNameDisplayDropdown;

    [SerializeField]
    private TMP_Dropdown MicrophoneDropdown;

    #endregion

    #region Papyrus Animation

    [Header("Papyrus Animation")]

    [SerializeField]
    private RectTransform PapyrusTop;

    [SerializeField]
    private RectTransform PapyrusBottom;

    [SerializeField]
    private RectTransform Mask;

    #endregion

    #region Other elements

    [Header("Misc")]

    [SerializeField]
    private OptionsFullGameInfo fullGameInfo;

    [SerializeField]
    private Slider ScrollBar;

    [SerializeField]
    private Image blocker;

    #endregion

    #region Input context

    [SerializeField]
    private InputContextComponent InputContext;

    #endregion
    public Action OnExit;

    /// <summary>
    /// The melody choice the user made themselves. It is restored when backing is switched back on,
    /// after melody was forced off.
    /// </summary>
    private bool lastMelodySetting;

    /// <summary>
    /// Values taken from the profile in Start. UpdateNeedsRestartWarningVisibility compares them
    /// with the current values, which the slider and dropdown handlers update.
    /// </summary>
    private int originalDelay;
    private int currentDelay;

    private int originalSpeed;
    private int currentSpeed;

    private int originalMusicSpeed;
    private int currentMusicSpeed;

    private string originalMicrophone;
    private string currentMicrophone;

    /// <summary>
    /// While false, the slider, dropdown and recorder-mode handlers return at once. Start keeps it
    /// false while it fills the controls. It is also false while the recorder-mode confirmation is
    /// open.
    /// </summary>
    private bool areValueChangeCallbacksEnabled;
    private bool isInsideGame;
    
    private GameInputType gameInputTypeOnStart;
    /// <summary>
    /// Set only while MelodySetChecked changes the checkbox from code, so OnMelodySelected does not
    /// treat that change as a user choice.
    /// </summary>
    private bool ignoreCallbacks;

    private const int DelayMinValue = -800;
    private const int DelayMaxValue = 100;

    private const int BatSpeedMinValue = 50;
    private const int BatSpeedMaxValue = 300;
    
    private const int MusicSpeedMinValue = 50;
    private const int MusicSpeedMaxValue = 150;

    private const float OpenAnimDuration = 1;


    void Start()
    {
        InputContext.Enable();
        UpdateLanguageButtonText();
        UpdateVampyNamesDisplayOptions();
        UpdateMicrophoneOptions();

        fullGameInfo.Setup(this);
        fullGameInfo.UpdateData();

        if (Defines.NO_INTERNET_VERSION)
        {
            DeleteButton.gameObject.SetActive(false);
        }

        // Keeps handlers from writing back while the controls are filled; SetupFromProfile turns
        // handlers back on at its end.
        areValueChangeCallbacksEnabled = false;

        originalDelay = UserProfile.Active.NoteDelay;
        currentDelay = originalDelay;

        originalSpeed = UserProfile.Active.NoteSpeed;
        currentSpeed = originalSpeed;

        originalMusicSpeed = UserProfile.Active.MusicSpeed;
        currentMusicSpeed = originalMusicSpeed;

        originalMicrophone = UserProfile.Active.SelectedMicrophone;
        currentMicrophone = originalMicrophone;

        // Ranges are set before SetupFromProfile assigns values, so profile values are not clamped
        // to a slider's default range; e.g. a delay of -300 would otherwise be cut off.
        DelaySlider.minValue = DelayMinValue;
        DelaySlider.maxValue = DelayMaxValue;
        DelaySlider.wholeNumbers = true;

        batSpeedSlider.minValue = BatSpeedMinValue;
        batSpeedSlider.maxValue = BatSpeedMaxValue;
        batSpeedSlider.wholeNumbers = true;

        musicSpeedSlider.minValue = MusicSpeedMinValue;
        musicSpeedSlider.maxValue = MusicSpeedMaxValue;
        musicSpeedSlider.wholeNumbers = true;

        SetupFromProfile();

        // Every current value still equals its original here, so this hides the warning.
        UpdateNeedsRestartWarningVisibility();

        StartCoroutine(DelayedSliderAdjust());
        versionText.text = Version.AsString;
      
        // Same From() opening bounce as the sheet panel, started 0.05 s late.
        PapyrusTop.DOAnchorPosY(35, OpenAnimDuration).From().SetDelay(0.05f).SetEase(Ease.OutBounce);
        PapyrusBottom.DOAnchorPosY(-35, OpenAnimDuration).From().SetDelay(0.05f).SetEase(Ease.OutBounce);
        Mask.DOSizeDelta(new Vector2(Mask.sizeDelta.x, 120), OpenAnimDuration).From().SetDelay(0.05f).SetEase(Ease.OutBounce);
    }

    public void Setup(bool isInsideGame)
    {
        this.isInsideGame = isInsideGame;
        // During play the blocker is hidden. Elsewhere the restart warning object is switched off
        // entirely, so later changes to the text's enabled flag show nothing.
        if (isInsideGame)
        {
            blocker.gameObject.SetActive(false);
        }   
        else
        {
            DisableWarningLabel();
        }
        
        gameInputTypeOnStart = UserProfile.Active.GameInputType;
    }

    private void UpdateVampyNamesDisplayOptions()
    {
        VampyNameDisplayDropdown.ClearOptions();
        // Options are added in enum order, and the dropdown index is cast straight to
        // VampyNameDisplayType. This list order must therefore match the enum's values from 0
        // upward.
        foreach (var displayType in Enum.GetValues(typeof(VampyNameDisplayType)))
        {
            VampyNameDisplayDropdown.options.Add(
                new TMP_Dropdown.OptionData(((VampyNameDisplayType) displayType).ToReadableName()));
        }
        
        VampyNameDisplayDropdown.value = (int) UserProfile.Active.VampyNameDisplay;
        VampyNameDisplayDropdown.RefreshShownValue();
    }
    
    private void UpdateMicrophoneOptions()
    {
        MicrophoneDropdown.ClearOptions();
        MicrophoneDropdown.options.Add(new TMP_Dropdown.OptionData(Language.Get("default-device")));
        
        var microphones = Microphone.devices;
        // Index 0 is the default device, so microphone i sits at index i + 1. If the saved name is
        // null or not among the devices, selectedValue stays 0.
        int dropdownValue = 1;
        int selectedValue = 0;
        foreach (var microphone in microphones)
        {
            MicrophoneDropdown.options.Add(new TMP_Dropdown.OptionData(microphone));
            if (UserProfile.Active.SelectedMicrophone == microphone)
            {
                selectedValue = dropdownValue;
            }
            dropdownValue++;
        }
        
        MicrophoneDropdown.value = selectedValue;
        MicrophoneDropdown.RefreshShownValue();
    }

    private void DisableWarningLabel()
    {
        needsRestartWarningText.gameObject.SetActive(false);
    }

    private void SetupFromProfile()
    {
        DelaySlider.value = UserProfile.Active.NoteDelay;
        delayValueLabel.text = UserProfile.Active.NoteDelay + " ms";

        batSpeedSlider.value = UserProfile.Active.NoteSpeed;
        batSpeedValueLabel.text = UserProfile.Active.NoteSpeed + "%";
        
        musicSpeedSlider.value = UserProfile.Active.MusicSpeed;
        musicSpeedValueLabel.text = UserProfile.Active.MusicSpeed + "%";

        MelodyCheckbox.isOn = UserProfile.Active.UseMelody;
        // Recorded before the backing check below, so it holds the profile's melody choice even if
        // melody is then forced off.
        lastMelodySetting = MelodyCheckbox.isOn;
        
        BackingCheckbox.isOn = UserProfile.Active.UseBacking;
        AmbientCheckbox.isOn = UserProfile.Active.UseAmbient;
        SfxCheckbox.isOn = UserProfile.Active.UseSfx;
        
        // Melody depends on backing: with backing off, melody is forced off and locked.
        if (!UserProfile.Active.UseBacking)
        {
            MelodySetChecked(false);
            SetInteractableMelodyCheckbox(false);
        }
        else
        {
            SetInteractableMelodyCheckbox(true);
        }

        SetupGameInputTypeFromProfile();
        areValueChangeCallbacksEnabled = true;
    }

    private IEnumerator DelayedSliderAdjust()
    {
        // Waits one frame before moving the scroll view. Setting 0.5 first makes the assignment of
        // 1 a real change even if the value is already 1, so the slider still reacts to it.
        yield return null;
        ScrollBar.value = 0.5f;
        ScrollBar.value = 1;
    }

    private void SetInteractableMelodyCheckbox(bool interactable)
    {
        MelodyCheckbox.interactable = interactable;
    }

    private void MelodySetChecked(bool check)
    {
        ignoreCallbacks = true;
        // This assignment can fire OnMelodySelected, which the flag turns away, so
        // lastMelodySetting keeps the user's own choice.
        MelodyCheckbox.isOn = check;
        ignoreCallbacks = false;

        AudioOverlord.SetMuteMelody(!check);
        UserProfile.Active.UseMelody = check;
    }

    #region Sounds Buttons

    public void OnMelodySelected()
    {
        if (ignoreCallbacks)
        {
            return;
        }
        
        AudioOverlord.SetMuteMelody(!MelodyCheckbox.isOn);
        UserProfile.Active.UseMelody = MelodyCheckbox.isOn;
        lastMelodySetting = MelodyCheckbox.isOn;
    }

    public void OnBackingSelected()
    {
        AudioOverlord.SetMuteBacking(!BackingCheckbox.isOn);
        UserProfile.Active.UseBacking = BackingCheckbox.isOn;

        // Re-enabling backing brings melody back to the user's last choice; disabling it forces
        // melody off and locks the checkbox.
        if (BackingCheckbox.isOn == true)
        {
            SetInteractableMelodyCheckbox(true);
            MelodySetChecked(lastMelodySetting);
        }
        else
        {
            SetInteractableMelodyCheckbox(false);
            MelodySetChecked(false);
        }
    }

    public void OnAmbientSelected()
    {
        AudioOverlord.SetMuteAmbient(!AmbientCheckbox.isOn);
        UserProfile.Active.UseAmbient = AmbientCheckbox.isOn;
    }

    public void OnSfxSelected()
    {
        AudioOverlord.SetMuteSfx(!SfxCheckbox.isOn);
        UserProfile.Active.UseSfx = SfxCheckbox.isOn;
    }
    #endregion

    public void OnLanguageButtonClick()
    {
        LanguageChooserDialog.Create(ExitFromLanguages);
    }

    public void OnResetButtonClick()
    {
        ConfirmationDialog.Create(Language.Get("flute-master/options-menu/defaults-confirmation"), () =>
        {
            // The audio mutes are reapplied from the checkbox states after the profile reset and
            // UI refresh.
            UserProfile.Active.SetDefaultOptions();
            SetupFromProfile();
            UpdateVampyNamesDisplayOptions();
            UpdateMicrophoneOptions();

            AudioOverlord.SetMuteMelody(!MelodyCheckbox.isOn);
            AudioOverlord.SetMuteBacking(!BackingCheckbox.isOn);
            AudioOverlord.SetMuteAmbient(!AmbientCheckbox.isOn);
            AudioOverlord.SetMuteSfx(!SfxCheckbox.isOn);
            UpdateNeedsRestartWarningVisibility();
        });
    }

    public void OnDeleteButtonClick()
    {
        ConfirmationDialog.Create(Language.Get("flute-master/options-menu/delete-all-dlc-confirmation"),
            () => { MusicDlcManager.DeleteDlcFolder(true); });
    }

    public void OnUnlockButtonClick()
    {
        fullGameInfo.OnBeginUnlock();
    }

    public void OnRefreshLicenseButtonClick()
    {
        fullGameInfo.OnBeginRefreshingLicense();
    }

    /// <summary>
    /// Called when the language dialog closes. It refreshes each control whose labels come from the
    /// language: the language name, the name-display options, the default-device entry and the
    /// full-game info.
    /// </summary>
    private void ExitFromLanguages()
    {
        UpdateLanguageButtonText();
        UpdateVampyNamesDisplayOptions();
        UpdateMicrophoneOptions();
        fullGameInfo.UpdateData();
    }

    #region AtomationCallbacks

    public void OnDelaySliderChange()
    {
        if (!areValueChangeCallbacksEnabled)
        {
            return;
        }

        // The slider snaps to whole numbers, and the handler then rounds to 10 ms steps; the label
        // and profile get the rounded value.
        currentDelay = RoundNum((int)DelaySlider.value, 10);
        delayValueLabel.text = currentDelay + " ms";
        UserProfile.Active.NoteDelay = currentDelay;
        UpdateNeedsRestartWarningVisibility();
    }
    

    public void OnBatSpeedSliderChange()
    {
        if (!areValueChangeCallbacksEnabled)
        {
            return;
        }

        // Speeds are rounded to steps of 5 percent; e.g. a raw 73 becomes 75.
        currentSpeed = RoundNum((int) batSpeedSlider.value, 5);
        batSpeedValueLabel.text = currentSpeed + "%";
        UserProfile.Active.NoteSpeed = currentSpeed;
        UpdateNeedsRestartWarningVisibility();
    }
    
    public void OnMusicSpeedSliderChange()
    {
        if (!areValueChangeCallbacksEnabled)
        {
            return;
        }

        currentMusicSpeed = RoundNum((int) musicSpeedSlider.value, 5);
        musicSpeedValueLabel.text = currentMusicSpeed + "%";
        UserProfile.Active.MusicSpeed = currentMusicSpeed;
        UpdateNeedsRestartWarningVisibility();
    }

    /// <summary>
    /// Rounds to the nearest multiple of `to`, with halves going up. A negative remainder is
    /// shifted into 0 to to-1 first, so negatives round the same way. For example, -247 with step
    /// 10 has C# remainder -7, shifted to 3; 3*2 &lt; 10, so the result is -250. 125 with step 10
    /// has remainder 5, and 10 &lt; 10 is false, so the result is 130.
    /// </summary>
    private int RoundNum(int num, int to)
    {
        int remainder = num % to;
        if (remainder < 0)
        {
            remainder += to;
        }

        if (remainder * 2 < to)
        {
            return num - remainder;
        }

        return num - remainder + to;
    }

    public void OnVampyDisplayDropdownValueChange(int value)
    {
        if (!areValueChangeCallbacksEnabled)
        {
            return;
        }

        UserProfile.Active.VampyNameDisplay = (VampyNameDisplayType) value;
    }
    
    public void OnMicrophoneDropdownValueChange(int value)
    {
        if (!areValueChangeCallbacksEnabled)
        {
            return;
        }

        if (IsMicrophoneChangeAllowed())
        {
            // Index 0 is the default-device entry and is stored as null, the same value that
            // selects index 0 when the list is rebuilt.
            UserProfile.Active.SelectedMicrophone = value == 0 ? null : MicrophoneDropdown.options[value].text;
            currentMicrophone = UserProfile.Active.SelectedMicrophone;
            UpdateNeedsRestartWarningVisibility();
        }
    }

    #endregion

    private void UpdateNeedsRestartWarningVisibility()
    {
        bool needsWarning =
            currentSpeed != originalSpeed
            || currentDelay != originalDelay
            || currentMusicSpeed != originalMusicSpeed
            || currentMicrophone != originalMicrophone;
        
        // Writes only when visibility actually changes.
        if (needsRestartWarningText.enabled != needsWarning)
        {
            needsRestartWarningText.enabled = needsWarning;
        }
    }

    public void OnBackButtonClick()
    {
        // The prompt appears only if the screen was opened during play and the input type differs
        // from the one recorded in Setup. Confirming closes the menu and reloads the play-song
        // scene.
        if (isInsideGame && UserProfile.Active.GameInputType != gameInputTypeOnStart)
        {
            ConfirmationDialog.Create(
                Language.Get("exit-because-game-input-type-changed"), 
                () =>
                {
                    StartCoroutine(DelayedClose());
                    SceneLoader.LoadScene(SceneId.Game_PlaySongScreen, createsLoadingSession: false);
                }
            );
        }
        else
        {
            StartCoroutine(DelayedClose());
        }
    }

    private IEnumerator DelayedClose()
    {
        // Runs after the current frame finishes. The profile is saved before the object is
        // destroyed, and OnExit runs last.
        yield return new WaitForEndOfFrame();
        UserProfile.Save();
        InputContext.Disable();
        Destroy(gameObject);
        OnExit?.Invoke();
    }

    void UpdateLanguageButtonText()
    {
        languageText.text = Language.CurrentZone.ToNativeName();
    }

    #region ActivateNoteRecorder

    public void OnNoRecorderModeButtonClick(bool enabled)
    {
        if (!areValueChangeCallbacksEnabled)
        {
            return;
        }

        // The toggle is put back to its old state with handlers off, so this change does not
        // re-enter the handler. The new state is applied only on confirm, through
        // SetupGameInputTypeFromProfile; cancelling just turns handlers back on.
        areValueChangeCallbacksEnabled = false;
        noRecorderModeToggle.isOn = !enabled;
        
        var message = enabled
            ? Language.Get("activate-no-recorder-mode")
            : Language.Get("activate-recorder-mode");

        // Here enabled means "no recorder", so it maps to Buttons.
        var gameInputType = enabled ? GameInputType.Buttons : GameInputType.Recorder;
        
        ConfirmationDialog.Create(message, () =>
                { ChangeGameInputType(gameInputType); },
            () => { areValueChangeCallbacksEnabled = true; });
    }

    private void ChangeGameInputType(GameInputType gameInputType)
    {
        UserProfile.Active.GameInputType = gameInputType;
        UserProfile.Active.LoadScores();
        SetupGameInputTypeFromProfile();

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, Buttons mode forces melody on; Recorder mode restores the user's last
            // melody choice.
            MelodySetChecked(gameInputType == GameInputType.Buttons || lastMelodySetting);
        }

        areValueChangeCallbacksEnabled = true;
    }

    private void SetupGameInputTypeFromProfile()
    {
        // Recorder-only objects are shown for Recorder, and the others for any other input type.
        noRecorderModeToggle.isOn = UserProfile.Active.GameInputType == GameInputType.Buttons;
        
        var gameInputType = UserProfile.Active.GameInputType;
        foreach (var recorderObject in recorderModeObjects)
        {
            recorderObject.SetActive(gameInputType == GameInputType.Recorder);
        }
        foreach (var noRecorderObject in noRecorderModeObjects)
        {
            noRecorderObject.SetActive(gameInputType != GameInputType.Recorder);
        }
    }

    #endregion

    #region MicrophoneSettings

    private bool IsMicrophoneChangeAllowed()
    {
        return true;
    }

    #endregion

}
