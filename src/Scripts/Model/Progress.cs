/*
 * Applies a finished song's score to the active profile. First clears of main songs advance level
 * progress; the score is stored only when it improves. A leaderboard total is then submitted and
 * achievements are unlocked. Three qualifying first clears advance one level, and reaching level
 * 10 marks the game complete. Achievements are checked last, so they see any newly stored score.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class Progress
{
    public static void UpdateWith(SongInfo songInfo, SongScore score)
    {
        SongScore oldScore = UserProfile.Active.GetScore(songInfo);

        // Only a first score on a main song of level 9 or less, at or above the current level,
        // counts, so replays never advance progress. E.g. at level 3 sublevel 2, such a clear
        // makes sublevel 3, which moves to level 4 sublevel 0.
        if (oldScore == null && songInfo.Group == SongGroup.Main && songInfo.level <= 9 && songInfo.level >= UserProfile.Active.SongLevelProgress)
        {
            UserProfile.Active.SongSublevelProgress = UserProfile.Active.SongSublevelProgress + 1;
            if (UserProfile.Active.SongSublevelProgress >= 3)
            {
                increaseLevel();
            }

            UserProfile.Save();
        }

        // Only a first or better score is stored, saved and sent to leaderboards.
        if (oldScore == null || shouldSaveScore(score, oldScore))
        {
            UserProfile.Active.SetScore(songInfo, score);
            UserProfile.Active.SaveScores();

            updateLeaderboards(songInfo, score);
        }

        // Runs on every completion, whether or not the score was stored.
        updateAchievements(songInfo, score, oldScore);
    }

    public static void FailedSong(SongInfo songInfo)
    {
        Achievements.Unlock(AchievementType.LoseSong);
    }

    /// <summary>
    /// Moves up one level without playing and persists it.
    /// </summary>
    public static void SkipLevelAndSave()
    {
        increaseLevel();
        UserProfile.Save();
    }

    /// <summary>
    /// Resets the sublevel and DidThisNoteTutorial for the new level. Reaching 10 sets
    /// CompletedGame instead of NewLevelUnlocked. This method does not save; callers must.
    /// </summary>
    private static void increaseLevel()
    {
        UserProfile.Active.SongSublevelProgress = 0;
        UserProfile.Active.SongLevelProgress++;
        UserProfile.Active.DidThisNoteTutorial = false;
        if (UserProfile.Active.SongLevelProgress >= 10)
        {
            Overlord.CompletedGame = true; //has finished the game (completed all 10 levels)
        }
        else
        {
            Overlord.NewLevelUnlocked = true; //has completed a level and unlocked the next one (levels 1 to 9)
        }
    }

    /// <summary>
    /// Compares score ratios, not raw points. E.g. 90/100 beats 80/100. An equal ratio with a
    /// different MaxScore, such as 100/200 after 50/100, also replaces the old score.
    /// </summary>
    private static bool shouldSaveScore(SongScore score, SongScore oldScore)
    {
        float newScorePercent = score.Score / score.MaxScore;
        float oldScorePercent = oldScore.Score / oldScore.MaxScore;
        return newScorePercent > oldScorePercent || (score.MaxScore != oldScore.MaxScore && newScorePercent == oldScorePercent);
    }

    private static void updateAchievements(SongInfo songInfo, SongScore score, SongScore oldScore)
    {
        List<SongInfo> songInfos = Overlord.SongInfos ?? new List<SongInfo>();
        Achievements.Unlock(AchievementType.WinSong);

        #region Notes hit
        // Perfect accuracy needs level 7 or higher; missing exactly one note earns
        // AlmostPerfectAccuracy at any level.
        if (songInfo.level >= 7 && score.NotesHit == score.MaxNotesHit)
        {
            Achievements.Unlock(AchievementType.PerfectAccuracy);
        }

        if (score.NotesHit == score.MaxNotesHit - 1)
        {
            Achievements.Unlock(AchievementType.AlmostPerfectAccuracy);
        }
        #endregion

        #region Score
        // Rounded to three decimals, so 0.9996 becomes 1 and counts as perfect, while 0.9849
        // becomes 0.985 and earns AlmostPerfectScore from level 4.
        float scorePercent = (float)Math.Round(score.Score / score.MaxScore, 3);
        if (songInfo.level >= 4)
        {
            if (Mathf.Approximately(scorePercent, 1))
            {
                Achievements.Unlock(AchievementType.PerfectScore);
            }
            else if (scorePercent >= 0.98f)
            {
                Achievements.Unlock(AchievementType.AlmostPerfectScore);
            }
        }
        #endregion

        #region Level completion
        // Relies on the per-level members following CompleteLevel1 in order, so level 3 gives
        // CompleteLevel1 + 2. The 0 threshold only requires a stored score for every song of that
        // level.
        if (songInfo.Group == SongGroup.Main && 
            songInfo.level <= 10 && 
            hasAtLeastScorePercentageInAllSongsOfLevel(songInfos, songInfo.level, 0f))
        {
            Achievements.Unlock(AchievementType.CompleteLevel1 + songInfo.level - 1);
        }
        #endregion

        #region Level gold
        if (songInfo.Group == SongGroup.Main && 
            songInfo.level <= 10 && 
            scorePercent >= 0.9f && 
            hasAtLeastScorePercentageInAllSongsOfLevel(songInfos, songInfo.level, 0.9f))
        {
            Achievements.Unlock(AchievementType.GoldInLevel1 + songInfo.level - 1);
        }
        #endregion

        #region Special achievements
        // Checks only that level-9 songs have 1% or more. Any main song up to level 9 that scores
        // at least 1% triggers the check.
        if (songInfo.Group == SongGroup.Main && 
            songInfo.level <= 9 && 
            scorePercent >= 0.01f && 
            hasAtLeastScorePercentageInAllSongsOfLevel(songInfos, 9, 0.01f))
        {
            Achievements.Unlock(AchievementType.CompleteGame);
        }

        // The filter is by level alone, so songs of any group with level up to 9 must reach the
        // threshold.
        if (songInfo.Group == SongGroup.Main && 
            songInfo.level <= 9 && 
            scorePercent >= 0.9f && 
            hasAtLeastScorePercentageInAllMainSongs(songInfos, 0.9f))
        {
            Achievements.Unlock(AchievementType.GoldInGame);
        }

        if (songInfo.Group == SongGroup.Main && 
            songInfo.level <= 9 && 
            scorePercent >= 0.97f && 
            hasAtLeastScorePercentageInAllMainSongs(songInfos, 0.97f))
        {
            Achievements.Unlock(AchievementType.MasterGame);
        }

        if (songInfo.Group == SongGroup.Main && 
            songInfo.level == 10 && 
            scorePercent >= 0.93f && 
            hasAtLeastScorePercentageInAllSongsOfLevel(songInfos, songInfo.level, 0.93f))
        {
            Achievements.Unlock(AchievementType.MasterBonus);
        }
        #endregion
    }

    /// <summary>
    /// Returns false at the first filtered song that has no score or scores below minScorePercent ×
    /// MaxScore. With no matching songs, including the empty list used when SongInfos is null, the
    /// check passes.
    /// </summary>
    private static bool hasAtLeastScorePercentageInSongs(List<SongInfo> songInfos, float minScorePercent, Func<SongInfo, bool> filter)
    {
        foreach (SongInfo songInfoToCheck in songInfos)
        {
            if (filter(songInfoToCheck))
            {
                SongScore _score = UserProfile.Active.GetScore(songInfoToCheck);
                if (_score == null || _score.Score < minScorePercent * _score.MaxScore)
                {
                    return false;
                }
            }
        }

        return true;
    }

    private static bool hasAtLeastScorePercentageInAllMainSongs(List<SongInfo> songInfos, float minScorePercent)
    {
        return hasAtLeastScorePercentageInSongs(songInfos, minScorePercent, (SongInfo songInfo) => songInfo.level <= 9);
    }

    private static bool hasAtLeastScorePercentageInAllSongsOfLevel(List<SongInfo> songInfos, int level, float minScorePercent)
    {
        return hasAtLeastScorePercentageInSongs(songInfos, minScorePercent, (SongInfo songInfo) => songInfo.level == level);
    }

    /// <summary>
    /// Sums raw Score over every scored song of any group, but submits only after a main-group song
    /// and only for a positive total.
    /// </summary>
    private static void updateLeaderboards(SongInfo songInfo, SongScore score)
    {
        List<SongInfo> songInfos = Overlord.SongInfos;

        if (songInfos == null)
        {
            return;
        }

        float scoreSum = 0;

        foreach (SongInfo songInfoToCheck in songInfos)
        {
            SongScore _score = UserProfile.Active.GetScore(songInfoToCheck);
            
            if (_score != null)
            {
                scoreSum += _score.Score;
            }
        }

        if (songInfo.Group == SongGroup.Main)
        {
            if (scoreSum > 0)
            {
                Leaderboards.Submit(LeaderboardType.MainGame, scoreSum);
            }
        }
    }
}
