/*
 * Per-note component holding hit state, note data, optional tail and cached transform.
 */
using UnityEngine;

public class SongNoteObject : MonoBehaviour {

    public bool isDone;
    public SongNote note;
    public SongNoteTailObject tail;
    public Transform transform;

    void Awake() {
        transform = base.transform;
    }
}
