using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MusicXml.Domain;
using UnityEngine;
using Time = MusicXml.Domain.Time;
using static Functional.FunctionalExtensions;

public class OnSheetPlayingPositionChangedEvent {
	public Vector3 Position;
}

public class OnSheetEndPlayingEvent { }

/// <summary>
/// Moves the playing stick across the sheet, synchronizing with time when playing each series of lasting events.
/// </summary>
public class SheetPlayer : MonoBehaviour {
	public float PlayingSpeed = 1f;
	private Transform playingStick;
	private bool isPlaying;
	private IEnumerator routine, waitRoutine;
	private float time;

	private static GameObject _playingStickPrefab;
	private static GameObject playingStickPrefab {
		get {
			if (_playingStickPrefab == null) _playingStickPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Playing Stick Prefab");
			return _playingStickPrefab;
		}
	}

	/// <summary>
	/// Starts or continues playing the sheet.
	/// </summary>
	/// <param name="config">The specification on which the music sheet is built.</param>
	/// <param name="score">The source data that was built to final form of <paramref name="objs"/>.</param>
	/// <param name="objs">A series of lists containing a series of <see cref="LastingEventObject"/>s for each measure of the sheet.</param>
	/// <param name="parent">Where to place the playing stick inside the hierarchy.</param>
	public void Play(ScorePartWise score, List<List<LastingEventObject>> objs, Transform parent, FiguresGeneralConfig config, Vector2 stickScale, int nMeasuresPerStaff,
		float staffHeight, float staffSpacing, AudioSource audioSource = null) {
		isPlaying = true;

		// isPlaying is set first, so calling Play while paused resumes the running routine.
		if (routine != null) { // When already playing
			return;
		}

		if (playingStick == null) {
			var instance = Instantiate(playingStickPrefab);
			config.NoteSkinner.LoadPlayingStick(instance.GetComponent<Renderer>());
			playingStick = instance.transform;
			playingStick.SetParent(parent, false);
			playingStick.localScale = new Vector3(stickScale.x, stickScale.y, 1f);
		}

		// Clear a previous waiting routine.
		if (waitRoutine != null) {
			StopCoroutine(waitRoutine);
			waitRoutine = null;
		}
		// Only the first part's measures drive timing and repeats.
		routine = playScoreRoutine(score.Parts[0].Measures, objs, nMeasuresPerStaff, staffHeight, staffSpacing, audioSource);
		StartCoroutine(routine);
	}

	public void Pause() {
		isPlaying = false;
	}

	public void Stop() {
		isPlaying = false;
		if (routine != null) {
			StopCoroutine(routine);
			routine = null;
		}
		if (waitRoutine != null) {
			StopCoroutine(waitRoutine);
			waitRoutine = null;
		}
		if (playingStick != null) playingStick.gameObject.SetActive(false);
	}

	public bool IsStopped() => routine == null;

