/*
 * Turns the notes and rests of one measure into placed scene objects. Create builds a timing event
 * for each note element and gets positions from the horizontal and vertical spacers. It then
 * instantiates one object per event with createSingle, parents and scales them all under
 * config.Parent, and hands them to FiguresBeamer when beams are enabled. createSingle adds
 * per-event extras such as accidentals, inverted stems, ledger lines, dots and rest sizing.
 * CreateTieBetween is a separate entry point that draws ties between objects that already exist.
 */
using System.Collections.Generic;
using MusicXml.Domain;
using UnityEngine;

public static class FiguresInstantiator {

	private static GameObject _notePrefab;
	private static GameObject notePrefab {
		get {
			if (_notePrefab == null) {
				_notePrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Note Event Object");
			}
			return _notePrefab;
		}
	}
	
	private static GameObject _restPrefab;
	private static GameObject restPrefab {
		get {
			if (_restPrefab == null) {
				_restPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Rest Event Object");
			}
			return _restPrefab;
		}
	}
	
	private static GameObject _dotPrefab;
	private static GameObject dotPrefab {
		get {
			if (_dotPrefab == null) {
				_dotPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Dot");
			}
			return _dotPrefab;
		}
	}
	
	private static GameObject _flatPrefab;
	private static GameObject flatPrefab {
		get {
			if (_flatPrefab == null) {
				_flatPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Flat");
			}
			return _flatPrefab;
		}
	}
	
	private static GameObject _sharpPrefab;
	private static GameObject sharpPrefab {
		get {
			if (_sharpPrefab == null) {
				_sharpPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Sharp");
			}
			return _sharpPrefab;
		}
	}

	private static GameObject _tiePrefab;
	private static GameObject tiePrefab {
		get {
			if (_tiePrefab == null) {
				_tiePrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Tie");
			}
			return _tiePrefab;
		}
	}
	
	private static GameObject _lineBehindPrefab;
	private static GameObject lineBehindPrefab {
		get {
			if (_lineBehindPrefab == null) {
				_lineBehindPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Line Behind");
			}
			return _lineBehindPrefab;
		}
	}
	
	/// <summary>
	/// The skinners must already be filled by config.Setup, since createSingle and the beamer use
	/// them. Measure elements that are not Note are skipped.
	/// </summary>
	public static List<LastingEventObject> Create(int nDivisions, MeasureBase measure,
		FiguresGeneralConfig config, FiguresHorizontalConfig horizontalConfig, FiguresVerticalConfig verticalConfig, int clefOctaveChange) {
		List<LastingEvent> lastingEvents = new List<LastingEvent>();
		List<Note> xmlEvents = new List<Note>();
		float offsetX = 0;
		
		for (int i = 0; i < measure.MeasureElements.Count; i++) {
			if (measure.MeasureElements[i] is Note) {
				Note xmlEvent = (Note)measure.MeasureElements[i];
				LastingEvent ev;
				if (!xmlEvent.IsRest) {
					// The semitone is the step letter's semitone plus Alter, and the clef's octave
					// change is added to the written octave.
					int semitone = Notes.ToneNameToSemitone(xmlEvent.Pitch.Step[0]) + xmlEvent.Pitch.Alter;
					int octave = xmlEvent.Pitch.Octave + clefOctaveChange;
					// Duration is divided by nDivisions, so a duration of 2 with 4 divisions gives
					// a length of 0.5; offsetX stays 0 for every event.
					ev = new NoteEvent(offsetX, new BeatLength((float)xmlEvent.Duration/(float)nDivisions), semitone, octave);
				} else {
					ev = new RestEvent(offsetX, new BeatLength((float)xmlEvent.Duration/(float)nDivisions));
				}
				lastingEvents.Add(ev);
				xmlEvents.Add(xmlEvent);
			}
		}
		
		List<Vector3> positions = getPositions(lastingEvents, xmlEvents, config, horizontalConfig, verticalConfig);
		
		List<LastingEventObject> evObjects = new List<LastingEventObject>();
		for (int i = 0; i < xmlEvents.Count; i++) {
			LastingEventObject created = createSingle(xmlEvents[i], lastingEvents[i], positions[i], config, verticalConfig);
			if (created != null) {
				evObjects.Add(created);
			}
		}
		// SetParent with false keeps the earlier positions as local positions under config.Parent.
		// Beams come after this step because the beamer reads local positions and lossy scale.
		for (int i = 0; i < evObjects.Count; i++) {
			Transform tf = evObjects[i].transform;
			tf.SetParent(config.Parent, false);
			tf.SetLocalScaleXAndKeepAspect(config.Scale);
			tf.SetLocalScaleZ(1f);
		}
		if (config.UseBeams) {
			FiguresBeamer.CreateBeams(evObjects, config);
		}
		return evObjects;
	}
	
