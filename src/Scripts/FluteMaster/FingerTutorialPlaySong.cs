/*
 * Runs a looping single-note fingering tutorial: one note for the prepared flute index is spawned
 * every few seconds, moved across the screen and judged by notePlayer. Input arrives either from
 * the microphone through AudioAnalyser (onPlayedFluteNote) or from buttons through
 * BeginSimulatedFluteIndex and EndSimulatedFluteIndex, and both paths end in
 * setPlayingPositionsForFluteIndex, which places the flames and tells notePlayer which note is
 * played. notePlayer's hit, fail and tail events drive effects, the progress filler and a
 * helper-text state machine. When the filler fills for a note still in Overlord.NotesToLearn, the
 * profile is saved and a coroutine shows a dialog, then reloads this scene or moves on to the
 * game. Prepare must run before Begin; End stops play and is also run from OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FingerTutorialPlaySong : SongPlayer, IInputMapper
{
    /// <summary>
    /// The declaration order matters, because processMovingObjects compares states with less-than
    /// to avoid replaying an animation the helper has already reached.
    /// </summary>
    private enum PlayHelperState { None, Wait, Play, Hold, Stop }
    
    [Header("Assets"), SerializeField] private GameObject NotePlayPrefab = null;
    [SerializeField] private GameObject NoteTailPrefab = null;
    [SerializeField] private GameObject NoteHitPrefab = null;
    [SerializeField] private GameObject FlameBurstPrefab = null;
    /// <summary>
    /// World units per second: used for per-frame movement, the spawn offset, the travel delay in
    /// startAt and the tail width.
    /// </summary>
    [SerializeField] private float NoteSpeed = 10f;
    [SerializeField] private float distancesMultiplier = 1f;
    
    [Header("References"), SerializeField] private MicrophoneManager microphone = null;
    [SerializeField] private Transform GraphicsContainer = null;
    [SerializeField] private TowerFlames PlayingPositions = null;
    [SerializeField] private TailParticleSystemController TailParticleSystemController = null;
    [SerializeField] private PlaySongWithButtonsMode buttonsMode = null;
    [SerializeField] private PlayingIndicatorFiller fillerForRecorder = null;
    [SerializeField] private PlayingIndicatorFiller fillerForButtons = null;
    [SerializeField] private VampyNotePlayer notePlayer;
    [SerializeField] private GamePositions gamePositions;

    [SerializeField] private TextMeshProUGUI playHelperText;
    
    public InputContextComponent InputContext;
    
    private List<SongNoteObject> noteObjects = new List<SongNoteObject>();
    private List<SongNoteTailObject> tailObjects = new List<SongNoteTailObject>();
    private List<GameObject> hitsObjects = new List<GameObject>();

    /// <summary>
    /// In seconds; with the default NoteSpeed of 10 a tail is 3 * 10 = 30 units wide.
    /// </summary>
    private const float NoteLength = 3;
    private const float NoteInterval = 2;

    /// <summary>
    /// -1 means no button-held tone; End releases any held tone through EndSimulatedFluteIndex.
    /// </summary>
    private int heldToneIndex = -1;
    
    private const int NumberOfTailsToComplete = 2;
    
    private VampySpritesTails tailDictionary;
    private VampyPapersTextureLoader vampyTextureLoader;

    /// <summary>
    /// Spawn clock: Update spawns a note each time this passes 5 and subtracts 5, keeping the
    /// remainder.
    /// </summary>
    private float time = 0;
    /// <summary>
    /// Note travel time to the playing spots plus the user's NoteDelay, which is converted from
    /// milliseconds.
    /// </summary>
    private float delay = 0;
    /// <summary>
    /// Last pitch reported by the analyser, kept so that repeated reports of the same pitch are
    /// ignored.
    /// </summary>
    private int lastNoteIndex;
    private bool isPlaying = false;

    private const float delayToNextScene = 4f;
    private int fluteIndex;
    private float timeOfTutorialStart;
    private AudioAnalyser audioAnalyser;
    /// <summary>
    /// Subscribes to every notePlayer event and feeds each microphone update into the analyser; the
    /// tail sprite set is loaded from Resources once here.
    /// </summary>
    private void Awake()
    {
        notePlayer.OnNoteHit += onNoteHit;
        notePlayer.OnNoteFail += onNoteFail;
        notePlayer.OnTailRelease += onTailRelease;
        notePlayer.OnTailComplete += onTailComplete;
        notePlayer.OnTailUpdate += onTailUpdate;
        
        audioAnalyser = new AudioAnalyser();
        audioAnalyser.OnPlayedNote += onPlayedFluteNote;
        microphone.OnUpdate += audioAnalyser.Update;
        
        vampyTextureLoader = new VampyPapersTextureLoader("Textures/Vampies (Paper)/Vampy ");
        tailDictionary = Resources.Load<VampySpritesTails>("Prefabs/Vampy Tails Sprites Prefab");
        tailDictionary.Init();
    }

    private void OnDestroy()
    {
        notePlayer.OnNoteHit -= onNoteHit;
        notePlayer.OnNoteFail -= onNoteFail;
        notePlayer.OnTailRelease -= onTailRelease;
        notePlayer.OnTailComplete -= onTailComplete;
        notePlayer.OnTailUpdate -= onTailUpdate;
        End();
    }

    public void Register(IInputContext context)
    {
    }

    /// <summary>
    /// Stores the index used for every spawned note; in buttons mode the button presses and
    /// releases are routed to the simulated-tone methods.
    /// </summary>
    public void Prepare(int fluteIndex)
    {
        this.fluteIndex = fluteIndex;

        if (UserProfile.Active.GameInputType == GameInputType.Buttons)
        {
            buttonsMode.Initialize(BeginSimulatedFluteIndex, EndSimulatedFluteIndex, () => { return true; });
            buttonsMode.ChangeEnabledButtons(GetEnabledButtonsFromFluteIndex(fluteIndex));
        }
    }
    
    /// <summary>
    /// The filler is set up only when this note is still to be learned, so notes played for
    /// practice never fill it.
    /// </summary>
    public void Begin()
    {
        if (isLearningCurrentFluteIndex())
        {
            GetFiller().Setup();
        }
        
        // The tail re-hit window stays on only for recorder input.
        notePlayer.DisableTailReHitWindow = UserProfile.Active.GameInputType != GameInputType.Recorder;
        notePlayer.Cleanup();

        // The microphone is stopped here and restarted one frame later by delayedMicrophoneStart.
        if (UserProfile.Active.GameInputType == GameInputType.Recorder)
        {
            microphone.StopListening();
            StartCoroutine(delayedMicrophoneStart());
        }
        
        // Sets time to NoteInterval + delay. For example, with a 30-unit spawn distance, speed 10
        // and a 100 ms NoteDelay, delay is 3.1, so time is 5.1 and the first Update spawns a note;
        // with delay 1, the first spawn waits about 2 seconds.
        startAt(NoteInterval);

        isPlaying = true;
        timeOfTutorialStart = Time.realtimeSinceStartup;
    }

    private static int GetEnabledButtonsFromFluteIndex(int fluteIndex)
    {
        if (fluteIndex == 11)
        {
            return 1;
        }
        
        if (fluteIndex == 9)
        {
            return 2;
        }

        return 0;
    }

    /// <summary>
    /// The analyser is initialised only in the success callback, using the output sample rate; a
    /// failure shows an error dialog instead.
    /// </summary>
    private IEnumerator delayedMicrophoneStart()
    {
        yield return null;
        microphone.StartListening(UserProfile.Active.SelectedMicrophone, () =>
        {
            audioAnalyser.Initialize(microphone.AudioSource, AudioSettings.outputSampleRate);
        }, (error) =>
        {
            ErrorDialog.Create(Language.Get("cant-play-without-microphone"), null);
        }, 5);
    }

    private bool isLearningCurrentFluteIndex()
    {
        return Overlord.NotesToLearn != null && Overlord.NotesToLearn.Contains(fluteIndex);
    }
    
    /// <summary>
    /// Chosen from the input type on each call, so Setup, IncreaseFill, StopGlow and FadeOut all
    /// reach the same filler while that setting stays unchanged.
    /// </summary>
    private PlayingIndicatorFiller GetFiller()
    {
        var isButtons = UserProfile.Active.GameInputType == GameInputType.Buttons;
        
        return isButtons ? fillerForButtons : fillerForRecorder;
    }

    /// <summary>
    /// Removes notes and tails, stops the microphone, releases any held tone so flames and
    /// notePlayer are cleared, and fades the filler.
    /// </summary>
    public void End()
    {
        cleanup();
        
        if (microphone != null)
        {
            microphone.StopListening();
        }
        
        if (heldToneIndex != -1)
        {
            EndSimulatedFluteIndex(heldToneIndex);
        }

        if (UserProfile.Active.GameInputType == GameInputType.Buttons)
        {
            buttonsMode.FinishSoftly();
        }

        isPlaying = false;

        GetFiller().FadeOut();
    }

    /// <summary>
    /// Order per frame: move and cull notes, report them through OnNotesMovement, maybe spawn, then
    /// let notePlayer judge.
    /// </summary>
    private void Update()
    {
        if (!isPlaying) return;

        time += Time.deltaTime;

        processMovingObjects();
        OnNotesMovement.Invoke(noteObjects);

        // Keeping the remainder places a late spawn further along: at time 5.03, 0.03 is left and
        // instantiateNote sets the note 0.3 units past the start at speed 10.
        if (time > 5)
        {
            time -= 5;

            var note = new SongNote();
            note.time = 0;
            note.length = NoteLength;
            note.fluteIndex = fluteIndex;
            instantiateNote(note);
        }

        notePlayer.Process();
    }

    /// <summary>
    /// Microphone listening is paused while a button tone is held, so analyser reports don't change
    /// the flames until EndSimulatedFluteIndex resumes it.
    /// </summary>
    public void BeginSimulatedFluteIndex(int tone)
    {
        heldToneIndex = tone;

        if (UserProfile.Active.GameInputType == GameInputType.Recorder)
        {
            microphone.PauseListening();
        }

        var toneToHold = Scales.DiatonicNoteOf(tone);
        setPlayingPositionsForFluteIndex(toneToHold);
    }
    
    /// <summary>
    /// A release counts only for the tone currently held; releases of any other tone are ignored.
    /// </summary>
    public void EndSimulatedFluteIndex(int tone)
    {
        if (tone == heldToneIndex)
        {
            heldToneIndex = -1;

            if (UserProfile.Active.GameInputType == GameInputType.Recorder)
            {
                microphone.ResumeListening();
            }

            clearPlayingPositions();
        }
    }

    /// <summary>
    /// The note is hidden by zero scale rather than destroyed, so it keeps moving until
    /// processMovingObjects culls it. Hit effects are tracked in hitsObjects so Reset can remove
    /// them.
    /// </summary>
    void onNoteHit(SongNoteObject noteObj)
    {
        noteObj.transform.localScale = Vector3.zero;
        var noteHitEffect = Instantiate(NoteHitPrefab, GraphicsContainer, false);
        noteHitEffect.transform.position = noteObj.transform.position;
        hitsObjects.Add(noteHitEffect);

        var flameburst = Instantiate(FlameBurstPrefab, GraphicsContainer, false);
        flameburst.transform.position = PlayingPositions.GetMainPosition();

        PlayHelperAnimation_Hold();
    }

    /// <summary>
    /// The note and its tail are dimmed to half alpha, and the helper text shrinks away.
    /// </summary>
    void onNoteFail(SongNoteObject noteObj)
    {
        Color semiTransparent = new Color(1, 1, 1, 0.5f);
        noteObj.GetComponent<SpriteRenderer>().color = semiTransparent;

        if (noteObj.tail != null)
        {
            noteObj.tail.GetComponent<SpriteRenderer>().color = semiTransparent;
        }

        PlayHelperAnimation_StopPlay();
    }

    /// <summary>
    /// The grey tint marks the released tail; the null checks cover a tail already destroyed or
    /// missing its renderer.
    /// </summary>
    void onTailRelease(SongNoteTailObject tailObj)
    {
        if (tailObj == null)
        {
            return;
        }
        
        var spriteRenderer = tailObj.GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            return;
        }
        
        spriteRenderer.color = Color.grey;
        GetFiller().StopGlow();
        
        PlayHelperAnimation_StopHold();
    }

    void onTailComplete(SongNoteTailObject tailObj)
    {
        GetFiller().StopGlow();
        
        PlayHelperAnimation_Great();
    }

    /// <summary>
    /// The net gain is 0.525 of the tail's progress: a deltaRatio of 0.2 adds 0.105 to the filler.
    /// The note is learned only when the filler reports it just filled and the note is still in
    /// NotesToLearn.
    /// </summary>
    void onTailUpdate(SongNoteTailObject tailObj, float deltaRatio)
    {
        deltaRatio = deltaRatio / 2f;
        var justLearnedNote = GetFiller().IncreaseFill((deltaRatio * 1.05f));
        if (justLearnedNote && isLearningCurrentFluteIndex())
        {
            learnNote();
        }
    }

    /// <summary>
    /// Records and saves the note in the profile, then starts the named coroutine so the dialog
    /// callbacks can stop it by the same name.
    /// </summary>
    private void learnNote()
    {
        UserProfile.Active.DidThisNoteTutorial = true;
        UserProfile.Active.GetLearnedNotes().Add(fluteIndex);
        UserProfile.Save();

        if (Overlord.NotesToLearn != null)
        {
            Overlord.NotesToLearn.Remove(fluteIndex);
            // An empty list after the removal means this was the last note to learn.
            StartCoroutine("delayedLearnedNote", Overlord.NotesToLearn.Count == 0);
        }
        else
        {
            StartCoroutine("delayedLearnedNote", false);
        }
    }

    /// <summary>
    /// Waits half a second, ends play and shows a dialog; if its button isn't used within
    /// delayToNextScene seconds, the same transition runs on its own. Each transition stops this
    /// coroutine by name, so it runs at most once.
    /// </summary>
    private IEnumerator delayedLearnedNote(object isLastNote_)
    {
        yield return new WaitForSeconds(0.5f);

        End();
        clearPlayingPositions();

        var str = Language.Get("flute-master/finger-tutorial/note-learned");
        var isLastNote = (bool) isLastNote_;
            
        if (isLastNote)
        {
            str += "\n\n" + Language.Get("flute-master/finger-tutorial/note-learned-final");
        }

        if (isLastNote)
        {
            InformationDialog.Create(str, null, onGoToGame);
        }
        else
        {
            InformationDialog.Create(str, null, onGoToNextNote);
        }
        
        yield return new WaitForSeconds(delayToNextScene);

        if (isLastNote)
        {
            onGoToGame();
        }
        else
        {
            onGoToNextNote();
        }
    }

    /// <summary>
    /// Reloads the current scene for the next note; Overlord.NotesToLearn keeps the notes that are
    /// left.
    /// </summary>
    void onGoToNextNote()
    {
        base.StopCoroutine("delayedLearnedNote");
        SceneLoader.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Clears the learning list before loading the game screen.
    /// </summary>
    void onGoToGame()
    {
        base.StopCoroutine("delayedLearnedNote");

        Overlord.NotesToLearn = null;
        SceneLoader.LoadScene(SceneId.Game_PlaySongScreen);
    }
    
    /// <summary>
    /// noteSpawnDistance / NoteSpeed is the time a note needs from its start x to the playing
    /// spots.
    /// </summary>
    private void startAt(float startingTime)
    {
        var noteSpawnDistance = gamePositions.PlayingSpotsPosition.x - gamePositions.NoteStartPosition.x;
        delay = (noteSpawnDistance / NoteSpeed) + (UserProfile.Active.NoteDelay / 1000f);
        time = startingTime + delay;

        const float multiplierForFingerTutorial = 1f;
        notePlayer.SetupThresholdsForNoteSpeed(multiplierForFingerTutorial, distancesMultiplier);
    }

    /// <summary>
    /// Leaves hitsObjects and the helper text untouched; Reset deals with those.
    /// </summary>
    void cleanup()
    {
        TailParticleSystemController.ResetEmissions();
        
        foreach (var noteObject in noteObjects)
        {
            if (noteObject != null)
                Destroy(noteObject.gameObject);
        }

        noteObjects.Clear();

        foreach (var tailObj in tailObjects)
        {
            if (tailObj != null)
                Destroy(tailObj.gameObject);
        }

        tailObjects.Clear();

        notePlayer.Cleanup();
    }

    /// <summary>
    /// The spawn x is the start position plus the distance already covered since time passed 5; the
    /// lane and y come from the recorder type's mapping.
    /// </summary>
    void instantiateNote(SongNote note)
    {
        // Note Play Prefab
        var noteObj = Instantiate(NotePlayPrefab).transform;
        noteObj.SetParent(GraphicsContainer, false);

        var lane = UserProfile.Active.RecorderType == RecorderType.German ? Flute.FluteIndexToLaneGerman(note.fluteIndex) : Flute.FluteIndexToLaneBaroque(note.fluteIndex);

        // Set X position at the far side of the screen
        noteObj.SetLocalPositionX(gamePositions.NoteStartPosition.x + NoteSpeed * (time - note.time));
        noteObj.SetLocalPositionY(gamePositions.GetPlayingSpotPosition(lane).y);

        var noteObjScript = noteObj.GetComponent<SongNoteObject>();
        noteObjScript.note = note;

        noteObj.GetComponent<SpriteRenderer>().sprite = vampyTextureLoader.Get(note.fluteIndex);

        noteObjects.Add(noteObjScript);
        notePlayer.AddNoteObject(noteObjScript);

        //tail spawning
        var tail = Instantiate(NoteTailPrefab).transform;

        tail.GetComponent<SpriteRenderer>().sprite = tailDictionary.Get(note.fluteIndex);

        // The tail is NoteSpeed * length wide, so its width matches the distance the notes move in
        // the note's duration.
        var tailScale = tail.localScale;
        tailScale.x = note.length * NoteSpeed;
        tail.localScale = tailScale;

        // The tail's centre is set half its width behind the note so it trails the note; its own z
        // is kept.
        var pos = noteObj.localPosition;
        pos = new Vector3(pos.x - (tailScale.x) / 2, pos.y, tail.localPosition.z);
        tail.localPosition = pos;

        // SetParent with false keeps the local position and scale set above.
        tail.SetParent(GraphicsContainer, false);

        var tailScript = tail.GetComponent<SongNoteTailObject>();
        tailScript.noteObj = noteObjScript;
        noteObjScript.tail = tailScript;

        tailObjects.Add(tailScript);
    }

    private SongNoteObject currentPlayHelperNote = null;
    private PlayHelperState playHelperState = PlayHelperState.None;

    /// <summary>
    /// Drops entries destroyed on earlier frames, moves each note and its tail by the same delta,
    /// destroys notes past x 50, and picks the first note not yet done as the helper's target.
    /// </summary>
    private void processMovingObjects()
    {
        noteObjects.RemoveAll((t) =>
        {
            return t == null;
        });
        
        tailObjects.RemoveAll((t) =>
        {
            return t == null;
        });
        
        float delta = NoteSpeed * Time.deltaTime;

        foreach (var note in noteObjects)
        {
            note.transform.AddToLocalPositionX(delta);

            if (note.tail != null)
            {
                note.tail.transform.AddToLocalPositionX(delta);
            }

            if (note.transform.localPosition.x > 50)
            {
                Destroy(note.gameObject);

                if (note.tail != null)
                {
                    Destroy(note.tail.gameObject);
                }
            }
            else
            {
                if (currentPlayHelperNote == null && !note.isDone)
                {
                    currentPlayHelperNote = note;
                    playHelperState = PlayHelperState.None;
                }
            }
        }

        // As a note moves from x 0 towards 20 the helper shows Wait, then Play. For example, at x
        // 5 in state None it shows Wait; at x 10 in Wait it shows Play; beyond 20, once the state
        // is Stop, the target is released so a later note can be picked.
        if (currentPlayHelperNote != null)
        {
            var note = currentPlayHelperNote;
            
            var noteX = currentPlayHelperNote.transform.localPosition.x;
            
            const float distanceToReactAhead = 20f;
            const float distanceToReactLate = 8f;
            
            if (noteX > distanceToReactAhead)
            {
                if (playHelperState == PlayHelperState.Stop && currentPlayHelperNote == note)
                {
                    currentPlayHelperNote = null;
                    playHelperState = PlayHelperState.None;
                }
            }
            else if (noteX > distanceToReactLate && playHelperState < PlayHelperState.Play)
            {
                PlayHelperAnimation_Play();
            }
            else if (noteX > 0 && playHelperState < PlayHelperState.Wait)
            {
                PlayHelperAnimation_Wait();
            }
        }
    }

    /// <summary>
    /// One tween handle is shared by all helper animations; each one kills the previous tween
    /// before starting its own.
    /// </summary>
    private Tween playHelperTween;
    
    /// <summary>
    /// Should be called ahead of time, every note
    /// </summary>
    private void PlayHelperAnimation_Wait()
    {
        StopPlayHelperTween();

        playHelperText.text = Language.Get("tutorial-play-help-wait");
        playHelperText.color = Color.white;
        playHelperText.transform.localScale = Vector3.one * 1.5f;
        playHelperText.SetAlpha(0);

        playHelperTween = DOTween.Sequence()
            .Join(playHelperText.transform.DOScale(1f, 1.5f))
            .Join(playHelperText.DOFade(1f, 1.5f));

        playHelperState = PlayHelperState.Wait;
    }

    /// <summary>
    /// Should be called in the closest distance slightly
    /// </summary>
    private void PlayHelperAnimation_Play()
    {
        StopPlayHelperTween();

        playHelperText.text = Language.Get("tutorial-play-help-play");
        playHelperText.color = Color.yellow;

        playHelperTween = playHelperText.transform.DOScale(1.5f, 0.2f).SetEase(Ease.OutBack);

        playHelperState = PlayHelperState.Play;
    }

    /// <summary>
    /// Shrinks the text away and keeps its current wording.
    /// </summary>
    private void PlayHelperAnimation_StopPlay()
    {
        StopPlayHelperTween();

        playHelperTween = playHelperText.transform.DOScale(0f, 0.2f);

        playHelperState = PlayHelperState.Stop;
    }

    private void PlayHelperAnimation_Hold()
    {
        StopPlayHelperTween();

        playHelperText.text = Language.Get("tutorial-play-help-hold");
        playHelperText.color = Color.yellow;

        playHelperTween = playHelperText.transform.DOScale(1.5f, 0.2f);

        playHelperState = PlayHelperState.Hold;
    }

    /// <summary>
    /// Turns the text red and shrinks it after a half-second delay.
    /// </summary>
    private void PlayHelperAnimation_StopHold()
    {
        StopPlayHelperTween();

        playHelperText.color = Color.red;

        playHelperTween = playHelperText.transform.DOScale(0f, 0.2f).SetEase(Ease.Linear).SetDelay(0.5f);

        playHelperState = PlayHelperState.Stop;
    }

    private void PlayHelperAnimation_Great()
    {
        StopPlayHelperTween();

        playHelperText.text = Language.Get("tutorial-play-help-great");
        playHelperText.color = Color.white;

        playHelperTween = playHelperText.transform.DOScale(0f, 0.2f).SetEase(Ease.Linear).SetDelay(0.5f);

        playHelperState = PlayHelperState.Stop;
    }

    /// <summary>
    /// Kill(false) stops the tween without jumping to its end values, so the text stays at its
    /// current scale and alpha.
    /// </summary>
    private void StopPlayHelperTween()
    {
        if (playHelperTween != null)
        {
            playHelperTween.Kill(false);
            playHelperTween = null;
        }
    }
    
    /// <summary>
    /// Restores the text to empty, white, unit scale and full alpha, and frees the helper to pick a
    /// new target.
    /// </summary>
    private void ResetPlayHelper()
    {
        currentPlayHelperNote = null;
        playHelperState = PlayHelperState.None;

        StopPlayHelperTween();

        playHelperText.text = "";
        playHelperText.color = Color.white;
        playHelperText.transform.localScale = Vector3.one;
        playHelperText.SetAlpha(1);
    }

    /// <summary>
    /// The flames use the German or Baroque finger-position table indexed by the given index;
    /// notePlayer is then told that this note is being played.
    /// </summary>
    void setPlayingPositionsForFluteIndex(int fluteIndex)
    {
        if (UserProfile.Active.RecorderType == RecorderType.German)
        {
            PlayingPositions.PositionFlames(Flute.FingerPositionsGerman[fluteIndex]);
        }
        else
        {
            PlayingPositions.PositionFlames(Flute.FingerPositionsBaroque[fluteIndex]);
        }

        notePlayer.PlayNote(fluteIndex);
    }

    void clearPlayingPositions()
    {
        PlayingPositions.ClearFlamePositions();

        notePlayer.DisableNote();
    }

    /// <summary>
    /// A pitch is mapped only if it falls within the chosen octave's NUniqueNotes range. For
    /// example, octave 5 gives min 60, so pitch 62 becomes index 2; pitches outside that range
    /// clear the flames.
    /// </summary>
    private void onPlayedFluteNote(int noteIndex)
    {
        if (noteIndex == lastNoteIndex) return;
        lastNoteIndex = noteIndex;

        var min = UserProfile.Active.PlayingOctave * 12;
        var max = min + Flute.NUniqueNotes - 1;

        if (noteIndex >= min && noteIndex <= max)
        {
            var toneToHold = noteIndex - min;
            setPlayingPositionsForFluteIndex(toneToHold);
        }
        else {
            clearPlayingPositions();
        }
    }

    /// <summary>
    /// The note and tail lists are not cleared here; processMovingObjects drops the destroyed
    /// entries on its next run.
    /// </summary>
    public void Reset()
    {
        GetFiller().ResetFill();

        foreach (var noteObject in noteObjects)
        {
            if (noteObject != null)
                Destroy(noteObject.gameObject);
        }

        foreach (var tailObj in tailObjects)
        {
            if (tailObj != null)
                Destroy(tailObj.gameObject);
        }

        foreach (var noteHitObj in hitsObjects)
        {
            if (noteHitObj != null)
                Destroy(noteHitObj);
        }
        
        ResetPlayHelper();
    }
}
