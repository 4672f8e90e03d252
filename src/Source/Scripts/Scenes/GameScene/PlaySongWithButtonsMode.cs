/*
 * Sets up on-screen buttons that play notes in place of a recorder. Initialize runs only once. It
 * rescales and shifts the cameras, then wires each child of the button parent so press and release
 * begin and end a simulated tone. Those events also play or finish a recorder sound when allowed.
 * Finish silences the sounds at once and FinishSoftly lets them fade out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

public class PlaySongWithButtonsMode : MonoBehaviour
{
    [SerializeField] private Transform noRecorderModeButtonsParent = null;
    [SerializeField] private List<Camera> cameras = null;

    [SerializeField] private Vector3 cameraPositionIncrement = Vector3.zero;
    [SerializeField] private float cameraOrthographicSize = 0f; // Final orthographic size

    [SerializeField] private float referenceOrthographicSize = 0f; // Size for which the actual size was calculated. Scaling gameplay down means you need to divide this value by a number > 1.

    public bool IsInitialized { get; private set; } = false;

    private RecorderSoundsPlayer recorderSoundsPlayer = null;

    public void Initialize(Action<int> beginSimulatedTone, Action<int> endSimulatedTone, Func<bool> canPlayRecorderSounds)
    {
        if (IsInitialized)
        {
            return;
        }

        foreach (Camera cam in cameras)
        {
            // Keeps each camera's size in proportion to the reference. For example, current size
            // 5, reference 10 and target 4 give 5 / 10 * 4 = 2.
            cam.orthographicSize = cam.orthographicSize / referenceOrthographicSize * cameraOrthographicSize;
            cam.transform.localPosition += cameraPositionIncrement;
        }

        recorderSoundsPlayer = gameObject.AddComponent<RecorderSoundsPlayer>();

        noRecorderModeButtonsParent.gameObject.SetActive(true);

        for (int childIndex = 0; childIndex < noRecorderModeButtonsParent.childCount; childIndex++)
        {
            Transform child = noRecorderModeButtonsParent.GetChild(childIndex);

            // Button order is reversed, so child 0 maps to tone 6 and child 6 to tone 0. tone and
            // recorderIndex are declared inside the loop, so each listener keeps its own values.
            int tone = ButtonIndexToFluteIndex(childIndex);
            int recorderIndex = Scales.DiatonicNoteOf(tone);

            EventTrigger trigger = child.gameObject.AddComponent<EventTrigger>();

            trigger.AddListenerForLeftButton(EventTriggerType.PointerDown, data =>
            {
                beginSimulatedTone(tone);

                // canPlayRecorderSounds is checked on every press, not at setup, so its answer can
                // change during play.
                if (canPlayRecorderSounds())
                {
                    recorderSoundsPlayer.Play(recorderIndex, -1f, 1f, 0.1f, 0.1f);
                }
            });

            trigger.AddListenerForLeftButton(EventTriggerType.PointerUp, data =>
            {
                endSimulatedTone(tone);

                if (canPlayRecorderSounds())
                {
                    recorderSoundsPlayer.FinishNote(recorderIndex, 0.15f, 0.1f, 0.1f);
                }
            });
        }

        IsInitialized = true;
    }

    /// <summary>
    /// Only children with an index below maxButtonIndex stay active. For example, 3 leaves children
    /// 0 to 2 (tones 6, 5, 4) active, and 0 hides them all.
    /// </summary>
    public void ChangeEnabledButtons(int maxButtonIndex)
    {
        for (int buttonIndex = 0; buttonIndex < noRecorderModeButtonsParent.childCount; buttonIndex++)
        {
            noRecorderModeButtonsParent.GetChild(buttonIndex).gameObject.SetActive(buttonIndex < maxButtonIndex);
        }
    }

    public void Finish()
    {
        // Before Initialize there is no player, so this call and FinishSoftly do nothing.
        if (recorderSoundsPlayer != null)
        {
            recorderSoundsPlayer.SetSilence();
        }
    }

    public void FinishSoftly()
    {
        if (recorderSoundsPlayer != null)
        {
            recorderSoundsPlayer.FinishAllNotes(0.15f, 0.1f, 0.1f);
        }
    }

    private static int ButtonIndexToFluteIndex(int buttonIndex)
    {
        return 6 - buttonIndex;
    }
}
