/*
 * Spawns one guiding line per lane at startup and places each at that lane's front playing spot
 * from GamePositions.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameGuidingLines : MonoBehaviour
{
    private List<GameObject> guidingLines = new List<GameObject>();
    [SerializeField]
    private GameObject GuidingLinePrefab;
    [SerializeField]
    private Transform Parent;
    [SerializeField]
    private GamePositions gamePositions;

    private void Start()
    {
        setupGuidingLines();
    }

    private void setupGuidingLines()
    {
        // Seven lanes, so GamePositions must hold at least seven front spots.
        for (var i = 0; i < 7; i++)
        {
            var line = GameObject.Instantiate(GuidingLinePrefab);
            var localPosition = gamePositions.GetPlayingSpotPosition(i);
            // Shifts left by half the x scale; spot x 2 with scale 0.1 gives 1.95.
            line.transform.SetPositionX(localPosition.x - line.transform.localScale.x / 2f);
            line.transform.SetPositionY(localPosition.y);
            line.transform.parent = Parent;
            guidingLines.Add(line);
        }
    }
}
