/*
 * Holds the tunable numbers for laying out a sheet: how many measures share a line, overall width
 * and staff sizes, paddings, and scale and offset pairs for measure numbers, tempo, time
 * signatures, repeat markers and endings, collapsed empty measures and chords. Marked serializable
 * so Unity can store and edit an instance held in a serialized field; the initializers only supply
 * defaults for a new instance.
 */
using UnityEngine;

[System.Serializable]
public class SheetConfig
{
    public int NOfMeasuresInLine = 3;
    public float SheetWidth = 1000f;
    public float StaffHeight = 180f;
    public float StaffSpacingY = 80f;
    /// <summary>
    /// Left without an initializer, so it defaults to 0 while the start padding defaults to 40.
    /// </summary>
    public float MeasureEndPadding;
    public float MeasureStartPadding = 40;
    public float ThinSeparatorXScale = 5;
    public float ThickSeparatorXScale = 10;
    
    public float ClefMarginPercentage = 0.4f;
    
    public float OctaveHigherScale = 70f;
    public Vector2 OctaveHigherOffset = new Vector2(10f, 115f);
    
    public float MeasureTextScale = 0.2f;
    public float MeasureTextYOffset = 60f;
    
    public float TempoTextScale = 0.35f;
    public float TempoTextYOffset = 92f;
    
    public float TimeSignatureTextScale = 0.5f;
    public float TimeSignatureUpperOffset = 25;
    public float TimeSignatureLowerOffset = -25;
    public float TimeSignatureSpace = 120;
    public float PaddingBeforeTimeSignature = 30;

    public float RepeatDotScale = 35;
    public float RepeatDotXOffset = 14;
    public float RepeatDotYOffset = 11.5f;
    public float ThinSeparatorXOffset = 10;
    public float SpaceAfterRepeatMarkers = 20;
    
    public float RepeatEndingTextScale = 0.45f;
    public float RepeatEndingTextXOffset = 14;
    public float RepeatEndingTextYOffset = 125;
    public float RepeatEndingLineYScale = 3;
    public float RepeatEndingLineYOffset = 150;
    public float RepeatEndingBracketHeight = 40;
    
    public float CollapsedEmptyMeasuresTextScale = 0.45f;
    public float CollapsedEmptyMeasuresTextYOffset = 18;
    public float CollapseBracketYOffset = -18;
    public float CollapseBracketHeight = 30;
    public float CollapseBracketMainLineThickness = 10;
    public float CollapseBracketSideLineThickness = 5;
    
    public float ChordsTextScale = 0.35f;
    public float ChordsTextYOffset = 92f;
}
