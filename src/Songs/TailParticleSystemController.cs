/*
 * Shows a particle effect at a note's playing spot while its tail is being held. One particle
 * system is created per unique flute note and stored at that note's flute index. Each system is
 * placed at the lane for that index, using the German or Baroque lane mapping from the active
 * profile. The note player's events switch emission on when a note with a tail is hit and off when
 * the tail is released or completed. Subscriptions are made in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;

using UnityEngine;

public class TailParticleSystemController : MonoBehaviour {
    [SerializeField] private ParticleSystem TailParticleSystemPrefab;
    [SerializeField] private VampyNotePlayer NotePlayer;
    [SerializeField] private Transform TailParticleSystemsParent;
    [SerializeField] private GamePositions gamePositions;

    /// <summary>
    /// Indexed by flute index; it is filled in setup, so the position and emission methods need
    /// Start to have run.
    /// </summary>
    private List<ParticleSystem> tailParticleSystems = new List<ParticleSystem>();

    void Awake() {
        NotePlayer.OnNoteHit += onNoteHit;
        NotePlayer.OnTailRelease += onTailRelease;
        NotePlayer.OnTailComplete += onTailComplete;
    }

    void OnDestroy() {
        NotePlayer.OnNoteHit -= onNoteHit;
        NotePlayer.OnTailRelease -= onTailRelease;
        NotePlayer.OnTailComplete -= onTailComplete;
    }

    void Start() {
        setup();
    }

    public void ResetParticleSystemsPositions() {
        for(int i = 0; i < Flute.NUniqueNotes; ++i) {
            // The recorder type decides which lane each flute index appears in, so positions must
            // be reset when that setting changes.
            int lane = UserProfile.Active.RecorderType == RecorderType.German ? Flute.FluteIndexToLaneGerman(i) : Flute.FluteIndexToLaneBaroque(i);

            var p = gamePositions.GetPlayingSpotPosition(lane);

            // Only x and y are set, so each system keeps its own z.
            tailParticleSystems[i].transform.SetPositionX(p.x);
            tailParticleSystems[i].transform.SetPositionY(p.y);
        }
    }

    public void ResetEmissions() {
        if(TailParticleSystemsParent == null) {
            return;
        }

        // Walks the parent's child transforms rather than the list, so it works on whatever
        // systems sit under TailParticleSystemsParent.
        foreach(Transform t in TailParticleSystemsParent) {
            t.GetComponent<ParticleSystem>().SetEmissionState(false);
        }
    }

    private void setup() {
        for(int i = 0; i < Flute.NUniqueNotes; ++i) {
            ParticleSystem obj = Instantiate(TailParticleSystemPrefab);
            obj.transform.parent = TailParticleSystemsParent;

            var main = obj.main;
            // startColor is a struct copied out of the main module, so the modified copy is
            // assigned back.
            var color = main.startColor;
            color.color = Flute.FluteIndexToBrightColor(i);
            main.startColor = color;

            obj.SetEmissionState(false);
            tailParticleSystems.Add(obj);
        }

        ResetParticleSystemsPositions();
    }

    private void onNoteHit(SongNoteObject noteObj) {
        // Notes without a tail produce no particle effect.
        if(noteObj.tail != null) {
            setEmission(noteObj.note.fluteIndex, true);
        }
    }

    private void onTailRelease(SongNoteTailObject tailObj) {
       setEmission(tailObj.noteObj.note.fluteIndex, false);
    }

    private void onTailComplete(SongNoteTailObject tailObj) {
        setEmission(tailObj.noteObj.note.fluteIndex, false);
    }

    private void setEmission(int fluteIndex, bool enabled) {
        tailParticleSystems[fluteIndex].SetEmissionState(enabled);
    }
}
