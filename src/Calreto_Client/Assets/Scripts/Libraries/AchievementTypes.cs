/// <summary>
/// Lists achievement identifiers: song wins and losses, near-perfect and perfect accuracy or score,
/// three section-specific entries, completion and gold for levels one to ten and the whole game,
/// then two mastery entries.
/// </summary>
public enum AchievementType
{
    // Winning / Losing Achievements

    WinSong,
    LoseSong,

    // Almost perfect / perfect run Achievements

    AlmostPerfectAccuracy,
    PerfectAccuracy,
    AlmostPerfectScore,
    PerfectScore,

    // Specific Things Achievemnts

    OratiosMissionEndingSection,
    SifuHardSection,
    HanschenKleinLongNote,

    // Level Achivements
    CompleteLevel1,
    CompleteLevel2,
    CompleteLevel3,
    CompleteLevel4,
    CompleteLevel5,
    CompleteLevel6,
    CompleteLevel7,
    CompleteLevel8,
    CompleteLevel9,
    CompleteLevel10,
    CompleteGame,

    GoldInLevel1,
    GoldInLevel2,
    GoldInLevel3,
    GoldInLevel4,
    GoldInLevel5,
    GoldInLevel6,
    GoldInLevel7,
    GoldInLevel8,
    GoldInLevel9,
    GoldInLevel10,
    GoldInGame,

    MasterGame,
    MasterBonus
}
