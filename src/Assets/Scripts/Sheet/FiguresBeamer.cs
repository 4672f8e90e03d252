/*
 * Draws beams and tuplet markings over a row of note and rest objects that have already been
 * placed and parented. CreateBeams walks the events in order and groups beamed events until every
 * open beam level has ended. It queues each beam as a closure, so that all beams of a group are
 * built against the group's topmost and bottommost notes once both are known. createBeam sizes and
 * places one beam, flips stems to match the first note, and calls scaleTails to stretch the stems
 * up to the beam. In the same pass, a starting tuplet produces a number, and brackets when it has
 * them, over the notes it spans.
 */
using System;
using System.Collections.Generic;
using MusicXml.Domain;
using UnityEngine;

public class FiguresBeamer {

	/// <summary>
	/// Beam offsets, later multiplied by the note's scale: x shifts a beam sideways toward the
	/// stem, and y is the height of the first beam level from the anchoring note.
	/// </summary>
	private static readonly Vector3 positionAdd = new Vector3(0.65f, 3f, 0);
	/// <summary>
	/// Tuplet offsets: y is the distance of the number from the extreme note, and x is the sideways
	/// nudge used when no bracket is drawn.
	/// </summary>
	private static readonly Vector3 numberPositionAdd = new Vector3(0.65f, 5f, 0);
	private static GameObject _beamPrefab;
	/// <summary>
	/// Loads the prefab from Resources on first access and returns the cached object after that;
	/// the other prefab properties work the same way.
	/// </summary>
	private static GameObject beamPrefab {
		get {
			if (_beamPrefab == null) {
				_beamPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Beam");
			}
			return _beamPrefab;
		}
	}
	private static GameObject _numberPrefab;
	private static GameObject numberPrefab {
		get {
			if (_numberPrefab == null) {
				_numberPrefab = Resources.Load<GameObject>("Sheet/Note Prefabs/Tuplet");
			}
			return _numberPrefab;
		}
	}
	private static GameObject _horizontalThinLinePrefab;
	private static GameObject horizontalThinLinePrefab {
		get {
			if (_horizontalThinLinePrefab == null) {
				_horizontalThinLinePrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Horizontal Thin Line Prefab");
			}
			return _horizontalThinLinePrefab;
		}
	}
	private const float positionYSpacing = 1f;
	/// <summary>
	/// iniBeamX and endBeamX only enter as their difference, so a beam spanning several notes is
	/// 0.33 note widths longer than the distance between its first and last note.
	/// </summary>
	private const float iniBeamX = 0.30f;
	private const float endBeamX = 0.63f;
	/// <summary>
	/// Fraction of a tail's y scale, times the note's y scale, taken as the height of the tail's
	/// top above the note's origin.
	/// </summary>
	private const float tailTopInPercentage = 0.665f;

