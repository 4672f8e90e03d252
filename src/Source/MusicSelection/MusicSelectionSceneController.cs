/*
 * Drives the music selection scene. It switches between a scrolling main song list and a
 * cover-flow of downloadable packs, slides a sheet menu in when a song is picked, and shows
 * one-time dialogs on entry. Start wires the buttons. Setup then records the scroll ("papyrus")
 * open layout before collapsing it, builds the list and sheet, and calls SwitchMusicList to
 * restore whichever list was shown last. SwitchMusicList disables input and hides the buttons;
 * OpenMainList or OpenDlcList then chains DOTween sequences whose final callbacks set
 * musicSelectionMenuState and reveal the buttons for that list. OnSheetButtonClick and
 * ExitFromMusicSheetMenu read that state to choose which panel to push away and bring back,
 * keeping its X position between the two calls.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MusicSelectionSceneController : MonoBehaviour
{
	[Header("Prefabs")]
	[SerializeField] private MusicList musicListPrefab;
	[SerializeField] private MusicSheetController sheetMenuPrefab;

	[Header("References")]
	[SerializeField] private CoverFlow coverFlow;
	[SerializeField] private GameObject coverFlowGameObject;
	[SerializeField] private CoverDetails coverDetails;
	[SerializeField] private Transform coverDetailsTransform;
	[Space]
	[SerializeField] private RectTransform globalObjectsParent;

	[Header("Buttons")]
	[SerializeField] private Button sceneBackButton;
	[SerializeField] private Button switchToRecorderModeButton;
	[SerializeField] private Button dlcListButton;
	[SerializeField] private Button mainListButton;
	[SerializeField] private Button clearTransactionsButton;
	[SerializeField] private Button newPurchaseInformationButton;

	[Space]
	[SerializeField] private Toggle customListToggle;
	[SerializeField] private Slider autoPlaySlider;

	[Space]
	[SerializeField] private Image purchaseInformationImage;
	[SerializeField] private TextMeshProUGUI purchaseInformationText;

	[Header("Main Music List References")]
	[SerializeField] private RectTransform mainListMovableParent;
	[SerializeField] private RectTransform papyrusTop;
	[SerializeField] private RectTransform papyrusBottom;
	[SerializeField] private RectTransform mask;
	[SerializeField] private RectTransform musicListParent;
	private MusicList mainMusicList;

	private MusicSheetController musicSheetController;

	private float coverDetailsOriginalX;
	private float musicSelectionOriginalX;

	/// <summary>
	/// Changed only inside the completion callbacks of OpenMainList and OpenDlcList, so while a
	/// switch is still animating it holds the previous list's value, and the sheet handlers act on
	/// that.
	/// </summary>
	private MusicSelectionMenuState musicSelectionMenuState = MusicSelectionMenuState.MainList;
	private enum MusicSelectionMenuState
	{
		MainList,
		DlcList
	}

	private PackInfo newPurchasePackInfo;

	/// <summary>
	/// Horizontal local distance used to push panels off to the left and to park the sheet menu off
	/// to the right; the sheet opens by moving from this X to 0.
	/// </summary>
	private const float MenuMoveDelta = 2200f;
	private const float MenuMoveDuration = 0.2f;
	private const float MenuScaleDuration = 0.2f;

	private const float ButtonsDisappearDuration = 0.2f;

	private const float PapyrusOpenDuration = 1f;
	private const float PapyrusCloseDuration = 0.5f;

	/// <summary>
	/// Open values are read from the scene layout by SetupPapyrus before it collapses the scroll,
	/// so SetupPapyrus must run before any OpenPapyrus call.
	/// </summary>
	private float papyrusTopOpenY;
	private float papyrusBottomOpenY;
	private float maskSizeDeltaOpenY;

	private const float papyrusTopClosedY = 45f;
	private const float papyrusBottomClosedY = -45f;
	private const float maskSizeDeltaClosedY = 70f;

	private void Awake()
	{
		// OnDestroy removes exactly these handlers, so the event bus and the cover flow stop
		// calling into this controller once it is destroyed.
		Events.AddListener<SheetButtonClickEvent>(OnSheetButtonClick);

		coverFlow.OnEnterCoverDetails += OnEnterCoverDetails;
		coverFlow.OnExitCoverDetails += OnExitCoverDetails;
	}

	private void OnDestroy()
	{
		Events.RemoveListener<SheetButtonClickEvent>(OnSheetButtonClick);

		coverFlow.OnEnterCoverDetails -= OnEnterCoverDetails;
		coverFlow.OnExitCoverDetails -= OnExitCoverDetails;
	}

	private void Start()
	{
		SetupButtons();
		// Setup builds mainMusicList before it calls SwitchMusicList, which disables that list's
		// input; the list must therefore exist first.
		Setup();

		CheckLicenseExpirationDates();
	}

	private void SetupButtons()
	{
		sceneBackButton.onClick.AddListener(GoToPreviousScene);
		switchToRecorderModeButton.onClick.AddListener(SwitchToRecorderMode);
		dlcListButton.onClick.AddListener(GoToDlcList);
		mainListButton.onClick.AddListener(GoToMainList);

		customListToggle.onValueChanged.AddListener(ToggleCustomList);

		clearTransactionsButton.onClick.AddListener(ClearTransactions);
		newPurchaseInformationButton.onClick.AddListener(GoToNewPurchase);
	}

	private void GoToPreviousScene()
	{
		SceneLoader.LoadScene(SceneId.MainMenu);
	}

	private void SwitchToRecorderMode()
	{
		ConfirmationDialog.Create(Language.Get("activate-recorder-mode"), () =>
		{
			UserProfile.Active.GameInputType = GameInputType.Recorder;
			UserProfile.Save();

			UserProfile.Active.LoadScores();
			SceneLoader.LoadScene(SceneId.SongSelect);
		});
	}

	private void GoToDlcList()
	{
		// Sends a pointer-exit so the button leaves its hovered state before SwitchMusicList
		// deactivates it.
		MouseSimulator.SimulatePointerExit(dlcListButton.gameObject);
		SwitchMusicList(false);
		mainMusicList.ExitMusicList();

		// Sets the new-purchase button's local X to its own rect width.
		RectTransform transform = (RectTransform)newPurchaseInformationButton.transform;
		transform.SetLocalPositionX(transform.rect.width);
	}

	private void GoToMainList()
	{
		MouseSimulator.SimulatePointerExit(mainListButton.gameObject);
		SwitchMusicList(true);
		mainMusicList.RefreshSelectedObject();

		// Cover details hold no music list until a pack has been opened, so the list can be null
		// here.
		if (coverDetails.MusicList != null)
			coverDetails.MusicList.ExitMusicList();
	}

	private void ToggleCustomList(bool value)
	{
		// Toggle on loads the Custom group; toggle off returns to Main.
		mainMusicList.SetMusicList(value ? SongGroup.Custom : SongGroup.Main);
	}

	private void AutoPlaySliderValueChanged(float value)
	{
		Overlord.AutoPlayType = (AutoPlayType)value;
	}

	private void ClearTransactions()
	{

	}

	private void GoToNewPurchase()
	{
		// Stores the advertised pack in the shared Overlord state before the pack list is opened.
		Overlord.PackInfo = newPurchasePackInfo;
		GoToDlcList();
	}

	private void Setup()
	{
		SetupPapyrus();

		Overlord.SongInfos = null;

		// The store refresh is requested only in builds with internet, and only while the DLC list
		// has not yet been updated.
		if (!Defines.NO_INTERNET_VERSION && !MusicDlcManager.HasUpdatedDlcList())
			MusicDlcManager.UpdateStore();

		// The recorder-mode button is shown only to profiles that use Buttons input.
		switchToRecorderModeButton.gameObject.SetActive(UserProfile.Active.GameInputType == GameInputType.Buttons);

		CreateMusicList();
		CreateMusicSheet();

		// The short-circuit means no-internet builds never call SetupNewPurchaseInformation, so
		// newPurchasePackInfo stays null and OpenMainList keeps the button hidden.
		if (Defines.NO_INTERNET_VERSION || !SetupNewPurchaseInformation())
			newPurchaseInformationButton.gameObject.SetActive(false);

		// LastMusicListWasDlc chooses the list to restore. skipAnimations completes the built
		// sequence at once instead of letting it play.
		SwitchMusicList(!Overlord.LastMusicListWasDlc, true);

		// The flag is consumed: the message shows once, then the flag is reset.
		if (Overlord.NewLevelUnlocked)
		{
			showNewLevelUnlockedMessage();
			Overlord.NewLevelUnlocked = false;
		}

		// Shown once, the first time progress reaches 10 or more, then the flag is cleared and
		// saved.
		if (UserProfile.Active.IsFirstTimeBonusMusics && UserProfile.Active.SongLevelProgress >= 10) // display of new bonus music info
		{
			InformationDialog.Create(Language.Get("flute-master/music-selection/new-bonus-music"));
			UserProfile.Active.IsFirstTimeBonusMusics = false;
			UserProfile.Save();
		}

		if (UserProfile.Active.IsFirstTime)
		{
			UserProfile.Active.IsFirstTime = false;
			UserProfile.Save();
		}
	}

	/// <summary>
	/// Shows each expiry message at most once, because the matching flag is set after the message
	/// is shown. If the main license message fires, the method returns, so the DLC check waits for
	/// a later visit. The main-license dialog is given a callback that opens the full-version
	/// unlock dialog.
	/// </summary>
	private static void CheckLicenseExpirationDates()
	{
		//
		// "Main license" expiration check
		//

		if (!Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage && Userdata.HasLicenseExpired())
		{
			InformationDialog.Create(string.Format(Language.Get("key-checker/expired-on-date"), Userdata.License.ExpirationDate.Value.ToString("yyyy/MM/dd")), null,
			() =>
			{
				UnlockFullVersionDialogBase.Create();
			});

			Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage = true;
			Userdata.UpdateAppFeatures();

			return;
		}

		//
		// DLC access expiration check
		//

		if (!Userdata.LicenseDynamicData.HasShownDlcExpiredMessage && Userdata.HasLicenseFeature(LicenseFeatures.DlcAccess) && Userdata.HasAllDlcAccessExpired())
		{
			InformationDialog.Create(string.Format(Language.Get("key-checker/expired-dlc-on-date"), Userdata.License.DlcExpirationDate.Value.ToString("yyyy/MM/dd")));

			Userdata.LicenseDynamicData.HasShownDlcExpiredMessage = true;
			Userdata.Save();
		}
	}

	private void SetupPapyrus()
	{
		// Captures the designed open layout, then collapses both scroll ends and the mask height
		// to the closed values. The mask keeps its width.
		papyrusTopOpenY = papyrusTop.localPosition.y;
		papyrusBottomOpenY = papyrusBottom.localPosition.y;
		maskSizeDeltaOpenY = mask.sizeDelta.y;

		papyrusTop.SetLocalPositionY(papyrusTopClosedY);
		papyrusBottom.SetLocalPositionY(papyrusBottomClosedY);
		mask.sizeDelta = new Vector2(mask.sizeDelta.x, maskSizeDeltaClosedY);
	}

	private static void showNewLevelUnlockedMessage()
	{
		// A locked app whose progress has passed the last trial level gets the full-game dialog
		// instead of the unlock message.
		if (!Userdata.HasFeature(AppFeatures.Unlocked) && UserProfile.Active.SongLevelProgress > ProtectedData.GetLastTrialSongLevel())
		{
			FullGameFeaturesDialog.Create();
		}
		else
		{
			// The AudioSource is attached to the dialog's own object, so the unlock sound plays
			// from it.
			AudioSource source = InformationDialog.Create(Language.Get("flute-master/music-selection/songs-unlocked")).gameObject.AddComponent<AudioSource>();
			source.clip = Resources.Load<AudioClip>("Sounds/Unlock");
			source.Play();
		}
	}

	private void CreateMusicList()
	{
		mainMusicList = Instantiate(musicListPrefab);
		// Passing false keeps the prefab's local layout under the new parent rather than its world
		// position.
		mainMusicList.transform.SetParent(musicListParent, false);

		mainMusicList.SetMusicList(SongGroup.Main);
	}

	private void CreateMusicSheet()
	{
		musicSheetController = Instantiate(sheetMenuPrefab);
		// Parks the sheet at X = MenuMoveDelta, as ExitFromMusicSheetMenu does, but with zero
		// duration.
		musicSheetController.MoveSheet(MenuMoveDelta, 0, 0, 0);
		musicSheetController.OnExit += ExitFromMusicSheetMenu;
	}

	/// <summary>
	/// Returns true only when progress is above 3, a latest pack id exists, that pack is unvisited,
	/// it loads, and it is not owned. Only then are the text and cover filled in.
	/// </summary>
	private bool SetupNewPurchaseInformation()
	{
		if (UserProfile.Active.SongLevelProgress <= 3)
			return false;

		string packID = MusicDlcManager.GetLatestPackId();
		if (string.IsNullOrEmpty(packID) || VisitedPacksData.HasVisitedPack(packID))
			return false;

		newPurchasePackInfo = PackInfo.LoadSingle(packID);
		if (newPurchasePackInfo == null)
			return false;

		if (Userdata.HasSpecificDlc(packID))
			return false;

		// The TextMeshPro size tag draws the pack name at 150% between the two localized lines.
		purchaseInformationText.text = Language.Get("additional-gallery-purchase-information") + "\n" +
									   "<size=150%>" + newPurchasePackInfo.GetTranslatedName() + "</size>\n" +
									   Language.Get("additional-gallery-purchase-available");

		purchaseInformationImage.sprite = MusicDlcManager.GetCoverFront(packID);

		return true;
	}

	private void SwitchMusicList(bool isMainList, bool skipAnimations = false)
	{
		// Both lists lose input here; OpenMainList or OpenDlcList re-enables only the one being
		// shown.
		mainMusicList.InputContext.Disable();
		coverFlow.InputContext.Disable();

		// Disabling all because after setting LastMusicListWasDlc it would possibly be needed other way
		sceneBackButton.gameObject.SetActive(isMainList);
		mainListButton.gameObject.SetActive(false);
		dlcListButton.gameObject.SetActive(false);
		newPurchaseInformationButton.gameObject.SetActive(false);
		customListToggle.gameObject.SetActive(false);
		autoPlaySlider.gameObject.SetActive(false);

		// Persisted so that the next Setup reopens this same list.
		Overlord.LastMusicListWasDlc = !isMainList;

		Sequence sequence = isMainList ? OpenMainList() : OpenDlcList();
		if (skipAnimations)
			sequence.Complete();
	}

	private Sequence OpenMainList()
	{
		mainMusicList.InputContext.Enable();

		// Closes the cover flow first. The callback then swaps visibility and resets the scroll,
		// and the main list slides to X 0 while scaling to 1.3, the two tweens joined to run
		// together.
		coverFlow.Cleanup();
		Sequence sequence = coverFlow.AnimateCloseCoverFlow();

		sequence.AppendCallback(() =>
		{
			coverFlowGameObject.SetActive(false);
			mainListMovableParent.gameObject.SetActive(true);
			mainMusicList.ResetScroll();
		});

		sequence.Append(mainListMovableParent.DOAnchorPosX(0f, MenuMoveDuration));
		sequence.Join(mainListMovableParent.DOScale(1.3f, MenuScaleDuration));
		// The papyrus opens only after the slide. Buttons appear when it finishes, and the
		// purchase button rechecks visited and owned status, since either may have changed in the
		// pack list.
		sequence.AppendCallback(() =>
		{
			OpenPapyrus().OnComplete(() =>
			{
				musicSelectionMenuState = MusicSelectionMenuState.MainList;

				dlcListButton.gameObject.SetActive(!Defines.NO_INTERNET_VERSION);
				newPurchaseInformationButton.gameObject.SetActive(newPurchasePackInfo != null && !VisitedPacksData.HasVisitedPack(newPurchasePackInfo.Id) && !Userdata.HasSpecificDlc(newPurchasePackInfo.Id));
			});
		});

		return sequence;
	}

	private Sequence OpenDlcList()
	{
		coverFlow.InputContext.Enable();
		Sequence sequence = ClosePapyrus();

		// Insert times are absolute within the sequence. With a 0.5 close, the slide starts at
		// about 0.333 and the scale-to-zero at 0.5, each lasting 0.2, so the sequence ends at 0.7.
		sequence.Insert(PapyrusCloseDuration / 1.5f, mainListMovableParent.DOLocalMoveX(-MenuMoveDelta, MenuMoveDuration));
		sequence.Insert(PapyrusCloseDuration, mainListMovableParent.DOScale(0f, MenuScaleDuration));

		// Once the main list is hidden, the cover flow is set up and animated open. Only after
		// that does the state become DlcList. If cover details are already open, interaction is
		// disabled instead of showing the main-list button.
		sequence.OnComplete(() =>
		{
			coverFlowGameObject.SetActive(true);
			coverFlow.Setup();
			coverFlow.AnimateOpenCoverFlow().OnComplete(() =>
			{
				musicSelectionMenuState = MusicSelectionMenuState.DlcList;
				coverFlow.ShowInformationForSelectedCover();
				mainListMovableParent.gameObject.SetActive(false);

				if (coverFlow.AreCoverDetailsOpen)
					coverFlow.DisableInteraction();
				else
					mainListButton.gameObject.SetActive(true);
			});
		});

		return sequence;
	}

	private void OnSheetButtonClick(SheetButtonClickEvent ev)
	{
		// Clicks are ignored while the sheet is still animating, which prevents overlapping open
		// and close tweens.
		if (musicSheetController.IsMoving())
			return;

		musicSheetController.InputContext.Enable();
		musicSheetController.gameObject.SetActive(true);
		musicSheetController.LoadSong(ev.songInfo);

		musicSheetController.MoveSheet(0f, 1f, MenuMoveDuration, 1);

		globalObjectsParent.DOLocalMoveX(-MenuMoveDelta, MenuMoveDuration);
		globalObjectsParent.DOScale(0f, MenuScaleDuration);

		switch (musicSelectionMenuState)
		{
			case MusicSelectionMenuState.MainList:

				// Saves the current X so ExitFromMusicSheetMenu can slide the list back exactly
				// there.
				musicSelectionOriginalX = mainListMovableParent.transform.localPosition.x;

				mainListMovableParent.DOLocalMoveX(-MenuMoveDelta, MenuMoveDuration);
				mainListMovableParent.DOScale(0f, MenuScaleDuration);

				break;
			case MusicSelectionMenuState.DlcList:

				coverDetailsOriginalX = coverDetailsTransform.localPosition.x;
				// The cover flow fades out over half of ButtonsDisappearDuration, that is 0.1.
				coverFlow.CanvasGroup.DOFade(0f, ButtonsDisappearDuration / 2f);

				coverDetailsTransform.DOLocalMoveX(-MenuMoveDelta, MenuMoveDuration);
				coverDetailsTransform.DOScale(0f, MenuScaleDuration);

				break;
		}
	}

	private void ExitFromMusicSheetMenu()
	{
		// Same guard as on opening: the exit is ignored mid-animation.
		if (musicSheetController.IsMoving())
			return;

		musicSheetController.InputContext.Disable();

		musicSheetController.MoveSheet(MenuMoveDelta, 0f, MenuMoveDuration, 0);

		globalObjectsParent.DOLocalMoveX(0f, MenuMoveDuration);
		globalObjectsParent.DOScale(1f, MenuScaleDuration);

		switch (musicSelectionMenuState)
		{
			case MusicSelectionMenuState.MainList:
				mainMusicList.RefreshSelectedObject();

				mainListMovableParent.DOLocalMoveX(musicSelectionOriginalX, MenuMoveDuration);
				mainListMovableParent.DOScale(1.3f, MenuScaleDuration);

				break;
			case MusicSelectionMenuState.DlcList:

				// The cover details list is refreshed only if that panel is active.
				if (coverDetailsTransform.gameObject.activeSelf)
					coverDetails.MusicList.RefreshSelectedObject();

				// Fades back in over 0.1 after a 0.1 delay, so the fade-in starts halfway through
				// the panel's return.
				coverFlow.CanvasGroup.DOFade(1f, ButtonsDisappearDuration / 2f).SetDelay(ButtonsDisappearDuration / 2f);

				coverDetailsTransform.DOLocalMoveX(coverDetailsOriginalX, MenuMoveDuration);
				coverDetailsTransform.DOScale(1f, MenuScaleDuration);

				break;
		}
	}

	private void OnEnterCoverDetails()
	{
		coverDetails.InputContext.Enable();
		coverDetails.MusicList.InputContext.Enable();

		// The recorder button is faded only for Buttons input, the only case in which Setup shows
		// it.
		if (UserProfile.Active.GameInputType == GameInputType.Buttons)
			switchToRecorderModeButton.targetGraphic.DOFade(0, ButtonsDisappearDuration).OnComplete(() =>
			{
				switchToRecorderModeButton.gameObject.SetActive(false);
			});

		// The button is deactivated only after its fade ends, so the fade stays visible.
		mainListButton.targetGraphic.DOFade(0, ButtonsDisappearDuration).OnComplete(() =>
		{
			mainListButton.gameObject.SetActive(false);
		});
	}

	private void OnExitCoverDetails()
	{
		coverDetails.InputContext.Disable();
		coverDetails.MusicList.InputContext.Disable();

		coverDetails.MusicList.ExitMusicList();

		// Reactivated before fading in; a tween on an inactive object would not be seen.
		mainListButton.gameObject.SetActive(true);
		mainListButton.targetGraphic.DOFade(1, ButtonsDisappearDuration);

		if (UserProfile.Active.GameInputType == GameInputType.Buttons)
		{
			switchToRecorderModeButton.gameObject.SetActive(true);
			switchToRecorderModeButton.targetGraphic.DOFade(1, ButtonsDisappearDuration);
		}
	}

	private Sequence OpenPapyrus()
	{
		return AnimatePapyrus(papyrusTopOpenY, papyrusBottomOpenY, maskSizeDeltaOpenY, PapyrusOpenDuration);
	}

	private Sequence ClosePapyrus()
	{
		return AnimatePapyrus(papyrusTopClosedY, papyrusBottomClosedY, maskSizeDeltaClosedY, PapyrusCloseDuration);
	}

	/// <summary>
	/// The three tweens are joined, so both scroll ends and the mask height move together over one
	/// duration, with OutBounce as the default ease.
	/// </summary>
	private Sequence AnimatePapyrus(float topPapyrusY, float bottomPapyrusY, float maskSizeDeltaY, float tweenDuration, Ease ease = Ease.OutBounce)
	{
		return DOTween.Sequence()
					  .Join(papyrusTop.DOLocalMoveY(topPapyrusY, tweenDuration).SetEase(ease))
					  .Join(papyrusBottom.DOLocalMoveY(bottomPapyrusY, tweenDuration).SetEase(ease))
					  .Join(mask.DOSizeDelta(new Vector2(mask.sizeDelta.x, maskSizeDeltaY), tweenDuration).SetEase(ease));
	}
}
