/*
 * Drives the sheet-music panel. It builds a song's score through SheetInstantiator, shows the
 * illustration and translated title, streams the melody and backing audio, and plays, pauses,
 * restarts and closes both in step with the score. LoadSong must run first, and the playback
 * handlers do nothing until the audio callback sets hasLoadedSong. A watcher coroutine polls the
 * melody source and stops the score when playback ends; pause and restart cancel it. MoveSheet
 * slides and scales the panel and locks the back button until the move ends, and the back button
 * tears everything down and raises OnExit.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MusicSheetController : MonoBehaviour, IInputMapper
{
    /// <summary>
    /// Starts with an empty handler, so delayedClose can raise it without a null check.
    /// </summary>
    public event Action OnExit = () => {};
    
    [SerializeField] 
    private SheetInstantiator SheetInstantiator;

    [SerializeField] 
    private RectTransform Panel;

    [SerializeField] 
    private RawImage Illustration;
    
    [SerializeField] 
    private TextMeshProUGUI titleText;
    
    [SerializeField] 
    private GameObject SheetPlayButton;
    
    [SerializeField] 
    private GameObject SheetPauseButton;
    
    [SerializeField] 
    private GameObject SheetRestartButton;
    
    [SerializeField] 
    private GameObject SheetColorsButton;

    [SerializeField]
    private Button SheetBackButton;

    [SerializeField] 
    private Slider SheetScrollBar;

    [SerializeField] 
    private AudioSource MelodyPlayer;

    [SerializeField]
    private AudioSource BackingPlayer;

    [SerializeField]
    private Transform PapyrusTop;

    [SerializeField]
    private Transform PapyrusBottom;

    [SerializeField]
    private RectTransform Mask;

    public InputContextComponent InputContext;

    private SongInfo loadedSongInfo;
    /// <summary>
    /// Set to false by each LoadSong and to true only by onAudioReadyToPlay; the play, pause and
    /// restart handlers return early while it is false.
    /// </summary>
    private bool hasLoadedSong;

    /// <summary>
    /// Handle of the running waitForAudioSources coroutine, kept so it can be stopped and so a
    /// second copy is not started; null when none runs.
    /// </summary>
    private IEnumerator waitForAudioSourcesRoutine;
    /// <summary>
    /// Non-null from the start of a move, including its paused delay frames, until the sequence
    /// completes; IsMoving reads it.
    /// </summary>
    private Sequence moveSequence;

    private const float openAnimDuration = 1;

    private void Start()
    {
        Language.OnLanguageChanged += OnLanguageChanged;
        
        // From() plays each tween from the given value back to the current one. The papyrus halves
        // start 35 units out and the mask starts 120 tall, then they bounce into the authored
        // layout over one second.
        PapyrusTop.DOLocalMoveY(35, openAnimDuration).From().SetEase(Ease.OutBounce);
        PapyrusBottom.DOLocalMoveY(-35, openAnimDuration).From().SetEase(Ease.OutBounce);
        Mask.DOSizeDelta(new Vector2(Mask.sizeDelta.x, 120), openAnimDuration).From().SetEase(Ease.OutBounce);
    }

    private void OnDestroy()
    {
        Language.OnLanguageChanged -= OnLanguageChanged;
    }

    public void Register(IInputContext context)
    {
        // Held arrows call CheckInput on every frame they stay down, so the sheet keeps scrolling,
        // while Left fires once per press.
        context.AddKeyListener(KeyCode.UpArrow, KeyState.HoldDown, CheckInput);
        context.AddKeyListener(KeyCode.DownArrow, KeyState.HoldDown, CheckInput);
        
        context.AddKeyListener(KeyCode.LeftArrow, KeyState.PressedThisFrame, CheckInput);
    }
    
    private bool CheckInput(KeyCode key, KeyState state)
    {
        switch (key)
        {
            case KeyCode.UpArrow:
                // Killing the running tween first makes the new one start from the slider's
                // current value, so repeated calls keep adding 0.08 instead of fighting each
                // other; the slider clamps the target to its range.
                SheetScrollBar.DOKill();  
                SheetScrollBar.DOValue(SheetScrollBar.value + 0.08f, 1.0f).SetEase(Ease.OutQuint);
                return true;
            case KeyCode.DownArrow:
                SheetScrollBar.DOKill();  
                SheetScrollBar.DOValue(SheetScrollBar.value - 0.08f, 1.0f).SetEase(Ease.OutQuint);
                return true;
            case KeyCode.LeftArrow:
                // Back goes through a simulated click on the button after 0.1 s, so it takes the
                // same path as a pointer click.
                StartCoroutine(MouseSimulator.SimulateClickAfterDelay(SheetBackButton.gameObject, 0.1f));
                return true;
        }

        return false;
    }

    public void LoadSong(SongInfo songInfo)
    {
        // Reopening the same path only swaps in the new info object and reloads the sheet sprites
        // that delayedClose unloaded, keeping the built score and audio clips.
        if (loadedSongInfo != null && loadedSongInfo.path == songInfo.path)
        {
            loadedSongInfo = songInfo;
            
            SheetSprites.Load();
            return;
        }
        
        loadedSongInfo = songInfo;
        
        var previousSheetScale = Panel.localScale;
        // The score is built with the panel at unit scale; the earlier scale, for example 0 after
        // a shrinking move, is restored at the end.
        Panel.localScale = Vector3.one;   
        
        Texture2D illustration = SongIllustrationReader.Load(songInfo);
        // Reuses the score Overlord already holds when this is the same song object; any other
        // song is read from its files.
        var score = ReferenceEquals(Overlord.SongInfo, songInfo)
            ? Overlord.GetOrLoadScore()
            : SongFilesReader.LoadScore(songInfo);

        SheetInstantiator.LoadScore(score);
        
        Illustration.texture = illustration;
        titleText.text = songInfo.GetTranslatedName();
        
        // Reset before streaming starts, so the buttons ignore input until the new clips arrive.
        hasLoadedSong = false;

        SongAudioReader.LoadWithStreaming(songInfo, this, onAudioReadyToPlay);

        Panel.localScale = previousSheetScale;
    }

    public void MoveSheet(float targetX, float targetScale, float duration, int numFramesDelay = 0)
    {
        // Re-enabled by the move sequence's OnComplete.
        SheetBackButton.interactable = false;
        StartCoroutine(moveWithOptionalDelay(targetX, targetScale, duration, numFramesDelay));
    }

    private IEnumerator moveWithOptionalDelay(float targetX, float targetScale, float duration, int numFramesDelay)
    {
        moveSequence = DOTween.Sequence()
            .Append(Panel.DOAnchorPosX(targetX, duration))
            .Join(Panel.DOScale(targetScale, duration))
            .Join(SheetScrollBar.DOValue(1, duration))
            .OnComplete(() =>
            {
                moveSequence = null;
                SheetBackButton.interactable = true;
                // A target scale of 0 means the sheet shrank away, so the whole object is
                // deactivated once the move ends.
                if (targetScale == 0)
                {
                    gameObject.SetActive(false);
                }
            });
        
        // The sequence is paused right away, so IsMoving already reports true during the delay.
        // For example, numFramesDelay 2 yields two frames, then the move plays.
        moveSequence.Pause();
        while (numFramesDelay-- > 0)
        {
            yield return null;
        }
        
        moveSequence.Play();
    }

    public bool IsMoving()
    {
        return moveSequence != null;
    }

    private void onAudioReadyToPlay(AudioClip melody, AudioClip backing, SongInfo songInfo)
    {
        hasLoadedSong = true;
        MelodyPlayer.clip = melody;
        BackingPlayer.clip = backing;
    }

    public void OnSheetPlayButtonClick()
    {
        if (!hasLoadedSong)
        {
            return;
        }

        // A melody time of 0 means playback is at the start, either fresh or after a stop, so the
        // score restarts from the top; otherwise the score resumes unless it has been stopped.
        if (MelodyPlayer.time == 0)
        {
            SheetInstantiator.RestartScore();
        }
        else if(!SheetInstantiator.IsScoreStopped())
        {
            SheetInstantiator.PlayScore();
        }
        
        MelodyPlayer.Play();
        BackingPlayer.Play();

        // Only one watcher runs at a time.
        if (waitForAudioSourcesRoutine == null)
        {
            waitForAudioSourcesRoutine = waitForAudioSources();
            StartCoroutine(waitForAudioSourcesRoutine);
        }
    }

    public void OnSheetPauseButtonClick()
    {
        if (!hasLoadedSong)
        {
            return;
        }

        // Pausing makes MelodyPlayer.isPlaying false, so the watcher is cancelled first. Otherwise
        // it would treat the pause as the end of the song and stop the score.
        cancelWaitForAudioSources();
        MelodyPlayer.Pause();
        BackingPlayer.Pause();
        SheetInstantiator.PauseScore();
    }

    public void OnSheetRestartButtonClick()
    {
        if (!hasLoadedSong)
        {
            return;
        }

        cancelWaitForAudioSources();
        // Stop followed by Play rewinds both sources, so they start together from the beginning.
        MelodyPlayer.Stop();
        BackingPlayer.Stop();
        MelodyPlayer.Play();
        BackingPlayer.Play();
        waitForAudioSourcesRoutine = waitForAudioSources();
        StartCoroutine(waitForAudioSourcesRoutine);

        SheetPlayButton.SetActive(false);
        SheetPauseButton.SetActive(true);

        SheetInstantiator.RestartScore();
    }

    private void cancelWaitForAudioSources()
    {
        if (waitForAudioSourcesRoutine != null)
        {
            StopCoroutine(waitForAudioSourcesRoutine);
            waitForAudioSourcesRoutine = null;
        }
    }

    private IEnumerator waitForAudioSources()
    {
        // Polls once per frame and ends when the clip finishes or the source is stopped.
        while (MelodyPlayer.isPlaying)
        {
            yield return null;
        }

        SheetInstantiator.StopScore();

        SheetPlayButton.SetActive(true);
        SheetPauseButton.SetActive(false);

        waitForAudioSourcesRoutine = null;
    }

    public void OnSheetColorsButtonClick()
    {
        SheetInstantiator.ToggleColors();
    }

    public void OnSheetBackButtonClick()
    {
        StartCoroutine(delayedClose());
    }

    private IEnumerator delayedClose()
    {
        // Waiting for the end of the frame lets the current frame finish before playback is torn
        // down and OnExit runs.
        yield return new WaitForEndOfFrame();

        MelodyPlayer.Stop();
        BackingPlayer.Stop();
        // LoadSong reloads these sprites when the same song is opened again.
        SheetSprites.Unload();
        SheetInstantiator.StopScore();

        SheetPlayButton.SetActive(true);
        SheetPauseButton.SetActive(false);

        OnExit();
    }

    private void OnLanguageChanged()
    {
        if (loadedSongInfo != null)
        {
            titleText.text = loadedSongInfo.GetTranslatedName();
        }
    }
}
