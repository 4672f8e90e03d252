/*
 * Runs a story scene as a series of child sections under one parent. A VisualSequenceManager steps
 * through them: Start builds it and Update ticks it each frame. The serialized transition type
 * picks one of two nested sequence classes, which either switch sections instantly or fade them
 * in. A forced end goes back to the main menu, while a normal end fades in a UI with two choices.
 * Each choice stores the input mode in the active profile, saves it and loads the main menu, and
 * the no-recorder choice asks for confirmation first.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class StorySceneController : MonoBehaviour
{
    public enum StorySectionTransitionType
    {
        Instant,
        SwapFade
    }

    [SerializeField]
    private Transform sectionsParent = null;
    [SerializeField]
    private Transform uiParent = null;
    [SerializeField]
    private CanvasGroup uiCanvasGroup = null;
    [SerializeField]
    private Button recorderChoiceButton = null;
    [SerializeField]
    private Button noRecorderChoiceButton = null;
    [SerializeField]
    private StorySectionTransitionType transitionType = default;

    /// <summary>
    /// Start assigns this and Update uses it. Unity runs Start before the first Update.
    /// </summary>
    private VisualSequenceManager sequenceManager;

    private void Start()
    {
        recorderChoiceButton.onClick.AddListener(OnRecorderChoice);
        noRecorderChoiceButton.onClick.AddListener(OnNoRecorderChoice);

        var transitioner = CreateTransitioner(transitionType);
        sequenceManager = new VisualSequenceManager(transitioner);
    }

    private void Update()
    {
        sequenceManager.Update();
    }

    /// <summary>
    /// Maps each transition type to its sequence class. Both classes get the same sectionsParent
    /// and OnEnd callback, and any other value gives null.
    /// </summary>
    private VisualSequenceManager.VisualSequence CreateTransitioner(StorySectionTransitionType transitionType)
    {
        switch (transitionType)
        {
            case StorySectionTransitionType.Instant:
                return new InstantAnimatedVisualSequence(sectionsParent, OnEnd);
            case StorySectionTransitionType.SwapFade:
                return new SwapFadeAnimatedVisualSequence(sectionsParent, OnEnd);
            default:
                return null;
        }
    }

    /// <summary>
    /// This is the sequence's end callback, called through End. A forced end loads the main menu
    /// with the same arguments the choice buttons use. A normal end shows the choice UI and fades
    /// it in over 0.5 s.
    /// </summary>
    private void OnEnd(bool wasForced)
    {
        if (wasForced)
        {
            SceneLoader.LoadScene(SceneId.MainMenu, false, 0.15f, 0.4f);
        }
        else
        {
            // Alpha is set to 0 before the UI is turned on, so it never appears fully opaque
            // before the fade starts.
            uiCanvasGroup.alpha = 0;
            uiParent.gameObject.SetActive(true);
            uiCanvasGroup.DOFade(1, 0.5f);
        }
    }

    private void OnRecorderChoice()
    {
        UserProfile.Active.GameInputType = GameInputType.Recorder;
        UserProfile.Save();
        SceneLoader.LoadScene(SceneId.MainMenu, false, 0.15f, 0.4f);
    }

    private void OnNoRecorderChoice()
    {
        // The profile is changed only inside the confirmation callback, so nothing changes until
        // the dialog invokes it.
        ConfirmationDialog.Create(
            Language.Get("activate-no-recorder-mode"), () =>
            {
                UserProfile.Active.GameInputType = GameInputType.Buttons;
                UserProfile.Save();
                SceneLoader.LoadScene(SceneId.MainMenu, false, 0.15f, 0.4f);
            }
        );
    }

    /// <summary>
    /// Shared base for both transitions. The sections are the children of sectionsParent in sibling
    /// order, and no section ends on a timer. The sequence can step backward or be ended early.
    /// </summary>
    public abstract class AnimatedVisualSequence : VisualSequenceManager.VisualSequence
    {
        protected Transform sectionsParent;
        protected Action<bool> onEnd;

        protected AnimatedVisualSequence(Transform sectionsParent, Action<bool> onEnd)
        {
            CanGoBackward = true;
            CanForcefullyEnd = true;
            this.sectionsParent = sectionsParent;
            this.onEnd = onEnd;
        }

        /// <summary>
        /// Rewinds every clip state of the section's Animation to the start and plays it. Sections
        /// without an Animation are skipped.
        /// </summary>
        protected static void RestartAnimation(Transform sectionTransform)
        {
            var animation = sectionTransform.GetComponent<Animation>();
            if (animation == null)
            {
                return;
            }

            foreach (AnimationState state in animation)
            {
                state.normalizedTime = 0;
            }

            animation.Play();
        }

        /// <summary>
        /// Counts every child, active or not, so any object placed under sectionsParent becomes a
        /// section.
        /// </summary>
        public override int GetSectionCount()
        {
            return sectionsParent.childCount;
        }

        public override float GetSectionDuration(int sectionIndex)
        {
            return float.PositiveInfinity;
        }

        /// <summary>
        /// sectionIndex is a sibling index. An index out of range makes GetChild throw.
        /// </summary>
        public override void SetEnabledSection(int sectionIndex, bool enable)
        {
            sectionsParent.GetChild(sectionIndex).gameObject.SetActive(enable);
        }

        public override void End(bool wasForced)
        {
            onEnd(wasForced);
        }
    }

    /// <summary>
    /// Enter and exit both take zero time. Entering only restarts the section's animation and does
    /// not change whether the section is active.
    /// </summary>
    public class InstantAnimatedVisualSequence : AnimatedVisualSequence
    {
        public InstantAnimatedVisualSequence(Transform sectionsParent, Action<bool> onEnd) : base(sectionsParent, onEnd)
        {
        }

        public override float GetSectionEnterDuration(int sectionIndex)
        {
            return 0;
        }

        public override float GetSectionExitDuration(int sectionIndex)
        {
            return 0;
        }

        public override void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip)
        {
            RestartAnimation(sectionsParent.GetChild(sectionIndex));
        }

        public override void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip)
        {
        }

        public override void ResetAnimatingSection(int sectionIndex)
        {
        }
    }
    /// <summary>
    /// Fades each entering section in from alpha 0 over FadeDuration. It turns sections on and off
    /// itself, so it switches off automatic section handling and starts with every section
    /// inactive.
    /// </summary>
    public class SwapFadeAnimatedVisualSequence : AnimatedVisualSequence
    {
        public const float FadeDuration = 0.5f;

        public SwapFadeAnimatedVisualSequence(Transform sectionsParent, Action<bool> onEnd) : base(sectionsParent, onEnd)
        {
            AutoManageEnabledSections = false;

            int sectionCount = GetSectionCount();
            for (int i = 0; i < sectionCount; i++)
            {
                SetEnabledSection(i, false);
            }
        }

        /// <summary>
        /// Entering reports 0.5 s. Exiting reports 0, even though the section stays active for
        /// another 0.5 s.
        /// </summary>
        public override float GetSectionEnterDuration(int sectionIndex)
        {
            return FadeDuration;
        }

        public override float GetSectionExitDuration(int sectionIndex)
        {
            return 0;
        }

        public override void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip)
        {
            var child = sectionsParent.GetChild(sectionIndex);
            var canvasGroup = child.GetComponent<CanvasGroup>();
            // Finishes any tween still running on this section first. A pending exit's completion
            // then disables the section before it is enabled again below, not after.
            canvasGroup.DOComplete();

            SetEnabledSection(sectionIndex, true);
            RestartAnimation(child);

            // When going backward, the fade completes at once and the section appears at full
            // alpha.
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);
            if (isForward == false)
            {
                canvasGroup.DOComplete();
            }
        }

        public override void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip)
        {
            var canvasGroup = sectionsParent.GetChild(sectionIndex).GetComponent<CanvasGroup>();
            canvasGroup.DOComplete();

            // Tweens alpha to its current value, so nothing visibly changes. The tween only delays
            // disabling the section by 0.5 s.
            canvasGroup.DOFade(canvasGroup.alpha, 0.5f).OnComplete(() =>
            {
                SetEnabledSection(sectionIndex, false);
            });

            // A backward step disables the exiting section at once instead of after the delay.
            if (isForward == false)
            {
                // For some reason cancelling the tween doesn't cancel the OnComplete callback, so we do this
                canvasGroup.DOComplete();
            }
        }

        public override void ResetAnimatingSection(int sectionIndex)
        {
        }
    }
}
