/*
 * Loads and caches note sprite arrays from Resources, and sets up the auto-play overlay.
 * CachedVampySpritesLoader maps a flute index to an atlas folder and keeps every loaded array in
 * one dictionary. For fail sprites it instead picks one of four dark variants by pitch range and
 * accidental. GameAutoPlayer holds scene references and, from Enable, can instantiate German and
 * Baroque recorder displays from prefabs, hide the pause button and failure indicator graphics,
 * and activate itself. Disable deactivates it, and OnDestroy resets melody muting from the active
 * profile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CachedVampySpritesLoader
{
    /// <summary>
    /// Returns the sprites in the folder named after the note, with sharps written as '#'. The
    /// first call for an index loads from Resources, and later calls reuse the cached array. An
    /// empty result is cached too, so a missing folder is not looked up again.
    /// </summary>
    public Sprite[] Get(int fluteIndex)
    {
        if (cache.TryGetValue(fluteIndex, out Sprite[] value))
        {
            return value;
        }

        string noteName = Flute.FluteIndexToName(fluteIndex, true, '#');
        
        Sprite[] sprites = Resources.LoadAll<Sprite>(basePath + noteName);
        cache[fluteIndex] = sprites;
        return sprites;
    }
    /// <summary>
    /// Maps the index to one of four negative cache keys, counting indices below 12 as low. For
    /// example, an accidental index 5 gives -2 and the "Normal Franky Dark" folder, while a natural
    /// index 14 gives -3 and "Higher Dark".
    /// </summary>
    public Sprite[] GetFail(int fluteIndex)
    {
        bool isLow = fluteIndex < 12;
        bool isAccidental = Flute.IsAccidental(fluteIndex);
        if (isLow)
        {
            if (isAccidental)
            {
                return getFail(-2);
            }
            else
            {
                return getFail(-1);
            }
        }
        else
        {
            if (isAccidental)
            {
                return getFail(-4);
            }
            else
            {
                return getFail(-3);
            }
        }
    }
    /// <summary>
    /// These negative keys share the cache with Get's entries. Any key outside -1 to -4 falls back
    /// to the "Normal Dark" folder.
    /// </summary>
    private Sprite[] getFail(int index)
    {
        if (cache.TryGetValue(index, out Sprite[] value))
        {
            return value;
        }

        string noteName;
        switch (index)
        {
            case -1:
                noteName = "Normal Dark";
                break;
            case -2:
                noteName = "Normal Franky Dark";
                break;
            case -3:
                noteName = "Higher Dark";
                break;
            case -4:
                noteName = "Higher Franky Dark";
                break;
            default:
                noteName = "Normal Dark";
                break;
        }

        Sprite[] sprites = Resources.LoadAll<Sprite>(basePath + noteName);
        cache[index] = sprites;
        return sprites;
    }

    private const string basePath = "Textures/Vampy Atlases/";
    /// <summary>
    /// Keyed by flute index for note sprites and by -1 to -4 for fail sprites; nothing here ever
    /// removes an entry.
    /// </summary>
    private Dictionary<int, Sprite[]> cache = new Dictionary<int, Sprite[]>();
}

public class GameAutoPlayer : MonoBehaviour
{
    [SerializeField]
    private GameController gameController = null;
    [SerializeField]
    private Transform albertGermanParent = null;
    [SerializeField]
    private Transform albertBaroqueParent = null;
    [SerializeField]
    private Transform recorderGermanParent = null;
    [SerializeField]
    private Transform recorderBaroqueParent = null;
    [SerializeField]
    private Button pauseButton = null;
    [SerializeField]
    private GameFailureIndicator failureIndicator = null;

    private AlbertWithRecorder albertGermanRecorder;
    private AlbertWithRecorder albertBaroqueRecorder;
    private HoleStatesRecorder germanRecorder;
    private HoleStatesRecorder baroqueRecorder;

    private bool isPlayingNote;
    private SongNoteObject currentNote;
    private List<SongNoteObject> songNoteObjects;

    /// <summary>
    /// The Albert types spawn two Albert displays, and Albert_With_Holes also shows their hole
    /// states; Recorder spawns two hole-state recorders instead. The note list is stored and the
    /// melody unmuted before the overlay is shown.
    /// </summary>
    public void Enable(AutoPlayType type, List<SongNoteObject> noteObjects)
    {
        type = AutoPlayType.Disabled;
        
        if (type == AutoPlayType.Disabled)
        {
            Disable();
            return;
        }

        if (type == AutoPlayType.Albert || type == AutoPlayType.Albert_With_Holes)
        {
            SetupAlberts(type == AutoPlayType.Albert_With_Holes);
        }
        else if (type == AutoPlayType.Recorder)
        {
            SetupRecorders();
        }

        songNoteObjects = noteObjects;

        AudioOverlord.SetMuteMelody(false);
        Enable();
    }
    private void Enable()
    {
        // A clear colour hides the pause button and failure indicator graphics while leaving their
        // objects active.
        pauseButton.targetGraphic.color = Color.clear;
        foreach (Graphic graphic in failureIndicator.GetComponentsInChildren<Graphic>())
        {
            graphic.color = Color.clear;
        }

        enabled = true;
        gameObject.SetActive(true);
    }
    public void Disable()
    {
        enabled = false;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Both Alberts come from one prefab, placed under separate parents, and each is configured
    /// only after its Init call. The flag decides whether their hole states are shown.
    /// </summary>
    private void SetupAlberts(bool enableHoleStates)
    {
        AlbertWithRecorder albertPrefab = Resources.Load<AlbertWithRecorder>("Prefabs/Albert With Recorder");
        albertGermanRecorder = Instantiate(albertPrefab, albertGermanParent);
        albertBaroqueRecorder = Instantiate(albertPrefab, albertBaroqueParent);

        albertGermanRecorder.Init();
        albertBaroqueRecorder.Init();

        albertGermanRecorder.SetRecorderType(RecorderType.German, true);
        albertBaroqueRecorder.SetRecorderType(RecorderType.Baroque, true);
        albertGermanRecorder.SetActive_HoleStates(enableHoleStates);
        albertBaroqueRecorder.SetActive_HoleStates(enableHoleStates);
        albertGermanRecorder.ChangeRecorderTypeText(new Vector3(155, -390), new Vector3(1.2f, 1.2f, 1.2f));
        albertBaroqueRecorder.ChangeRecorderTypeText(new Vector3(155, -390), new Vector3(1.2f, 1.2f, 1.2f));
    }
    private void SetupRecorders()
    {
        HoleStatesRecorder holeStatesRecorderPrefab = Resources.Load<HoleStatesRecorder>("Prefabs/Hole States Recorder");
        germanRecorder = Instantiate(holeStatesRecorderPrefab, recorderGermanParent);
        baroqueRecorder = Instantiate(holeStatesRecorderPrefab, recorderBaroqueParent);

        germanRecorder.SetRecorderType(RecorderType.German);
        baroqueRecorder.SetRecorderType(RecorderType.Baroque);
        germanRecorder.SetActiveHalfHoleWarning(false);
        baroqueRecorder.SetActiveHalfHoleWarning(false);
        germanRecorder.SetActiveRecorderTypeText(true);
        baroqueRecorder.SetActiveRecorderTypeText(true);
        // The two labels sit on opposite sides, at x 160 and -140, both scaled to 0.8.
        germanRecorder.ChangeRecorderTypeText(new Vector3(160, -320, 0), Vector3.one * 0.8f);
        baroqueRecorder.ChangeRecorderTypeText(new Vector3(-140, -320, 0), Vector3.one * 0.8f);
    }
    
    private void OnDestroy()
    {
        // Reverses the unmute done in Enable: the melody stays muted unless the active profile has
        // UseMelody on.
        AudioOverlord.SetMuteMelody(!UserProfile.Active.UseMelody);
    }
}
