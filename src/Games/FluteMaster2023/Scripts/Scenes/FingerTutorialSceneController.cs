/*
 * Drives the finger tutorial scene, which has two views: the finger board, and a right-hand menu
 * where the tutorial player runs with rotating hints. Start spawns the board, and button handlers
 * switch between the two views with DOTween sequences. The canClickToOpenRightMenu flag blocks new
 * clicks while a transition or dialog is in progress. Only one of the board's and the player's
 * input contexts is enabled at a time. Overlord.NotesToLearn decides where exiting goes and what
 * skipping advances to.
 */
using Classplash;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FingerTutorialSceneController : MonoBehaviour
{
    [Header("Assets")]
    [SerializeField] private FingerTutorialController FingerTutorialPrefab;

    [Header("References")]
    [SerializeField] private HintsController HintsController = null;
    [SerializeField] private FingerTutorialPlaySong TutorialPlayer = null;

    [SerializeField] private Transform menuRightUIParent = null;
    [SerializeField] private Transform menuRightGameParent = null;
    [SerializeField] private SpriteRenderer menuRightBackgroundImage = null;

    [SerializeField] private CanvasGroup hintsParent = null;

    [SerializeField] private Graphic toTutorialButton = null;
    [SerializeField] private Graphic toBoardButton = null;
    [SerializeField] private Graphic skipButton = null;

    /// <summary>
    /// Created in Start and used by every later handler, so those handlers assume Start has already
    /// run.
    /// </summary>
    private FingerTutorialController fingerTutorial = null;
    /// <summary>
    /// Cleared when a transition starts and set again when it finishes, so repeated clicks during a
    /// one-second animation are ignored.
    /// </summary>
    private bool canClickToOpenRightMenu;
    /// <summary>
    /// Makes the explanation dialog appear only on the first opening of the right menu per scene
    /// load.
    /// </summary>
    private bool isFirstTimeOpenRightMenu;

    const float animationToSwitchMenusDuration = 1f;
    const float buttonsFadeDuration = 0.3f;
    const float hintsAnimationDuration = 0.5f;


    void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the handler never outlives this object.
        Events.AddListener<FluteNoteTutorialButtonClickedEvent>(onButtonClick);
    }


    void OnDestroy()
    {
        Events.RemoveListener<FluteNoteTutorialButtonClickedEvent>(onButtonClick);
    }


    void Start()
    {
        fingerTutorial = Instantiate(FingerTutorialPrefab);
        fingerTutorial.OnExit += onExit;
        fingerTutorial.OnToggleShowAllNotes += onToggleShowAllNotes;
        // The board starts with input enabled; opening the right menu disables it and closing
        // enables it again.
        fingerTutorial.InputContext.Enable();

        // A null list means the scene was opened without a note queue, so there is nothing to
        // preselect and the tutorial button stays hidden until a note button is clicked.
        if (Overlord.NotesToLearn != null)
        {
            var note = Flute.FluteIndexToName(Overlord.NotesToLearn[0], true);
            fingerTutorial.SelectNote(note);
        }
        else
        {
            toTutorialButton.gameObject.SetActive(false);
        }

        canClickToOpenRightMenu = true;
        isFirstTimeOpenRightMenu = true;
    }


    void onExit()
    {
        // Clears the queue before leaving, so the next visit behaves as a free browse.
        if (Overlord.NotesToLearn != null)
        {
            Overlord.NotesToLearn = null;
            SceneLoader.LoadScene(SceneId.Game_PlaySongScreen, false, 0.15f, 0.4f);
        }
        else
        {
            SceneLoader.LoadScene(SceneId.SongSelect, false, 0.15f, 0.4f);
        }
    }


    void onToggleShowAllNotes(bool showAllNotes)
    {
    }

    void onButtonClick(FluteNoteTutorialButtonClickedEvent ev)
    {
        // Shows the tutorial button again after it was hidden in Start for the no-queue case.
        if (toTutorialButton.gameObject != null && !toTutorialButton.gameObject.activeSelf)
        {
            toTutorialButton.gameObject.SetActive(true);
        }
    }

    public void OnToBoardButtonClick()
    {
        if (!canClickToOpenRightMenu)
        {
            return;
        }
        canClickToOpenRightMenu = false;

        // The guard is released only when the close sequence completes; hint rotation is stopped
        // at that point too.
        CreateAnimateCloseRightMenuSequence().OnComplete(() =>
        {
            canClickToOpenRightMenu = true;
            HintsController.ResetHints();
        });

        AnimateExitHintsParent();
        // Stops the tutorial player alongside the visual close, while the board regains input
        // inside the sequence builder.
        TutorialPlayer.Reset();
        TutorialPlayer.End();
    }

    public void OnSkipNoteTutorialButtonClip()
    {
        if (!canClickToOpenRightMenu)
        {
            return;
        }

        // The guard is checked but not cleared here, so the dialog's callback can still call
        // OnToBoardButtonClick afterwards.
        ConfirmationDialog.Create(Language.Get("flute-master/finger-tutorial/skip-warning"), () =>
        {
            //Next tutorial
            var notesToLearn = Overlord.NotesToLearn;

            // Saves the skipped note as learned before removing it from the queue, so the profile
            // records it even if the scene then changes.
            UserProfile.Active.AddLearnedNote(notesToLearn[0]);
            UserProfile.Save();

            // Pops the front note. For example, a queue of [5, 7] becomes [7] and 7 loads; a queue
            // of [5] becomes empty and the completed scene loads.
            notesToLearn.Remove(notesToLearn[0]);
            if (notesToLearn.Count > 0)
            {
                var note = Flute.FluteIndexToName(notesToLearn[0], true);
                fingerTutorial.SelectNote(note);
                OnToBoardButtonClick();
            }
            else
            {
                Overlord.NotesToLearn = null;
                SceneLoader.LoadScene(SceneId.FluteGameCompleted, false, 0.15f, 0.4f);
            }
        });
    }


    public void OnToTutorialButtonClick()
    {
        if (!canClickToOpenRightMenu)
        {
            return;
        }
        // In Buttons input mode only flute indices 9 and 11 may be taught; any other index shows
        // an information dialog and keeps the board view.
        if (UserProfile.Active.GameInputType == GameInputType.Buttons &&
            fingerTutorial.LoadedFluteIndex != 9 && fingerTutorial.LoadedFluteIndex != 11)
        {
            InformationDialog.Create(Language.Get("cant-learn-note-in-no-recorder-mode"));
            return;
        }
        canClickToOpenRightMenu = false;

        // Prepares the player with the current note before the open animation, so it is ready when
        // Begin runs after the animation.
        TutorialPlayer.Prepare(fingerTutorial.LoadedFluteIndex);

        CreateAnimateOpenRightMenuSequence().OnComplete(() =>
        {
            // In Recorder mode the first opening waits for the explanation dialog to be confirmed
            // before hints and playback start.
            if (isFirstTimeOpenRightMenu && UserProfile.Active.GameInputType == GameInputType.Recorder)
            {
                isFirstTimeOpenRightMenu = false;
                _ = InformationDialog.Create(Language.Get("flute-master/finger-tutorial/explanation"), onConfirm: () =>
                  {
                      StartMenuRightProperties();
                  });
            }
            else
            {
                StartMenuRightProperties();
            }
        });
    }

    /// <summary>
    /// Runs after the open animation, and possibly after the dialog. It releases the click guard
    /// last, once hints and playback have started.
    /// </summary>
    void StartMenuRightProperties()
    {
        AnimateEnterHintsParent();
        HintsController.SetupHints();
        TutorialPlayer.Begin();

        canClickToOpenRightMenu = true;
    }

    Sequence CreateAnimateOpenRightMenuSequence()
    {
        var sequence = DOTween.Sequence();

        // Input is switched at once when the sequence is built, not when the animation ends.
        fingerTutorial.InputContext.Disable();
        TutorialPlayer.InputContext.Enable();

        // The skip button appears only in Recorder mode with a non-empty queue whose front note is
        // not the first note of the unlock order. Its fade is added as a callback at the start of
        // the sequence.
        if (UserProfile.Active.GameInputType == GameInputType.Recorder &&
            Overlord.NotesToLearn != null && Overlord.NotesToLearn.Count > 0 && Overlord.NotesToLearn[0] != LearnedNotes.NotesUnlockOrderInt[0])
        {
            sequence.AppendCallback(() =>
            {
                skipButton.DOFade(1f, buttonsFadeDuration);
            });
            skipButton.gameObject.SetActive(true);
        }
        toBoardButton.gameObject.SetActive(true);

        menuRightUIParent.gameObject.SetActive(true);
        menuRightGameParent.gameObject.SetActive(true);
        // All tweens are joined so they run together. The From() moves make both parents slide in
        // from their X offsets to their current positions.
        sequence
            .Join(menuRightUIParent.DOLocalMoveX(920f, animationToSwitchMenusDuration).From())
            .Join(menuRightUIParent.GetComponent<CanvasGroup>().DOFade(1f, animationToSwitchMenusDuration))
            .Join(menuRightGameParent.DOLocalMoveX(32f, animationToSwitchMenusDuration).From())
            .Join(menuRightBackgroundImage.DOFade(1f, animationToSwitchMenusDuration))
            .Join(toTutorialButton.DOFade(0f, buttonsFadeDuration).OnComplete(() => toTutorialButton.gameObject.SetActive(false)))
            .Join(toBoardButton.DOFade(1f, buttonsFadeDuration))
            .Join(fingerTutorial.AnimateOut(animationToSwitchMenusDuration, buttonsFadeDuration));

        return sequence;
    }

    Sequence CreateAnimateCloseRightMenuSequence()
    {
        var sequence = DOTween.Sequence();

        fingerTutorial.InputContext.Enable();
        TutorialPlayer.InputContext.Disable();

        // Activated before the sequence so its fade-in is visible.
        toTutorialButton.gameObject.SetActive(true);

        sequence
            .Join(menuRightUIParent.DOLocalMoveX(920f, animationToSwitchMenusDuration))
            .Join(menuRightUIParent.GetComponent<CanvasGroup>().DOFade(0f, animationToSwitchMenusDuration))
            .Join(menuRightGameParent.DOLocalMoveX(32f, animationToSwitchMenusDuration))
            .Join(menuRightBackgroundImage.DOFade(0f, animationToSwitchMenusDuration))
            .Join(toTutorialButton.DOFade(1f, buttonsFadeDuration))
            .Join(skipButton.DOFade(0f, buttonsFadeDuration).OnComplete(() => skipButton.gameObject.SetActive(false)))
            .Join(toBoardButton.DOFade(0f, buttonsFadeDuration).OnComplete(() => toBoardButton.gameObject.SetActive(false)))
            .Join(fingerTutorial.AnimateIn(animationToSwitchMenusDuration, buttonsFadeDuration))
            .AppendCallback(() =>
            {
                // Runs after every joined tween has finished. It resets both parents to X 0 and
                // deactivates them, so the next open's From() slides start from a known position.
                menuRightUIParent.SetLocalPositionX(0f);
                menuRightUIParent.gameObject.SetActive(false);
                menuRightGameParent.SetLocalPositionX(0f);
                menuRightGameParent.gameObject.SetActive(false);
            });

        return sequence;
    }

    void AnimateEnterHintsParent()
    {
        hintsParent.DOFade(1f, hintsAnimationDuration);
    }

    void AnimateExitHintsParent()
    {
        // Finishes any running hint fade first, so this fade-out starts from the end state instead
        // of competing with a fade-in.
        hintsParent.DOComplete();
        hintsParent.DOFade(0f, hintsAnimationDuration);
    }
}