	/// <summary>
	/// Creates a tie between two events. Their localPositions must be equal. 
	/// If they're not, use the xOfStaffStart and xOfStaffEnd to pass the end/start of the respective staff.
	/// </summary>
	public static void CreateTieBetween(LastingEventObject evObj1, LastingEventObject evObj2, FiguresGeneralConfig config, FiguresVerticalConfig verticalConfig,
		float xOfStaffStart = 0, float xOfStaffEnd = 0) {
		
		// Two notes count as on the same line only when their local y values match approximately.
		bool onSameLine = Mathf.Approximately(evObj1.transform.localPosition.y, evObj2.transform.localPosition.y);
		// Both parts of a split tie take their direction from the first note's stem.
		bool isInverted = evObj1.XmlEvent.Stem == "down";
		
		float length;
		if (onSameLine) {
			length = evObj2.transform.localPosition.x - evObj1.transform.localPosition.x;
			createTie(getTiePositionForNote(evObj1, length, verticalConfig, isInverted, true), length, config, isInverted);
		} else {
			// On different lines the tie is split into two parts: one from the first note to
			// xOfStaffEnd, the other from xOfStaffStart to the second note.
			length = xOfStaffEnd - evObj1.transform.localPosition.x;
			createTie(getTiePositionForNote(evObj1, length, verticalConfig, isInverted, true), length, config, isInverted);
			length = evObj2.transform.localPosition.x - xOfStaffStart;
			createTie(getTiePositionForNote(evObj2, length, verticalConfig, isInverted, false), length, config, isInverted);
		}
	}
	
	/// <summary>
	/// scale is the tie length. The tie is centered half a length after the note when alignLeft is
	/// true, and before it otherwise. Inverted ties sit 3 note spots above the note and others 3
	/// below, so NoteSpotHeight 0.5 gives ±1.5.
	/// </summary>
	private static Vector3 getTiePositionForNote(LastingEventObject note, float scale, FiguresVerticalConfig verticalConfig,
		bool isInverted, bool alignLeft) {
		
		Vector3 tiePos = note.transform.localPosition;
		if (alignLeft) {
			tiePos.x += scale/2;
		} else {
			tiePos.x -= scale/2;
		}
		if (isInverted) {
			tiePos.y -= -3*verticalConfig.NoteSpotHeight;
		} else {
			tiePos.y += -3*verticalConfig.NoteSpotHeight;
		}
		return tiePos;
	}
	
	private static GameObject createTie(Vector3 pos, float xScale, FiguresGeneralConfig config, bool invertScale) {
		GameObject tieObj = GameObject.Instantiate(tiePrefab);
		config.NoteSkinner.LoadTie(tieObj.GetComponent<Renderer>());
		tieObj.transform.SetParent(config.Parent, false);
		// Width is the tie length and height is 8 times config.Scale, negated to flip inverted
		// ties; the position is set after parenting, so it is local to config.Parent.
		tieObj.transform.localScale = new Vector3(xScale, (invertScale ? -1 : 1)*8*config.Scale, 1);
		tieObj.transform.localPosition = pos;
		return tieObj;
	}
	
	private static LastingEventObject createSingle(Note xmlEvent, LastingEvent lastingEvent, Vector3 localPosition,
		FiguresGeneralConfig config, FiguresVerticalConfig verticalConfig) {
		
		LastingEventObject noteObj = null;
		if (!xmlEvent.IsRest) {
			GameObject go = GameObject.Instantiate(notePrefab);
			// Set while the object has no parent; Create later keeps this value as the local
			// position.
			go.transform.localPosition = localPosition;
			NoteEventObject noteEventObj = go.GetComponent<NoteEventObject>();
			noteEventObj.Event = lastingEvent;
			noteEventObj.XmlEvent = xmlEvent;
			noteEventObj.Skin(config.NoteSkinner);
			if (config.DoRotateNotes) {
				noteEventObj.BodyTransform.Rotate(0, 0, 20);
			}

			// Positive Alter adds a sharp, negative Alter a flat, and zero adds nothing.
			if (xmlEvent.Pitch.Alter != 0) {
				GameObject accidental;
				if (xmlEvent.Pitch.Alter > 0) {
					accidental = GameObject.Instantiate(sharpPrefab);
					config.NoteSkinner.LoadSharp(accidental.GetComponent<Renderer>());
				} else {
					accidental = GameObject.Instantiate(flatPrefab);
					config.NoteSkinner.LoadFlat(accidental.GetComponent<Renderer>());
				}
				accidental.transform.SetParent(noteEventObj.transform, false);
			}
		
			if (xmlEvent.Stem == "down") {
				noteEventObj.InvertFigure();
			}
			
			NoteEvent noteEv = (NoteEvent)lastingEvent;
			// tone is the step's index from SemitoneToTone, computed without Alter.
			int tone = Notes.SemitoneToTone(Notes.ToneNameToSemitone(xmlEvent.Pitch.Step[0]));
			// Below octave 4, or octave 4 with tone 0, the interval is (4-octave)*7 - tone and
			// lines step upward. Octave 5 with tone 5 or more, or above octave 5, gives
			// (octave-5)*7 + tone - 5 with lines stepping downward; octave 5 with tone 6 gives
			// interval 1.
			if (noteEv.Octave < 4 || (noteEv.Octave == 4 && tone == 0)) {
				createExtraLines((4-noteEv.Octave)*7 - tone, 1, verticalConfig.NoteSpotHeight, config.Scale, noteEventObj.transform);
			} else if ((noteEv.Octave == 5 && tone >= 5) || noteEv.Octave > 5) {
				createExtraLines((noteEv.Octave-5)*7 + tone - 5, -1, verticalConfig.NoteSpotHeight, config.Scale, noteEventObj.transform);
			}
			
			noteObj = noteEventObj;
		} else {
			GameObject go = GameObject.Instantiate(restPrefab);
			go.transform.localPosition = localPosition;
			RestEventObject restObj = go.GetComponent<RestEventObject>();
			restObj.Event = lastingEvent;
			restObj.XmlEvent = xmlEvent;
			
			restObj.Skin(config.RestSkinner);
			scaleRest(restObj);
			// Rests are moved only when a vertical config exists and RepositionRests is set.
			if (verticalConfig != null && config.RepositionRests) {
				positionRest(restObj, verticalConfig.NoteSpotHeight);
			}
			
			noteObj = restObj;
		}
		
		if (noteObj != null) {
			if (xmlEvent.NDots > 0) {
				GameObject dotObj = GameObject.Instantiate(dotPrefab);
				config.NoteSkinner.LoadDot(dotObj.GetComponent<Renderer>());
				dotObj.transform.SetParent(noteObj.transform, false);
			}
		}
		
		return noteObj;
	}
	
