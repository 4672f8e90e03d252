/*
 * Tail segment component linking back to its note and caching its transform.
 */
using UnityEngine;

public class SongNoteTailObject : MonoBehaviour {

    public SongNoteObject noteObj;
    public Transform transform;

    void Awake() {
        transform = base.transform;
    }

}
