/*
 * Counts note and tail events from VampyNotePlayer and turns them into a score. Each hit is worth
 * 10 points and each second of tail held another 10. Outside training mode, hits raise and fails
 * lower a fractional balance, and each time it crosses 1 or 0 the failure indicator steps up or
 * down one of four levels. Reaching level zero raises OnSongFail at the end of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    [SerializeField] private GameFailureIndicator Indicator = null;
    [SerializeField] private VampyNotePlayer NotePlayer = null;

    /// <summary>
    /// About three fails lower the indicator one level and seven hits raise it one level.
    /// </summary>
    private const float notesToLowerIndicator = 3f;
    private const float notesToIncreaseIndicator = 7f;
    private const int maxIndicatorLevel = 4;

    private const float pointsPerNoteHit = 10f;
    private const float pointsPerSecondDuringHold = 10f;
    private const int nOfDecimalPlacesForScore = 0;

    /// <summary>
    /// Starts at 1, and after each step it is pulled back by 1 toward the range 0 to 1.
    /// </summary>
    private float notesFailedBalance;
    private int indicatorLevel;

    private Song song = null;
    /// <summary>
    /// Computed on the first GetMaxScore call and cached. Neither Reset nor SetSong clears it.
    /// </summary>
    private float maxScore = 0;

    public uint notesHit { get; private set; }
    public uint notesFailed { get; private set; }
    public uint notesMissed { get; private set; }
    public uint tailsDropped { get; private set; }
    public uint tailsCompleted { get; private set; }

    public float tailsHoldTime { get; private set; }

    public float tempTailsHoldTime { get; private set; }

    public float noteHitDelay { get; private set; }

    public bool IsTrainingModeEnabled { get; private set; } = false;

    public event Action OnSongFail;

    private void Awake()
    {
        NotePlayer.OnNoteHit += onNoteHit;
        NotePlayer.OnNoteFail += onNoteFail;
        NotePlayer.OnNoteMiss += onNoteMiss;
        NotePlayer.OnTailComplete += onTailComplete;
        NotePlayer.OnTailRelease += onTailRelease;
        NotePlayer.OnTailUpdate += onTailUpdate;
    }

    private void OnDestroy()
    {
        NotePlayer.OnNoteHit -= onNoteHit;
        NotePlayer.OnNoteFail -= onNoteFail;
        NotePlayer.OnNoteMiss -= onNoteMiss;
        NotePlayer.OnTailComplete -= onTailComplete;
        NotePlayer.OnTailRelease -= onTailRelease;
        NotePlayer.OnTailUpdate -= onTailUpdate;
    }

    /// <summary>
    /// onNoteHit never reads its argument, so null counts as a normal hit and also moves the
    /// indicator.
    /// </summary>
    public void ForceScoreNote()
    {
        onNoteHit(null);
    }

    private void Start()
    {
        IsTrainingModeEnabled = false;

        Reset();
    }

    public void SetSong(Song song)
    {
        this.song = song;
    }

    public void EnableTrainingMode()
    {
        IsTrainingModeEnabled = true;
        Indicator.Disable();
    }

    public void EnablePlayingMode()
    {
        IsTrainingModeEnabled = false;
        Indicator.Enable();
    }

    public void Reset()
    {
        notesHit = 0;
        notesFailed = 0;
        notesMissed = 0;
        tailsDropped = 0;
        tailsCompleted = 0;
        tailsHoldTime = 0f;
        tempTailsHoldTime = 0f;
        noteHitDelay = 0f;

        notesFailedBalance = 1;
        indicatorLevel = maxIndicatorLevel;
    }

    /// <summary>
    /// For example, 20 hits and 3.5 s held give 200 + 35 = 235.
    /// </summary>
    public float GetScore()
    {
        return notesHit * pointsPerNoteHit + tailsHoldTime * pointsPerSecondDuringHold;
    }

    public float GetRoundedScore()
    {
        return (float)Math.Round(GetScore(), nOfDecimalPlacesForScore);
    }

    public float GetMaxScore()
    {
        if (maxScore <= 0)
        {
            maxScore = calculateMaxScore();
        }

        return maxScore;
    }

    public float GetRoundedMaxScore()
    {
        return (float)Math.Round(GetMaxScore(), nOfDecimalPlacesForScore);
    }

    public float GetAccuracy()
    {
        // Needs SetSong first. A song with no notes and no hits gives 0 / 0f, which is NaN.
        return notesHit / (float)song.notes.Count;
    }

    private float calculateMaxScore()
    {
        float maxSecondsInTail = 0f;

        foreach (SongNote songNote in song.notes)
        {
            // Only notes longer than minDurationWithTail count as tails, and each adds its full
            // length.
            if (songNote.length > song.minDurationWithTail)
            {
                maxSecondsInTail += songNote.length;
            }
        }

        // For example, 50 notes with 12 s of tail in total give 500 + 120 = 620.
        return song.notes.Count * pointsPerNoteHit + maxSecondsInTail * pointsPerSecondDuringHold;
    }

    private void onNoteHit(SongNoteObject note)
    {
        notesHit++;

        if (!IsTrainingModeEnabled)
        {
            updateIndicatorLevel(1f / notesToIncreaseIndicator);
        }
    }

    private void onNoteFail(SongNoteObject note)
    {
        notesFailed++;

        if (!IsTrainingModeEnabled)
        {
            updateIndicatorLevel(-1f / notesToLowerIndicator);
        }
    }

    private void onNoteMiss(SongNoteObject note)
    {
        notesMissed++;
    }

    private void onTailComplete(SongNoteTailObject tail)
    {
        tailsCompleted++;
    }

    private void onTailRelease(SongNoteTailObject tail)
    {
        tailsDropped++;
    }

    private void onTailUpdate(SongNoteTailObject tail, float deltaRatio)
    {
        // deltaRatio is the fraction of the tail covered by this update. For example, 0.1 of a 2 s
        // note adds 0.2 s.
        tailsHoldTime += deltaRatio * tail.noteObj.note.length;
    }

    private void updateIndicatorLevel(float val)
    {
        // Trace from Reset: the balance is 1, so the first hit gives 1 + 1/7, which is at least 1.
        // The indicator increments, the balance becomes 1/7 and the level stays capped at 4. A
        // fail then gives about -0.19, so the indicator decrements, the balance becomes about 0.81
        // and the level drops to 3.
        notesFailedBalance += val;

        if (notesFailedBalance >= 1)
        {
            Indicator.Increment();

            notesFailedBalance -= 1;
            indicatorLevel = Mathf.Min(indicatorLevel + 1, maxIndicatorLevel);
        }
        else if (notesFailedBalance <= 0)
        {
            Indicator.Decrement();

            notesFailedBalance += 1;
            indicatorLevel = Mathf.Max(indicatorLevel - 1, 0);

            // The fail is started only when a listener is subscribed. Without one, the level can
            // sit at zero with no fail raised.
            if (indicatorLevel <= 0 && OnSongFail != null)
            {
                StartCoroutine(failSong());
            }
        }
    }

    private IEnumerator failSong()
    {
        // Defers OnSongFail to the end of the current frame instead of raising it inside the note
        // callback.
        yield return new WaitForEndOfFrame();

        OnSongFail();
    }
}
