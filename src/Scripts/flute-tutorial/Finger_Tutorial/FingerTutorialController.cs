/*
 * Builds a scrollable staff of note toggles, with the main notes first and then the sharp and flat
 * pairs, and loads whichever note is chosen. A note can be chosen through a toggle click event,
 * the A to G keys, or SelectNote. Loading a note animates a figure, shows a localized label,
 * updates both fingering displays and plays the note's sound. Awake builds the whole staff and
 * then limits which toggles can be used, based on song progress. Whether a toggle can be used is
 * stored only in its graphics' raycastTarget, and the keyboard path reads that flag. A recorder
 * type change spreads to both displays and is saved when the component is disabled, while
 * AnimateIn and AnimateOut slide the panel and keep the scroll position between them.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FingerTutorialController : MonoBehaviour, IInputMapper
{
    /// <summary>
    /// Fraction of moveDuration over which AnimateIn scales the panel back to 1; with a 1 s move
    /// the scale finishes at 0.2 s while the slide continues.
    /// </summary>
    const float ANIMATE_IN_SCROLL_RECT_DISAPPEAR_PROPORTION = 0.2f;
    /// <summary>
    /// AnimateIn restores the saved scroll position at this fraction of moveDuration, while the
    /// panel is still sliding in.
    /// </summary>
    const float ANIMATE_IN_MIDWAY_TWEEN_CALLBACK_TIME_PROPORTION = 0.1f;
    /// <summary>
    /// AnimateOut starts shrinking the panel at 75% of moveDuration and shrinks it over the next
    /// 25%, so the scale reaches 0 exactly when the slide ends (0.75 + 0.25 = 1).
    /// </summary>
    const float ANIMATE_OUT_SCROLL_RECT_DISAPPEAR_TIME_PROPORTION = 0.75f;
    const float ANIMATE_OUT_SCROLL_RECT_DISAPPEAR_PROPORTION = 0.25f;
    /// <summary>
    /// Local x targets of albertParent: AnimateIn moves it to 230, AnimateOut moves it back
    /// off-screen to -1000.
    /// </summary>
    const float ALBERT_FINAL_X_POSITION = 230f;
    const float ALBERT_INITIAL_X_POSITION = -1000f;

    [Header("Prefabs")]
    [SerializeField] GameObject VampyNotePrefab;
    [SerializeField] GameObject VampyTogglePrefab;
    [SerializeField] GameObject LineBehindPrefab;
    [SerializeField] GameObject CompassSeparator;

    [Header("Sprite References (Project Folders)")]
    [SerializeField] Sprite HoleOpenSprite;
    [SerializeField] Sprite HoleClosedSprite;
    [SerializeField] Sprite HoleHalfClosedSprite;
    [SerializeField] Sprite HoleHalfClosedBaroqueSprite;
    [SerializeField] Sprite WarningIconGerman;
    [SerializeField] Sprite WarningIconBaroque;

    [Header("Local References")]
    [SerializeField] Transform movableParent;
    [SerializeField] Transform albertParent;
    [Space]
    [SerializeField] AlbertWithRecorder albertWithRecorder;
    [SerializeField] HoleStatesRecorder holeStatesRecorder;
    [Space]
    [SerializeField] CanvasGroup RecorderTypeChangeCanvasGroup;
    [SerializeField] Button RecorderTypeChangeButton;
    [SerializeField] TextMeshProUGUI RecorderTypeText;
    [SerializeField] AwesomeToggle ShowAllNotesToggle;
    [Space]
    [SerializeField] ToggleGroup ToggleGroup;
    [SerializeField] Transform VampiesParent;
    [SerializeField] Transform CompassSeparatorParent;
    [SerializeField] Transform VampyNoteParent;
    [SerializeField] AudioSource AudioSource;
    [SerializeField] TextMeshProUGUI noteVampyText;
    [SerializeField] ScrollRect ScrollRect;
    [SerializeField] RectTransform MaskScrollRect;
    [Space]
    [SerializeField] Button largeBackButton;
    [SerializeField] Button smallBackButton;

    [Space]
    public InputContextComponent InputContext;

    public event Action OnExit = () => { };
    public event Action<bool> OnToggleShowAllNotes = a => { };

    /// <summary>
    /// Local position of the first main note; later notes are placed by stepping from here.
    /// </summary>
    Vector3 firstNotePosition = new Vector3(50, -220);
    /// <summary>
    /// Both offsets are changed while sharp notes are built, so their values carry from one
    /// instantiateSharpVampy call to the next.
    /// </summary>
    float offsetNextNotePositionX = 85.0f;
    float offsetNextNotePositionY = 32.0f;

    string[] orderedMainNotes;
    string[] orderedSharpNotes;

    /// <summary>
    /// Running layout cursor that moves forward in the order the toggles are created; Awake resets
    /// it to firstNotePosition before building.
    /// </summary>
    Vector3 currentNotePosition;
    /// <summary>
    /// Created on the first note load and reused after that; vampyAnimator is its cached animator
    /// component.
    /// </summary>
    GameObject animatingVampy;
    VampySpriteAtlasAnimator vampyAnimator;

    /// <summary>
    /// Kept in sharp spelling after the conversion in loadFluteNoteByName; it stays null until a
    /// note is loaded, and the language and recorder handlers skip their note update while it is
    /// null.
    /// </summary>
    string selectedNoteName = null;
    MiniVampySprites miniVampySprites = null;
    VampySpritesBody vampySpritesBody = null;

    /// <summary>
    /// Recorder type at the last save; OnDisable compares against it so the profile is saved only
    /// when the type has changed.
    /// </summary>
    RecorderType originalRecorderType;

    /// <summary>
    /// Set only in the first-time prompt branch of Awake; it is kept alive so OnRecorderButtonClick
    /// can play it backwards.
    /// </summary>
    Tween recorderTypeSwitchMessageTween;

    /// <summary>
    /// Saved by AnimateOut and restored by AnimateIn; it starts at 0.
    /// </summary>
    float lastHorizontalNormalizedPosition;

    public int LoadedFluteIndex { get; private set; }

    void Awake()
    {
        Events.AddListener<FluteNoteTutorialButtonClickedEvent>(onButtonClick);

        Language.OnLanguageChanged += OnLanguageChanged;
        UserProfile.Active.OnRecorderTypeChanged += OnRecorderTypeChanged;

        // The note arrays must exist before instantiateVampies, which walks them and names each
        // toggle after its entry.
        orderedMainNotes = getOrderedMainNotes();
        orderedSharpNotes = getOrderedSharpNotes();
        currentNotePosition = firstNotePosition;

        // Both sprite caches are needed before instantiateVampies, because each toggle looks up
        // its sprite in SpritesMap by note name.
        miniVampySprites = Resources.Load<MiniVampySprites>("Prefabs/Mini Vampy Sprites Cache");
        vampySpritesBody = Resources.Load<VampySpritesBody>("Prefabs/Vampy Body Sprites Prefab");

        instantiateVampies();

        albertWithRecorder.Init();
        albertWithRecorder.SetRecorderType(UserProfile.Active.RecorderType, false);
        holeStatesRecorder.SetRecorderType(UserProfile.Active.RecorderType);

        ChangeRecorderTypeButtonSprites();
        originalRecorderType = UserProfile.Active.RecorderType;

        // First-time recorder players with no learned notes see the recorder-select prompt; all
        // other players get the prompt and its parent hidden.
        if (UserProfile.Active.GameInputType == GameInputType.Recorder && UserProfile.Active.GetLearnedNotes().Count == 0)
        {
            RecorderTypeText.text = Language.Get("flute-master/finger-tutorial/recorder-select");

            // From() makes the parent grow on x from 0 to its authored scale after 0.25 s; turning
            // off auto-kill keeps the tween so it can be reversed later.
            recorderTypeSwitchMessageTween = RecorderTypeText.transform.parent.DOScaleX(0, 0.5f)
                .From().SetDelay(0.25f)
                .SetAutoKill(false);
        }
        else
        {
            RecorderTypeText.gameObject.SetActive(false);
            RecorderTypeText.transform.parent.gameObject.SetActive(false);
        }

        // Below progress 10, every toggle is dimmed first and then only the lesson note, or
        // otherwise the learned and current notes, are enabled again; at 10 or above the toggles
        // keep their prefab state.
        if (UserProfile.Active.SongLevelProgress < 10)
        {
            setEnabledAllNotes(false);
            if (Overlord.NotesToLearn != null)
            {
                enableNoteToLearn();
            }
            else
            {
                enableUnlockedNotes();
            }
        }

        // The show-all toggle is hidden whenever there is nothing to reveal: during a single-note
        // lesson or once progress reaches 10.
        if (Overlord.NotesToLearn != null || UserProfile.Active.SongLevelProgress >= 10)
        {
            ShowAllNotesToggle.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Mirrors the three subscriptions made in Awake.
        Events.RemoveListener<FluteNoteTutorialButtonClickedEvent>(onButtonClick);

        Language.OnLanguageChanged -= OnLanguageChanged;
        UserProfile.Active.OnRecorderTypeChanged -= OnRecorderTypeChanged;
    }

    void OnDisable()
    {
        if (UserProfile.Active.RecorderType != originalRecorderType)
        {
            UserProfile.Save();
            originalRecorderType = UserProfile.Active.RecorderType;
        }
    }

    void OnLanguageChanged()
    {
        // Rebuilds the label of the shown note in the new language before updating the prompt
        // text.
        if (selectedNoteName != null)
        {
            int fluteIndex = Flute.NameToFluteIndex(selectedNoteName);

            setTextVampyLabel(fluteIndex);
        }

        RecorderTypeText.text = Language.Get("flute-master/finger-tutorial/recorder-select");
    }

    /// <summary>
    /// Cached lookup for one toggle, so key presses and selection avoid searching the hierarchy.
    /// </summary>
    private struct VampyButton
    {
        public Transform Transform;
        public Toggle Toggle;
        public string Name;
    }

    /// <summary>
    /// Keyed by note name exactly as spelled in the ordered arrays, so "C#" and "Db" each have
    /// their own entry.
    /// </summary>
    readonly Dictionary<string, VampyButton> vampyButtons = new Dictionary<string, VampyButton>();

    public void Register(IInputContext context)
    {
        // KeyCode.A to KeyCode.G are consecutive enum values, so this registers seven letter keys,
        // each on the frame it is pressed.
        for (KeyCode keyCode = KeyCode.A; keyCode <= KeyCode.G; keyCode++)
        {
            context.AddKeyListener(keyCode, KeyState.PressedThisFrame, detectCombinationKeysPressed);
        }
    }

    public Sequence AnimateIn(float moveDuration, float fadeDuration)
    {
        // The canvas group is switched back on first because AnimateOut switches it off when it
        // completes.
        RecorderTypeChangeCanvasGroup.gameObject.SetActive(true);

        return DOTween.Sequence()
            .Join(movableParent.DOLocalMoveX(0, moveDuration))
            .Join(movableParent.DOScale(1, moveDuration * ANIMATE_IN_SCROLL_RECT_DISAPPEAR_PROPORTION))
            .Join(albertParent.DOLocalMoveX(ALBERT_FINAL_X_POSITION, moveDuration))
            .Join(RecorderTypeChangeCanvasGroup.DOFade(1, fadeDuration))
            .InsertCallback(moveDuration * ANIMATE_IN_MIDWAY_TWEEN_CALLBACK_TIME_PROPORTION, () =>
            {
                ScrollRect.horizontalNormalizedPosition = lastHorizontalNormalizedPosition;
            })
            .OnComplete(() =>
            {
                holeStatesRecorder.SetActiveHalfHoleWarning(true);
            });
    }

    public Sequence AnimateOut(float moveDuration, float fadeDuration)
    {
        // The half-hole warning is hidden before the slide and shown again only when AnimateIn
        // completes.
        holeStatesRecorder.SetActiveHalfHoleWarning(false);
        lastHorizontalNormalizedPosition = ScrollRect.horizontalNormalizedPosition;
        return DOTween.Sequence()
                        .Join(movableParent.DOLocalMoveX(-2000, moveDuration))
                        .Join(albertParent.DOLocalMoveX(ALBERT_INITIAL_X_POSITION, moveDuration))
                        .Join(RecorderTypeChangeCanvasGroup.DOFade(0, fadeDuration))
                        .Insert(moveDuration * ANIMATE_OUT_SCROLL_RECT_DISAPPEAR_TIME_PROPORTION, movableParent.DOScale(0, moveDuration * ANIMATE_OUT_SCROLL_RECT_DISAPPEAR_PROPORTION))
                        .OnComplete(() =>
                        {
                            RecorderTypeChangeCanvasGroup.gameObject.SetActive(false);
                        });
    }

    public void SetPreferSmallBackButton(bool preferSmallBackButton)
    {
        largeBackButton.gameObject.SetActive(!preferSmallBackButton);
        smallBackButton.gameObject.SetActive(preferSmallBackButton);
    }

    /// <summary>
    /// Builds a note name from the letter key and the held modifiers. Ctrl or Command adds the
    /// upper-octave "6" suffix, Up adds "#" and Down adds "b", so Ctrl+Up+D gives "D#6" and Down+B
    /// gives "Bb". Up wins when both arrows are held. Names that have no toggle, such as "E#",
    /// return false, meaning the key is not handled.
    /// </summary>
    bool detectCombinationKeysPressed(KeyCode keyCode, KeyState state)
    {
        string name = keyCode.ToString();

        bool alterationIsPressed = Input.GetKey(KeyCode.LeftControl) ||
                                Input.GetKey(KeyCode.RightControl) ||
                                Input.GetKey(KeyCode.LeftCommand) ||
                                Input.GetKey(KeyCode.RightCommand);

        bool sharpIsPressed = Input.GetKey(KeyCode.UpArrow);
        bool bemolIsPressed = Input.GetKey(KeyCode.DownArrow);

        if (alterationIsPressed && sharpIsPressed) 
        {
            name += "#6";
        }
        else if (alterationIsPressed && bemolIsPressed) 
        {
            name += "b6";
        }
        else if (alterationIsPressed)
        {
            name += "6";
        }
        else if (sharpIsPressed) 
        {
            name += "#";
        }
        else if (bemolIsPressed) 
        {
            name += "b";
        }

        if (orderedMainNotes.Contains(name) || orderedSharpNotes.Contains(name))
        {
            VampyButton vampyButton = vampyButtons[name];
            // raycastTarget is the enabled flag set by setInteractableToggle, so dimmed notes
            // ignore the keyboard just as they ignore clicks.
            if (vampyButton.Toggle.targetGraphic.raycastTarget)
            {
                vampyButton.Toggle.isOn = true;
                loadFluteNoteByName(name);
                forceScrollRectFocusNote(name);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Positions every toggle and grows the scroll content width step by step, so the content
    /// always spans all of the notes created so far.
    /// </summary>
    void instantiateVampies()
    {
        float newContentSizeX = 0.0f;

        for (int i = 0; i < orderedMainNotes.Length; i++)
        {
            GameObject vampyNote = instantiateVampy(i);

            float width = vampyNote.GetComponent<RectTransform>().rect.width;

            RectTransform ScrollRectContent = ScrollRect.content;

            // Each main note adds its scaled width plus a 2-unit gap.
            newContentSizeX += width * vampyNote.transform.localScale.x + 2.0f;
            ScrollRectContent.sizeDelta = new Vector2(newContentSizeX, ScrollRectContent.rect.height);
        }

        // Leaves a 255-unit gap between the last main note and the first sharp note.
        currentNotePosition.x += 255.0f;

        for (int i = 0; i < orderedSharpNotes.Length; i++)
        {
            GameObject vampyNote = instantiateSharpVampy(i);

            float width = vampyNote.GetComponent<RectTransform>().rect.width;

            RectTransform ScrollRectContent = ScrollRect.content;

            newContentSizeX += width * vampyNote.transform.localScale.x + 6.0f;

            // Measure-ending flats add an extra 85 units, except after the last sharp-array entry;
            // with 20 entries that adds 9 extra gaps.
            if (hasNewMeasureAfterNote(vampyNote.name) && i < orderedSharpNotes.Length - 1) 
            {
                newContentSizeX += 85f;
            }
            
            newContentSizeX += 55.0f;

            ScrollRectContent.sizeDelta = new Vector2(newContentSizeX, ScrollRectContent.rect.height);
        }
    }

    /// <summary>
    /// Adds lines behind a note, starting at the note and moving 100 units per line, upward when
    /// mult is 1 and downward when mult is -1. An odd interval starts 50 units out: interval 3
    /// gives lines at 50 and 150, interval 2 gives lines at 0 and 100, and interval 0 gives one
    /// line at 0.
    /// </summary>
    void createLineBehind(int interval, int mult, GameObject vampyNote)
    {
        float currentPositionY = 0.0f;
        if (interval % 2 == 1)
        {
            currentPositionY += mult * 50;
            interval -= 1;
        }

        while (interval >= 0)
        {
            GameObject lineBehind = Instantiate(LineBehindPrefab);
            lineBehind.transform.SetParent(vampyNote.transform, false);
            // Making the line the first sibling draws it behind the note's own graphics.
            lineBehind.transform.SetAsFirstSibling();
            lineBehind.transform.SetLocalPositionY(currentPositionY);
            currentPositionY += mult * 2 * 50;
            interval -= 2;
        }
    }

    /// <summary>
    /// Places a separator under CompassSeparatorParent, stretched to 1.75 times its width on x.
    /// </summary>
    void instantiateMeasureSeparator(Vector3 position) 
    {
        GameObject measureSeparator = Instantiate(CompassSeparator);
        measureSeparator.transform.SetParent(CompassSeparatorParent, false);
        measureSeparator.transform.SetLocalScaleX(1.75f);
        measureSeparator.transform.localPosition = position;
    }

    /// <summary>
    /// Main notes climb diagonally: the first sits at firstNotePosition, and each later note moves
    /// 85 right and 32 up from the previous one, so index 1 lands at (135, -188).
    /// </summary>
    GameObject instantiateVampy(int i)
    {
        string name = orderedMainNotes[i];
        GameObject vampyNote = createVampy(name);

        Vector2 position;
        if (i == 0)
        {
            position = firstNotePosition;
        }
        else
        {
            currentNotePosition = new Vector3
            {
                x = currentNotePosition.x + offsetNextNotePositionX,
                y = currentNotePosition.y + offsetNextNotePositionY,
            };
            position = currentNotePosition;
        }

        MiniVampy miniVampy = vampyNote.GetComponent<MiniVampy>();
        miniVampy.SetupVampy(miniVampySprites.SpritesMap[name], name, position);
        miniVampy.SetToggleGroup(ToggleGroup);

        applyLineBehindVampyNotes(name, vampyNote);

        return vampyNote;
    }

    /// <summary>
    /// Lays out one sharp-array entry. The first entry goes back to the base row height and places
    /// a separator 135 units to its left; every later entry moves right by offsetNextNotePositionX
    /// + 50.
    /// </summary>
    GameObject instantiateSharpVampy(int i)
    {
        string name = orderedSharpNotes[i];
        
        if (i == 0)
        {
            currentNotePosition = new Vector3
            {
                x = currentNotePosition.x,
                y = firstNotePosition.y
            };

            instantiateMeasureSeparator(new Vector3(currentNotePosition.x - (offsetNextNotePositionX + 50), CompassSeparator.transform.localPosition.y, 0));
        }
        else
        {
            if (sameLineAsPreviousNote(name))
            {
                // The notes listed in sameLineAsPreviousNote keep the previous row height, and
                // every other note climbs 32 units.
                offsetNextNotePositionY = 0;
            }
            else 
            {
                offsetNextNotePositionY = 32.0f;
            }

            currentNotePosition = new Vector3
            {
                x = currentNotePosition.x + offsetNextNotePositionX + 50,
                y = currentNotePosition.y + offsetNextNotePositionY,
            };
        }

        GameObject vampyNote = createVampy(name);

        string sharpSpritePositionName = name;

        // A note on the same row reuses the previous note's sprite entry but keeps its own name
        // and its own toggle.
        if (i > 0 && sameLineAsPreviousNote(orderedSharpNotes[i])) {
            sharpSpritePositionName = orderedSharpNotes[i - 1];
        }

        MiniVampy miniVampy = vampyNote.GetComponent<MiniVampy>();
        miniVampy.SetupVampy(miniVampySprites.SpritesMap[sharpSpritePositionName], name, currentNotePosition);
        miniVampy.SetToggleGroup(ToggleGroup);

        // After a measure-ending flat the x step doubles from 85 to 170, so the next note lands
        // 220 units to the right; any other note resets the step to 85.
        if (hasNewMeasureAfterNote(name)) {
            offsetNextNotePositionX *= 2;
        } else { 
            offsetNextNotePositionX = 85f;
        }

        applyLineBehindVampyNotes(name, vampyNote);

        return vampyNote;
    }

    /// <summary>
    /// Registers the toggle under its name, and a repeated name would replace the earlier entry.
    /// The GameObject name is set here because later code turns it back into a flute index.
    /// </summary>
    GameObject createVampy(string name)
    {
        GameObject vampy = Instantiate(VampyTogglePrefab);
        vampy.name = name;
        vampy.transform.SetParent(VampiesParent, false);
        vampyButtons[name] = new VampyButton
        {
            Toggle = vampy.GetComponent<Toggle>(),
            Transform = vampy.transform,
            Name = name
        };

        return vampy;
    }

    /// <summary>
    /// Chooses the lines for a note from its octave and tone value, and a flat spelling raises the
    /// tone by one. Below octave 5, or at octave 5 with tone 0, interval = (5 - octave) * 7 - tone
    /// and the lines go upward, so octave 5 tone 0 gives one line. At octave 6 with tone 5 or more,
    /// or above octave 6, interval = (octave - 6) * 7 + tone - 5 and the lines go downward, so tone
    /// 6 gives one line at -50.
    /// </summary>
    void applyLineBehindVampyNotes(string name, GameObject vampy)
    {
        int noteIndex = Notes.NameToIndex(name);
        int octave = Flute.FluteIndexToOctave(Flute.NameToFluteIndex(name));
        int tone = Notes.SemitoneToTone(Notes.IndexToSemitone(noteIndex));
        if (name.Contains("b"))
        {
            tone += 1;
        }

        if (octave < 5 || octave == 5 && tone == 0)
        {
            int interval = ((5 - octave) * 7) - tone;
            createLineBehind(interval, 1, vampy);
        }
        else if ((octave == 6 && tone >= 5) || octave > 6)
        {
            int interval = ((octave - 6) * 7) + tone - 5;
            createLineBehind(interval, -1, vampy);
        }
    }

    /// <summary>
    /// Scrolls so that a note is in view. It takes the note's anchored position in content space,
    /// adds a quarter of the note's size and divides by the content width minus half the mask
    /// width. It then pulls the result back by the fraction still remaining times half the mask
    /// width over the content width. For example, with content 3000, mask 1000 and a note at x 1250
    /// of width 100, the first step gives 1275 / 2500 = 0.51 and the final value is 0.51 - 0.49 ×
    /// 0.167 ≈ 0.43.
    /// </summary>
    void forceScrollRectFocusNote(string noteName)
    {
        Transform VampyNote = vampyButtons[noteName].Transform;

        // This holds half of the mask size, not the full mask size.
        Vector2 maskSize = MaskScrollRect.rect.size * 0.5f;
        RectTransform content = ScrollRect.content;
        Vector2 contentSize = content.rect.size;

        RectTransform VampyNoteRect = VampyNote.GetComponent<RectTransform>();

        float normalizedFocusPoint =
            Mathf.Clamp01(
                (content.InverseTransformPoint(VampyNote.parent.TransformPoint(VampyNoteRect.anchoredPosition)) +
                new Vector3(VampyNoteRect.rect.size.x, VampyNoteRect.rect.size.y, 0) * 0.25f).x / (contentSize.x - maskSize.x));

        float lastElementPositionX = maskSize.x / contentSize.x;
        normalizedFocusPoint -= (1 - normalizedFocusPoint) * lastElementPositionX; // subtract the relation of the invisible mask after the note
        normalizedFocusPoint = Mathf.Clamp01(normalizedFocusPoint);

        ScrollRect.horizontalNormalizedPosition = normalizedFocusPoint;
    }

    /// <summary>
    /// Enables only the requested note and selects it. An unknown name is logged together with the
    /// name, and selectNote still runs afterwards.
    /// </summary>
    public void SelectNote(string name)
    {
        setEnabledAllNotes(false);

        try
        {
            VampyButton vampyButton = vampyButtons[name];
            setInteractableToggle(vampyButton.Transform, true);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Note name that caused error was " + name);
        }

        selectNote(name);
    }

    void selectNote(string name)
    {
        // Turning the toggle on inside the ToggleGroup switches off the other toggles in the
        // group.
        vampyButtons[name].Toggle.isOn = true;
        loadFluteNoteByName(name);
        forceScrollRectFocusNote(name);
    }

    void setEnabledAllNotes(bool enabled)
    {
        // Walks only the direct children of VampiesParent, which are the toggles created by
        // createVampy.
        foreach (Transform VampyFlute in VampiesParent)
        {
            setInteractableToggle(VampyFlute, enabled);
        }
    }

    /// <summary>
    /// Uses only the first entry of Overlord.NotesToLearn. Every toggle whose name maps to that
    /// flute index is enabled and selected, so when two spellings share the index, the last one in
    /// the hierarchy ends up selected.
    /// </summary>
    void enableNoteToLearn()
    {
        int noteToLearnIndex = -1;
        if (Overlord.NotesToLearn != null)
        {
            noteToLearnIndex = Overlord.NotesToLearn[0];
        }

        if (noteToLearnIndex != -1)
        {
            foreach (Transform VampyFlute in VampiesParent)
            {
                if (Flute.NameToFluteIndex(VampyFlute.name) == noteToLearnIndex)
                {
                    setInteractableToggle(VampyFlute, true);
                    selectNote(VampyFlute.name);
                }
            }
        }
    }

    /// <summary>
    /// Progress is one-based against the unlock order, so progress 3 makes learnOrder[2] the
    /// current note. Progress past the end of the array means there is no current note, and only
    /// learned notes are enabled.
    /// </summary>
    void enableUnlockedNotes()
    {
        int[] learnOrder = LearnedNotes.NotesUnlockOrderInt;
        int songLevelCurrentProgress = UserProfile.Active.SongLevelProgress - 1;
        int currentLearningNoteIndex = songLevelCurrentProgress < learnOrder.Length ? learnOrder[songLevelCurrentProgress] : -1;

        foreach (Transform VampyFlute in VampiesParent)
        {
            int fluteIndex = Flute.NameToFluteIndex(VampyFlute.name);
            bool hasBeenLearned = UserProfile.Active.GetLearnedNotes().Contains(fluteIndex);
            bool isCurrentLearningNote = fluteIndex == currentLearningNoteIndex;
            if (hasBeenLearned || isCurrentLearningNote)
            {
                setInteractableToggle(VampyFlute, true);
            }
        }
    }

    /// <summary>
    /// Enabled graphics are white and opaque and receive raycasts; disabled ones are white at alpha
    /// 70/255 and ignore raycasts. This overwrites the color of every child Graphic.
    /// </summary>
    void setInteractableToggle(Transform t, bool interactable)
    {
        Graphic[] graphics = t.GetComponentsInChildren<Graphic>();
        Color color = new Color32(255, 255, 255, (interactable ? (byte)255 : (byte)70));
        foreach (Graphic g in graphics)
        {
            g.raycastTarget = interactable;
            g.color = color;
        }
    }

    public void OnBackButtonClick()
    {
        OnExit();
    }

    public void OnShowAllNotesToggleClick(bool enabled)
    {
        // Switching the toggle off reapplies the same restriction that Awake uses, and both
        // branches then report the new state to listeners.
        if (enabled)
        {
            setEnabledAllNotes(true);
        }
        else
        {
            setEnabledAllNotes(false);
            if (Overlord.NotesToLearn != null)
            {
                enableNoteToLearn();
            }
            else
            {
                enableUnlockedNotes();
            }
        }

        OnToggleShowAllNotes(enabled);
    }

    public void OnRecorderButtonClick()
    {
        // Switches between the German and Baroque recorder types.
        UserProfile.Active.RecorderType = UserProfile.Active.RecorderType == RecorderType.German ? RecorderType.Baroque : RecorderType.German;

        if (recorderTypeSwitchMessageTween != null)
        {
            // Plays the prompt's grow-in tween backwards at double speed, so the prompt shrinks
            // away after the first switch.
            recorderTypeSwitchMessageTween.timeScale = 2f;
            recorderTypeSwitchMessageTween.PlayBackwards();
        }
    }

    /// <summary>
    /// Coroutine that waits for the end of the frame, saves the profile and then destroys this
    /// object.
    /// </summary>
    IEnumerator delayedClose()
    {
        yield return new WaitForEndOfFrame();
        UserProfile.Save();
        Destroy(this.gameObject);
    }

    void loadFluteNoteByName(string name)
    {
        // Converts the flat name (user input) to sharp name (sounds file name) if flat
        int noteIndex = Flute.NameToFluteIndex(name);

        // Both spellings are converted to one sharp name through the flute index, so "Db" and "C#"
        // share the same figure, the same selectedNoteName and the same sound file.
        name = Flute.FluteIndexToName(noteIndex, true, '#');

        // The figure, label and fingering are rebuilt only when the note changes, but the sound
        // below is restarted on every call, even for the same note.
        if (selectedNoteName != name)
        {
            if (animatingVampy == null)
            {
                animatingVampy = Instantiate(VampyNotePrefab);
                // The figure is put on the Popup layer and parented under VampyNoteParent, and it
                // starts its animation from time 0 for each new note.
                animatingVampy.layer = LayerMask.NameToLayer("Popup");
                animatingVampy.transform.SetParent(VampyNoteParent, false);

                vampyAnimator = animatingVampy.GetComponent<VampySpriteAtlasAnimator>();
            }

            animatingVampy.transform.SetLocalPositionY(0);

            vampyAnimator.Setup(noteIndex, vampySpritesBody);
            vampyAnimator.SetTime(0);

            setTextVampyLabel(noteIndex);

            SetFluteNoteIndex(noteIndex);
        }

        if (AudioSource.clip != null)
        {
            AudioSource.Stop();
        }

        AudioClip fluteNoteSound = Resources.Load<AudioClip>("Sounds/Flute Notes/" + name);

        AudioSource.clip = fluteNoteSound;
        AudioSource.Play();
        // LoadedFluteIndex is the public read-back of the most recently loaded index.
        LoadedFluteIndex = noteIndex;


        selectedNoteName = name;
    }

    /// <summary>
    /// Builds the rich-text label, where each line reads as the second-style name followed by the
    /// first-style name in smaller type, colored by flute index. For an accidental, an extra line
    /// first shows index + 1 with accidental -1, and the main line then shows the index with
    /// accidental +1.
    /// </summary>
    void setTextVampyLabel(int fluteIndex)
    {
        bool hasSharp = Flute.IsAccidental(fluteIndex);

        // Brazil uses Name first and every other zone uses NameNeoLatin; Germany uses NameH second
        // and every other zone uses Name.
        VampyNameDisplayType firstDisplayType = Language.CurrentZone == LanguageZone.Brazil ? VampyNameDisplayType.Name : VampyNameDisplayType.NameNeoLatin;
        VampyNameDisplayType secondDisplayType = Language.CurrentZone == LanguageZone.Germany ? VampyNameDisplayType.NameH : VampyNameDisplayType.Name;

        string noteString = "";

        if (hasSharp)
        {
            string lFluteName = Flute.FluteIndexToLocalizedName(firstDisplayType, fluteIndex + 1, -1);
            string rFluteName = Flute.FluteIndexToLocalizedName(secondDisplayType, fluteIndex + 1, -1);

            string colorHTML = UnityEngine.ColorUtility.ToHtmlStringRGB(Flute.FluteIndexToColor(fluteIndex + 1));

            noteString = string.Format("<color=#{0}>{1} <size=60>({2})</size></color>\n", colorHTML, rFluteName, lFluteName);
        }

        int accidental = hasSharp ? 1 : 0;

        string LFluteName = Flute.FluteIndexToLocalizedName(firstDisplayType, fluteIndex, accidental);
        string RFluteName = Flute.FluteIndexToLocalizedName(secondDisplayType, fluteIndex, accidental);
        string fluteColorHTML = UnityEngine.ColorUtility.ToHtmlStringRGB(Flute.FluteIndexToColor(fluteIndex));

        noteString += string.Format("<color=#{0}>{1} <size=60>({2})</size></color>", fluteColorHTML, RFluteName, LFluteName);

        noteVampyText.text = noteString;
    }

    /// <summary>
    /// Keeps the figure and the hole display on the same fingering.
    /// </summary>
    void SetFluteNoteIndex(int fluteNoteIndex) 
    {
        albertWithRecorder.SetFluteNoteIndex(fluteNoteIndex);
        holeStatesRecorder.SetFluteNoteIndex(fluteNoteIndex);
    }

    void onButtonClick(FluteNoteTutorialButtonClickedEvent ev)
    {
        loadFluteNoteByName(ev.Name);
    }

    void OnRecorderTypeChanged(RecorderType recorderType)
    {
        // Both displays take the new type, and the figure animates the switch because of the true
        // flag. The shown note is then sent again so its fingering is redrawn for the new type.
        albertWithRecorder.SetRecorderType(recorderType, true);
        holeStatesRecorder.SetRecorderType(recorderType);
        ChangeRecorderTypeButtonSprites();
        if (selectedNoteName != null)
        {
            int noteIndex = Flute.NameToFluteIndex(selectedNoteName);
            SetFluteNoteIndex(noteIndex);
        }
    }

    /// <summary>
    /// The button always shows the type you would switch to, for example
    /// "Textures/Recorders/RecorderBaroque Up" as the normal sprite and "... Down" as the pressed
    /// sprite while German is active.
    /// </summary>
    void ChangeRecorderTypeButtonSprites()
    {
        RecorderType otherRecorderType = UserProfile.Active.RecorderType == RecorderType.German ? RecorderType.Baroque : RecorderType.German;

        SpriteState spriteState = new SpriteState();
        spriteState.pressedSprite = Resources.Load<Sprite>("Textures/Recorders/Recorder" + otherRecorderType + " Down");
        RecorderTypeChangeButton.spriteState = spriteState;
        RecorderTypeChangeButton.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Recorders/Recorder" + otherRecorderType + " Up");
    }

    /// <summary>
    /// Thirteen main notes in layout order, where the "6" suffix marks the upper octave, matching
    /// the Ctrl suffix in detectCombinationKeysPressed.
    /// </summary>
    string[] getOrderedMainNotes()
    {
        return new string[] { "C", "D", "E", "F", "G", "A", "B", "C6", "D6", "E6", "F6", "G6", "A6" };
    }

    /// <summary>
    /// Twenty names in layout order, each accidental listed as its sharp spelling followed by its
    /// flat spelling.
    /// </summary>
    string[] getOrderedSharpNotes()
    {
        return new string[] { "C#", "Db", "D#", "Eb", "F#", "Gb", "G#", "Ab", "A#", "Bb", "C#6", "Db6", "D#6", "Eb6", "F#6", "Gb6", "G#6", "Ab6", "A#6", "Bb6",};
    }

    /// <summary>
    /// These six names keep the previous entry's row height and reuse its sprite.
    /// </summary>
    bool sameLineAsPreviousNote(string noteName) 
    {
        if (noteName == "D#" || 
            noteName == "G#" || 
            noteName == "A#" || 
            noteName == "D#6" || 
            noteName == "G#6" || 
            noteName == "A#6") 
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// These flats each close a pair and get the wider gap, and in the first flat's case the gap is
    /// counted in the content width.
    /// </summary>
    bool hasNewMeasureAfterNote(string noteName)
    {
        switch (noteName) 
        {
            case "Db":
            case "Eb":
            case "Gb":
            case "Ab":
            case "Bb":
            case "Db6":
            case "Eb6":
            case "Gb6":
            case "Ab6":
            case "Bb6":
                return true;
        }

        return false;
    }
}