	/// <summary>
	/// Starts for playing an entire music pattern.
	/// </summary>
	/// <param name="measures">The xml source data the sheet was built on.</param>
	/// <param name="objs">A series of lists containing a series of <see cref="LastingEventObject"/>s for each measure of the sheet.</param>
	/// <param name="nMeasuresPerStaff">Amount of measures per staff</param>
	/// <param name="audioSource">The audio source to synchronize playing with.</param>
	private IEnumerator playScoreRoutine(List<MeasurePartWise> measures, List<List<LastingEventObject>> objs, int nMeasuresPerStaff,
		float staffHeight, float staffSpacing, AudioSource audioSource = null) {
		playingStick.gameObject.SetActive(true);
		// Parks the stick off-sheet until the first event moves it.
		playingStick.localPosition = new Vector3(20000, 20000);

		int nDivisions = 0;
		Time ts = null;
		Metronome tempo = null;
		// All time values in the routine are counted in quarter notes.
		float bpm = 120f; // quarters a minute until a metronome mark sets it
		time = 0f;
		LastingEventObject nextLE = null;
		float eventTime = 0f;

		int indexOfRepeatStart = 0;
		int indexOfNextEndingStart = -1;
		int nOfMeasuresToCollapse = 0;

		int graphicMeasureIndex = -1;
		List<int> graphicMeasureIndices = new List<int>();
		for (int measureIndex = 0; measureIndex < objs.Count; measureIndex++) {
			// The graphic index does not advance inside a multiple rest or while a repeat is
			// replayed, so those measures reuse an earlier position.
			if (nOfMeasuresToCollapse == 0 && indexOfNextEndingStart == -1)
				graphicMeasureIndex++;
			MeasureBase measure = measures[measureIndex];

			if(measureIndex >= graphicMeasureIndices.Count) graphicMeasureIndices.Add(graphicMeasureIndex);
			// Integer division gives the staff row. For example, index 9 with 4 measures per staff
			// is row 2, so y = -2 * (staffHeight + staffSpacing) - staffHeight / 2.
			float y = - graphicMeasureIndices[measureIndex] / nMeasuresPerStaff * (staffHeight + staffSpacing) - staffHeight / 2f;

			//Determine repeat.
			if (measure.Barlines != null) {
				bool hasBreakingAction = false;
				foreach (var barline in measure.Barlines) {
					if (barline.Ending != null) {
						// On the replay pass, reaching the first ending skips to the measure after
						// the backward repeat.
						if (barline.Ending.Type == "start" && barline.Ending.Number == 1 && indexOfNextEndingStart != -1) {
							// One is subtracted because the for loop increments the index before
							// the next pass.
							measureIndex = indexOfNextEndingStart - 1;
							indexOfNextEndingStart = -1;
							hasBreakingAction = true;
							break;
						}
					}
				}
				if (hasBreakingAction) {
					continue;
				}
			}

			//Check if time signature is set.
			if (measure.Attributes != null) {
				if (measure.Attributes.Divisions != 0) {
					nDivisions = measure.Attributes.Divisions;
				}
				if (measure.Attributes.Time != null) {
					var nts = measure.Attributes.Time;
					if (ts == null || nts.Beats != ts.Beats || nts.BeatType != ts.BeatType) { //Time Signature might occur just seconds after another.
						ts = nts;
					}

				}
			}

			//Check if tempo is set.
			if (measure.Direction != null) {
				if (measure.Direction.DirectionType != null) {
					if (measure.Direction.DirectionType.Metronome != null) {
						var nTempo = measure.Direction.DirectionType.Metronome;
						if (tempo == null || nTempo.BeatUnit != tempo.BeatUnit || nTempo.PerMinute != tempo.PerMinute) { //Metronome might occur just seconds after another.
							tempo = nTempo;
							// Converts to quarters per minute. For example, a half-note unit at 60
							// gives 120. An unknown unit throws.
							bpm = GetLengthValueFromNoteType(tempo.BeatUnit) * tempo.PerMinute;
						}
					}
				}
			}

			if (measure.Attributes != null) {
				if (measure.Attributes.Style != null) {
					nOfMeasuresToCollapse = measure.Attributes.Style.MultipleRest;
				}
			}

			//Play and collapse measures.
			if (nOfMeasuresToCollapse > 0) {
				if(objs[measureIndex].Count == 0) {
					// A measure emptied by a collapse still waits one full measure, in quarters.
					// For example, 6/8 gives 3.
					float emptyMeasureTime = (ts.Beats * 4f) / ts.BeatType; //Example: 3/4 => 3, 4/4 => 4
					eventTime += emptyMeasureTime;
					waitRoutine = playUntilTime(audioSource, eventTime, bpm);
					yield return StartCoroutine(waitRoutine);
				}
				nOfMeasuresToCollapse--;
			}

			//Play measure.
			for (var eventIndex = 0; eventIndex < objs[measureIndex].Count; eventIndex++) {

				nextLE = objs[measureIndex][eventIndex];
				// Duration in quarters. For example, duration 6 with 4 divisions gives 1.5.
				float duration = nextLE.XmlEvent.Duration / (float)nDivisions;

				// Notes that end a tie are not pulsed again, because they continue the earlier
				// note.
				if (nextLE.XmlEvent.Ties == null || nextLE.XmlEvent.Ties.Count == 0 || !nextLE.XmlEvent.Ties.Any((t) => t != null && t.Type.Equals("stop", StringComparison.OrdinalIgnoreCase))) {
					var obj = nextLE.GetBody();

					// Finishes any earlier pulse first, so scaling starts from the original size
					// and does not compound.
					obj.DOComplete();
					var amount = obj.localScale * 1.5f;
					obj.DOScale(amount, .3f).SetLoops(2, LoopType.Yoyo);
				}

				movePlayingStick(nextLE.transform.localPosition.x, y);
				eventTime += duration;
				// eventTime is cumulative, so each wait ends when total playback reaches the end
				// of this event.
				waitRoutine = playUntilTime(audioSource, eventTime, bpm);
				yield return StartCoroutine(waitRoutine);
			}

			//Determine repeat.
			if (measure.Barlines != null) {
				foreach (var barline in measure.Barlines) {
					if (barline.Repeat != null) {
						if (barline.Repeat.Direction == "backward") {
							// On the first backward repeat, remembers the measure after it and
							// jumps back. On the second pass, play continues.
							if (indexOfNextEndingStart == -1) {
								indexOfNextEndingStart = measureIndex + 1;
								// With no forward repeat seen, the jump goes back to the first
								// measure.
								measureIndex = indexOfRepeatStart - 1;
							} else {
								indexOfNextEndingStart = -1;
							}
						} else if (barline.Repeat.Direction == "forward") {
							indexOfRepeatStart = measureIndex;
						}
					}
				}
			}
		}

		waitRoutine = playUntilTime(audioSource, eventTime, bpm);
		yield return StartCoroutine(waitRoutine);

		playingStick.gameObject.SetActive(false);
		// Clearing the routine makes IsStopped true and lets Play start a new run.
		routine = null;
		Events.Raise<OnSheetEndPlayingEvent>(new OnSheetEndPlayingEvent());
	}

