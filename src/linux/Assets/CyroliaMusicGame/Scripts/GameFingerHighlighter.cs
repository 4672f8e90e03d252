/*
 * Lights the finger-hole highlights for the fingering of the next note still to be played. The
 * GameController's note movement event drives it: it picks the first unfinished note, looks up
 * finger positions for the active profile's recorder type, and redraws only when that note's
 * fluteIndex changes. Highlights are the direct children of HighlightsParent, in hierarchy order.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFingerHighlighter : MonoBehaviour
{
    private List<GameObject> highlights = new List<GameObject>();
    [SerializeField]
    private GameController GamePlayer;
    [SerializeField]
    private Transform HighlightsParent;

    private int lastFluteIndex = 0;

    private void Awake()
    {
        GamePlayer.OnNotesMovement += OnNotesMovement;
    }

    private void OnDestroy()
    {
        GamePlayer.OnNotesMovement -= OnNotesMovement;
    }

    private void Start()
    {
        foreach (Transform t in HighlightsParent)
        {
            highlights.Add(t.gameObject);
        }
        ClearFingerPositionHighlights();
    }

    private void OnNotesMovement(List<SongNoteObject> noteObjects)
    {
        var closestNoteObject = FindClosestNoteObject(noteObjects);
        if (closestNoteObject == null)
        {
            // -1 marks the cleared state, so highlights are cleared once rather than on every
            // movement.
            if (lastFluteIndex != -1)
            {
                ClearFingerPositionHighlights();
                lastFluteIndex = -1;
            }
            return;
        }
        if (closestNoteObject.note.fluteIndex != lastFluteIndex)
        {
            var fingerPositions = Flute.GetFingerPositions(UserProfile.Active.RecorderType, closestNoteObject.note.fluteIndex);
            SetFingerPositionHighlights(fingerPositions);
            lastFluteIndex = closestNoteObject.note.fluteIndex;
        }
    }

    /// <summary>
    /// Relies on list order: returns the first note not yet done, or null if all are done or the
    /// list is empty.
    /// </summary>
    private SongNoteObject FindClosestNoteObject(List<SongNoteObject> noteObjects)
    {
        foreach (var noteObject in noteObjects)
        {
            if (!noteObject.isDone)
            {
                return noteObject;
            }
        }
        return null;
    }

    private void SetFingerPositionHighlights(int[] positions)
    {
        for (var i = 0; i < positions.Length; i++)
        {
            // A nonzero entry at i turns on the highlight at the same index; highlights past
            // positions.Length keep their state.
            highlights[i].SetActive(positions[i] != 0);
        }
    }

    private void ClearFingerPositionHighlights()
    {
        foreach (var highlight in highlights)
        {
            highlight.SetActive(false);
        }
    }
}
