/*
 * Reads the old per-user profile XML at Users/<name>/profile.xml into the static Active instance.
 * Load either fills every field and returns true, or logs the exception, sets Active to null and
 * returns false. Name, language and six boolean flags are required. The later elements are
 * optional and fall back to defaults when missing. UnLoad only clears Active, and Delete only
 * removes the file, leaving Active as it was.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnifiedIO;

public class LegacyUserProfile
{
    /// <summary>
    /// The loaded profile; null before any Load, after a failed Load, and after UnLoad.
    /// </summary>
    public static LegacyUserProfile Active;

    /// <summary>
    /// The setter raises OnRecorderTypeChanged on every assignment, even with an unchanged value.
    /// Load assigns through it, so the event fires during loading.
    /// </summary>
    public RecorderType RecorderType
    {
        get
        {
            return recorderType;
        }
        set
        {
            recorderType = value;
            OnRecorderTypeChanged(value);
        }
    }

    public string Name;
    public string Language;
    public bool IsFirstTime;
    public bool IsFirstTimeOpenCoverFlow;
    public bool IsFirstTimeBonusMusics;
    public bool DidThisNoteTutorial;
    public bool UseMelody;
    public bool UseBacking;
    public bool UseAmbient;
    public bool UseSfx;
    public int NoteDelay;
    public int NoteSpeed;
    public int PlayingOctave;
    public int SongLevelProgress;
    public int SongSublevelProgress;
    public VampyNameDisplayType VampyNameDisplay;
    public string SelectedMicrophone;

    /// <summary>
    /// Starts with an empty handler so it can be invoked without a null check.
    /// </summary>
    public event Action<RecorderType> OnRecorderTypeChanged = a => { };
    public event Action<GameInputType> OnGameInputTypeChanged = a => { };
    /// <summary>
    /// Start empty; Load replaces them only when the element has non-empty text.
    /// </summary>
    public HashSet<int> LearnedNotes = new HashSet<int>();
    public HashSet<int> LearnedNotesNoRecorder = new HashSet<int>();

    private RecorderType recorderType;

    /// <summary>
    /// Instances come only from Load through this private constructor.
    /// </summary>
    private LegacyUserProfile()
    {
    }

    public static void UnLoad()
    {
        Active = null;
    }

    /// <summary>
    /// Returns false after logging a warning if deletion throws; Active is not cleared, even for
    /// this username.
    /// </summary>
    public static bool Delete(string username)
    {
        try
        {
            File.Delete("Users/" + username + "/profile.xml");
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString());
            return false;
        }

        return true;
    }

    public static bool Load(string username)
    {
        try
        {
            // Malformed XML makes XDocument.Load throw, and the catch below turns that into a
            // false return.
            XDocument doc = LoadProfileXML(username);
            if (doc == null)
            {
                Active = null;
                return false;
            }

            // Active is set before parsing, so a later failure leaves it partly filled until the
            // catch resets it.
            Active = new LegacyUserProfile();

            // Single throws when an element is missing or repeated, so each of these required
            // fields aborts the load.
            Active.Name = doc.Root.Elements("name").Single().Value;
            Active.Language = doc.Root.Elements("language").Single().Value;

            // Lowercase region codes are rewritten in capitalized form; other values, e.g. "de",
            // are kept unchanged.
            switch (Active.Language)
            {
                case "en-gb":
                    Active.Language = "en-GB";
                    break;
                case "pt-pt":
                    Active.Language = "pt-PT";
                    break;
                case "pt-br":
                    Active.Language = "pt-BR";
                    break;
            }

            Active.IsFirstTime = bool.Parse(doc.Root.Elements("isFirstTime").Single().Value);
            Active.DidThisNoteTutorial = bool.Parse(doc.Root.Elements("didThisNoteTutorial").Single().Value);
            Active.UseMelody = bool.Parse(doc.Root.Elements("useMelody").Single().Value);
            Active.UseBacking = bool.Parse(doc.Root.Elements("useBacking").Single().Value);
            Active.UseAmbient = bool.Parse(doc.Root.Elements("useAmbient").Single().Value);
            Active.UseSfx = bool.Parse(doc.Root.Elements("useSfx").Single().Value);

            var noteDelayElements = doc.Root.Elements("noteDelay");
            // Optional values use the first matching element. When none exists they default to
            // delay -150, speed 100, octave 5, level 1 and sublevel 0, and to true for both
            // first-time flags below. Non-numeric text throws.
            Active.NoteDelay = noteDelayElements != null && noteDelayElements.Any() ? int.Parse(noteDelayElements.FirstOrDefault().Value) : -150;

            var noteSpeedElements = doc.Root.Elements("noteSpeed");
            Active.NoteSpeed = noteSpeedElements != null && noteSpeedElements.Any() ? int.Parse(noteSpeedElements.FirstOrDefault().Value) : 100;

            var playingOctaveElements = doc.Root.Elements("playingOctave");
            Active.PlayingOctave = playingOctaveElements != null && playingOctaveElements.Any() ? int.Parse(playingOctaveElements.FirstOrDefault().Value) : 5;

            var songLevelProgressElements = doc.Root.Elements("songLevelProgress");
            Active.SongLevelProgress = songLevelProgressElements != null && songLevelProgressElements.Any() ? int.Parse(songLevelProgressElements.FirstOrDefault().Value) : 1;

            var songSublevelProgressElements = doc.Root.Elements("songSublevelProgress");
            Active.SongSublevelProgress = songSublevelProgressElements != null && songSublevelProgressElements.Any() ? int.Parse(songSublevelProgressElements.FirstOrDefault().Value) : 0;

            var isFirstTimeOpenCoverFlowElements = doc.Root.Elements("isFirstTimeOpenCoverFlow");
            Active.IsFirstTimeOpenCoverFlow = isFirstTimeOpenCoverFlowElements != null && isFirstTimeOpenCoverFlowElements.Any() ? bool.Parse(isFirstTimeOpenCoverFlowElements.FirstOrDefault().Value) : true;

            var isFirstTimeBonusMusicsElements = doc.Root.Elements("isFirstTimeBonusMusics");
            Active.IsFirstTimeBonusMusics = isFirstTimeBonusMusicsElements != null && isFirstTimeBonusMusicsElements.Any() ? bool.Parse(isFirstTimeBonusMusicsElements.FirstOrDefault().Value) : true;

            var learnedNotesElement = doc.Root.Elements("learnedNotes");
            if (learnedNotesElement != null && learnedNotesElement.Any() && !string.IsNullOrEmpty(learnedNotesElement.FirstOrDefault().Value))
            {
                // Comma-separated ints: "0,2,4" gives {0, 2, 4}. A trailing comma leaves an empty
                // piece that int.Parse rejects, failing the load.
                string[] noteString = learnedNotesElement.FirstOrDefault().Value.Split(',');
                Active.LearnedNotes = new HashSet<int>(noteString.Select(x => int.Parse(x)));
            }

            if (Active.LearnedNotes == null)
            {
                Active.LearnedNotes = new HashSet<int>();
            }

            var learnedNotesNoRecorderElement = doc.Root.Elements("learnedNotesNoRecorder");
            if (learnedNotesNoRecorderElement != null && learnedNotesNoRecorderElement.Any() && !string.IsNullOrEmpty(learnedNotesNoRecorderElement.FirstOrDefault().Value))
            {
                string[] noteString = learnedNotesNoRecorderElement.FirstOrDefault().Value.Split(',');
                Active.LearnedNotesNoRecorder = new HashSet<int>(noteString.Select(x => int.Parse(x)));
            }

            if (Active.LearnedNotesNoRecorder == null)
            {
                Active.LearnedNotesNoRecorder = new HashSet<int>();
            }

            var vampyNameDisplayElement = doc.Root.Elements("vampyNameDisplay");
            if (vampyNameDisplayElement != null && vampyNameDisplayElement.Any())
            {
                // Enum names match case-insensitively; an unknown name throws and fails the whole
                // load.
                Active.VampyNameDisplay = (VampyNameDisplayType)Enum.Parse(typeof(VampyNameDisplayType), vampyNameDisplayElement.FirstOrDefault().Value, true);
            }
            else
            {
                Active.VampyNameDisplay = VampyNameDisplayType.None;
            }

            var recorderTypeElement = doc.Root.Elements("recorderType");
            if (recorderTypeElement != null && recorderTypeElement.Any())
            {
                Active.RecorderType = (RecorderType)Enum.Parse(typeof(RecorderType), recorderTypeElement.FirstOrDefault().Value, true);
            }
            else
            {
                // A profile without this element defaults to German.
                Active.RecorderType = RecorderType.German;
            }

            var selectedMicrophoneElement = doc.Root.Elements("selectedMicrophone");
            if (selectedMicrophoneElement != null && selectedMicrophoneElement.Any())
            {
                // Single throws if the element repeats; an empty value is stored as null, the same
                // as a missing element.
                Active.SelectedMicrophone = selectedMicrophoneElement.Single().Value;
                if (Active.SelectedMicrophone == "")
                {
                    Active.SelectedMicrophone = null;
                }
            }
            else
            {
                Active.SelectedMicrophone = null;
            }

            return true;
        }
        catch (Exception e)
        {
            // Any failure discards the partly built profile.
            Debug.LogException(e);
            Active = null;
            return false;
        }
    }

    private static XDocument LoadProfileXML(string username)
    {
        // XDocument.Load reads the whole stream into memory, so disposing it here leaves the
        // returned document usable.
        using (var stream = File.GetReadStream("Users/" + username + "/profile.xml"))
        {
            return XDocument.Load(stream);
        }
    }
}
