/*
 * Judges note hits, misses and tail holds against a horizontal hit window around the playing spot.
 * PlayNote and DisableNote record the currently played flute index, open a short hit window, and
 * start or cancel the tail re-hit grace period. Process updates any held tail, fails notes that
 * have passed the window, and matches the played note against notes inside it. Results go out
 * through six events, and the timed windows close through Invoke calls made by method name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VampyNotePlayer : MonoBehaviour {

    public event Action<SongNoteObject> OnNoteHit = delegate { };
    public event Action<SongNoteObject> OnNoteMiss = delegate { };
    public event Action<SongNoteObject> OnNoteFail = delegate { };
    public event Action<SongNoteTailObject> OnTailComplete = delegate { };
    public event Action<SongNoteTailObject> OnTailRelease = delegate { };
    public event Action<SongNoteTailObject, float> OnTailUpdate = delegate { };

    [SerializeField] private GamePositions gamePositions;

    private readonly List<SongNoteObject> noteObjects = new List<SongNoteObject>();

    private const float NoteHitInterval = 0.05f;
    private const float TailReHitInterval = 0.15f;
    /// <summary>
    /// Half-width of the hit window in local x units, scaled by note speed and the distance
    /// multiplier.
    /// </summary>
    private const float HitWindowMargin = 1.75f;

    private float hitWindowLeftMargin;
    private float hitWindowRightMargin;

    private SongNoteObject hitNote;
    /// <summary>
    /// -1 means no flute note is currently being played.
    /// </summary>
    private int playedFluteIndex = -1;

    private bool inNoteHitWindow;
    private bool inTailReHitWindow;

    /// <summary>
    /// Fraction of the held tail already reported, so OnTailUpdate receives only the increase since
    /// the last update.
    /// </summary>
    private float tailCompletionRatio;

    /// <summary>
    /// When set, releasing a tail ends it immediately with no re-hit grace period.
    /// </summary>
    public bool DisableTailReHitWindow;

    public void Process() {
        if(IsHoldingTail()) {
            UpdateHeldTail();
        }

        ProcessNotePositions();

        if(inNoteHitWindow) {
            ProcessNoteHits();
        }
    }

    public void AddNoteObject(SongNoteObject noteObject) {
        noteObjects.Add(noteObject);
    }

    public void Cleanup() {
        noteObjects.Clear();
        hitNote = null;
        playedFluteIndex = -1;
        tailCompletionRatio = 0;

        if(inNoteHitWindow) {
            ExitNoteHitWindow();
        }

        if(inTailReHitWindow) {
            StopReleaseTail();
        }
    }

    /// <summary>
    /// For example, with the playing spot at x 0, speed 2 and distance multiplier 1, the window
    /// spans -3.5 to 3.5.
    /// </summary>
    public void SetupThresholdsForNoteSpeed(float noteSpeedMultiplier, float distancesMultiplier = 1) {
        var middle = gamePositions.PlayingSpotsPosition.x;

        hitWindowLeftMargin = middle - (HitWindowMargin * distancesMultiplier) * noteSpeedMultiplier;
        hitWindowRightMargin = middle + (HitWindowMargin * distancesMultiplier) * noteSpeedMultiplier;
    }

    public void PlayNote(int fluteIndex) {
        // Repeated input of the same note is ignored, so holding a key opens only one hit window.
        if(playedFluteIndex == fluteIndex) {
            return;
        }

        if(IsHoldingTail()) {
            // A replay of the held tail's note during the grace period resumes the hold; switching
            // away from it starts the release.
            if(inTailReHitWindow && fluteIndex == hitNote.note.fluteIndex) { // Holds of tail
                StopReleaseTail();
            } else if(playedFluteIndex == hitNote.note.fluteIndex) { // Quickly released
                PrepareReleaseTail();
            }
        }

        // A hit must be matched within NoteHitInterval; otherwise ExitFromNoteHitWindow reports a
        // miss.
        EnterNoteHitWindow();

        playedFluteIndex = fluteIndex;
    }

    public void DisableNote() {
        if(playedFluteIndex == -1) {
            return;
        }

        if(IsHoldingTail() && playedFluteIndex == hitNote.note.fluteIndex) {
            PrepareReleaseTail();
        }

        playedFluteIndex = -1;
    }

    private void UpdateHeldTail() {
        // Progress is frozen while the grace period runs, so a quick re-press resumes from the
        // same ratio.
        if(tailCompletionRatio >= 1 || inTailReHitWindow) {
            return;
        }

        Transform obj = hitNote.tail.transform;
        // Measures the part of the tail lying right of the window's left edge. For a tail 4 units
        // wide whose right edge is 1 unit past the left margin, the ratio is 0.25.
        var currentCompletionRatio = Mathf.Clamp01((RightX(obj) - hitWindowLeftMargin) / obj.localScale.x);
        var completionRatio = currentCompletionRatio - tailCompletionRatio;

        tailCompletionRatio = currentCompletionRatio;
        OnTailUpdate(hitNote.tail, completionRatio);

        if(currentCompletionRatio >= 1) { // Completed
            CompleteTail();
        }
    }

    private void ProcessNoteHits() {
        // The first not-done note in list order that matches the played index and overlaps the
        // window is hit, and at most one note is hit per call.
        foreach(SongNoteObject noteObj in noteObjects) {
            if(noteObj == null) { // Might have destroyed the object already
                continue;
            }

            if(noteObj.isDone) {
                continue;
            }

            if(playedFluteIndex != noteObj.note.fluteIndex) { // Wrong note
                continue;
            }

            if(!OverlapsPlayingZone(noteObj.transform)) { // Not in range
                continue;
            }

            // HIT
            noteObj.isDone = true;

            ExitNoteHitWindow();

            // A still-held earlier tail is released before the new note replaces it as hitNote.
            if(hitNote != null && hitNote.tail != null) {
                ReleaseTail();
            }

            hitNote = noteObj;

            if(noteObj.tail != null) {
                tailCompletionRatio = 0;
            }

            OnNoteHit(noteObj);

            return;
        }
    }

    private void ProcessNotePositions() {
        bool hasNullNotes = false;

        // Destroyed notes are only flagged here and removed after the loop, because changing the
        // list during foreach would throw.
        foreach(SongNoteObject noteObj in noteObjects) {
            if(noteObj == null) { // Might have destroyed the object already
                hasNullNotes = true;
                continue;
            }

            if(noteObj.isDone) {
                continue;
            }

            Transform noteTransform = noteObj.transform;

            float leftX = LeftX(noteTransform);

            // A note whose left edge has passed the right margin can no longer be hit, so it is
            // marked done and reported as failed.
            if(leftX > hitWindowRightMargin) {
                noteObj.isDone = true;
                OnNoteFail(noteObj); // Miss
            } else if(RightX(noteTransform) < hitWindowLeftMargin) {
                // Stops at the first note that has not yet reached the window. This relies on
                // noteObjects being ordered so that later notes are further away.
                break; 
            }
        }

        if(hasNullNotes) {
            noteObjects.RemoveAll(o => o == null);
        }
    }

    private void CompleteTail() {
        StopReleaseTail();
        OnTailComplete(hitNote.tail);
        hitNote = null;
    }

    private void ReleaseTail() {
        StopReleaseTail();
        OnTailRelease(hitNote.tail);
        hitNote = null;
    }

    private bool OverlapsPlayingZone(Transform t) {
        return RightX(t) > hitWindowLeftMargin && LeftX(t) < hitWindowRightMargin;
    }

    private bool IsHoldingTail() {
        return hitNote != null && hitNote.tail != null;
    }

    #region Time controllers

    private void EnterNoteHitWindow() {
        inNoteHitWindow = true;
        // The method is named as a string, so renaming ExitFromNoteHitWindow would silently break
        // this timer.
        Invoke("ExitFromNoteHitWindow", NoteHitInterval);
    }

    private void ExitNoteHitWindow() {
        inNoteHitWindow = false;
        CancelInvoke("ExitFromNoteHitWindow");
    }

    private void ExitFromNoteHitWindow() {
        // Passes the current hitNote, which is the last note hit or null, not a note tied to this
        // input.
        OnNoteMiss(hitNote);
        inNoteHitWindow = false;
    }

    private void PrepareReleaseTail() {
        // With the grace period disabled, the tail ends at once and no timer is scheduled.
        if(DisableTailReHitWindow) {
            ReleaseTail();
            return;
        }

        inTailReHitWindow = true;
        Invoke("ExitTailReHitWindow", TailReHitInterval);
    }


    private void StopReleaseTail() {
        // No timer is ever scheduled when the grace period is disabled, so there is nothing to
        // cancel.
        if(DisableTailReHitWindow) {
            return;
        }

        inTailReHitWindow = false;
        CancelInvoke("ExitTailReHitWindow");
    }

    private void ExitTailReHitWindow() {
        inTailReHitWindow = false;
        ReleaseTail();
    }

    #endregion

    #region Util

    private static float LeftX(Transform t) {
        return t.localPosition.x - (t.localScale.x * 0.5f);
    }

    private static float RightX(Transform t) {
        return t.localPosition.x + (t.localScale.x * 0.5f);
    }

    #endregion
}
