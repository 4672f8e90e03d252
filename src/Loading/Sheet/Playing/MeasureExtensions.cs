using System.Collections.Generic;
using MusicXml.Domain;

/// <summary>
/// Contains certain methods that are to be called when processing a music sheet.
/// </summary>
public static class MeasureExtensions {

	/// <summary>
	/// Determines whether this is a measure that could possibly be collapsed with a previous or subsequent measure (
	/// if you call this method on either the first and last measure of a series of collapsible measures).
	/// </summary>
	/// <param name="other">The other measure to be checked</param>
	/// <param name="isPartOfCollapse">Whether the measure is part of a collapse, but cannot be the lower or upper limit of it.</param>
	/// <returns>True if the measure is collapsible</returns>
	public static bool IsCollapsibleMeasureChange(this MeasurePartWise t, MeasurePartWise other, out bool isPartOfCollapse) {

		// Must be set before the chain because short-circuiting can skip the barline check, which
		// is the only one that assigns it.
		isPartOfCollapse = false;
		// The barline check runs last, so isPartOfCollapse can only be true when every other part
		// of the two measures already matched.
		return
			t.MeasureElements.IsCollapsibleMeasureChange(other.MeasureElements)
			&& t.Attributes.IsCollapsibleMeasureChange(other.Attributes)
			&& t.Direction.IsCollapsibleMeasureChange(other.Direction)
			&& t.Barlines.IsCollapsibleMeasureChange(other.Barlines, out isPartOfCollapse);
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this List<object> t, List<object> other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}


		//Both are not null.
		if (t.Count != other.Count) {
			return false;
		}

