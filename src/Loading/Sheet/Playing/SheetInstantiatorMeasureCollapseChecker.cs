/*
 * Turns runs of three or more consecutive measures that compare as collapsible into multi-measure
 * rests: the scan measures each run against its first measure, then that first measure's
 * MultipleRest gets the run length and every measure in the run is emptied.
 */
using MusicXml.Domain;
using System;
using System.Collections.Generic;

public static class SheetInstantiatorMeasureCollapseChecker {

	public static void CollapseEmptyMeasures(List<MeasurePartWise> measures) {
		//Abort if measures already have multiple rest set to true.
		foreach (var measure in measures) {
			if (measure.Attributes?.Style?.MultipleRest > 0) {
				return;
			}
		}

		int currentIndex = 0;
		int lastIndex = 0;

		while (currentIndex < measures.Count) {
			lastIndex = currentIndex;
			var currentMeasure = measures[currentIndex];
			currentIndex++;

			for (; currentIndex < measures.Count; currentIndex++) {
				var nextMeasure = measures[currentIndex];

				// Each candidate is compared with the first measure of the run, not with its
				// neighbour.
				if (currentMeasure.IsCollapsibleMeasureChange(nextMeasure, out var isPartOfCollapse)) {
					continue;
				}


				// A measure that closes a repeat is taken into the run, which then ends after it.
				if (isPartOfCollapse) {
					currentIndex++;
				}

				// Runs shorter than three measures are left as they are, and the next run starts
				// at the breaking measure.
				if (currentIndex - lastIndex < 3) {
					break;
				}

				CollapseEmptyMeasuresFromTo(lastIndex, currentIndex, measures);
				lastIndex = currentIndex;
				break;
			}
		}

		// A run that reaches the end of the list is collapsed here, e.g. measures 5 to 9 of 10
		// give MultipleRest 5.
		if (currentIndex - lastIndex >= 3) {
			CollapseEmptyMeasuresFromTo(lastIndex, currentIndex, measures);
		}

	}

	private static void CollapseEmptyMeasuresFromTo(int start, int end, List<MeasurePartWise> measures) {

		var startMeasure = measures[start];
		ExtractBarlines(startMeasure,
			out var repeatStart,
			out var repeatEnd,
			out var ending
		);

		var lastMeasure = measures[end - 1];
		ExtractBarlines(lastMeasure,
			out var repeatStartLast,
			out var repeatEndLast,
			out var endingLast
		);

		int collapsedMeasures = end - start - 1;

		if (startMeasure.Attributes == null) {
			startMeasure.Attributes = new MeasureAttributes();
		}

		if (startMeasure.Attributes.Style == null) {
			startMeasure.Attributes.Style = new MeasureStyle();
		}

		// A zero count becomes 1, so adding the end - start - 1 other measures gives end - start,
		// e.g. start 2 and end 6 give 4.
		if (startMeasure.Attributes.Style.MultipleRest == 0) {
			startMeasure.Attributes.Style.MultipleRest = 1;
		}

		startMeasure.Attributes.Style.MultipleRest += collapsedMeasures;
		startMeasure.MeasureElements = new List<object>();
		for (int i = start + 1; i < end; i++) {
			measures[i].MeasureElements = new List<object>();
		}
	}


	/// <summary>
	/// For each kind the last matching barline wins, and all three stay null when there are no
	/// barlines.
	/// </summary>
	private static void ExtractBarlines(MeasurePartWise firstMeasure, out Barline repeatStart, out Barline repeatEnd, out Barline ending) {
		repeatStart = null;
		repeatEnd = null;
		ending = null;

		if (firstMeasure.Barlines == null) return;

		for (int l = 0; l < firstMeasure.Barlines.Count; l++) {
			var barline = firstMeasure.Barlines[l];
			var repeat = barline.Repeat;
			if (repeat != null && repeat.Direction != null) {
				if (repeat.Direction == "backward") {
					repeatEnd = barline;
				} else if (repeat.Direction == "forward") {
					repeatStart = barline;
				}
			}

			if (barline.Ending != null) {
				ending = barline;
			}
		}
	}
}
