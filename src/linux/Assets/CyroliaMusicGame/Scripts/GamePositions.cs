/*
 * Exposes the local positions of marker transforms for lanes, the back playing spot, the note
 * start and off-screen, so other components can place objects by them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePositions : MonoBehaviour
{
    [SerializeField] private List<Transform> FrontPlayingSpots;
    [SerializeField] private Transform BackPlayingSpot;
    [SerializeField] private Transform NoteStartSpot;
    [SerializeField] private Transform OffScreenSpot;

    /// <summary>
    /// Unity's overloaded null check makes this false once the component is destroyed.
    /// </summary>
    public bool IsAlive => this != null;

    public Vector3 PlayingSpotsPosition => FrontPlayingSpots[0].localPosition;
    public Vector3 GetPlayingSpotPosition(int lane)
    {
        return FrontPlayingSpots[lane].localPosition;
    }
    public Vector3 BackPlayingPosition => BackPlayingSpot.localPosition;

    public Vector3 NoteStartPosition => NoteStartSpot.localPosition;
    public Vector3 OffScreenPosition => OffScreenSpot.localPosition;
}