		// Elements are compared pairwise in order, so the same content in a different order does
		// not match.
		for (int i = 0; i < t.Count; i++) {
			if (!t[i].IsCollapsibleMeasureChange(other[i])) {
				return false;
			}
		}
		return true;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this object t, object other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}

		//Both are not null.
		var type = t.GetType();
		if (type != other.GetType()) {
			return false;
		}

		// Only notes can match. Any other element type, or a subclass of Note, makes the two
		// measures not collapsible.
		switch (t) {
			case Note note when type == typeof(Note):
				return note.IsCollapsibleMeasureChange((Note)other);
			default:
				return false;
		}
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Note t, Note other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}

		//Both are not null.
		return
			t.IsRest && other.IsRest
			&& t.Type == other.Type
			&& t.Voice == other.Voice
			&& t.Duration == other.Duration
			&& t.Pitch.IsCollapsibleMeasureChange(other.Pitch)
			&& t.Staff == other.Staff
			&& t.IsChordTone == other.IsChordTone
			&& t.NDots > 0 == other.NDots > 0 //has dots check.
			&& t.Beams.IsCollapsibleMeasureChange(other.Beams)
			&& t.Ties.IsCollapsibleMeasureChange(other.Ties)
			&& t.TimeModification.IsCollapsibleMeasureChange(other.TimeModification)
			&& t.Stem == other.Stem
			&& t.Accidental == other.Accidental
			&& t.Notations.IsCollapsibleMeasureChange(other.Notations);
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Lyric t, Lyric other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}

		//Both are not null.
		return
			t.Syllabic == other.Syllabic
			&& t.Text == other.Text
		;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Pitch t, Pitch other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}

		//Both are not null.
		return
			t.Octave == other.Octave
			&& t.Step == other.Step
			&& t.Alter == other.Alter;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this List<Beam> t, List<Beam> other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}


		//Both are not null.
		if (t.Count != other.Count) {
			return false;
		}

		for (int i = 0; i < t.Count; i++) {
			if (!t[i].IsCollapsibleMeasureChange(other[i])) {
				return false;
			}
		}
		return true;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Beam t, Beam other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}


		//Both are not null.
		return
			t.Number == other.Number
			&& t.Type == other.Type
			;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this List<string> t, List<string> other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}


		//Both are not null.
		if (t.Count != other.Count) {
			return false;
		}

		for (int i = 0; i < t.Count; i++) {
			// String != compares by value, not by reference.
			if (t[i] != other[i]) {
				return false;
			}
		}
		return true;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this TimeModification t, TimeModification other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}


		//Both are not null.
		return
			t.NormalNotes == other.NormalNotes
			&& t.NormalType == other.NormalType
			&& t.ActualNotes == other.ActualNotes
			;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Notations t, Notations other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (t == null || other == null) {
			return false;
		}


		//Both are not null.
		return
			t.Tied.IsCollapsibleMeasureChange(other.Tied)
			&& t.Tuplet.IsCollapsibleMeasureChange(other.Tuplet)
			;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this MeasureAttributes t, MeasureAttributes other) {
		//Null checks.
		if (t == null && other == null) {
			// Unlike the element checks, a null on either side counts as a match here and in the
			// attribute, key, time, clef and direction checks below.
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}
		//Both are not null.
		return
			t.Divisions == other.Divisions
			&& t.Clef.IsCollapsibleMeasureChange(other.Clef)
			&& t.Key.IsCollapsibleMeasureChange(other.Key)
			&& t.Time.IsCollapsibleMeasureChange(other.Time)
			&& t.Style.IsCollapsibleMeasureChange(other.Style);
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this MeasureStyle t, MeasureStyle other) {
		// Style never blocks a collapse, so a multiple-rest count set on the first measure does
		// not stop later measures from matching it.
		return true;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Clef t, Clef other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}

		//Both are not null.
		return
			t.Line == other.Line
			&& t.Sign == other.Sign;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Key t, Key other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}
		//Both are not null.
		return
			t.Fifths == other.Fifths
			&& t.Mode == other.Mode;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Time t, Time other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}
		//Both are not null.
		return
			t.BeatType == other.BeatType
			&& t.Beats == other.Beats
			&& t.Symbol == other.Symbol;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this MeasureDirection t, MeasureDirection other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}
		//Both are not null.
		return
			t.DirectionType.IsCollapsibleMeasureChange(other.DirectionType);
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this MeasureDirectionType t, MeasureDirectionType other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}
		//Both are not null.
		return
			t.Metronome.IsCollapsibleMeasureChange(other.Metronome);
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this Metronome t, Metronome other) {
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			return true;
		}
		if (t == null) {
			return true;
		}
		//Both are not null.
		return
			t.PerMinute == other.PerMinute
			&& t.BeatUnit == other.BeatUnit;
	}

	/// <inheritdoc cref="IsCollapsibleMeasureChange(MeasurePartWise, MeasurePartWise, out bool)"/>
	public static bool IsCollapsibleMeasureChange(this List<Barline> t, List<Barline> other, out bool isPartOfCollapse) {

		// Stays false unless a backward repeat is found in the other measure.
		isPartOfCollapse = false;
		//Null checks.
		if (t == null && other == null) {
			return true;
		}
		if (other == null) {
			// A missing barline list on the other measure always matches, even if this measure
			// opens an ending.
			return true;
		}

		BarlineEnding ending = null;

		//Both are not null.
		if (t != null) {
			// If several barlines carry an ending, the last one is used.
			for (int i = 0; i < t.Count; i++) {
				var thisEnding = t[i].Ending;
				if (thisEnding != null) {
					ending = thisEnding;
				}
			}
		}

		for (int i = 0; i < other.Count; i++) {
			var otherEnding = other[i].Ending;
			if (otherEnding != null) {
				// With no ending on this measure, an ending that starts on the other measure
				// breaks the run.
				if (ending == null) {
					if (otherEnding.Type == "start") {
						return false;
					}
				} else {
					// With an ending on this measure, the other measure must carry the same ending
					// number.
					if (otherEnding.Number != ending.Number) {
						return false;
					}
				}
			}

			var otherRepeat = other[i].Repeat;

			if (otherRepeat != null && otherRepeat.Direction != null) {

				//Do not process direction "forward", since it are the journey starting points music repeats will return to,
				//thus Barlines with "forward" directions are found in measures that should not be preceded with any other measure.
				if (otherRepeat.Direction == "backward") {
					// A backward repeat ends the run, but the caller keeps this measure as the
					// run's last member.
					isPartOfCollapse = true;
				}


				// Any repeat with a direction stops the check at the first such barline.
				return false;
			}
		}
		return true;
	}
}
