/*
 * Places flame objects on the playing spots that match a fingering's open holes. SetupFlames
 * creates eight flames, one main and seven replicas, all hidden at first. PositionFlames then
 * shows one flame per nonzero hole state in order and hides the rest. ClearFlamePositions hides
 * all flames and the dragon breath effect again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerFlames : MonoBehaviour {

    [SerializeField] private GameObject PlayingObjectPrefab;
    [SerializeField] private GameObject PlayingObjectReplicaPrefab;
    [SerializeField] private Transform PlayingPositionsContainer;
    [SerializeField] private GamePositions gamePositions;
    [SerializeField] private float flamesScale = 1;
    [SerializeField] private GameObject dragonBreathFlame;

    private List<Transform> flameTransforms = new List<Transform>();

    void Start() {
        SetupFlames();
    }

    public Vector3 GetMainPosition() {
        // Requires SetupFlames to have run; index 0 is the flame built from PlayingObjectPrefab.
        return flameTransforms[0].localPosition;
    } 

    public void SetupFlames() {
        const int N_FLAMES = 7;

        // The loop runs from 0 to N_FLAMES inclusive, creating eight flames: index 0 from the main
        // prefab and indices 1 to 7 from the replica prefab.
        for(int i = 0; i <= N_FLAMES; i++) {
            var flameTransform = Instantiate(i == 0 ? PlayingObjectPrefab : PlayingObjectReplicaPrefab, PlayingPositionsContainer, false).transform;
            flameTransform.localScale = new Vector3(flamesScale, flamesScale, flamesScale);

            flameTransforms.Add(flameTransform);
        }

        ClearFlamePositions();
    }

    /// <summary>
    /// Flames are handed out in hole order, so the first nonzero hole always gets the main flame.
    /// At most eight holes can be nonzero, one per created flame.
    /// </summary>
    public void PositionFlames(int[] holeStates) {
        int next = 0;

        for(int i = 0; i < holeStates.Length; ++i) {
            if(holeStates[i] != 0) {
                var flameTransform = flameTransforms[next];

                flameTransform.gameObject.SetActive(true);

                // Holes before the last map in reverse onto lanes 6 down to 0: hole 0 goes to lane
                // 6 and hole 6 to lane 0. The last hole uses the back playing position. The
                // flame's own z is kept.
                Vector3 p = (i < holeStates.Length - 1 ? gamePositions.GetPlayingSpotPosition(7 - (i + 1)) : gamePositions.BackPlayingPosition);
                p.z = flameTransform.localPosition.z;
                flameTransform.localPosition = p;

                next++;
            }
        }

        // Hides the flames left over after the shown ones.
        for(int i = next; i < holeStates.Length; ++i) {
            flameTransforms[i].gameObject.SetActive(false);
        }

        if(dragonBreathFlame != null) {
            dragonBreathFlame.SetActive(true);
        }
    }

    public void ClearFlamePositions() {
        foreach(var flameTransform in flameTransforms) {
            flameTransform.gameObject.SetActive(false);
        }

        if(dragonBreathFlame != null) {
            dragonBreathFlame.SetActive(false);
        }
    }
}
