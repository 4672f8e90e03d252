/*
 * Runs one play session of a song: it loads the song and its audio, spawns note objects ahead of
 * their hit times, scrolls them toward the playing spots, and sends microphone pitches, number
 * keys or on-screen buttons to the note player. Start loads the song data and asks for the audio.
 * The audio callback builds the audio player and calls Restart, which places the song at zero and
 * calls Play. While isPlaying is set, Update advances SongTime each frame through UpdateTime.
 * SongTime, eventQueue, the note and tail lists and heldToneIndex are shared by every path. A win
 * or a fail goes through PrepareSongEnd, which records progress, cleans up and shows the end
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameController : SongPlayer, IInputMapper
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static song controls dereference it directly, so
	/// they need a live controller.
	/// </summary>
	private static GameController instance;

	[SerializeField] private GameObject VampyNotePrefab;
	[SerializeField] private GameObject NoteTailPrefab;
	[SerializeField] private GameObject NoteHitPrefab;
	[SerializeField] private GameObject FlameBurstPrefab;
	[SerializeField] private GameObject NoteNamePrefab;

	[SerializeField] private MicrophoneManager microphone;
	[SerializeField] private GameAutoPlayer gameAutoPlayer;
	[SerializeField] private Animator corneliusAnimator;

	[SerializeField] private AudioSource MelodyAudioSource;
	[SerializeField] private AudioSource BackingAudioSource;
	[SerializeField] private UnityEngine.Audio.AudioMixerGroup audioSpeedMixerGroup;
	[SerializeField] private TowerFlames PlayingPositions;
	[SerializeField] private Transform ScoreAnimation;
	[SerializeField] private Transform GraphicsContainer;
	[SerializeField] private SongEndScreenController SongEndScreenController;
	[SerializeField] private TailParticleSystemController TailParticleSystemController;
	[SerializeField] private GameObject SkipToEndButton;

	[SerializeField] private VampyNotePlayer notePlayer;
    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private GamePositions gamePositions;

    [SerializeField] private Transform trainingModePopUp;
    [SerializeField] private Transform songTitlePopUp;
    [SerializeField] private RawImage songTitlePopupImage;
    [SerializeField] private TextMeshProUGUI songTitlePopupText;

    [SerializeField] private List<GameObject> ObjectsToDisable;
    [SerializeField] private List<GameObject> ObjectsToDisableInButtonsMode;
    [SerializeField] private PlaySongWithButtonsMode buttonsMode;

    [SerializeField] private Animation[] screenShakeAnimations;

    private AudioAnalyser audioAnalyser;
    private bool allowSkipToEnd;
	private bool usingFireAnimation;

    /// <summary>
    /// Live spawned notes; entries read as null once destroyed and are pruned in
    /// ProcessMovingObjects. Awake hands this same list to the autoplayer.
    /// </summary>
    private readonly List<SongNoteObject> noteObjects = new List<SongNoteObject>();
    private readonly List<SongNoteTailObject> tailObjects = new List<SongNoteTailObject>();

	public float SongTime { get; private set; }

    private SongInfo songInfo;
    private Song song;
    private SongAudioPlayer songAudio;

	private VampySpritesBody vampySpritesBody;
	private VampySpritesTails vampySpritesTails;

	/// <summary>
	/// End of the last note (its time plus its length), used to show the skip-to-end button.
	/// </summary>
	private float songFinishTime;

	/// <summary>
	/// -1 means no key or button tone is held; otherwise the tone passed to
	/// BeginSimulatedFluteIndex.
	/// </summary>
	private int heldToneIndex;
	/// <summary>
	/// Last pitch reported by the analyser; OnPlayedFluteNote ignores a repeat of it.
	/// </summary>
	private int lastNoteIndex;
	private bool isPlaying;
	/// <summary>
	/// Set by PauseSong; while true, Restart is stored in pendingActionsForPlay instead of running.
	/// </summary>
	private bool isGameFrozen;

	private float noteSpeed = 10f;
	/// <summary>
	/// Lead time in seconds: notes are spawned this long before their time so they reach the
	/// playing spot on time.
	/// </summary>
	private float delay;
	/// <summary>
	/// Notes not yet spawned, in song order, rebuilt by PlaceSongAtTime.
	/// </summary>
	private Queue<SongNote> eventQueue;

	private readonly StringBuilder sb = new StringBuilder();

	private Tween trainingModePopupTween;
	private Tween songTitlePopupTween;

	/// <summary>
	/// A single deferred action, run once by ExecutePendingActions when the game is resumed or
	/// restarted.
	/// </summary>
	private Action pendingActionsForPlay;

	private void Awake()
	{
		instance = this;

		scoreManager.OnSongFail += OnSongFail;
		notePlayer.OnNoteHit += OnNoteHit;
		notePlayer.OnNoteFail += OnNoteFail;
		notePlayer.OnTailRelease += OnTailRelease;
        UserProfile.Active.OnRecorderTypeChanged += OnRecorderTypeChanged;

        // The autoplayer gets the same list object, so it sees notes as they are spawned and
        // removed.
        gameAutoPlayer.Enable(Overlord.AutoPlayType, noteObjects);
    }

	/// <summary>
	/// Unsubscribes the same handlers Awake added so the profile and managers keep no references to
	/// a destroyed controller.
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
		if (microphone != null)
		{
			microphone.StopListening();
		}

		scoreManager.OnSongFail -= OnSongFail;
		notePlayer.OnNoteHit -= OnNoteHit;
		notePlayer.OnNoteFail -= OnNoteFail;
		notePlayer.OnTailRelease -= OnTailRelease;
        UserProfile.Active.OnRecorderTypeChanged -= OnRecorderTypeChanged;

    }

    private void Start()
    {
	    heldToneIndex = -1;
	    corneliusAnimator.Play("Idle");
	    isGameFrozen = false;

	    vampySpritesBody = Resources.Load<VampySpritesBody>("Prefabs/Vampy Body Sprites Prefab");
	    vampySpritesTails = Resources.Load<VampySpritesTails>("Prefabs/Vampy Tails Sprites Prefab");
	    // The tail sprites must be initialised before InstantiateTail calls Get on them.
	    vampySpritesTails.Init();

        audioAnalyser = new AudioAnalyser();
		audioAnalyser.OnPlayedNote += OnPlayedFluteNote;

		// Microphone updates feed the analyser, which raises OnPlayedNote and reaches
		// OnPlayedFluteNote.
		microphone.OnUpdate += audioAnalyser.Update;

        notePlayer.DisableTailReHitWindow = UserProfile.Active.GameInputType != GameInputType.Recorder;
        songInfo = Overlord.SongInfo;
	    song = SongReader.LoadSong(Overlord.GetOrLoadScore());
	    scoreManager.SetSong(song);
        
        // Indexes the last note, so a song with no notes throws here.
        var lastSongNote = song.notes[song.notes.Count - 1];
        songFinishTime = lastSongNote.time + lastSongNote.length;
        songTitlePopupImage.texture = SongIllustrationReader.Load(songInfo);
        // The skip-to-end button is offered only when the profile already holds a score for this
        // song.
        allowSkipToEnd = UserProfile.Active.GetScore(songInfo) != null;

        if (UserProfile.Active.GameInputType == GameInputType.Buttons)
        {
            // Buttons use the same begin and end methods as the number keys; the predicate is true
            // on every platform except Android.
            buttonsMode.Initialize(
                BeginSimulatedFluteIndex,
                EndSimulatedFluteIndex,
                () => Application.platform != RuntimePlatform.Android
            );
            buttonsMode.ChangeEnabledButtons(UserProfile.Active.SongLevelProgress);
        }

        // OnAudioReadyToPlay receives the loaded clips, and play starts from there.
        SongAudioReader.Load(songInfo, this, OnAudioReadyToPlay);
    }

    private void OnAudioReadyToPlay(AudioClip melody, AudioClip backing, SongInfo songInfo)
    {
        MelodyAudioSource.clip = melody;
        BackingAudioSource.clip = backing;
	    songAudio = new SongAudioPlayer(MelodyAudioSource, BackingAudioSource);

	    // If the game was paused before the audio was ready, the restart waits for ResumeSong or
	    // RestartSong.
	    if (isGameFrozen)
	    {
		    pendingActionsForPlay = Restart;
	    }
	    else
	    {
		    Restart();
	    }
    }


    private void Update()
    {
	    // Play and Pause toggle this flag; nothing moves while it is false.
	    if (!isPlaying)
		    return;

	    UpdateTime();
	    notePlayer.Process();
	}

	public void OnWinButtonClick()
    {
	    OnSongWin();
	}

	public void OnLoseButtonClick()
	{
		OnSongFail();
    }

    public void OnFireButtonClick()
    {
        // Forces 120 scored notes before declaring a win.
        for(int _ = 0; _ < 120; _++)
        {
            scoreManager.ForceScoreNote();
        }
        OnSongWin();
    }

    public void Register(IInputContext context)
    {
        // In Buttons mode no keys are registered; otherwise Alpha1 to Alpha9, whose KeyCode values
        // are contiguous, map to tones 0 to 8.
        if (UserProfile.Active.GameInputType != GameInputType.Buttons)
        {
            // 1 2 3 4 5 6 7 8 9
            var begin = KeyCode.Alpha1;
            var end = KeyCode.Alpha9;
            for (int i = (int)begin; i <= (int)end; i++)
            {
                context.AddKeyListener((KeyCode)i, KeyState.PressedThisFrame, OnKeyDown);
                context.AddKeyListener((KeyCode)i, KeyState.UpPressed, OnKeyUp);
            }
        }
	}

	private bool OnKeyDown(KeyCode key, KeyState state)
	{
        // 1 2 3 4 5 6 7 8 9
        var begin = KeyCode.Alpha1;
        var end = KeyCode.Alpha9;
		if (key >= begin && key <= end)
		{
			// Offset from Alpha1, for example Alpha3 gives tone 2.
			int tone = key - begin;
			BeginSimulatedFluteIndex(tone);
			// A keyboard press switches to training mode, so the end screen becomes Training and
			// no progress is saved.
			EnableTrainingMode();
			return true;
		}
		return false;
	}

	private bool OnKeyUp(KeyCode key, KeyState state)
	{
        // 1 2 3 4 5 6 7 8 9
        var begin = KeyCode.Alpha1;
        var end = KeyCode.Alpha9;
        if (key >= begin && key <= end)
		{
			int tone = key - begin;
			EndSimulatedFluteIndex(tone);
			return true;
		}
		return false;
	}

    /// <summary>
    /// A new press overwrites heldToneIndex, so only the most recent tone can later be released.
    /// </summary>
    public void BeginSimulatedFluteIndex(int tone)
    {
        heldToneIndex = tone;

        if (IsUsingMicrophone())
        {
            // Pausing the microphone keeps detected pitches from overriding the simulated note.
            microphone.PauseListening();
        }
        
        // The tone is a step in the scale; it is converted to a flute index before the flames and
        // the note player are set.
        var diatonicNote = Scales.DiatonicNoteOf(tone);
        SetPlayingPositionsForFluteIndex(diatonicNote);
	}

	public void EndSimulatedFluteIndex(int tone)
	{
	    // Only releasing the held tone clears it. For example, press 1, press 2, release 1 does
	    // nothing; release 2 clears.
	    if (tone == heldToneIndex) {

	        heldToneIndex = -1;
	        if (IsUsingMicrophone()) {
                microphone.ResumeListening();
            }
            ClearPlayingPositions();
        }
    }

    private void PlaceSongAtTime(float startingTime)
    {
        // A start past the end of the audio is ignored, with nothing cleaned up. A negative start
        // is clamped to 0.
        if (startingTime > songAudio.GetAudioLength()) {
	        return;
        }

        if (startingTime < 0)
        {
            startingTime = 0;
        }

        Cleanup();

        // Only notes strictly after startingTime are queued, so a note exactly at the start time
        // is not spawned.
        eventQueue = CreateSongEventQueue(song, startingTime);
        var xDistance = gamePositions.PlayingSpotsPosition.x - gamePositions.NoteStartPosition.x;
        noteSpeed = (UserProfile.Active.NoteSpeed / 10f);
        // For example, a distance of 8 units and a NoteSpeed of 40 give a noteSpeed of 4 and 2 s
        // of travel. A NoteDelay of 100 ms then makes the delay 2.1 s.
        delay = xDistance / noteSpeed + GetNoteDelay();

        // MusicSpeed is a percentage, so 100 plays at 1.0.
        songAudio.SetSpeed(audioSpeedMixerGroup, UserProfile.Active.MusicSpeed / 100f);
        notePlayer.SetupThresholdsForNoteSpeed(UserProfile.Active.NoteSpeed / 100f, 1f);
        
        // Game time and audio time are set together so the drift correction in UpdateTime starts
        // from zero.
        SongTime = startingTime;
        songAudio.SetAudioTime(startingTime);
    }

    private float GetNoteDelay()
    {
        // The user's NoteDelay is in milliseconds and is ignored under the autoplayer.
        return gameAutoPlayer.enabled ? 0f : UserProfile.Active.NoteDelay / 1000f;
    }

	/// <summary>
	/// Stops audio, releases any held tone, destroys every spawned note and tail, and resets the
	/// note player and the score.
	/// </summary>
	private void Cleanup()
	{
		if (songAudio != null)
		{
			songAudio.Stop();
		}

        //turn off all the tail emissions effects
		TailParticleSystemController.ResetEmissions();

		heldToneIndex = -1;
        ClearPlayingPositions();

        foreach (SongNoteObject obj in noteObjects)
        {
            // Destroyed Unity objects compare equal to null, so the check skips notes already
            // removed.
            if (obj != null)
            {
                Destroy(obj.gameObject);
            }
        }
        noteObjects.Clear();

        foreach (SongNoteTailObject obj in tailObjects)
        {
            if (obj != null)
            {
                Destroy(obj.gameObject);
            }
        }
        tailObjects.Clear();

        notePlayer.Cleanup();
        scoreManager.Reset();
    }

    private void Play()
	{
		isPlaying = true;
	    songAudio?.Play();
        // Advances one step at once so objects are placed before the next Update.
        UpdateTime();
	}

	private void Pause()
	{
	    // A held tone is released first so the microphone and buttons are not left holding a note.
	    if (heldToneIndex != -1)
	    {
	        EndSimulatedFluteIndex(heldToneIndex);
	        buttonsMode.Finish();
	    }

        isPlaying = false;
        songAudio?.Pause();
	}

	private void UpdateTime()
    {
	    // A frame-time prediction that is pulled toward the audio clock whenever the audio reports
	    // a position above zero.
	    var currentTime = SongTime + Time.deltaTime;
	    var audioLength = songAudio.GetAudioLength();

	    if (songAudio.GetAudioTime() > 0)
	    {
		    currentTime = SyncCurrentTimeWithAudio(currentTime);
        }

		// The win comes at the end of the audio, not at the end of the last note. The rest of this
		// frame still runs after it.
		if (currentTime >= audioLength)
	    {
			OnSongWin();
		}

		var deltaTime = currentTime - SongTime;
		// Movement uses the frame's delta, and the despawn check inside still sees the old
		// SongTime because SongTime is updated only at the end.
		ProcessMovingObjects(deltaTime);
		OnNotesMovement(noteObjects);
		// Spawns every note due within the lead time ahead of now.
		ProcessEventQueue(currentTime + delay);
		OnTimeUpdate(currentTime, audioLength);

		SongTime = currentTime;
		if (allowSkipToEnd)
		{
			// The button shows only between the end of the last note and the end of the audio.
			var shouldBeActive = SongTime > songFinishTime;
			if (SkipToEndButton.activeSelf != shouldBeActive)
			{
				SkipToEndButton.SetActive(shouldBeActive);
			}
		}
	}

	/// <summary>
	/// Moves game time a tenth of the way toward the audio time each frame instead of jumping. For
	/// example, a prediction of 10.05 against audio at 10.00 becomes 10.045.
	/// </summary>
	private float SyncCurrentTimeWithAudio(float currentTime)
	{
		var audioOffset = songAudio.GetAudioTime();
		var distance = currentTime - audioOffset;
		var songTimeCorrection = distance / 10f;
		currentTime -= songTimeCorrection;
		return currentTime;
	}

	/// <summary>
	/// ProcessEventQueue stops at the first note that is not yet due, so the song's notes must be
	/// in time order.
	/// </summary>
	private Queue<SongNote> CreateSongEventQueue(Song song, float startingTime)
    {
        Queue<SongNote> q = new Queue<SongNote>(song.notes.Count);

        foreach (SongNote note in song.notes)
        {
            if (note.time > startingTime)
            {
                q.Enqueue(note);
            }
        }

        return q;
    }

    /// <summary>
    /// Several notes can spawn in one frame; each is given its own lateness.
    /// </summary>
    private void ProcessEventQueue(float time)
    {
        while (eventQueue.Count > 0)
        {
            SongNote note = eventQueue.Peek();

            if (time < note.time)
            {
                break;
            }

            CreateVampyNote(note, time);
			eventQueue.Dequeue();
		}
    }

	public void CreateVampyNote(SongNote note, float time)
	{
		// How late the note spawns; for example, time 12.03 and note time 12.0 give 0.03 s, and
		// the note is placed that much further along.
		var timeSinceSpawn = time - note.time;
		var noteObj = InstantiateNoteObject(note, timeSinceSpawn);
		noteObjects.Add(noteObj);
		notePlayer.AddNoteObject(noteObj);
		if (UserProfile.Active.VampyNameDisplay != VampyNameDisplayType.None)
		{
			InstantiateNoteName(note, noteObj);
		}

		// Only notes longer than the song's minDurationWithTail get a tail.
		if (note.length > song.minDurationWithTail)
		{
			var tailObj = InstantiateTail(note, noteObj);
			// The two are linked both ways so that fail handling and despawning can reach the tail
			// from the note.
			noteObj.tail = tailObj;
			tailObj.noteObj = noteObj;
			tailObjects.Add(tailObj);
		}

	    var animator = noteObj.GetComponent<VampySpriteAtlasAnimator>();
	    animator.Setup(note.fluteIndex, vampySpritesBody);
	    animator.SetTime(timeSinceSpawn);
		// Only notes spawned less than 0.2 s late pop in with a scale animation; notes that appear
		// mid-screen after a seek do not.
		if (timeSinceSpawn < 0.2f)
		{
			noteObj.transform.DOScale(0,0.35f).From();
			if (noteObj.tail != null)
			{
				noteObj.tail.transform.DOScale(0, 0.35f).From();
			}
		}
	}

	private SongNoteObject InstantiateNoteObject(SongNote note, float timeSinceSpawn)
	{
		GameObject obj = Instantiate(VampyNotePrefab);

		Transform t = obj.transform;
		t.SetParent(GraphicsContainer, false);
		// Placed where it would be had it spawned exactly on time.
		t.SetPositionX(gamePositions.NoteStartPosition.x + noteSpeed * timeSinceSpawn);

		SongNoteObject noteObject = obj.GetComponent<SongNoteObject>();
		noteObject.note = note;
		// The tail does not exist yet here, so only the note's y is set; the tail takes its y from
		// the note's position.
		SetNoteObjectLane(noteObject);
		return noteObject;
	}

	private SongNoteTailObject InstantiateTail(SongNote note, SongNoteObject noteObject)
	{
		GameObject obj = Instantiate(NoteTailPrefab);
		obj.GetComponent<SpriteRenderer>().sprite = vampySpritesTails.Get(note.fluteIndex);

		Transform t = obj.transform;
		Vector3 tailScale = t.localScale;
		// Tail width is its length in seconds times noteSpeed; for example, 0.5 s at 4 units/s
		// gives 2 units.
		tailScale.x = note.length * noteSpeed;
		t.localScale = tailScale;

		Vector3 tailPos = noteObject.transform.position;
		// Centred half its width behind the note so it trails it.
		tailPos = new Vector3(
			tailPos.x - tailScale.x / 2,
			tailPos.y,
			t.position.z);
		t.position = tailPos;

		// With worldPositionStays false, the position set above becomes the tail's local position
		// under GraphicsContainer.
		t.SetParent(GraphicsContainer, false);
		return obj.GetComponent<SongNoteTailObject>();
	}

	private Transform InstantiateNoteName(SongNote note, SongNoteObject noteObject)
	{
		GameObject obj = Instantiate(NoteNamePrefab);

		Transform t = obj.transform;
		t.SetParent(noteObject.transform, false);
        
		t.localPosition = NoteNamePrefab.transform.localPosition;
		// Divides out the note's scale relative to the prefab so the label keeps its size; a note
		// at twice the prefab scale gets a label at half scale.
		t.localScale = t.localScale / (noteObject.transform.localScale.x / VampyNotePrefab.transform.localScale.x);

		sb.Clear();
		// A natural gets one name. An accidental uses its known alter, where int.MinValue marks
		// none, or else gets both spellings joined by "/".
		if (!Flute.IsAccidental(note.fluteIndex))
		{
			AddNoteNameToBuilder(sb, note.fluteIndex, 0);
		}
        else if (note.alter > int.MinValue)
		{
			AddNoteNameToBuilder(sb, note.fluteIndex, note.alter);
		}
		else
		{
			AddNoteNameToBuilder(sb, note.fluteIndex, 1);
			AddNoteNameToBuilder(sb, note.fluteIndex, -1);
		}

		obj.GetComponent<TextMeshPro>().text = sb.ToString();
		return t;
	}

	private void AddNoteNameToBuilder(StringBuilder sb, int fluteIndex, int alter, bool useNoteColors = true)
	{
		VampyNameDisplayType displayType = UserProfile.Active.VampyNameDisplay;
		if (alter == -1)
		{
			// A flat is named from the next flute index up, and the colour comes from that same
			// index.
			fluteIndex += 1;
		}

		if (sb.Length > 0)
		{
			sb.Append("/");
		}
		var name = Flute.FluteIndexToLocalizedName(displayType, fluteIndex, alter);
		if (useNoteColors)
		{
			var colorHex = ColorUtility.ToHtmlStringRGB(Flute.FluteIndexToColor(fluteIndex));
			// TextMeshPro rich-text colour tag around the name.
			sb.Append($"<color=#{colorHex}>{name}</color>");
		}
		else
		{
			sb.Append(name);
		}
	}

	private void ProcessMovingObjects(float deltaTime)
	{
		// Removes notes and tails that were destroyed by tweens or cleanup.
		noteObjects.RemoveAll(t => t == null);
		tailObjects.RemoveAll(t => t == null);

        float distance = noteSpeed * deltaTime;
        foreach (SongNoteObject obj in noteObjects)
        {
			Transform objTransform = obj.transform;
			objTransform.AddToLocalPositionX(distance);

			if (obj.tail != null)
			{
				Transform tailTransform = obj.tail.transform;
				tailTransform.AddToLocalPositionX(distance);
			}

			// A note is shrunk and destroyed once SongTime is more than 4 s past the end of the
			// note.
			if (SongTime > obj.note.time + obj.note.length + 4)
			{
                objTransform.DOScale(0, 0.35f).OnComplete(()=> {
                    Destroy(obj.gameObject);
                });

                if (obj.tail != null) 
				{
					var tailTransform = obj.tail.transform;
                    tailTransform.DOScale(0, 0.35f).OnComplete(()=> {
                        Destroy(obj.tail.gameObject);
                    });
                }
            }
        }
    }

    public static void ResumeSong()
    {
        instance.isGameFrozen = false;
        // A deferred action takes priority over a plain Play.
        if (instance.pendingActionsForPlay != null)
        {
	        ExecutePendingActions();
        }
        else if (instance.songAudio != null)
        {
	        instance.Play();
        }
	}

    public static void PauseSong()
    {
	    // Freezes even before the audio exists, so a later audio load defers Restart.
	    instance.isGameFrozen = true;
	    if (instance.songAudio != null)
	    {
		    instance.Pause();
	    }
	}

	public static void RestartSong()
    {
        instance.isGameFrozen = false;
        if (instance.pendingActionsForPlay != null)
        {
	        ExecutePendingActions();
        }
        else if (instance.songAudio != null)
        {
	        instance.Restart();
        }
	}

	public static float GetSongMeasureDuration()
    {
        return instance.GetSongMeasureDuration_Internal();
    }

	public static void GoForwardInSong()
	{
		if (instance.songAudio == null)
			return;
		// Seeks 5 s ahead; seeking switches to training mode.
		instance.AddTimeToSong(5);
	}

	public static void GoBackwardInSong()
	{
		if (instance.songAudio == null)
			return;
		instance.AddTimeToSong(-5);
	}

	public static void RestartSongAtNormalizedTime(float timeFraction)
	{
		if (instance.songAudio == null)
			return;
		instance.RestartSongAtNormalizedTime_Internal(timeFraction);
	}
	
	public static void FinishSong()
	{
		if (instance.songAudio == null)
			return;
		instance.OnSongWin();
	}

    private float GetSongMeasureDuration_Internal()
    {
        // Four beats; for example, 120 bpm gives 0.5 s per beat and a 2 s measure.
        return 60f / song.bpm * 4f;
    }

    private void AddTimeToSong(float add)
	{
		var time = SongTime + add;
		EnableTrainingMode();
		// If the target is past the audio length, the song stays where it is, but Play still runs.
		PlaceSongAtTime(time);
		Play();
	}

	private void RestartSongAtNormalizedTime_Internal(float timeFraction)
	{
		// The fraction is clamped to 0–1; for example, 0.25 of a 200 s track gives 50 s.
		var time = Mathf.Clamp01(timeFraction) * songAudio.GetAudioLength();
		EnableTrainingMode();
		PlaceSongAtTime(time);
		Play();
	}

    private static void ExecutePendingActions()
    {
	    var action = instance.pendingActionsForPlay;
	    // Cleared before the call so the action can register itself again, as restartSong does
	    // when frozen.
	    instance.pendingActionsForPlay = null;
		action();
    }

    private void SetActiveGameElements(bool active)
    {
        foreach (var go in ObjectsToDisable)
        {
            go.SetActive(active);
        }
        // Buttons mode hides a second group of objects as well.
        if (UserProfile.Active.GameInputType == GameInputType.Buttons)
        {
            foreach (var go in ObjectsToDisableInButtonsMode)
            {
                go.SetActive(active);
            }
        }
    }

    private void Restart()
	{
		scoreManager.EnablePlayingMode();
        
        SetActiveGameElements(true);
		trainingModePopupTween?.Complete();
		songTitlePopupTween?.Complete();
		// Resets everything to the start and positions objects before play begins.
		PlaceSongAtTime(0);
		UpdateTime();

		Action restartSong = null;
		// restartSong refers to itself so it can store itself as the pending action if the game is
		// frozen when it runs.
		restartSong = () =>
		{
			if (isGameFrozen)
			{
				pendingActionsForPlay = restartSong;
				return;
			}
			Play();

			songTitlePopupText.text = songInfo.GetTranslatedName();
			songTitlePopupTween = DOTween.Sequence()
				.Append(songTitlePopUp.DOScale(Vector3.zero, 0f)).AppendCallback(() => songTitlePopUp.gameObject.SetActive(true))
				.AppendInterval(0.2f)
				.Append(songTitlePopUp.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack))
				.AppendInterval(1.5f)
				.Append(songTitlePopUp.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear))
				.OnComplete(() =>
				{
					songTitlePopUp.gameObject.SetActive(false);
					songTitlePopupTween = null;
				});
		};

		// Without the microphone, play starts at once; otherwise it starts after the microphone
		// has started.
		if (!IsUsingMicrophone())
		{
			restartSong();
			return;
		}

		microphone.StartListening(UserProfile.Active.SelectedMicrophone, () =>
			{
				audioAnalyser.Initialize(microphone.AudioSource, AudioSettings.outputSampleRate);
				restartSong();
			}, 
			error =>
			{
				// If the microphone fails, the dialog's callback continues the song without it.
				ErrorDialog.Create(Language.Get("cant-play-without-microphone"), restartSong);
			}, 5);
	}

	private void EnableTrainingMode()
	{
		// Training mode is entered once; later calls do nothing, so the popup shows only the first
		// time.
		if (scoreManager.IsTrainingModeEnabled)
		{
			return;
		}

		scoreManager.EnableTrainingMode();
		trainingModePopupTween?.Complete();
		trainingModePopupTween = DOTween.Sequence()
			.Append(trainingModePopUp.DOScale(Vector3.zero, 0f)).AppendCallback(() => trainingModePopUp.gameObject.SetActive(true))
			.Append(trainingModePopUp.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack))
			.AppendInterval(2f)
			.Append(trainingModePopUp.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear))
			.OnComplete(() =>
			{
				trainingModePopUp.gameObject.SetActive(false);
				trainingModePopupTween = null;
			});
	}

	public void SetPlayingPositionsForFluteIndex(int fluteIndex)
	{
		int[] positions = Flute.GetFingerPositions(UserProfile.Active.RecorderType, fluteIndex);
        PlayingPositions.PositionFlames(positions);
        // Tells the note player which flute index is being played, while the flames show its
        // finger positions.
        notePlayer.PlayNote(fluteIndex);
        corneliusAnimator.Play("Fire Continuous");
		usingFireAnimation = true;
    }

	public void ClearPlayingPositions()
    {
        PlayingPositions.ClearFlamePositions();
        notePlayer.DisableNote();
        // The stop animation plays only if the fire animation was started.
        if (usingFireAnimation)
        {
            corneliusAnimator.Play("Stop Fire");
            usingFireAnimation = false;
        }
	}

	private void OnPlayedFluteNote(int noteIndex)
	{
		// Ignored while global audio is paused and for the same pitch twice in a row.
		if (AudioListener.pause || noteIndex == lastNoteIndex)
		{
			return;
		}

		lastNoteIndex = noteIndex;
		// Moves the pitch down to the playing octave; for example, octave 5 and note 62 give tone
		// 2. Results outside 0 to NUniqueNotes−1 clear the flames.
		if (noteIndex - UserProfile.Active.PlayingOctave * 12 is var tone && tone >= 0 && tone < Flute.NUniqueNotes)
		{
			SetPlayingPositionsForFluteIndex(tone);
		}
		else
		{
			ClearPlayingPositions();
		}
	}

	private void OnNoteHit(SongNoteObject noteObj)
    {
        // Scaling to zero hides the hit note; it is destroyed later by ProcessMovingObjects.
        noteObj.transform.localScale = Vector3.zero;

        GameObject noteHitObject = Instantiate(NoteHitPrefab);
		noteHitObject.transform.position = noteObj.transform.position;
        noteHitObject.transform.parent = GraphicsContainer;

        foreach(Animation animation in screenShakeAnimations)
        {
            // Each animation is stopped before playing so the shake restarts on every hit.
            animation.Stop();
            animation.Play();
        }

        ScoreAnimation.localScale = Vector3.zero;
        ScoreAnimation.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);

        GameObject fireBurstObject = Instantiate(FlameBurstPrefab);
        fireBurstObject.transform.SetParent(GraphicsContainer, false);
        fireBurstObject.transform.localPosition = PlayingPositions.GetMainPosition();
		// A hit unmutes the melody and a fail or a released tail mutes it; this applies only where
		// SetMuteMelody allows.
		SetMuteMelody(false);
	}

    private void OnNoteFail(SongNoteObject noteObj)
    {
	    var animator = noteObj.GetComponent<VampySpriteAtlasAnimator>();
	    animator.SetupFail(noteObj.note.fluteIndex, vampySpritesBody);
	    if (noteObj.tail != null)
	    {
		    var tailRenderer = noteObj.tail.GetComponent<SpriteRenderer>();
		    tailRenderer.color = Color.grey;
	    }

		SetMuteMelody(true);
    }

    private void OnTailRelease(SongNoteTailObject tailObj)
    {
	    if (tailObj != null)
	    {
		    var tailRenderer = tailObj.GetComponent<SpriteRenderer>();
		    tailRenderer.color = Color.grey;
	    }
		
		SetMuteMelody(true);
    }
    
    private void SetMuteMelody(bool mute)
    {
	    // Muting applies only in Buttons mode, on Android, with the melody option on.
	    if (UserProfile.Active.GameInputType != GameInputType.Buttons)
			return;
		if (Application.platform != RuntimePlatform.Android)
			return;
	    if (!UserProfile.Active.UseMelody)
		    return;

		songAudio.SetMuteMelody(mute);
    }

	private void OnSongFail()
	{
        PrepareSongEnd(EndgameScreenType.Loser);
    }
    
	private void OnSongWin()
	{
		// A session in training mode ends on the Training screen, which records no progress.
		var endgameScreenType = scoreManager.IsTrainingModeEnabled 
			? EndgameScreenType.Training 
			: EndgameScreenType.Winner;
		PrepareSongEnd(endgameScreenType);
	}

	private void PrepareSongEnd(EndgameScreenType type)
	{
		if (heldToneIndex != -1)
        {
	        EndSimulatedFluteIndex(heldToneIndex);
	        buttonsMode.Finish();
        }

	    // The score is read before Cleanup, since Cleanup resets the score manager.
	    SongScore score = GetSongScore();
        switch (type)
        {
            case EndgameScreenType.Winner:
                Progress.UpdateWith(songInfo, score);
                break;
            case EndgameScreenType.Loser:
                Progress.FailedSong(songInfo);
                break;
            case EndgameScreenType.Training:
                break;
        }

        Cleanup();
        // Pause after Cleanup clears isPlaying so Update stops advancing time.
        Pause();
        SetActiveGameElements(false);
	    SongEndScreenController.SetScreenType(type, songInfo, score, SongTime);
	}

	private SongScore GetSongScore()
	{
	    return new SongScore
	    {
		    Score = scoreManager.GetScore(),
		    MaxScore = scoreManager.GetMaxScore(),
		    NotesHit = (int)scoreManager.notesHit,
		    MaxNotesHit = song.notes.Count,
		};
	}

	private void OnRecorderTypeChanged(RecorderType recorderType)
	{
		foreach (var noteObject in noteObjects)
		{
			if (noteObject == null)
				continue;
			SetNoteObjectLane(noteObject);

			// Uses the same lateness formula as spawning so the animations stay in phase.
			var timeSinceSpawn = SongTime + delay - noteObject.note.time;
			var animator = noteObject.GetComponent<VampySpriteAtlasAnimator>();
			animator.Setup(noteObject.note.fluteIndex, null);
			animator.SetTime(timeSinceSpawn);
		}

		// Tail particle positions are refreshed after the lanes move.
		TailParticleSystemController.ResetParticleSystemsPositions();
	}

	private void SetNoteObjectLane(SongNoteObject songNoteObject)
	{
		// The lane depends on the fingering system chosen in the profile.
		var lane = UserProfile.Active.RecorderType == RecorderType.German
			? Flute.FluteIndexToLaneGerman(songNoteObject.note.fluteIndex)
			: Flute.FluteIndexToLaneBaroque(songNoteObject.note.fluteIndex);
		var playingSpotPosition = gamePositions.GetPlayingSpotPosition(lane);
		var y = playingSpotPosition.y;
		songNoteObject.transform.SetPositionY(y);
		if (songNoteObject.tail != null)
		{
			songNoteObject.tail.transform.SetPositionY(y);
		}
	}

	private bool IsUsingMicrophone()
    {
	    // The microphone is used only with Recorder input and with the autoplayer off.
	    return UserProfile.Active.GameInputType == GameInputType.Recorder && !gameAutoPlayer.enabled; 
    }
}
