/*
 * Drives the in-game pause overlay. A pause click stops the song, tweens the menu buttons in and
 * fades in a click blocker behind them. A play click tweens them out and runs a four-beat
 * countdown before the song resumes. The show and hide DOTween sequences each complete the other
 * before starting, so two tweens never drive the same sizes and scales at once. The options,
 * finger tutorial and music sheet menus are created from Resources and lift the click blocker
 * above the pause menu until their exit callbacks push it back. Pausing is refused until Start has
 * recorded the button sizes and collapsed the menu.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuController : MonoBehaviour
{
    [SerializeField] private Transform PauseButtonParent = null;
    [SerializeField] private GameObject PauseMenu = null;
    [SerializeField] private Transform TweensParent = null;
    [SerializeField] private Image clickBlocker = null;

    [SerializeField] private TextMeshProUGUI songTitleText = null;

    [SerializeField] Button musicListButton = null;
    [SerializeField] Button musicListDLCButton = null;

    [SerializeField] private TextMeshProUGUI countdownText = null;

    [SerializeField] private GameObject snowEffect = null;

    [SerializeField] private InputContextComponent inputContext = null;

    private MusicSheetController sheetMenu = null;
    private FingerTutorialController fingerTutorialMenu = null;

    private bool isPauseMenuOpen = false;
    private Coroutine countdownCoroutine = null;

    /// <summary>
    /// Filled once in Start with the sizeDelta of each TweensParent child that has a ButtonAddons
    /// component. Those children are tweened by size instead of scale, so this stored size is their
    /// target when the menu opens.
    /// </summary>
    private Dictionary<Transform, Vector2> originalButtonSizes = new Dictionary<Transform, Vector2>();

    private Sequence pauseMenuShowSequence = null;
    private Sequence pauseMenuHideSequence = null;

    private const float ScaleDuration = 0.2f;
    /// <summary>
    /// 160/255 is about 0.63, the blocker alpha while only the pause menu is open. 230/255 is about
    /// 0.9, used while a sub-menu covers it.
    /// </summary>
    private const float ClickBlockerAlphaInTheBack = 160f / 255f;
    private const float ClickBlockerAlphaInFront = 230f / 255f;

    private void Awake()
    {
        // Language.OnLanguageChanged is a static event, so the handler is removed in OnDestroy to
        // stop it calling into a destroyed object.
        Language.OnLanguageChanged += UpdateLanguage;
    }

    private void OnDestroy()
    {
        Language.OnLanguageChanged -= UpdateLanguage;
    }

    private IEnumerator Start()
    {
        UpdateLanguage();

        // The measuring and collapsing below run only after one frame has passed.
        yield return null;

        PauseMenu.SetActive(true);

        foreach (RectTransform tr in TweensParent)
        {
            if (tr.GetComponent<ButtonAddons>())
            {
                originalButtonSizes.Add(tr, tr.sizeDelta);
            }
        }

        // Builds the hide sequence and completes it at once, so the menu starts collapsed without
        // animation. Sizes and scales go to zero, the blocker goes transparent, and the OnComplete
        // callback deactivates PauseMenu.
        hidePauseMenuButtons();
        pauseMenuHideSequence.Complete();

        // Only one music list button is kept: the DLC one when a pack is set, the plain one
        // otherwise.
        if (Overlord.PackInfo != null)
        {
            Destroy(musicListButton.gameObject);
        }
        else
        {
            Destroy(musicListDLCButton.gameObject);
        }


        // This is the only place canPause becomes true, so pause clicks that arrive before Start
        // finishes are ignored.
        canPause = true;
    }

    private void UpdateLanguage()
    {
        songTitleText.text = Overlord.SongInfo.GetTranslatedName();
    }

    private bool canPause = false;

    public void OnPauseButtonClick()
    {
        if (!canPause)
        {
            return;
        }

        // A second pause click while the menu is open does nothing.
        if (isPauseMenuOpen)
        {
            return;
        }

        isPauseMenuOpen = true;

        inputContext.Enable();

        showPauseMenuButtons();

        // A pause during the resume countdown stops it, so the song cannot resume under a reopened
        // menu.
        cancelCountdownAnimation();

        GameController.PauseSong();
        Events.Raise(new GamePauseEvent());
    }

    public void OnPlayButtonClick()
    {
        if (!isPauseMenuOpen)
        {
            return;
        }

        isPauseMenuOpen = false;

        inputContext.Disable();

        hidePauseMenuButtons();

        cancelCountdownAnimation();

        // The song is not resumed here. countdownToPlay resumes it and raises GameUnPauseEvent
        // after four beats.
        countdownCoroutine = StartCoroutine(countdownToPlay());
    }

    public void OnRetryButtonClick()
    {
        // Unlike play, retry does not check isPauseMenuOpen. It skips the countdown and restarts
        // the song at once.
        isPauseMenuOpen = false;

        inputContext.Disable();

        hidePauseMenuButtons();

        cancelCountdownAnimation();

        // The blocker is switched off right away. On the play path it stays on until the countdown
        // ends.
        clickBlocker.gameObject.SetActive(false);

        GameController.RestartSong();
        Events.Raise(new GameUnPauseEvent());
    }

    public void OnOptionsButtonClick()
    {
        // No reference to the options menu is kept, and its exit callback only moves the blocker
        // back.
        moveBlockerToFront();
        cancelCountdownAnimation();

        OptionsSceneController optionsController = Instantiate(Resources.Load<GameObject>("Prefabs/Options Menu")).GetComponent<OptionsSceneController>();
        optionsController.Setup(isInsideGame: true);
        optionsController.OnExit += exitFromOptionsMenu;
    }

    public void OnPlaylistButtonClick()
    {
        SceneLoader.LoadScene(SceneId.SongSelect);
    }

    public void OnAlbertButtonClick()
    {
        moveBlockerToFront();

        fingerTutorialMenu = Instantiate(Resources.Load<FingerTutorialController>("Prefabs/Finger Tutorial"));
        fingerTutorialMenu.OnExit += exitFromFingerTutorial;
        fingerTutorialMenu.SetPreferSmallBackButton(true);
        fingerTutorialMenu.InputContext.Context.IsExclusive = true;
        fingerTutorialMenu.InputContext.Enable();
    }

    public void OnSheetButtonClick()
    {
        // OpenSheet is passed as a callback, and TryOpenSheet decides whether to call it.
        FeatureAccessChecks.TryOpenSheet(Overlord.SongInfo, OpenSheet);
    }

    private void OpenSheet(SongInfo songInfo)
    {
        moveBlockerToFront();

        sheetMenu = Instantiate(Resources.Load<MusicSheetController>("Prefabs/Music Sheet Menu"));
        sheetMenu.OnExit += exitFromMusicSheetMenu;
        sheetMenu.LoadSong(songInfo);
        sheetMenu.InputContext.Enable();
    }

    private IEnumerator countdownToPlay()
    {
        // This assumes four beats to a measure. For example, a 2 s measure gives 0.5 s per beat,
        // and 4, 3, 2, 1 are shown over 2 s.
        float timePerBeat = GameController.GetSongMeasureDuration() / 4f;
        countdownText.gameObject.SetActive(true);
        for (int beat = 4; beat > 0; beat--)
        {
            countdownText.text = beat.ToString();
            countdownText.GetComponent<Animation>().Play();
            yield return new WaitForSeconds(timePerBeat);
        }

        countdownText.gameObject.SetActive(false);
        // The blocker stays active through the whole countdown, so clicks stay blocked until the
        // song resumes.
        clickBlocker.gameObject.SetActive(false);

        GameController.ResumeSong();
        Events.Raise(new GameUnPauseEvent());

        // Cleared so that cancelCountdownAnimation finds no countdown still running.
        countdownCoroutine = null;
    }

    /// <summary>
    /// Does nothing when no countdown is running. It stops the countdown and hides the number but
    /// does not resume the song.
    /// </summary>
    private void cancelCountdownAnimation()
    {
        if (countdownCoroutine != null)
        {
            countdownText.gameObject.SetActive(false);
            StopCoroutine(countdownCoroutine);
            countdownCoroutine = null;
        }
    }

    private void exitFromOptionsMenu()
    {
        moveBlockerToBack();
    }

    private void exitFromMusicSheetMenu()
    {
        // The sheet's input context is disabled before its object is destroyed.
        // exitFromFingerTutorial below follows the same order.
        sheetMenu.InputContext.Disable();
        moveBlockerToBack();

        Destroy(sheetMenu.gameObject);
    }

    private void exitFromFingerTutorial()
    {
        fingerTutorialMenu.InputContext.Disable();
        moveBlockerToBack();

        Destroy(fingerTutorialMenu.gameObject);
    }

    /// <summary>
    /// Completes a running show first, so its end values cannot overwrite this one. The pause
    /// button scales back to 1 while the menu children shrink and the blocker fades to 0. PauseMenu
    /// is deactivated only when the sequence finishes.
    /// </summary>
    private void hidePauseMenuButtons()
    {
        if (pauseMenuShowSequence != null)
        {
            pauseMenuShowSequence.Complete();
        }

        pauseMenuHideSequence = DOTween.Sequence()
            .Join(PauseButtonParent.DOScale(Vector3.one, ScaleDuration).SetEase(Ease.Linear))
            .Join(scaleChildrenOfParent(TweensParent, scaleUp: false, duration: ScaleDuration, ease: Ease.Linear))
            .Join(clickBlocker.DOFade(0f, ScaleDuration).SetEase(Ease.Linear))
            .OnComplete(() => PauseMenu.SetActive(false));

        // The snow effect turns off at once instead of after the tween.
        snowEffect.SetActive(false);
    }

    private void showPauseMenuButtons()
    {
        if (pauseMenuHideSequence != null)
        {
            pauseMenuHideSequence.Complete();
        }

        // Activated before the tween starts so the children are visible while they grow.
        PauseMenu.SetActive(true);
        clickBlocker.gameObject.SetActive(true);

        pauseMenuShowSequence = DOTween.Sequence()
            .Join(scaleChildrenOfParent(TweensParent, scaleUp: true, duration: ScaleDuration, ease: Ease.Linear))
            .Join(PauseButtonParent.DOScale(Vector3.zero, ScaleDuration).SetEase(Ease.Linear))
            .Join(clickBlocker.DOFade(ClickBlockerAlphaInTheBack, ScaleDuration).SetEase(Ease.Linear));

        snowEffect.SetActive(true);
    }

    private void moveBlockerToFront()
    {
        // Moving the blocker to the last sibling draws it in front of its sibling UI elements,
        // covering the pause menu while a sub-menu is open.
        clickBlocker.transform.SetAsLastSibling();
        clickBlocker.SetAlpha(ClickBlockerAlphaInFront);
    }

    private void moveBlockerToBack()
    {
        clickBlocker.transform.SetAsFirstSibling();
        clickBlocker.SetAlpha(ClickBlockerAlphaInTheBack);
    }

    /// <summary>
    /// Children of TweensParent that have a recorded size tween sizeDelta between zero and that
    /// size. All other children tween localScale between zero and one. Every tween is joined, so
    /// they all run in parallel.
    /// </summary>
    private Sequence scaleChildrenOfParent(Transform parent, bool scaleUp, float duration, Ease ease)
    {
        Sequence sequence = DOTween.Sequence();
        foreach (RectTransform child in TweensParent)
        {
            if (originalButtonSizes.TryGetValue(child, out Vector2 originalSize))
            {
                sequence.Join(child.DOSizeDelta(scaleUp ? originalSize : Vector2.zero, duration).SetEase(ease));
            }
            else
            {
                sequence.Join(child.DOScale(scaleUp ? Vector3.one : Vector3.zero, duration).SetEase(ease));
            }
        }
        return sequence;
    }
}