	/// <summary>
	/// Moves the playing stick.
	/// </summary>
	/// <param name="x">Target x coordinate.</param>
	private void movePlayingStick(float x, float y) {
		var localPos = playingStick.localPosition;
		localPos.x = x;
		localPos.y = y;
		playingStick.localPosition = localPos;

		Events.Raise<OnSheetPlayingPositionChangedEvent>(new OnSheetPlayingPositionChangedEvent() { Position = localPos });
	}

	/// <summary>
	/// Waits until time of audio or internal time reaches <paramref name="eventTime"/>.
	/// </summary>
	private IEnumerator playUntilTime(AudioSource audioSource, float eventTime, float bpm) {
		// With audio, the audio clock converted to quarters drives progress. Otherwise the
		// internal time does.
		while ((audioSource != null ? audioSource.time * bpm / 60f : time) < eventTime) {
			// Internal time advances only while playing and with no audio source, so Pause holds
			// it. Unscaled time ignores the engine's time scale.
			if (isPlaying && audioSource == null) time += UnityEngine.Time.unscaledDeltaTime * bpm / 60f * PlayingSpeed;
			yield return null;
		}
	}

	/// <summary>
	/// Retrieves the length of the value based on a predefined xml input.
	/// </summary>
	/// <param name="type">A string that has an associated value defined within the function.</param>
	private static float GetLengthValueFromNoteType(string type) {
		// Lengths are counted in quarter notes.
		switch (type) {
			case "maxima":
				return 32f;
			case "long":
			case "longa":
				return 16f;
			case "breve":
				return 8f;
			case "whole":
				return 4f;
			case "half":
				return 2f;
			case "quarter":
				return 1f;
			case "eighth":
				return .5f;
			case "16th":
				return .25f;
			case "32nd":
			case "32th":
				return .125f;
			case "64th":
				return .0625f;
			default:
				throw new Exception($"GetLengthValueFromNoteType called with unknown type \"{type}\"");
		}
	}

}
