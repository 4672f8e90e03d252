/*
 * Drives a horizontally scrolling carousel of downloadable pack covers. Covers are built from the
 * pack list and scrolled by scrubbing a shared CoverFlowAnimation timeline, where each cover takes
 * 1.5 seconds. Keys, the mouse wheel, clicks and drags all end in gotoAnimationPosition, which
 * moves the timeline and derives the selected index. That index's setter restacks sibling order so
 * the selected cover draws on top. A polling coroutine tracks downloads, builds covers once packs
 * arrive and shows an update button or a failure dialog. Clicking the front cover slides in a
 * details panel behind a dimming blocker, and canClick and canDragCovers gate input during every
 * animation.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls all the CoverObject instances and coverflow animation.
/// </summary>
public class CoverFlow : MonoBehaviour, IInputMapper {
    /// <summary>
    /// Raised at the end of animateEnterCoverDetails, after the enter tweens have been started.
    /// </summary>
    public event Action OnEnterCoverDetails = delegate { };

    /// <summary>
    /// Raised first in animateExitCoverDetails, before any exit tween starts.
    /// </summary>
    public event Action OnExitCoverDetails = delegate { };

    /// <summary>
    /// Set true in OpenCoverDetails and false in closeCoverDetails. While it is true, arrow keys,
    /// the wheel and Enter are refused, and a cover click closes the details instead.
    /// </summary>
    public bool AreCoverDetailsOpen { get; private set; }

    [Header("Prefabs")]
    [SerializeField]
    private CoverObject CoverPrefab;

    [SerializeField]
    private GameObject UpdatingStorePrefab;

    [Header("References")]
    [SerializeField]
    private RectTransform Panel;

    [SerializeField]
    private RectTransform CoversParent;

    [SerializeField]
    private Button UpdatePacksButton;

    [SerializeField]
    private Button coverDetailsBackButton;

    [SerializeField]
    private Transform downloadingIndicator;

    [SerializeField]
    private CoverDetails CoverDetails;

    /// <summary>
    /// Parked off-screen at x 1500 and scale zero on first initialization; the enter animation
    /// brings it back to the stored original x.
    /// </summary>
    [SerializeField]
    private RectTransform coverDetailsTransform;

    [SerializeField]
    private Image backgroundImage;

    /// <summary>
    /// Full-screen image that dims the covers behind the details panel and, only while details are
    /// open, catches clicks through raycastTarget.
    /// </summary>
    [SerializeField]
    private Image blockerImage;

    /// <summary>
    /// Overwritten in FirstTimeInitialize with the CanvasGroup on Panel, then faded to show or hide
    /// the whole carousel.
    /// </summary>
    public CanvasGroup CanvasGroup;

    public InputContextComponent InputContext;

    [Header("Animation")]
    [SerializeField]
    private CoverFlowAnimation coverFlowAnimation;

    /// <summary>
    /// Average drag velocity, in timeline seconds per second, above which a release keeps sliding
    /// with inertia instead of snapping straight to the nearest cover.
    /// </summary>
    private const float VelocityInertia = 4f;
    /// <summary>
    /// Divides the inertia velocity into a per-step offset; a velocity of 10 moves the timeline 0.1
    /// seconds on each fixed update.
    /// </summary>
    private const float VelocityMultiplier = 100f;
    private const Ease VelocityEase = Ease.OutQuad;

    private float originalCoverDetailsPositionX;
    /// <summary>
    /// Cover whose details are shown. It is lifted out of CoversParent while open and is read by
    /// OnBlockerClick and the label and rotation helpers, so it must be set before those run.
    /// </summary>
    private CoverObject openCover;

    /// <summary>
    /// canClick blocks clicks, keys and the wheel during animations and drags, and canDragCovers
    /// blocks drag handling. Each animation clears them and its completion callback sets them back.
    /// </summary>
    private bool canClick = true;
    private bool canDragCovers = true;

    /// <summary>
    /// Our current cover index position.
    /// </summary>
    private int _selectedCoverIndex;

    /// <summary>
    /// Changing the index moves the covers passed over to the end of CoversParent in travel order,
    /// so the new selection ends up drawn on top. From 2 to 4, covers 3 then 4 go last; from 4 to
    /// 1, covers 3, 2, then 1. Values must be valid coverList indices, and setting the same value
    /// does nothing.
    /// </summary>
    private int SelectedCoverIndex {
        get {
            return _selectedCoverIndex;
        }
        set {
            if (_selectedCoverIndex == value) {
                return;
            }
            //*****This move the Object to last index of Parent "ordering it based in last child selected".
            if (value > _selectedCoverIndex) { //Selected NEXT
                for (int i = _selectedCoverIndex + 1; i <= value; ++i) {
                    coverList[i].transform.SetAsLastSibling();
                }
            }
            else {  ////Selected PREVIOUS
                for (int i = _selectedCoverIndex - 1; i >= value; --i) {
                    coverList[i].transform.SetAsLastSibling();
                }
            }
            _selectedCoverIndex = value;
        }
    }

    /// <summary>
    /// Number of covers.
    /// </summary>
    private int numberOfCovers;

    /// <summary>
    /// Covers in index order, matching CoverObject.Index. Unlike the CoversParent children, this
    /// order never changes, so it serves lookups by index.
    /// </summary>
    private List<CoverObject> coverList;

    /// <summary>
    /// Kept so that a new drag, a key press or a click can kill or finish a running inertia, snap
    /// or fan-out animation.
    /// </summary>
    private Tweener inertiaTween;
    private Tweener snapToCoverTween;
    private Sequence openCoverFlowSeq;

    /// <summary>
    /// Shown instead of covers when none exist; it is created on demand and destroyed once covers
    /// appear.
    /// </summary>
    private TextMeshProUGUI backgroundInfoText;

    /// <summary>
    /// Lets only one checkDownloads loop run at a time.
    /// </summary>
    private bool isCheckingDownloads;

    /// <summary>
    /// Ring buffer holding the last five drag velocity samples; -1 marks an unused slot and ends
    /// averaging in onEndDragCovers.
    /// </summary>
    private float[] velocityPath = new float[listPathLength];
    private float lastMousePositionX;
    private bool isInitialized;
    /// <summary>
    /// Counts consecutive polling runs that ended without an updated DLC list; a successful run
    /// resets it to zero.
    /// </summary>
    private int dlcListFailedCount;
    /// <summary>
    /// Accumulates pack failures across polls and drops to zero on any poll with no failed pack.
    /// </summary>
    private int packsFailedCount;
    private int currentIndexPath;
    private float diffMousePositionXVelocityTimer;
    private float lastTimeVelocityTimer;

    /// <summary>
    /// Layout steps used when building covers: cover i starts at x 400i and z 400i, rotated 20
    /// degrees about y unless it is the first.
    /// </summary>
    protected const float offsetPosX = 400f;
    protected const float offsetTransitionPosX = 20f;
    protected const float offsetPosZ = 400f;
    protected const float coverRotateY = 20f;
    /// <summary>
    /// Timeline length per cover: cover n is centred at time 1.5n, so the selected index is elapsed
    /// / 1.5, rounded.
    /// </summary>
    private const float animationCoverDuration = 1.5f;
    private const float animationOpenCoverDetailsDuration = 0.5f;
    private const float animationExitCoverDetailsDuration = 0.25f;
    private const float animationFadeCoverFlowDuration = 0.3f;
    private const float animationOpenCoverFlowDuration = 0.5f;
    private const float animationCloseCoverFlowDuration = 0.5f;
    /// <summary>
    /// Combined darkness of blocker plus background, held constant by
    /// updateBackgroundAlphaBasedOnBlocker.
    /// </summary>
    private const float backgroundTintAlpha = 0.59f;
    private const float coverDetailsOutsideScreenX = 1500f;
    private const int listPathLength = 5;
    /// <summary>
    /// Minimum time between velocity samples, so each sample spans at least a thirtieth of a second
    /// of movement.
    /// </summary>
    private const float velocityPathTimerInterval = 1 / 30f;
    private const float minVelocityInertia = 1f;
    private const float inertiaDuration = 1f;
    /// <summary>
    /// Scales a drag measured in screen widths into timeline seconds; dragging a full screen width
    /// moves the timeline 5.5 seconds.
    /// </summary>
    private const float mouseStrength = 5.5f;

    private int focusDepth;

    /// <summary>
    /// Prepares the carousel each time it is shown. The welcome dialog appears once per profile,
    /// and covers are built on the first call and only re-sorted by depth later. It then opens a
    /// pack requested through Overlord, starts download polling and subscribes input handlers.
    /// Calling it twice without Cleanup attaches the C# event handlers twice.
    /// </summary>
    public void Setup() {
        if (UserProfile.Active.IsFirstTimeOpenCoverFlow) {
            WelcomeCoverFlowDialog.Create(CreateWelcomeText(), null);
            UserProfile.Active.IsFirstTimeOpenCoverFlow = false;
            UserProfile.Save();
        }

        if (!isInitialized) {
            FirstTimeInitialize();
        }
        else {
            selectionSortTransformsInParent(CoversParent);
        }

        openPackSetInOverlord();

        StartCoroutine(checkDownloads());

        Events.AddListener<OnBeginDragCoversEvent>(onBeginDragCovers);
        Events.AddListener<OnDragCoversEvent>(onDragCovers);
        Events.AddListener<OnEndDragCoversEvent>(onEndDragCovers);
        Events.AddListener<OnClickCoverEvent>(onClickCover);

        CoverDetails.OnDownloadStarted += onDownloadStarted;
        CoverDetails.OnDeleteCover += onDeleteCover;

        enabled = true;
        GetComponent<InputContextComponent>().Enable();
    }

    /// <summary>
    /// Reverses Setup's subscriptions and disables both Update and the input context. Removing C#
    /// event handlers that were never added is harmless, so OnDestroy can call this
    /// unconditionally.
    /// </summary>
    public void Cleanup() {
        Events.RemoveListener<OnBeginDragCoversEvent>(onBeginDragCovers);
        Events.RemoveListener<OnDragCoversEvent>(onDragCovers);
        Events.RemoveListener<OnEndDragCoversEvent>(onEndDragCovers);
        Events.RemoveListener<OnClickCoverEvent>(onClickCover);

        CoverDetails.OnDownloadStarted -= onDownloadStarted;
        CoverDetails.OnDeleteCover -= onDeleteCover;

        enabled = false;
        GetComponent<InputContextComponent>().Disable();
    }

    private void OnDestroy() {
        Cleanup();
    }

    /// <summary>
    /// Runs once, guarded by isInitialized. It wires the buttons, builds the covers, refreshes the
    /// store, and parks the details panel off-screen at zero scale after remembering its on-screen
    /// x.
    /// </summary>
    private void FirstTimeInitialize() {
        CanvasGroup = Panel.GetComponent<CanvasGroup>();

        // Update Button.
        UpdatePacksButton.onClick.AddListener(UpdatePacks);

        // The back button is ignored while an animation holds canClick false.
        coverDetailsBackButton.onClick.AddListener(() => { if (canClick) { closeCoverDetails(); } });

        instantiateCovers();

        MusicDlcManager.UpdateStore();

        Vector2 coverDetailsPosition = coverDetailsTransform.anchoredPosition;
        originalCoverDetailsPositionX = coverDetailsPosition.x;
        coverDetailsPosition.x = coverDetailsOutsideScreenX;
        coverDetailsTransform.anchoredPosition = coverDetailsPosition;
        coverDetailsTransform.localScale = Vector3.zero;

        isInitialized = true;
    }

    /// <summary>
    /// Update runs only while enabled, which Setup and Cleanup toggle.
    /// </summary>
    private void Update() {
        updateDownloadIndicator();
    }

    /// <summary>
    /// Arrow keys and the wheel move one cover, and Enter opens the selected one. Each handler
    /// returns false without acting while details are open or input is blocked.
    /// </summary>
    public void Register(IInputContext context) {
        context.AddKeyListener(KeyCode.LeftArrow, KeyState.PressedThisFrame, CheckInputDirectionalArrows);
        context.AddKeyListener(KeyCode.RightArrow, KeyState.PressedThisFrame, CheckInputDirectionalArrows);
        context.AddKeyListener(KeyCode.KeypadEnter, KeyState.PressedThisFrame, CheckInputEnter);
        context.AddKeyListener(KeyCode.Return, KeyState.PressedThisFrame, CheckInputEnter);
        context.AddAxisListener("Mouse ScrollWheel", CheckMouseWheelMovement);
    }

    private bool CheckMouseWheelMovement(string axis, float value) {
        if (AreCoverDetailsOpen || !canClick) {
            return false;
        }

        // A negative wheel value goes to the previous cover and a positive one to the next; zero
        // moves nothing but still reports the input as handled.
        if (value < 0) {
            MoveCoverFlowLeft();
        }
        else if (value > 0) {
            MoveCoverFlowRight();
        }

        return true;
    }

    private bool CheckInputDirectionalArrows(KeyCode key, KeyState state) {
        if (AreCoverDetailsOpen || !canClick) {
            return false;
        }

        if (key == KeyCode.LeftArrow) {
            MoveCoverFlowLeft();
        }
        else if (key == KeyCode.RightArrow) {
            MoveCoverFlowRight();
        }

        return true;
    }

    private bool CheckInputEnter(KeyCode key, KeyState state) {
        // The cover count check keeps the coverList index away from an empty or unbuilt list.
        if (AreCoverDetailsOpen || !canClick || numberOfCovers == 0) {
            return false;
        }

        OpenCoverDetails(this.coverList[SelectedCoverIndex].gameObject);
        return true;
    }

    /// <summary>
    /// Refreshes the store and restarts polling. With covers present, it updates packs and rebuilds
    /// the covers a frame later. With none, it only ensures the info text exists, and
    /// checkDownloads builds covers when downloads end. The button hides until polling decides it
    /// is needed again.
    /// </summary>
    private void UpdatePacks() {
        MusicDlcManager.UpdateStore();
        StartCoroutine(checkDownloads());

        if (numberOfCovers > 0) {
            MusicDlcManager.UpdatePacks();
            StartCoroutine(delayedRecreateCovers());
        }
        else {
            createBackgroundInfoText();
        }

        UpdatePacksButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates the loading/downloading icon.
    /// </summary>
    private void updateDownloadIndicator() {
        // Spins the indicator 100 degrees per second clockwise while any download is pending and
        // hides it otherwise; the activeSelf checks avoid calling SetActive every frame.
        if (!MusicDlcManager.HasFinishedAllDownloads()) {
            if (!downloadingIndicator.gameObject.activeSelf) {
                downloadingIndicator.gameObject.SetActive(true);
            }

            Vector3 euler = downloadingIndicator.transform.localRotation.eulerAngles;
            euler.z -= 100f * Time.deltaTime;
            downloadingIndicator.transform.localRotation = Quaternion.Euler(euler);
        }
        else {
            if (downloadingIndicator.gameObject.activeSelf) {
                downloadingIndicator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds all covers: tweens are finished and the timeline rewound to 0 while the carousel is
    /// invisible, then a frame later the old covers are destroyed. DetachChildren matters because
    /// Destroy only takes effect at the end of the frame, while the new covers and
    /// AnimateOpenCoverFlow iterate CoversParent children by index.
    /// </summary>
    private IEnumerator delayedRecreateCovers() {
        completeTweens();
        CanvasGroup.alpha = 0f;
        gotoAnimationPosition(0f);
        yield return null;

        for (int i = 0; i < CoversParent.childCount; i++) {
            Destroy(CoversParent.GetChild(i).gameObject);
        }

        CoversParent.DetachChildren();

        instantiateCovers();
        AnimateOpenCoverFlow().OnComplete(() => ShowInformationForSelectedCover());
    }

    /// <summary>
    /// The second test catches a destroyed text, since Unity reports destroyed objects as null.
    /// After checkDownloads destroys it, a later call makes a fresh one.
    /// </summary>
    private void createBackgroundInfoText() {
        if (backgroundInfoText == null || backgroundInfoText.gameObject == null) {
            GameObject obj = Instantiate(UpdatingStorePrefab);
            obj.transform.SetParent(Panel, false);
            backgroundInfoText = obj.GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Scrolls to a cover in a fixed 0.25 seconds however far it is; index 3 targets time 4.5. Any
    /// earlier scroll coroutine is stopped first so two never drive the timeline at once.
    /// </summary>
    private void moveCoverFlowToRespectivePosition(int targetCoverIndex) {
        float gotoTimeAnimation = animationCoverDuration * targetCoverIndex;
        if (goToAnimation != null) {
            StopCoroutine(goToAnimation);
        }

        goToAnimation = StartCoroutine(smoothGoToAnimation(gotoTimeAnimation));
    }

    /// <summary>
    /// Handle of the running smoothGoToAnimation, kept so the next scroll can stop it.
    /// </summary>
    private Coroutine goToAnimation;

    private void MoveCoverFlowLeft() {
        // Finishing tweens first makes the step start from a settled position rather than
        // mid-snap.
        completeTweens();

        if (SelectedCoverIndex != 0) {
            SelectedCoverIndex--;

            moveCoverFlowToRespectivePosition(SelectedCoverIndex);
        }
    }

    private void MoveCoverFlowRight() {
        completeTweens();

        if (SelectedCoverIndex < numberOfCovers - 1) {
            SelectedCoverIndex++;

            moveCoverFlowToRespectivePosition(SelectedCoverIndex);
        }
    }

    /// <summary>
    /// Polls download progress once per second after a 0.25 second wait and leaves on the first
    /// poll that finds all downloads finished. Extra starts return at once because of
    /// isCheckingDownloads. Afterwards it builds covers if there were none, raises a connection
    /// dialog on repeated failures, shows the update button when needed, and shows information for
    /// the selected cover.
    /// </summary>
    private IEnumerator checkDownloads() {
        if (isCheckingDownloads) {
            yield break;
        }

        isCheckingDownloads = true;
        int stopCount = 0;
        // Sampled before the wait, so an update seen now still counts even if it is cleared by the
        // end.
        bool hasUpdates = numberOfCovers > 0 && MusicDlcManager.HasUpdates();
        yield return new WaitForSeconds(animationExitCoverDetailsDuration);
        while (true) {
            // With covers, each child shows its own pack's progress. Without covers, the single
            // info text shows the overall state, relying on instantiateCovers having created it.
            if (numberOfCovers > 0) {
                int failedPacksCounter = 0;
                for (int i = 0; i < CoversParent.childCount; i++) {
                    CoverObject cover = CoversParent.GetChild(i).GetComponent<CoverObject>();
                    DownloadProgress progress = MusicDlcManager.PackDownloadProgress(cover.PackInfo.Id);
                    cover.SetDownloadProgress(progress);

                    if (progress.State == DownloadState.Failed) {
                        failedPacksCounter++;
                    }
                }

                // One pack failing on two consecutive polls gives 1, then 2, which is enough for
                // the dialog below; a poll with no failures resets the count to 0.
                packsFailedCount = failedPacksCounter > 0
                    ? packsFailedCount + failedPacksCounter
                    : 0;
            }
            else {
                DownloadProgress progress = MusicDlcManager.TotalDownloadProgress();
                if (progress.State == DownloadState.Failed) {
                    backgroundInfoText.text = string.Format(Language.Get("additional-gallery-pack-download-failed"));
                }
                else {
                    // Progress 0.437 is shown as 44 percent.
                    float percent = Mathf.Round(progress.Progress * 100);
                    backgroundInfoText.text = string.Format(Language.Get("additional-gallery-updating-covers-information"), percent);
                }
            }

            // stopCount starts at 0, so the first poll with everything finished drops it below
            // zero and ends the loop.
            if (MusicDlcManager.HasFinishedAllDownloads()) {
                --stopCount;
            }

            if (stopCount < 0) {
                break;
            }

            yield return new WaitForSeconds(1f);
        }

        isCheckingDownloads = false;
        List<PackInfo> packInfoList = PackInfo.GetPackInfoList(MusicDlcManager.GetPackList());

        // Recreate a new pool of covers.
        if (numberOfCovers == 0) {
            instantiateCovers();
            if (numberOfCovers > 0) {
                Destroy(backgroundInfoText.gameObject);
            }
        }

        if (!MusicDlcManager.HasUpdatedDlcList()) {
            dlcListFailedCount++;
        }
        else {
            dlcListFailedCount = 0;
        }

        // Above one means the DLC list failed on at least two consecutive runs, or pack failures
        // added up past one.
        if (dlcListFailedCount > 1 || packsFailedCount > 1) {
            InformationDialog.Create(Language.Get("server-connection-failed"), null, null, false);
        }

        hasUpdates |= MusicDlcManager.HasUpdates();
        // Shown when the server lists more packs than there are covers, when the list could not be
        // refreshed, or when updates were flagged before or after polling.
        if (packInfoList.Count > numberOfCovers || !MusicDlcManager.HasUpdatedDlcList() || hasUpdates) {
            UpdatePacksButton.gameObject.SetActive(true);
        }

        ShowInformationForSelectedCover();
    }

    /// <summary>
    /// Builds TextMeshPro rich text: a large welcome heading with the app name inserted, followed
    /// by two smaller information paragraphs.
    /// </summary>
    private string CreateWelcomeText() {
        return "<size=80>" + string.Format(Language.Get("additional-gallery-welcome"), Language.Get("app-name")) + "</size>" + "\n\n"
             + "\n" + "<size=60>" + Language.Get("additional-gallery-download-information") + "\n\n"
             + "\n" + Language.Get("additional-gallery-internet-information")
             + "</size>";
    }

    /// <summary>
    /// An updated list with no packs shows a coming-soon text, and zero usable packs otherwise
    /// leaves an info text for checkDownloads to fill. In both cases numberOfCovers is 0 and
    /// coverList is not rebuilt. Otherwise covers are created, handed to the animation with the
    /// layout offsets, and sorted by depth.
    /// </summary>
    private void instantiateCovers() {
        var packs = MusicDlcManager.GetPackList();

        if (MusicDlcManager.HasUpdatedDlcList() && packs.Count == 0) {
            createBackgroundInfoText();
            backgroundInfoText.text = Language.Get("flute-master/main-menu/coming-soon");
            numberOfCovers = 0;
            return;
        }

        var packInfoList = PackInfo.GetPackInfoList(packs);

        numberOfCovers = packInfoList.Count;

        if (numberOfCovers == 0) {
            createBackgroundInfoText();
            return;
        }

        coverList = new List<CoverObject>(numberOfCovers);

        InstantiateCoversFromPacks(packInfoList);

        var config = new CoverFlowAnimation.Config {
            OffsetPosX = offsetPosX,
            OffsetPosZ = offsetPosZ,
            OffsetTransitionPosX = offsetTransitionPosX,
            CoverRotateY = coverRotateY,
        };
        coverFlowAnimation.Initiate(config, animationCoverDuration, coverList);

        selectionSortTransformsInParent(CoversParent);
    }

    /// <summary>
    /// Places cover i at x 400i and z 400i, so cover 2 sits at (800, 800) turned 20 degrees while
    /// cover 0 faces forward. The name is the index as text, and packList must hold at least
    /// numberOfCovers entries.
    /// </summary>
    private void InstantiateCoversFromPacks(List<PackInfo> packList) {
        for (int i = 0; i < numberOfCovers; i++) {
            CoverObject newCover = Instantiate(CoverPrefab);
            newCover.name = "" + i;
            newCover.transform.SetParent(CoversParent, false);
            newCover.SetupCover(i, packList[i]);

            newCover.transform.SetLocalPositionX(offsetPosX * i);
            newCover.transform.SetLocalPositionZ(offsetPosZ * i);
            newCover.transform.localRotation = Quaternion.Euler(0, i == 0 ? 0 : coverRotateY, 0);
            coverList.Add(newCover);
        }
    }

    public void EnableInteraction() {
        canClick = true;
        canDragCovers = true;
    }

    /// <summary>
    /// Only dragging is blocked; clicks and keys still respond.
    /// </summary>
    public void DisableInteraction() {
        canDragCovers = false;
    }

    /// <summary>
    /// Fans the covers out: each From tween starts a child at x 0, z 0 and zero rotation and
    /// returns it to its current pose over 0.5 seconds while the carousel fades in. The sequence is
    /// stored so a drag or completeTweens can finish it. If an Overlord pack request is still
    /// pending, information for the selected cover appears when the fan-out ends.
    /// </summary>
    public Sequence AnimateOpenCoverFlow() {
        canClick = true;
        canDragCovers = true;

        openCoverFlowSeq = DOTween.Sequence();

        for (int i = 0; i < CoversParent.childCount; i++) {
            animatePositioningCover(CoversParent.GetChild(i), i, openCoverFlowSeq);
        }

        CanvasGroup.DOFade(1f, animationFadeCoverFlowDuration);

        // Open package info if any.
        if (Overlord.PackInfo != null) {
            openCoverFlowSeq.InsertCallback(animationOpenCoverFlowDuration, () => ShowInformationForSelectedCover());
        }

        return openCoverFlowSeq;
    }

    /// <summary>
    /// Collapses the covers to x 0 and zero rotation while fading out, over 0.5 seconds with input
    /// blocked. Poses are recorded first, and finishing tweens put every child back, so after the
    /// fade the layout is as before and AnimateOpenCoverFlow can fan out from it again.
    /// </summary>
    public Sequence AnimateCloseCoverFlow() {
        canClick = false;
        canDragCovers = false;

        Sequence seq = DOTween.Sequence();
        var initialLocalPositionX = new float[CoversParent.childCount];
        var initialRotateY = new float[CoversParent.childCount];
        for (int i = 0; i < CoversParent.childCount; i++) {
            var transform = CoversParent.GetChild(i);
            initialLocalPositionX[i] = transform.localPosition.x;
            initialRotateY[i] = transform.rotation.eulerAngles.y;

            // The closures capture the arrays, so whichever tween finishes restores all children,
            // not just its own.
            seq.Join(transform.DOLocalMoveX(0, animationCloseCoverFlowDuration).OnComplete(() => {
                for (var j = 0; j < initialLocalPositionX.Length; j++) {
                    CoversParent.GetChild(j).SetLocalPositionX(initialLocalPositionX[j]);
                }
            }));

            seq.Join(transform.DORotate(Vector3.zero, animationCloseCoverFlowDuration).OnComplete(() => {
                for (var j = 0; j < initialRotateY.Length; j++) {
                    CoversParent.GetChild(j).rotation = Quaternion.Euler(new Vector3(0, initialRotateY[j], 0));
                }
            }));
        }

        CanvasGroup.DOFade(0f, animationFadeCoverFlowDuration);
        seq.InsertCallback(animationCloseCoverFlowDuration, () => {
            canClick = true;
            canDragCovers = true;
        });

        return seq;
    }

    /// <summary>
    /// The blocker takes clicks only while details are open, so this routes to onClickCover, which
    /// closes them.
    /// </summary>
    public void OnBlockerClick() {
        onClickCover(new OnClickCoverEvent { Obj = openCover.gameObject });
    }

    /// <summary>
    /// The parameter shadows the field of the same name and only chooses between fading in and
    /// fading out.
    /// </summary>
    private void blockerAnimation(bool openCover) {
        if (openCover) {
            //The background of what is going to be open (Cover Details) transitions to the covers background tint automatically.
            blockerImage.DOFade(backgroundTintAlpha, animationOpenCoverDetailsDuration).OnUpdate(updateBackgroundAlphaBasedOnBlocker);
        }
        else {
            blockerImage.DOFade(0f, animationExitCoverDetailsDuration).OnUpdate(updateBackgroundAlphaBasedOnBlocker);
        }

        blockerImage.raycastTarget = openCover;
    }

    private void updateBackgroundAlphaBasedOnBlocker() {
        float blockerAlpha = blockerImage.color.a;
        // Keeps the combined tint at 0.59. With blocker alpha b, the background alpha is (0.59 -
        // b) / (1 - b), and b + a(1 - b) = 0.59. At b = 0 the background shows 0.59, at b = 0.3
        // about 0.414, and at b = 0.59 zero.
        backgroundImage.SetAlpha((backgroundTintAlpha - blockerAlpha) / (1f - blockerAlpha));
    }

    /// <summary>
    /// From() runs each tween from the given stacked value to the cover's current value, so the
    /// cover fans out into its place.
    /// </summary>
    private void animatePositioningCover(Transform obj, int coverNum, Sequence openCoverFlowSeq) {
        openCoverFlowSeq.Join(obj.DOLocalMoveX(0, animationOpenCoverFlowDuration).From());
        openCoverFlowSeq.Join(obj.DOLocalMoveZ(0, animationOpenCoverFlowDuration).From());
        openCoverFlowSeq.Join(obj.DORotate(new Vector3(0, 0, 0), animationOpenCoverFlowDuration).From()); //Backwards Animation
    }

    /// <summary>
    /// Starts a drag: clicks are blocked until release, inertia and snapping stop, an unfinished
    /// fan-out jumps to its end, and the velocity buffer is reset to the -1 sentinel.
    /// </summary>
    private void onBeginDragCovers(OnBeginDragCoversEvent ev) {
        if (!canDragCovers) {
            return;
        }

        canClick = false;
        inertiaTween.Kill();
        snapToCoverTween.Kill();
        openCoverFlowSeq.Complete();
        lastMousePositionX = Input.mousePosition.x;
        diffMousePositionXVelocityTimer = 0;
        lastTimeVelocityTimer = Time.realtimeSinceStartup;
        for (int i = 0; i < listPathLength; i++) {
            velocityPath[i] = -1;
        }
        currentIndexPath = 0;
    }

    private void onDragCovers(OnDragCoversEvent ev) {
        if (!canDragCovers) {
            return;
        }

        // Movement is measured in screen widths so a drag feels the same at any resolution: 192
        // pixels on a 1920-wide screen is 0.1, which times 5.5 gives 0.55 seconds.
        float diffMousePositionX = (Input.mousePosition.x - lastMousePositionX) / Screen.width;
        lastMousePositionX = Input.mousePosition.x;
        diffMousePositionX *= mouseStrength;
        diffMousePositionXVelocityTimer += diffMousePositionX;
        float timeCounter = Time.realtimeSinceStartup - lastTimeVelocityTimer;

        // Movement accumulates until at least 1/30 second has passed and is then stored as a
        // speed; moving 0.2 over 0.04 seconds stores 5.
        if (timeCounter >= velocityPathTimerInterval) {
            velocityPath[currentIndexPath] = diffMousePositionXVelocityTimer / timeCounter;
            if (currentIndexPath >= listPathLength - 1) {
                currentIndexPath = 0;
            }
            else {
                currentIndexPath++;
            }
            diffMousePositionXVelocityTimer = 0f;
            lastTimeVelocityTimer = Time.realtimeSinceStartup;
        }

        // Subtracted, so dragging right scrubs back toward earlier covers.
        float nextElapsed = coverFlowAnimation.Elapsed() - diffMousePositionX;
        gotoAnimationPosition(nextElapsed);
        hideCoverObjectItems();
    }

    private void onEndDragCovers(OnEndDragCoversEvent ev) {
        if (!canDragCovers) {
            return;
        }

        // Averages samples up to the first -1; after five or more samples, every slot counts.
        float sumVelocityPath = 0;
        int velocityPathLenght;
        for (velocityPathLenght = 0; velocityPathLenght < listPathLength; velocityPathLenght++) {
            if (velocityPath[velocityPathLenght] == -1) {
                break;
            }

            sumVelocityPath += velocityPath[velocityPathLenght];
        }

        // Samples 6, 5 and 7 average 6, which is above 4, so the covers keep sliding. A release
        // with no samples gives 0 and snaps.
        float averageVelocity = velocityPathLenght != 0 ? sumVelocityPath / velocityPathLenght : 0;

        if (Mathf.Abs(averageVelocity) > VelocityInertia) {
            applyInertiaEffect(averageVelocity);
        }
        else {
            snapToCover();
        }

        canClick = true;
    }

    /// <summary>
    /// Tweens the velocity over one second with OutQuad from its release value to 0.3 of it, never
    /// below 1 in magnitude: 10 decays to 3, and 5 decays to 1.5. Each fixed step moves the
    /// timeline by velocity / 100. The tween is cut short once the timeline reaches either end, and
    /// its completion snaps to the nearest cover.
    /// </summary>
    private void applyInertiaEffect(float velocity) {
        inertiaTween = DOTween.To(() => velocity, x => {
            velocity = x;
            gotoAnimationPosition(coverFlowAnimation.Elapsed() - velocity / VelocityMultiplier);

            if (coverFlowAnimation.ElapsedPercentage() == 1f || coverFlowAnimation.ElapsedPercentage() == 0f) {
                inertiaTween.Complete();
            }
        }, (velocity > 0f ? Mathf.Max(velocity * animationFadeCoverFlowDuration, minVelocityInertia) : Mathf.Min(velocity * animationFadeCoverFlowDuration, -minVelocityInertia)), 1f)
        .SetEase(VelocityEase)
        .OnComplete(snapToCover)
        .SetUpdate(UpdateType.Fixed);
    }

    /// <summary>
    /// Rounds the timeline to the nearest cover centre and tweens there in 0.7 seconds: elapsed 4.0
    /// gives 2.67, which rounds to 3, so the target is 4.5. When already on a centre, the tween is
    /// completed at once so the selected cover's information still appears.
    /// </summary>
    private void snapToCover() {
        float nearestCoverPosition = Mathf.RoundToInt(coverFlowAnimation.Elapsed() / animationCoverDuration) * animationCoverDuration;
        float gotoPosition = coverFlowAnimation.Elapsed();
        snapToCoverTween = DOTween.To(() => gotoPosition, x => {
            gotoPosition = x;
            gotoAnimationPosition(gotoPosition);
        }, nearestCoverPosition, 0.7f).SetUpdate(UpdateType.Fixed).OnComplete(() => ShowInformationForSelectedCover());

        if (coverFlowAnimation.Elapsed() == nearestCoverPosition) {
            snapToCoverTween.Complete();
        }
    }

    /// <summary>
    /// Hides info and disk on every cover during motion; ShowInformationForSelectedCover restores
    /// them on the selected cover once it settles.
    /// </summary>
    private void hideCoverObjectItems() {
        foreach (CoverObject cover in coverList) {
            cover.HideInfoAndDisk();
        }
    }

    /// <summary>
    /// Receives clicks on a cover image, whose parent is the cover. While details are open, a click
    /// closes them. A cover still under CoversParent that is not the last sibling, and so not the
    /// selection on top, is scrolled to. The selected cover, or one already lifted out, opens its
    /// details.
    /// </summary>
    private void onClickCover(OnClickCoverEvent ev) {
        if (!canClick) {
            return;
        }

        completeTweens();

        if (AreCoverDetailsOpen) {
            closeCoverDetails();
            return;
        }

        // Selected Cover to be opened
        Transform cover = ev.Obj.transform.parent;

        if (cover.parent == CoversParent.transform && cover.GetSiblingIndex() != numberOfCovers - 1) {
            CoverObject coverObject = ev.Obj.GetComponentInParent<CoverObject>();
            moveCoverFlowToRespectivePosition(coverObject.Index);
        }
        else {
            OpenCoverDetails(ev.Obj);
        }
    }

    /// <summary>
    /// Does nothing while the pack is downloading. Otherwise it records the cover as open, shows
    /// its disk, fills the details panel, marks the pack visited, and starts the enter and blocker
    /// animations.
    /// </summary>
    private void OpenCoverDetails(GameObject obj) {
        CoverObject cover = obj.GetComponentInParent<CoverObject>();

        if (cover.PackInfo.GetPackState() != PackState.Downloading) {
            openCover = cover;
            cover.DownloadVisualUpdateFix();
            cover.AnimateInDisk();
            coverDetailsTransform.gameObject.SetActive(true);
            CoverDetails.Setup(cover.PackInfo);

            AreCoverDetailsOpen = true;
            animateEnterCoverDetails();
            VisitedPacksData.VisitPack(cover.PackInfo.Id);

            cover.SetLabelsState();
            blockerAnimation(true);
        }
    }

    /// <summary>
    /// Starting a download closes the details and restarts polling, which returns at once if a poll
    /// is already running.
    /// </summary>
    private void onDownloadStarted() {
        if (AreCoverDetailsOpen) {
            closeCoverDetails();
        }

        StartCoroutine(checkDownloads());
    }

    private void onDeleteCover() {
        coverList[SelectedCoverIndex].AnimateInDisk();
    }

    /// <summary>
    /// Lerps the timeline from its current time to the target over 0.25 seconds of frame time with
    /// clicks blocked. Mathf.Lerp clamps the last frame's overshoot of t past 1.
    /// </summary>
    private IEnumerator smoothGoToAnimation(float gotoTimeAnimation) {
        canClick = false;

        float currentTimeOfCoversAnimation = coverFlowAnimation.Elapsed();
        float time = 0f;

        hideCoverObjectItems();

        while (time < animationExitCoverDetailsDuration) {
            time += Time.deltaTime;

            float lerpValue = Mathf.Lerp(currentTimeOfCoversAnimation, gotoTimeAnimation, (time / animationExitCoverDetailsDuration));

            gotoAnimationPosition(lerpValue);
            yield return null;
        }

        canClick = true;

        ShowInformationForSelectedCover();
    }

    /// <summary>
    /// Every drag, snap, inertia step and scroll moves the timeline through here. The index comes
    /// from where the animation actually ended up: 2.2 selects cover 1 and 2.3 selects cover 2.
    /// Mathf.RoundToInt sends exact halves to the even number.
    /// </summary>
    private void gotoAnimationPosition(float timePosition) {
        coverFlowAnimation.Goto(timePosition);
        SelectedCoverIndex = Mathf.RoundToInt(coverFlowAnimation.Elapsed() / animationCoverDuration);
    }

    /// <summary>
    /// Guards against an empty carousel, where coverList is not built.
    /// </summary>
    public void ShowInformationForSelectedCover() {
        if (numberOfCovers > 0 && SelectedCoverIndex >= 0) {
            coverList[SelectedCoverIndex].ShowCoverInformation();
        }
    }

    private void fadeCoverLabels(float alpha) {
        openCover.SetLabelsState();
        openCover.CoverNameText.DOFade(alpha, animationExitCoverDetailsDuration);
        openCover.InformationText.DOFade(alpha, animationExitCoverDetailsDuration);
    }

    /// <summary>
    /// Swings the open cover to x -530, turns it to 330 degrees and shrinks it slightly over 0.5
    /// seconds; the closing counterpart reverses this in 0.25 seconds.
    /// </summary>
    private void rotateSelectedCoverWhenOpen() {
        openCover.transform.DOLocalMoveX(-530, animationOpenCoverDetailsDuration);
        openCover.transform.DORotate(new Vector3(0f, 330f, 0f), animationOpenCoverDetailsDuration);
        openCover.transform.DOScale(new Vector3(0.95f, 0.95f, 1f), animationOpenCoverDetailsDuration);
    }

    private void rotateSelectedCoverWhenClosed() {
        openCover.transform.DOLocalMoveX(0, animationExitCoverDetailsDuration);
        openCover.transform.DOScale(Vector3.one, animationExitCoverDetailsDuration);
        openCover.transform.DORotate(Vector3.zero, animationExitCoverDetailsDuration);
    }

    /// <summary>
    /// Cleans up the details, starts the exit tweens, clears the flag, then fades the blocker out
    /// and makes it click-through.
    /// </summary>
    private void closeCoverDetails() {
        CoverDetails.Cleanup();

        animateExitCoverDetails();
        AreCoverDetailsOpen = false;
        blockerAnimation(false);
    }

    /// <summary>
    /// Input is blocked at the start. Clicks return when the sequence ends after 0.5 seconds, its
    /// longest tween, while dragging stays off until the exit animation finishes.
    /// </summary>
    private void animateEnterCoverDetails() {
        canClick = false;
        canDragCovers = false;

        fadeCoverLabels(0);
        rotateSelectedCoverWhenOpen();

        // Lifting the cover out of CoversParent keeps it out of child loops, depth sorting and the
        // sibling test in onClickCover while open.
        openCover.transform.SetParent(CoversParent.parent);

        UpdatePacksButton.interactable = false;
        UpdatePacksButton.targetGraphic.DOFade(0, animationOpenCoverDetailsDuration);

        coverDetailsBackButton.gameObject.SetActive(true);
        coverDetailsBackButton.image.SetAlpha(0);

        DOTween.Sequence()
        .Append(coverDetailsTransform.DOScale(1, animationExitCoverDetailsDuration))
        .Join(coverDetailsTransform.DOAnchorPosX(originalCoverDetailsPositionX, animationOpenCoverDetailsDuration))
        .Join(coverDetailsBackButton.targetGraphic.DOFade(1, animationOpenCoverDetailsDuration))
        .OnComplete(() => {
            canClick = true;
        });

        OnEnterCoverDetails.Invoke();
    }

    /// <summary>
    /// The panel slides out over 0.25 seconds and scales to zero during the second half. On
    /// completion the cover returns to CoversParent as its last child, which keeps it drawn on top
    /// as the selection, and input is restored.
    /// </summary>
    private void animateExitCoverDetails() {
        OnExitCoverDetails.Invoke();

        canClick = false;

        fadeCoverLabels(1);
        rotateSelectedCoverWhenClosed();

        UpdatePacksButton.targetGraphic.DOFade(1, animationExitCoverDetailsDuration).OnComplete(() => {
            UpdatePacksButton.interactable = true;
        });

        coverDetailsBackButton.targetGraphic.DOFade(0, animationExitCoverDetailsDuration).OnComplete(() => coverDetailsBackButton.gameObject.SetActive(false));

        DOTween.Sequence()
        .Append(coverDetailsTransform.DOAnchorPosX(coverDetailsOutsideScreenX, animationExitCoverDetailsDuration))
        .Insert(animationExitCoverDetailsDuration * 0.5f, coverDetailsTransform.DOScale(0f, animationExitCoverDetailsDuration * 0.5f)) // faster scale down
        .OnComplete(() => {
            openCover.transform.SetParent(CoversParent);
            coverDetailsTransform.gameObject.SetActive(false);
            ShowInformationForSelectedCover();

            canClick = true;
            canDragCovers = true;
        });
    }

    /// <summary>
    /// Finds the cover with the pack's Id and jumps the timeline to it without a smooth scroll. It
    /// then opens the details and re-sorts the remaining children by depth; it returns false when
    /// no cover matches.
    /// </summary>
    private bool openCoverWithPackInfo(PackInfo pack) {
        foreach (CoverObject cover in coverList) {
            if (cover.PackInfo.Id == pack.Id) {
                this.SelectedCoverIndex = cover.Index;
                coverFlowAnimation.Goto(animationCoverDuration * SelectedCoverIndex);
                OpenCoverDetails(cover.CoverImage.gameObject);

                selectionSortTransformsInParent(CoversParent);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the Overlord request only when a matching cover was opened, so an unmatched request
    /// stays set.
    /// </summary>
    private void openPackSetInOverlord() {
        if (Overlord.PackInfo != null && numberOfCovers > 0) {
            hideCoverObjectItems();
            if (openCoverWithPackInfo(Overlord.PackInfo)) {
                Overlord.PackInfo = null;
            }
        }
    }

    /// <summary>
    /// Inertia is completed before the snap tween because finishing inertia starts a snap through
    /// OnComplete, which the next line then finishes too.
    /// </summary>
    private void completeTweens() {
        openCoverFlowSeq.Complete();
        inertiaTween.Complete();
        snapToCoverTween.Complete();
    }

    /// <summary>
    /// Orders children by descending local z, so the farthest cover comes first and is drawn
    /// underneath; z values 0, 400 and 800 end up ordered 800, 400, 0. Each pass moves the largest
    /// remaining z to position i. SetSiblingIndex shifts the others down rather than swapping,
    /// which still leaves them among the unplaced children.
    /// </summary>
    private static void selectionSortTransformsInParent(Transform parent) {
        Transform cT = null;
        Transform nT;

        int numberOfChildrenInParent = parent.childCount;

        for (int i = 0; i < numberOfChildrenInParent - 1; i++) {
            int min_idx = i;

            for (int j = i + 1; j < numberOfChildrenInParent; j++) {
                cT = parent.GetChild(min_idx);
                nT = parent.GetChild(j);

                if (nT.localPosition.z > cT.localPosition.z) {
                    min_idx = j;
                    cT = nT;
                }
            }

            if (min_idx != i) {
                cT.SetSiblingIndex(i);
            }
        }
    }
}
