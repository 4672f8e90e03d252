/*
 * Holds one player's profile in the static Active instance and saves it as JSON under
 * Users/<Name>/profile.json. When no JSON can be read, it converts a legacy profile instead. Load,
 * LoadDefault and UnLoad replace Active, and Save always writes Active, so a profile must be
 * loaded before saving. Per-song scores live in three dictionaries keyed by song name and picked
 * by song group. SetScore marks a group dirty, and SaveScores writes only the dirty groups,
 * xor-encoded, into a scores folder that differs by input type. Learned notes are kept in two
 * sets, one for Recorder input and one for any other input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnifiedIO;
using UnityEngine;

public class UserProfile
{
    /// <summary>
    /// The current profile. It is null after UnLoad or a failed load, and Save reads it directly.
    /// </summary>
    public static UserProfile Active;

    public const string HackzUserName = "desbloqueartudo!";

    public string Name;

    public LanguageZone Language;

    public bool IsFirstTime;

    public bool IsFirstTimeOpenCoverFlow;

    public bool IsFirstTimeBonusMusics;

    public bool DidThisNoteTutorial;

    /// <summary>
    /// Notes learned while GameInputType is Recorder; LearnedNotesNoRecorder holds the rest. Go
    /// through GetLearnedNotes and AddLearnedNote so the right set is chosen.
    /// </summary>
    public HashSet<int> LearnedNotes = new HashSet<int>();

    public HashSet<int> LearnedNotesNoRecorder = new HashSet<int>();

    public bool UseMelody;

    public bool UseBacking;

    public bool UseAmbient;

    public bool UseSfx;

    public int NoteDelay;

    public int NoteSpeed;

    /// <summary>
    /// Defaults to 100; a stored 0 is rewritten to 100 by ProcessUpdates.
    /// </summary>
    public int MusicSpeed;

    public int PlayingOctave;

    public int SongLevelProgress;

    public int SongSublevelProgress;

    public VampyNameDisplayType VampyNameDisplay;

    public string SelectedMicrophone;

    private RecorderType recorderType;

    /// <summary>
    /// Setting this always raises OnRecorderTypeChanged, even when the value is unchanged.
    /// </summary>
    public RecorderType RecorderType
    {
        get
        {
            return this.recorderType;
        }
        set
        {
            this.recorderType = value;
            this.OnRecorderTypeChanged(value);
        }
    }

    /// <summary>
    /// Starts as an empty delegate so the setter can invoke it without a null check.
    /// </summary>
    public event Action<RecorderType> OnRecorderTypeChanged = delegate { };

    private GameInputType gameInputType;

    public GameInputType GameInputType
    {
        get
        {
            return this.gameInputType;
        }
        set
        {
            this.gameInputType = value;
            // Only on Android does switching input also set UseMelody: true for Buttons, false for
            // any other type. The event fires after this, so handlers see the updated UseMelody.
            if (Application.platform == RuntimePlatform.Android)
            {
                this.UseMelody = this.gameInputType == GameInputType.Buttons;
            }
            this.OnGameInputTypeChanged(value);
        }
    }

    public event Action<GameInputType> OnGameInputTypeChanged = delegate { };

    /// <summary>
    /// Scores per song group, keyed by SongInfo.name; loadScores may replace these dictionary
    /// instances.
    /// </summary>
    private Dictionary<string, SongScore> scoresMain = new Dictionary<string, SongScore>();
    private Dictionary<string, SongScore> scoresExtra = new Dictionary<string, SongScore>();
    private Dictionary<string, SongScore> scoresCustom = new Dictionary<string, SongScore>();

    /// <summary>
    /// SetDefaultOptions runs last, so it overwrites any UseMelody value the GameInputType setter
    /// set on Android.
    /// </summary>
    public static void LoadDefault()
    {
        Active = new UserProfile();
        Active.Name = "[none]";
        Active.Language = LanguageZone.PortuguesePT;
        Active.IsFirstTime = true;
        Active.IsFirstTimeOpenCoverFlow = true;
        Active.IsFirstTimeBonusMusics = true;
        Active.DidThisNoteTutorial = false;
        Active.PlayingOctave = 5;
        Active.SongLevelProgress = 1;
        Active.SongSublevelProgress = 0;
        Active.RecorderType = RecorderType.German;
        Active.GameInputType = GameInputType.Recorder;
        Active.SetDefaultOptions();
    }

    public static void UnLoad()
    {
        Active = null;
    }

    public void SetDefaultOptions()
    {
        UseMelody = false;
        UseBacking = true;
        UseAmbient = true;
        UseSfx = true;

        NoteDelay = -240;
        NoteSpeed = 100;
        MusicSpeed = 100;
        VampyNameDisplay = VampyNameDisplayType.None;
        SelectedMicrophone = null;
    }

    /// <summary>
    /// Tries profile.json first and loads the UI language on success. Otherwise it converts a
    /// legacy profile and saves it as JSON, and deletes the legacy copy only after that save
    /// succeeds. If the save fails, it returns false but Active still holds the converted profile.
    /// </summary>
    public static bool Load(string username)
    {
        if (UserProfile.LoadFromJSON(username))
        {
            global::Language.Load(Active.Language, false);
            return true;
        }
        else if (LegacyUserProfile.Load(username))
        {
            Active = LegacyToNewUserProfile.Convert(LegacyUserProfile.Active);
            ProcessUpdates(Active);
            if (UserProfile.Save())
            {
                global::Language.Load(Active.Language, false);
                LegacyUserProfile.Delete(username);
                LegacyUserProfile.UnLoad();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A read failure gives null or empty JSON and returns false. A deserialisation exception is
    /// logged, and in both cases Active is left null.
    /// </summary>
    private static bool LoadFromJSON(string username)
    {
        string json = LoadProfileJSON(username);
        if (String.IsNullOrEmpty(json))
        {
            Active = null;
            return false;
        }

        try
        {
            Active = JsonConvert.DeserializeObject<UserProfile>(json, new LanguageEnumConverter());
            ProcessUpdates(Active);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Active = null;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Json.NET leaves fields missing from the JSON at their default, so a MusicSpeed of 0 is
    /// treated as unset and becomes 100.
    /// </summary>
    private static void ProcessUpdates(UserProfile profile)
    {
        if (profile.MusicSpeed == 0)
        {
            profile.MusicSpeed = 100;
        }
    }

    /// <summary>
    /// Any read error, such as a missing file, is swallowed and reported as null.
    /// </summary>
    private static string LoadProfileJSON(string username)
    {
        try
        {
            return UnifiedIO.File.ReadText("Users/" + username + "/profile.json");
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Serialises Active and writes it into the folder named by Active.Name, creating the folder
    /// first. Each failing stage logs a warning and returns false. Active must be non-null.
    /// </summary>
    public static bool Save()
    {
        string json;
        try
        {
            json = JsonConvert.SerializeObject(Active, Formatting.Indented, new LanguageEnumConverter());
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString());
            return false;
        }
        try
        {
            UnifiedIO.Directory.Create("Users/" + Active.Name);
            UnifiedIO.File.WriteText("Users/" + Active.Name + "/profile.json", json);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keeps only the entries of Users whose folder has profile.xml or profile.json. Returns an
    /// empty array when Users does not exist.
    /// </summary>
    public static string[] ListUsers()
    {
        if (UnifiedIO.Directory.Exists("Users"))
        {
            var allPaths = UnifiedIO.Directory.GetDirectories("Users");
            return allPaths.Where(ProfileExists).ToArray();
        }
        return new string[0];
    }

    private static bool ProfileExists(string username)
    {
        return UnifiedIO.File.Exists("Users/" + username + "/profile.xml")
            || UnifiedIO.File.Exists("Users/" + username + "/profile.json");
    }

    /// <summary>
    /// Any type other than Recorder uses LearnedNotesNoRecorder. The live set is returned, so a
    /// caller's changes alter the profile.
    /// </summary>
    public HashSet<int> GetLearnedNotes()
    {
        if (this.GameInputType != GameInputType.Recorder)
        {
            return LearnedNotesNoRecorder;
        }
        return LearnedNotes;
    }

    public void AddLearnedNote(int learnedNote)
    {
        if (this.GameInputType == GameInputType.Recorder)
        {
            this.LearnedNotes.Add(learnedNote);
        }
        else
        {
            LearnedNotesNoRecorder.Add(learnedNote);
        }
    }

    /// <summary>
    /// Joins the notes with commas and no trailing comma, e.g. {3, 5, 7} gives "3,5,7". Null gives
    /// an empty string, and the order follows HashSet enumeration.
    /// </summary>
    private static string LearnedNotesString(HashSet<int> learnedNotes)
    {
        if (learnedNotes == null) return "";
        var sb = new StringBuilder();
        int i = 0;
        foreach (int note in learnedNotes)
        {
            if (learnedNotes.Count == 1 || i == learnedNotes.Count - 1)
            {
                sb.Append(note);
            }
            else
            {
                sb.Append(note + ",");
            }
            i++;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns null for an unknown group or for a song with no stored score.
    /// </summary>
    public SongScore GetScore(SongInfo info)
    {
        switch (info.Group)
        {
            case SongGroup.Main:
                return getScore(info.name, this.scoresMain);
            case SongGroup.Extra:
                return getScore(info.name, this.scoresExtra);
            case SongGroup.Custom:
                return getScore(info.name, this.scoresCustom);
            default:
                return null;
        }
    }

    /// <summary>
    /// Marks the group dirty so the next SaveScores writes it; an unknown group is ignored.
    /// </summary>
    public void SetScore(SongInfo info, SongScore score)
    {
        switch (info.Group)
        {
            
            case SongGroup.Main:
                dirtyMain = true;
                setScore(info.name, score, this.scoresMain);
                break;
            case SongGroup.Extra:
                dirtyExtra = true;
                setScore(info.name, score, this.scoresExtra);
                break;
            case SongGroup.Custom:
                dirtyCustom = true;
                setScore(info.name, score, this.scoresCustom);
                break;
        }
    }

    /// <summary>
    /// All three flags start false, and each stays true until its group is written successfully.
    /// </summary>
    bool dirtyMain, dirtyExtra, dirtyCustom = false;

    /// <summary>
    /// Writes only dirty groups, and clears a flag only when its write succeeds, so a failed group
    /// is retried on the next call. The result is false if any attempted write failed: e.g. extra
    /// fails and main succeeds gives false, with dirtyExtra still true.
    /// </summary>
    public bool SaveScores()
    {

        string folder = this.getScoresFolderPath();

        bool success = true;
        if (dirtyExtra)
        {
            dirtyExtra = !saveScores(scoresExtra, folder, "scores_extra");
            success &= !dirtyExtra;
        }
        if (dirtyCustom)
        {
            dirtyCustom = !saveScores(scoresCustom, folder, "scores_custom");
            success &= !dirtyCustom;
        }
        if (dirtyMain)
        {
            dirtyMain = !saveScores(scoresMain, folder, "scores_main");
            success &= !dirtyMain;
        }
        return success;
    }

    /// <summary>
    /// The result reflects only the main scores file. A failure for extra or custom leaves that
    /// dictionary empty but does not change the result.
    /// </summary>
    public bool LoadScores()
    {
        string folder = this.getScoresFolderPath();

        loadScores(ref this.scoresExtra, folder, "scores_extra");
        loadScores(ref this.scoresCustom, folder, "scores_custom");
        return loadScores(ref this.scoresMain, folder, "scores_main");
    }

    /// <summary>
    /// Buttons input keeps separate scores, e.g. Name "p1" gives "Users/p1/Scores (No Recorder)".
    /// Every other input type uses "Users/p1/Scores".
    /// </summary>
    private string getScoresFolderPath()
    {
        string folder = "Users/" + this.Name + "/Scores";
        if (this.GameInputType == GameInputType.Buttons)
        {
            folder += " (No Recorder)";
        }
        return folder;
    }

    private SongScore getScore(string id, Dictionary<string, SongScore> scores)
    {
        if (!scores.TryGetValue(id, out var score))
        {
            return null;
        }
        return score;
    }

    /// <summary>
    /// Stamps the passed score object with the current Version.Number, then overwrites any earlier
    /// score for that song.
    /// </summary>
    private void setScore(string id, SongScore score, Dictionary<string, SongScore> scores)
    {
        score.Version = Version.Number;
        scores[id] = score;
    }

    /// <summary>
    /// Clears first, so a failed read leaves the dictionary empty rather than stale. On success the
    /// deserialised dictionary replaces the instance through ref.
    /// </summary>
    private bool loadScores(ref Dictionary<string, SongScore> scores, string folder, string file)
    {
        if (scores != null) scores.Clear();
        try
        {
            string scoresJson = UnifiedIO.File.ReadText(folder + "/" + file);
            scoresJson = xor(scoresJson);
            scores = JsonConvert.DeserializeObject<Dictionary<string, SongScore>>(scoresJson);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Serialises, xors and writes the file, creating the folder if needed; any exception returns
    /// false.
    /// </summary>
    private bool saveScores(Dictionary<string, SongScore> scores, string folder, string file)
    {
        try
        {
            string scoresJson = JsonConvert.SerializeObject(scores, Formatting.Indented);
            scoresJson = xor(scoresJson);
            UnifiedIO.Directory.Create(folder);
            UnifiedIO.File.WriteText(folder + "/" + file, scoresJson);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Used both before writing and after reading, so applying it twice with the same key must give
    /// back the original text.
    /// </summary>
    private static string xor(string source)
    {
        return Obfuscation.Xor(source, ProtectedData.GetScoresXorKey());
    }
}

/// <summary>
/// One song's stored result; setScore fills in Version when the score is stored.
/// </summary>
public class SongScore
{
    public int Version;
    public float Score;
    public float MaxScore;
    public int NotesHit;
    public int MaxNotesHit;
}
