/// <summary>
/// Builds a new UserProfile from a LegacyUserProfile by copying each field across one-to-one,
/// except Language, which turns from a locale string into a LanguageZone.
/// </summary>
public static class LegacyToNewUserProfile
{
    public static UserProfile Convert(LegacyUserProfile legacyProfile)
    {
        return new UserProfile
        {
            Name = legacyProfile.Name,
            IsFirstTime = legacyProfile.IsFirstTime,
            IsFirstTimeOpenCoverFlow = legacyProfile.IsFirstTimeOpenCoverFlow,
            IsFirstTimeBonusMusics = legacyProfile.IsFirstTimeBonusMusics,
            DidThisNoteTutorial = legacyProfile.DidThisNoteTutorial,
            UseMelody = legacyProfile.UseMelody,
            UseBacking = legacyProfile.UseBacking,
            UseAmbient = legacyProfile.UseAmbient,
            UseSfx = legacyProfile.UseSfx,
            NoteDelay = legacyProfile.NoteDelay,
            NoteSpeed = legacyProfile.NoteSpeed,
            PlayingOctave = legacyProfile.PlayingOctave,
            SongLevelProgress = legacyProfile.SongLevelProgress,
            SongSublevelProgress = legacyProfile.SongSublevelProgress,
            LearnedNotes = legacyProfile.LearnedNotes,
            LearnedNotesNoRecorder = legacyProfile.LearnedNotesNoRecorder,
            VampyNameDisplay = legacyProfile.VampyNameDisplay,
            SelectedMicrophone = legacyProfile.SelectedMicrophone,
            RecorderType = legacyProfile.RecorderType,
            Language = ConvertLanguage(legacyProfile.Language)
        };
    }

    /// <summary>
    /// Covers the capitalized codes that LegacyUserProfile.Load normalizes to and their lowercase
    /// forms; any other value, null included, falls back to English. E.g. "pt-br" gives
    /// BrazilianPortuguese and "it" gives English.
    /// </summary>
    private static LanguageZone ConvertLanguage(string language)
    {
        switch (language)
        {
            // Each case label matches exactly, so mixed case such as "En-gb" reaches default.
            case "en-GB":
            case "en-gb":
                return LanguageZone.English;
            case "pt-PT":
            case "pt-pt":
                return LanguageZone.Portuguese;
            case "pt-BR":
            case "pt-br":
                return LanguageZone.BrazilianPortuguese;
            // German, Spanish and French match only bare two-letter codes, so "de-DE" becomes
            // English.
            case "de":
                return LanguageZone.German;
            case "es":
                return LanguageZone.Spanish;
            case "fr":
                return LanguageZone.French;
            default:
                return LanguageZone.English;
        }
    }
}