	/// <summary>
	/// Beamed events that are not rests are cast to NoteEventObject, so they must be note objects.
	/// </summary>
	public static void CreateBeams(List<LastingEventObject> evObjects, FiguresGeneralConfig config) {
		// Start index of the open beam for each beam number, or -1 when that level is not open;
		// beam numbers of 5 or more are skipped below.
		int[] beamedObjs = new int[5];
		for (int i = 0; i < beamedObjs.Length; i++) {
			beamedObjs[i] = -1;
		}
		// Number of beam levels currently open; when it drops back to zero the group is complete
		// and its queued beams are built.
		int ongoingAmount = 0;
		NoteEventObject topmostObj = null;
		NoteEventObject bottommostObj = null;
		List<Func<NoteEventObject, NoteEventObject, BeamObject>> beamCreations = new List<Func<NoteEventObject, NoteEventObject, BeamObject>>();
		for (int i = 0; i < evObjects.Count; i++) {
			LastingEventObject evObj = evObjects[i];
			// Per-iteration copy of i, so each queued closure keeps its own index; the for-loop
			// variable itself is shared by all iterations.
			int current = i;
			if (evObj.XmlEvent.Beams != null) {
				if (!evObj.XmlEvent.IsRest) {
					if (topmostObj == null || topmostObj.transform.localPosition.y < evObj.transform.localPosition.y) {
						topmostObj = (NoteEventObject)evObj;
					}
					if (bottommostObj == null || bottommostObj.transform.localPosition.y > evObj.transform.localPosition.y) {
						bottommostObj = (NoteEventObject)evObj;
					}
				}
				foreach (Beam b in evObj.XmlEvent.Beams) {
					if (b.Number >= beamedObjs.Length) {
						continue;
					}
					// Each deeper level sits one unit closer to the note: number 1 gives 3, number
					// 2 gives 2, number 3 gives 1, before scaling.
					float positionY = positionAdd.y - positionYSpacing*(b.Number-1);
					switch (b.Type) {
						case "begin":
							beamedObjs[b.Number] = i;
							ongoingAmount++;
							break;
						case "backward hook":
							beamCreations.Add((NoteEventObject topmost, NoteEventObject bottommost) => createBeam(evObjects, current, current, positionY, topmost, bottommost));
							break;
						case "forward hook":
							beamCreations.Add((NoteEventObject topmost, NoteEventObject bottommost) => createBeam(evObjects, current, current, positionY, topmost, bottommost, true));
							break;
						case "end":
							// The start index is copied before the slot is reset to -1, so the
							// closure still sees it.
							int first = beamedObjs[b.Number];
							beamCreations.Add((NoteEventObject topmost, NoteEventObject bottommost) => createBeam(evObjects, first, current, positionY, topmost, bottommost));
							beamedObjs[b.Number] = -1;
							ongoingAmount--;
							break;
					}
				}
				// Deferring to here means every beam of a group is placed from the group's final
				// extreme notes, not from whichever note was highest when that beam ended.
				if (ongoingAmount == 0) {
					foreach (Func<NoteEventObject, NoteEventObject, BeamObject> beamCreation in beamCreations) {
						BeamObject beamObj = beamCreation(topmostObj, bottommostObj);
						config.BeamSkinner.LoadBeam(beamObj.BodyRenderer, beamObj.LeftRenderer, beamObj.RightRenderer);
						// Each beam gets its own holder under the topmost note, with local z set
						// to 0, and is moved into it keeping its world position.
						Transform parent = new GameObject("Beam").transform;
						parent.parent = topmostObj.transform;
						parent.SetLocalPositionZ(0);
						beamObj.transform.parent = parent;
					}
					beamCreations.Clear();
					topmostObj = null;
					bottommostObj = null;
				}
			}
			// A tuplet starting at i covers ActualNotes consecutive events; for a triplet at index
			// 4 that is events 4 to 6.
			if (evObj.XmlEvent.Notations != null && evObj.XmlEvent.Notations.Tuplet != null &&
				evObj.XmlEvent.Notations.Tuplet.Type == "start" && evObj.XmlEvent.TimeModification != null) {
				int numberOfTupletNotes = evObj.XmlEvent.TimeModification.ActualNotes;
				Transform number = createTuplet(config.Parent, evObjects, i, i+numberOfTupletNotes-1);
				config.NoteSkinner.LoadTuplet(number.GetComponent<Renderer>(), numberOfTupletNotes);
			}
		}
	}

	/// <summary>
	/// Returns the non-rest with the highest world y in first..last inclusive, or notes[first] when
	/// every event in that range is a rest.
	/// </summary>
	private static LastingEventObject noteWithMaxY(List<LastingEventObject> notes, int first, int last) {
		LastingEventObject topmost = null;
		for (int i = first; i <= last; i++) {
			if (!notes[i].XmlEvent.IsRest) {
				if (topmost == null || topmost.transform.position.y < notes[i].transform.position.y) {
					topmost = notes[i];
				}
			}
		}
		if (topmost == null) {
			return notes[first];
		}
		return topmost;
	}

	private static LastingEventObject noteWithMinY(List<LastingEventObject> notes, int first, int last) {
		LastingEventObject bottommost = null;
		for (int i = first; i <= last; i++) {
			if (!notes[i].XmlEvent.IsRest) {
				if (bottommost == null || bottommost.transform.position.y > notes[i].transform.position.y) {
					bottommost = notes[i];
				}
			}
		}
		if (bottommost == null) {
			return notes[first];
		}
		return bottommost;
	}
	