	/// <summary>
	/// Odd intervals start one note spot off the note, and lines then follow every two spots.
	/// Interval 0 gives one line through the note, interval 4 gives lines at 0, 2 and 4 spots, and
	/// interval 1 with mult -1 gives one line at -noteSpotHeight. Offsets are divided by scale
	/// because the lines are children of the note object.
	/// </summary>
	private static void createExtraLines(int interval, int mult, float noteSpotHeight, float scale, Transform noteObjTransform) {
		float t = 0;
		if (interval%2 == 1) {
			t += mult*noteSpotHeight;
			interval--;
		}
		while (interval >= 0) {
			GameObject go = GameObject.Instantiate(lineBehindPrefab);
			go.transform.SetParent(noteObjTransform, false);
			go.transform.SetLocalPositionY(t/scale);
			t += mult*2*noteSpotHeight;
			interval -= 2;
		}
	}
	
	/// <summary>
	/// Each position is InitialPosition plus the event's x offset, plus its y offset only when a
	/// vertical config is given.
	/// </summary>
	private static List<Vector3> getPositions(List<LastingEvent> lastingEvents, List<Note> xmlEvents,
	                                          FiguresGeneralConfig config, FiguresHorizontalConfig horizontalConfig, FiguresVerticalConfig verticalConfig = null) {
		List<float> offsetsInX = FiguresHorizontalSpacer.GetOffsetsInX(lastingEvents, horizontalConfig);
		List<float> offsetsInY = null;
		if (verticalConfig != null) {
			offsetsInY = FiguresVerticalSpacer.GetOffsetsInY(lastingEvents, xmlEvents, verticalConfig);
		}

		List<Vector3> res = new List<Vector3>();
		for (int i = 0; i < offsetsInX.Count; i++) {
			Vector3 v = config.InitialPosition;
			v.x += offsetsInX[i];
			if (offsetsInY != null) {
				v.y += offsetsInY[i];
			}
			res.Add(v);
		}
		return res;
	}
	
	/// <summary>
	/// Whole and half rests get scale 1.85, quarter rests 3.6 and any other type 4; the body's z
	/// scale is kept.
	/// </summary>
	private static void scaleRest(RestEventObject restObj) {
		Vector2 newScale;
		if (restObj.XmlEvent.Type == "whole") {
			newScale = new Vector2(1.85f, 1.85f);
		} else if (restObj.XmlEvent.Type == "half") {
			newScale = new Vector2(1.85f, 1.85f);
		} else if (restObj.XmlEvent.Type == "quarter") {
			newScale = new Vector2(3.6f, 3.6f);
		} else {
			newScale = new Vector2(4f, 4f);
		}
		restObj.BodyTransform.localScale = new Vector3(newScale.x, newScale.y, restObj.BodyTransform.localScale.z);
	}

	/// <summary>
	/// Only whole and half rests move. A whole rest's body drops by 0.2081 of its y scale and the
	/// whole object rises two note spots; a half rest's body rises by 0.21081 of its y scale.
	/// </summary>
	private static void positionRest(RestEventObject restObj, float noteSpotHeight) {
		Transform restBodyTransform = restObj.BodyTransform;
		if (restObj.XmlEvent.Type == "whole") {
			restBodyTransform.AddToLocalPositionY(restBodyTransform.localScale.y*(-0.2081f));
			restObj.transform.AddToLocalPositionY(2*noteSpotHeight);
		} else if (restObj.XmlEvent.Type == "half") {
			restBodyTransform.AddToLocalPositionY(restBodyTransform.localScale.y*(0.21081f));
		}
	}
}