	/// <summary>
	/// Builds one beam from first to last, which are equal for a hook. A first-note stem of "down"
	/// places the beam below, measured from bottommostObj; any other stem value places it above,
	/// from topmostObj.
	/// </summary>
	private static BeamObject createBeam(List<LastingEventObject> notes, int first, int last, float positionY, 
		NoteEventObject topmostObj, NoteEventObject bottommostObj, bool invertSingleBeams = false) {
		
		GameObject beamGo = GameObject.Instantiate(beamPrefab);
		string stem = notes[first].XmlEvent.Stem;
		bool isBottom = stem == "down";
		NoteEventObject stemChoosingObj = isBottom ? bottommostObj : topmostObj;
		// Later notes whose stem differs from the first note's are flipped, so the whole span
		// points the same way.
		for (int i = first+1; i <= last; i++) {
			NoteEventObject tempObj = notes[i] as NoteEventObject;
			if (tempObj != null && tempObj.XmlEvent.Stem != stem) {
				tempObj.InvertFigure();
			}
		}
		
		Vector3 scale = notes[first].transform.lossyScale;
		float length;
		float inverterX;
		// A hook is 1.5 note widths long, and inverterX moves its center before the stem shift.
		// With scale.x 16 the length is 24; a stem-up forward hook is centered 10.2 right of the
		// note, and a stem-up backward hook 6 left of it.
		if (first == last) {
			length = scale.x * 1.5f;
			if (invertSingleBeams) {
				inverterX = length * (isBottom ? 0.5f : 0.85f);
			} else {
				inverterX = -length * (isBottom ? 0.85f : 0.5f);
			}
		} else {
			// With notes at x 0 and 10 and scale.x 16, the length is 10 + 0.33*16 = 15.28, and the
			// center lands halfway along it.
			length = notes[last].transform.position.x - notes[first].transform.position.x + (endBeamX-iniBeamX)*scale.x;
			inverterX = length;
		}
		Vector3 pos = new Vector3(notes[first].transform.position.x + inverterX/2,
		                          stemChoosingObj.transform.position.y,
		                          notes[first].transform.position.z);
		// Stems down shift the beam left by 0.975 note widths and down by the level offset; stems
		// up shift it right by 0.65 widths and up.
		if (isBottom) {
			pos.x -= positionAdd.x*1.5f*scale.x;
			pos.y -= positionY*scale.y;
		} else {
			pos.x += positionAdd.x*scale.x;
			pos.y += positionY*scale.y;
		}
		BeamObject beamObj = beamGo.GetComponent<BeamObject>();
		beamObj.transform.position = pos;
		// Body height is the prefab's y scale times the note scale. The end caps get an eighth of
		// that height and sit a quarter of their width past each end of the body.
		float startHeight = beamObj.BodyTransform.localScale.y*scale.y;
		beamObj.BodyTransform.localScale = new Vector3(length, startHeight, 1);
		beamObj.LeftTransform.SetLocalScaleYAndKeepAspect(startHeight/8);
		beamObj.RightTransform.SetLocalScaleYAndKeepAspect(startHeight/8);
		beamObj.LeftTransform.SetPositionX(beamObj.BodyTransform.position.x - length/2 - beamObj.LeftTransform.localScale.x/4);
		beamObj.RightTransform.SetPositionX(beamObj.BodyTransform.position.x + length/2 + beamObj.RightTransform.localScale.x/4);
		scaleTails(notes, first, last, stemChoosingObj);
		return beamObj;
	}
	
	/// <summary>
	/// Stretches the tails of the note objects in first..last so their tops meet the top of
	/// farthestNote's tail. diffY converts the height gap into tail-local units by dividing by the
	/// anchor's scale and by tailTopInPercentage. The tail grows by diffY and moves by half of it.
	/// Rests are skipped.
	/// </summary>
	private static void scaleTails(List<LastingEventObject> notes, int first, int last, NoteEventObject farthestNote) {
		Transform farthestT = farthestNote.transform;
		float scale = farthestT.localScale.y;
		float topOfTail = farthestT.localPosition.y + farthestNote.TailTransform.localScale.y*tailTopInPercentage*scale;
		for (int i = first; i <= last; i++) {
			NoteEventObject noteObj = notes[i] as NoteEventObject;
			if (noteObj == null) {
				continue;
			}
			// Every note in the span has its tail top disabled, including the anchor, which is
			// skipped only afterwards.
			noteObj.DisableTailTop();
			if (noteObj == farthestNote) {
				continue;
			}
			float topOfThisTail = noteObj.transform.localPosition.y + noteObj.TailTransform.localScale.y*tailTopInPercentage*scale;
			float diffY = (topOfTail - topOfThisTail)/scale/tailTopInPercentage;
			Vector3 tailScale = noteObj.TailTransform.localScale;
			tailScale.y += diffY;
			noteObj.TailTransform.localScale = tailScale;
			noteObj.TailTransform.AddToLocalPositionY(diffY/2);
		}
	}
	
	/// <summary>
	/// Places a group under parent at the middle of the span, holding the number and, when the
	/// tuplet has a bracket, one bracket on each side; returns the number so the caller can skin
	/// it.
	/// </summary>
	private static Transform createTuplet(Transform parent, List<LastingEventObject> notes, int first, int last) {
		Vector3 scale = notes[first].transform.localScale;
		Tuplet tup = notes[first].XmlEvent.Notations.Tuplet;
		
		Transform tupletGroup = new GameObject("Tuplet").transform;
		tupletGroup.SetParent(parent, false);
		tupletGroup.localScale = scale;
		
		Vector3 start = notes[first].transform.localPosition;
		Vector3 end = notes[last].transform.localPosition;
		Vector3 pos = new Vector3((start.x+end.x)/2, 0, start.z);
		
		// An "above" placement puts the group 5 note-scales over the highest note; any other or
		// missing placement puts it the same distance under the lowest note.
		if (IsTupletAbove(tup)) { //is tuplet above
			LastingEventObject topmost = noteWithMaxY(notes, first, last);
			pos.y = topmost.transform.localPosition.y+numberPositionAdd.y*scale.y;
		} else {
			LastingEventObject bottommost = noteWithMinY(notes, first, last);
			pos.y = bottommost.transform.localPosition.y-numberPositionAdd.y*scale.y;
		}
		if (!tup.HasBracket) {
			pos.x += numberPositionAdd.x*scale.x;
		}
		tupletGroup.localPosition = pos;
		
		Transform number = GameObject.Instantiate(numberPrefab).transform;
		number.SetParent(tupletGroup, false);
		
		if (tup.HasBracket) {
			// upperY is 8 divided by the note scale, and size is the distance from the group's
			// center to the last note in unscaled units, so each bracket covers the half of the
			// span on its side; below-placed brackets are mirrored.
			float upperY = (positionAdd.y+numberPositionAdd.y)/scale.y;
			float size = (end.x-tupletGroup.localPosition.x)/scale.x;
			pos = new Vector3(-size/2-number.localScale.x/2, 0, 0);
			Transform left = BracketedLines.CreateBracket(tupletGroup, pos, size, upperY, scale.x/100, true);
			if (!IsTupletAbove(tup)) {
				left.SetLocalScaleY(-left.localScale.y);
			}
			pos = new Vector3(size/2+number.localScale.x/2, 0, 0);
			Transform right = BracketedLines.CreateBracket(tupletGroup, pos, size, upperY, scale.x/100, createBegin: false);
			if (!IsTupletAbove(tup)) {
				right.SetLocalScaleY(-right.localScale.y);
			}
		}
		
		return number;
	}

	/// <summary>
	/// A null Placement counts as not above, and the match ignores case.
	/// </summary>
	private static bool IsTupletAbove(Tuplet tuplet) {
		return tuplet.Placement?.Equals("above", StringComparison.OrdinalIgnoreCase) ?? false;
	}
}
