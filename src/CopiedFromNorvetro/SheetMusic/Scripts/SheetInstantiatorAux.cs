/*
 * Lays out the first part of a MusicXML score as rows of staves with NOfMeasuresInLine equal-width
 * measure slots per row, and returns the total height. CreateSheet walks the measures in order.
 * For each measure it draws the header items (number, clef, repeat and ending brackets, tempo,
 * time signature), then has FiguresInstantiator create the notes, then adds chord names, ties,
 * separators and repeat end markers. config.InitialPosition is shared as a drawing cursor: it
 * moves right within a measure and down one staff row at a time, while horizontalConfig.MaxSize
 * shrinks as header items take width. Multi-measure rests are drawn once; the measures they cover
 * are cleared, hidden and stacked in the same slot. GetSheetObjs returns the lists built by
 * CreateSheet, one per measure.
 */
using UnityEngine;
using System.Collections.Generic;
using MusicXml.Domain;
using Time = MusicXml.Domain.Time;
using TMPro;

public class SheetInstantiatorAux
{
    /// <summary>
    /// Prefab caches are static, so every instance shares them. Each is filled by its property
    /// below on first use.
    /// </summary>
    private static GameObject _staffPrefab;
    private static GameObject _measureSeparatorPrefab;
    private static GameObject _textPrefab;
    private static GameObject _clefPrefab;
    private static GameObject _octaveHigherPrefab;
    private static GameObject _repeatDotPrefab;
    private static GameObject _horizontalThinLinePrefab;
    
    public ScorePartWise score;
    public SheetConfig sheetConfig;
    public StaffConfig staffConfig;
    public FiguresGeneralConfig config;
    public FiguresHorizontalConfig horizontalConfig;
    public FiguresVerticalConfig verticalConfig;
    
    /// <summary>
    /// The last time signature and tempo drawn. A measure repeating the same values draws nothing
    /// new. Both are reset at the start of CreateSheet.
    /// </summary>
    private Time ts;
    private Metronome tempo;

    /// <summary>
    /// How many measures of the current multi-measure rest remain, counting the current one. While
    /// this is above zero, header items are skipped and the cursor is rewound after each measure.
    /// </summary>
    private int nOfMeasuresToCollapse = 0;

    /// <summary>
    /// Kept across measures so that measures between an ending's start and stop still get a
    /// continuation bracket.
    /// </summary>
    private bool isInsideRepeatEnding = false;

    /// <summary>
    /// One inner list per measure in score order, including measures hidden by collapsing, so list
    /// indices match measure indices.
    /// </summary>
    private List<List<LastingEventObject>> sheetObjs = new List<List<LastingEventObject>>();

    public List<List<LastingEventObject>> GetSheetObjs()
    {
        return sheetObjs;
    }


    private static GameObject staffPrefab
    {
        get
        {
            if (_staffPrefab == null)
            {
                // Resources.Load returns null when nothing is found at the path, in which case the
                // next access tries again.
                _staffPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Staff Prefab");
            }

            return _staffPrefab;
        }
    }
    
    private static GameObject measureSeparatorPrefab
    {
        get
        {
            if (_measureSeparatorPrefab == null)
            {
                _measureSeparatorPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Measure Separator Prefab");
            }

            return _measureSeparatorPrefab;
        }
    }
    
    private static GameObject textPrefab
    {
        get
        {
            if (_textPrefab == null)
            {
                _textPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Text Prefab");
            }

            return _textPrefab;
        }
    }
    
    private static GameObject clefPrefab
    {
        get
        {
            if (_clefPrefab == null)
            {
                _clefPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Clef Prefab");
            }

            return _clefPrefab;
        }
    }
    
    private static GameObject octaveHigherPrefab
    {
        get
        {
            if (_octaveHigherPrefab == null)
            {
                _octaveHigherPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Octave Higher Prefab");
            }

            return _octaveHigherPrefab;
        }
    }
    
    private static GameObject repeatDotPrefab
    {
        get
        {
            if (_repeatDotPrefab == null)
            {
                _repeatDotPrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Repeat Dot Prefab");
            }

            return _repeatDotPrefab;
        }
    }
    
    private static GameObject horizontalThinLinePrefab
    {
        get
        {
            if (_horizontalThinLinePrefab == null)
            {
                _horizontalThinLinePrefab = Resources.Load<GameObject>("Sheet/Sheet Prefabs/Horizontal Thin Line Prefab");
            }

            return _horizontalThinLinePrefab;
        }
    }

    public float CreateSheet()
    {
        SheetSprites.Load();

        sheetObjs.Clear();

        // Each row is split into equal slots. For example, a width of 1200 with 4 measures per
        // line gives slots of 300.
        widthOfMeasure = sheetConfig.SheetWidth / sheetConfig.NOfMeasuresInLine;
        xOfStaffStart = config.InitialPosition.x;
        xOfStaffEnd = config.InitialPosition.x + sheetConfig.SheetWidth;
        initialY = config.InitialPosition.y;

        tieStarters = new List<LastingEventObject>();
        // Only the first part is read, and CollapseEmptyMeasures modifies that list in place
        // before it is walked.
        measures = score.Parts[0].Measures;
        chords = new List<string>();

        SheetInstantiatorMeasureCollapseChecker.CollapseEmptyMeasures(measures);
        
        ts = null;
        tempo = null;
        isInsideRepeatEnding = false;
        
        nOfMeasuresToCollapse = 0;
        
        measureIndex = 0;
        measure = measures[0];
        nDivisions = measure.Attributes.Divisions;

        // The octave shift comes from the first measure's clef only, negated. An octave change of
        // 1 passes -1 to FiguresInstantiator for every measure.
        int octaveOffset = measure.Attributes?.Clef?.OctaveChange != null ? -measure.Attributes.Clef.OctaveChange : 0;
        
        // Each outer pass builds one staff row, and the inner loop fills its slots.
        while (measureIndex < measures.Count) {
            config.InitialPosition.x = xOfStaffStart;
            horizontalConfig.MaxSize = widthOfMeasure;
            createMeasureSeparator();
            
            // measureInLine advances only when no collapse is pending, so all measures of a
            // multi-measure rest share one slot.
            for (measureInLine = 0; measureInLine < sheetConfig.NOfMeasuresInLine && measureIndex < measures.Count;) {
                hasRepeatStartThisMeasure = false;
                float originalInitialPosX = config.InitialPosition.x;
                float xOfMeasureEnd = config.InitialPosition.x + widthOfMeasure;
                
                // nOfMeasuresToCollapse is only set later, in processMeasureCollapse, so the
                // measure that starts a multi-measure rest still gets its header items and the
                // measures it covers do not.
                if (nOfMeasuresToCollapse == 0) {
                    createText((measureIndex + 1).ToString(), sheetConfig.MeasureTextScale, sheetConfig.MeasureTextYOffset);
                    
                    if (measureIndex == 0) {
                        processClef();
                    }

                    processRepeatEndings();
                    processTempo();
                    processTimeSignature();
                }

                // Both paddings are removed from the available width, but the cursor moves only
                // past the start padding. For example, a 300 slot with paddings of 20 and 10
                // leaves 270 starting at x+20.
                horizontalConfig.MaxSize -= sheetConfig.MeasureStartPadding;
                config.InitialPosition.x += sheetConfig.MeasureStartPadding;

                horizontalConfig.MaxSize -= sheetConfig.MeasureEndPadding;

                if (processMeasureCollapse()) {
                    // The measures covered by the rest lose their elements, so they produce no
                    // figures of their own.
                    for (int i = 1; i < nOfMeasuresToCollapse; i++) {
                        var measureElements = measures[measureIndex + i].MeasureElements;
                        if (measureElements.Count > 0) {
                            measureElements.Clear();
                        }
                    }
                }
                
                List<LastingEventObject> evObjs = FiguresInstantiator.Create(nDivisions, measure, config, horizontalConfig, verticalConfig, octaveOffset);
                sheetObjs.Add(evObjs);

                // Hidden objects are still added to sheetObjs, which keeps one list per measure.
                if (nOfMeasuresToCollapse > 0) {
                    foreach (LastingEventObject c in evObjs)
                    {
                        c.gameObject.SetActive(false);
                    }
                }
                else
                {
                    processChords(evObjs);
                    processNoteTies(evObjs);
                }

                // The cursor jumps to the slot's end, however much width the figures actually
                // used.
                config.InitialPosition.x = xOfMeasureEnd;
                createMeasureSeparator();
                processRepeatEndMarker();
                
                horizontalConfig.MaxSize = widthOfMeasure;
                
                // Example with MultipleRest 3: after the first measure the count is 2 and the
                // cursor is rewound. After the second it is 1 and rewound again. After the third
                // it is 0 and measureInLine advances, so three measures share one slot.
                if (nOfMeasuresToCollapse > 0) {
                    nOfMeasuresToCollapse--;
                }

                if (nOfMeasuresToCollapse == 0) {
                    measureInLine++;
                }
                else
                {
                    config.InitialPosition.x = originalInitialPosX;
                }

                measureIndex++;
                
                if (measureIndex < measures.Count) {
                    measure = measures[measureIndex];
                    // Divisions carry over from earlier measures unless this measure states a
                    // nonzero value.
                    processNDivisions();
                }
            }
            
            processStaffEnd();
        }

        // This is the distance from the starting y to the y after the last row, minus the trailing
        // spacing. Example: initialY -50, StaffHeight 100, spacing 40 and 3 rows leave y at -470,
        // giving -50 + 470 - 40 = 380, which is 3×100 + 2×40.
        return initialY - config.InitialPosition.y - sheetConfig.StaffSpacingY;
    }

    private void processClef()
    {
        // The first measure gets this start padding in addition to the standard start padding
        // CreateSheet applies afterwards. It is followed by a gap proportional to the clef's
        // scaled width.
        config.InitialPosition.x += sheetConfig.MeasureStartPadding;
        horizontalConfig.MaxSize -= sheetConfig.MeasureStartPadding;
        
        float space = createClef().transform.localScale.x * sheetConfig.ClefMarginPercentage;
        createOctaveHigher();
        
        config.InitialPosition.x += space;
        horizontalConfig.MaxSize -= space;
    }
    
    /// <summary>
    /// A forward repeat draws its start marker and pushes content right. Every repeat, in either
    /// direction, reserves SpaceAfterRepeatMarkers of width, but backward markers are drawn later
    /// by processRepeatEndMarker. Ending barlines set the flags that decide the bracket's closed
    /// ends below.
    /// </summary>
    private void processRepeatEndings()
    {
        bool hasRepeatEndingStart = false;
        
        if (measure.Barlines != null) {
            float spaceAfterBarline = 0;
            float moveX = 0;
            bool hasEnding = false, isStartEnding = false, isEndEnding = false, isDiscontinue = false;
            
            foreach (Barline barline in measure.Barlines) {
                if (barline.Repeat != null) {
                    if (barline.Repeat.Direction == "forward") {
                        hasRepeatStartThisMeasure = true;
                        createRepeatStartMarker();
                    }
                    
                    float p = sheetConfig.SpaceAfterRepeatMarkers;
                    spaceAfterBarline += p;
                    
                    if (barline.Repeat.Direction == "forward") {
                        moveX += p;
                    }
                }
                
                if (barline.Ending != null) {
                    
                    hasEnding = true;
                    
                    if (barline.Ending.Type == "start") {
                        createText(barline.Ending.Number.ToString(), sheetConfig.RepeatEndingTextScale, sheetConfig.RepeatEndingTextYOffset, sheetConfig.RepeatEndingTextXOffset);
                        isInsideRepeatEnding = true;
                        hasRepeatEndingStart = true;
                        isStartEnding = true;
                    }
                    else if (barline.Ending.Type == "stop") {
                        isInsideRepeatEnding = false;
                        isDiscontinue = true;
                        isEndEnding = true;
                    }
                    else if (barline.Ending.Type == "discontinue") {
                        isInsideRepeatEnding = false;
                        isDiscontinue = true;
                    }
                }
            }

            if (hasEnding) {
                float bracketSize = widthOfMeasure;

                if (isDiscontinue) {
                    // A closing or discontinued ending gets a bracket at 97% of the measure width,
                    // so it stops short of the slot's end.
                    bracketSize *=  .97f;
                }

                // The bracket's position is its center, so it is offset by half its width from the
                // cursor.
                Vector3 pos = config.InitialPosition + new Vector3(bracketSize / 2f, sheetConfig.RepeatEndingLineYOffset, 0);
                BracketedLines.CreateBracket(config.Parent, pos, bracketSize, sheetConfig.RepeatEndingBracketHeight, sheetConfig.RepeatEndingLineYScale, isStartEnding, isEndEnding);
            }

            horizontalConfig.MaxSize -= spaceAfterBarline;
            config.InitialPosition.x += moveX;
        }
        
        // Measures inside an ending, other than the one that opened it, get an open-ended bracket
        // across the whole slot.
        if (isInsideRepeatEnding && !hasRepeatEndingStart) {
            Vector3 pos = config.InitialPosition + new Vector3(widthOfMeasure / 2f, sheetConfig.RepeatEndingLineYOffset, 0);
            BracketedLines.CreateBracket(config.Parent, pos, widthOfMeasure, sheetConfig.RepeatEndingBracketHeight, sheetConfig.RepeatEndingLineYScale, false, false);
        }
    }
    
    private void processTempo()
    {
        if (measure.Direction != null && measure.Direction.DirectionType != null && measure.Direction.DirectionType.Metronome != null) {
            Metronome newTempo = measure.Direction.DirectionType.Metronome;
                        
            // The text is redrawn when either the beat unit or the rate changes, but only the
            // per-minute value is shown.
            if (tempo == null || newTempo.BeatUnit != tempo.BeatUnit || newTempo.PerMinute != tempo.PerMinute) {
                tempo = newTempo;
                createText(tempo.PerMinute + "bpm", sheetConfig.TempoTextScale, sheetConfig.TempoTextYOffset);
            }
        }
    }
    
    private void processTimeSignature()
    {
        if (measure.Attributes != null && measure.Attributes.Time != null) {
            Time newTs = measure.Attributes.Time;
                        
            if (ts == null || newTs.Beats != ts.Beats || newTs.BeatType != ts.BeatType) {
                ts = newTs;
                            
                // The extra padding is skipped on the first measure so its time signature sits
                // right after the clef, unless a repeat start marker precedes it.
                if (measureIndex > 0 || hasRepeatStartThisMeasure) {
                    config.InitialPosition.x += sheetConfig.PaddingBeforeTimeSignature;
                    horizontalConfig.MaxSize -= sheetConfig.PaddingBeforeTimeSignature;
                }

                // The advance uses the world-space scale of the lower digit, which shares its
                // scale with the upper one.
                float xMov = createTimeSignature(ts.Beats, ts.BeatType).transform.lossyScale.x * sheetConfig.TimeSignatureSpace;
                config.InitialPosition.x += xMov;
                horizontalConfig.MaxSize -= xMov;
            }
        }
    }
    
    private bool processMeasureCollapse()
    {
        if (measure.Attributes == null || measure.Attributes.Style == null)
        {
            return false;
        }
        
        // Any measure with a Style counts as collapsing, with MultipleRest measures covered,
        // including itself.
        nOfMeasuresToCollapse = measure.Attributes.Style.MultipleRest;
            
        // This undoes the subtraction of the end padding and removes the start padding once more.
        // Example: a 300 slot with paddings of 20 and 10 gives 270 + 10 - 20 = 260.
        float measureTotalWidth = horizontalConfig.MaxSize + sheetConfig.MeasureEndPadding - sheetConfig.MeasureStartPadding;

        TextMeshProUGUI collapsedEmptyMeasuresText = createText(nOfMeasuresToCollapse + "", sheetConfig.CollapsedEmptyMeasuresTextScale, sheetConfig.CollapsedEmptyMeasuresTextYOffset, measureTotalWidth / 2f);
        collapsedEmptyMeasuresText.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            
        float measureSpace = measureTotalWidth * .8f;
        Vector3 pos = config.InitialPosition;
        // The bracket covers the middle 80% of that width, starting 10% in, and is positioned by
        // its center.
        pos.x += (measureTotalWidth * .1f) + (measureSpace / 2f);
        pos.y += sheetConfig.CollapseBracketYOffset;
        BracketedLines.CreateHBracket(config.Parent, pos, measureSpace, sheetConfig.CollapseBracketHeight, sheetConfig.CollapseBracketMainLineThickness, sheetConfig.CollapseBracketSideLineThickness);

        if (measure.MeasureElements.Count == 0) {
            Note emptyNote = new Note();
            // The duration of a full-measure rest in divisions is divisions per quarter × beats ×
            // 4 / beat type. For example, 4 divisions in 3/4 gives 4×3×4/4 = 12.
            emptyNote.Duration = (int) (nDivisions * ts.Beats * 4 / (float) ts.BeatType);
            emptyNote.IsRest = true;
            measure.MeasureElements.Add(emptyNote);
        }

        return true;
    }
    
    /// <summary>
    /// Pairs the n-th event object with the n-th Note element. Harmony elements before each note
    /// are spread between the previous note's x and that note's x. Harmony elements after the last
    /// note are spread toward the measure's end.
    /// </summary>
    private void processChords(List<LastingEventObject> evObjs)
    {
        float lastChordX = config.InitialPosition.x;
        int chordIndex = 0;
                
        foreach (LastingEventObject evObj in evObjs) {
            setupAndAdvanceChords(ref chordIndex, chords, measure);

            if (chords.Count > 0) {
                createChords(chords, evObj.transform.localPosition.x, ref lastChordX);
                lastChordX = evObj.transform.localPosition.x;
            }
        }
                
        setupAndAdvanceChords(ref chordIndex, chords, measure);
                
        if (chords.Count > 0) {
            // The right edge of the current slot, minus the end padding.
            float endOfMeasureX = xOfStaffStart + (measureInLine + 1) * widthOfMeasure - sheetConfig.MeasureEndPadding;
            createChords(chords, endOfMeasureX, ref lastChordX, false);
        }
    }

    /// <summary>
    /// tieStarters persists across measures and rows. A stop ties to the earliest pending start
    /// with the same step, octave and alter, and that start is then removed. A stop with no match
    /// draws nothing. The staff's x range is passed to CreateTieBetween.
    /// </summary>
    private void processNoteTies(List<LastingEventObject> evObjs)
    {
        foreach (LastingEventObject ev in evObjs) {
            if (ev.XmlEvent.Ties != null) {
                foreach (Tie scoreNoteTie in ev.XmlEvent.Ties) {
                    if (scoreNoteTie.Type == "start") {
                        tieStarters.Add(ev);
                    }
                    else if (scoreNoteTie.Type == "stop") {
                        for (int j = 0; j < tieStarters.Count; j++) {
                            if (ev.XmlEvent.Pitch.Octave == tieStarters[j].XmlEvent.Pitch.Octave &&
                                ev.XmlEvent.Pitch.Step == tieStarters[j].XmlEvent.Pitch.Step &&
                                ev.XmlEvent.Pitch.Alter == tieStarters[j].XmlEvent.Pitch.Alter) {

                                FiguresInstantiator.CreateTieBetween(tieStarters[j], ev, config, verticalConfig, xOfStaffStart, xOfStaffEnd);
                                tieStarters.RemoveAt(j);
                                    
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    
    private void processRepeatEndMarker()
    {
        if (measure.Barlines != null) {
            foreach (Barline barline in measure.Barlines) {
                if (barline.Repeat != null) {
                    if (barline.Repeat.Direction == "backward") {
                        createRepeatEndMarker();
                    }
                }
            }
        }
    }
    
    private void processNDivisions()
    {
        if (measure.Attributes != null && measure.Attributes.Divisions != 0) {
            nDivisions = measure.Attributes.Divisions;
        }
    }

    private void processStaffEnd()
    {
        float staffStartPoint = 0;
        float staffWith = sheetConfig.SheetWidth;
        
        if (measureIndex >= measures.Count) {        
            createEndMarker();

            int nOfMeasures = measureInLine;
            // The staff is positioned by its center. A full row is centered at 0 across the sheet
            // width. For a last row holding 2 of 4 slots of 300, the center is -300 and the width
            // 600, covering -600 to 0.
            staffStartPoint = -(sheetConfig.NOfMeasuresInLine - nOfMeasures) * widthOfMeasure / 2f;
            staffWith = nOfMeasures * widthOfMeasure;
        }
                
        createStaff(config.Parent, staffStartPoint, config.InitialPosition.y, staffWith, sheetConfig.StaffHeight);
        // Moves the cursor down one staff plus spacing for the next row, which CreateSheet's
        // height calculation relies on.
        config.InitialPosition.y -= sheetConfig.StaffHeight + sheetConfig.StaffSpacingY;
    }

    private int measureIndex, measureInLine;
    private float widthOfMeasure;

    private float xOfStaffStart;
    private float xOfStaffEnd;
    private float initialY;
    
    private List<LastingEventObject> tieStarters;
    private List<string> chords;
    
    private MeasureBase measure;

    private List<MeasurePartWise> measures;

    private int nDivisions;

    /// <summary>
    /// Generated on the first staff and reused for every staff this instance creates.
    /// </summary>
    private Sprite staffSprite = null;

    private bool hasRepeatStartThisMeasure = false;

    /// <summary>
    /// Collects every Harmony from chordIndex up to the next Note, then steps past that Note. For
    /// the elements [Harmony C, Note, Note, Harmony G, Note], successive calls yield {C}, {}, {G}
    /// and leave the index at 2, 3 and 5.
    /// </summary>
    private void setupAndAdvanceChords(ref int chordIndex, List<string> chords, MeasureBase measure)
    {
        while (chordIndex < measure.MeasureElements.Count && !(measure.MeasureElements[chordIndex] is Note)) {
            Harmony chord = measure.MeasureElements[chordIndex] as Harmony;
            
            if (chord != null) {
                chords.Add(chord.ToString());
            }
            
            chordIndex++;
        }

        chordIndex++;
    }
    
    private void createChords(List<string> chords, float endPosX, ref float lastChordX, bool placeOverEndPos = true)
    {
        // With placeOverEndPos, the last chord lands exactly on endPosX. Otherwise an extra spot
        // leaves a gap before it. For a gap of 90 with two chords, the positions are 45 and 90, or
        // 30 and 60 with the extra spot.
        int nOfAvailableSpots = placeOverEndPos ? chords.Count : (chords.Count + 1);
        float chordSpotWidth = (endPosX - lastChordX) / nOfAvailableSpots;
        float chordPosX = lastChordX;
        
        foreach (string chord in chords) {
            chordPosX += chordSpotWidth;
            // createText offsets are relative to the cursor, so the absolute x is converted back.
            createText(chord, sheetConfig.ChordsTextScale, sheetConfig.ChordsTextYOffset, chordPosX - config.InitialPosition.x).rectTransform.pivot = new Vector2(0.5f, 0.5f);
        }

        chords.Clear();
    }
    
    private Transform createStaff(Transform parent, float x, float y, float width, float height)
    {
        GameObject staffObj = Object.Instantiate(staffPrefab);
        staffObj.transform.SetParent(parent, false);                 
        // The prefab is stretched along x by the width, so a width of 600 gives a 600-wide staff.
        staffObj.transform.localScale = new Vector3(width, 1f, 1f);                 
        staffObj.transform.localPosition = new Vector3(x, y, 0f);
        
        if (staffSprite == null)
        {
            staffSprite = StaffTextureGenerator.GenerateSprite(staffConfig);
        }

        staffObj.GetComponent<SpriteRenderer>().sprite = staffSprite;
                
        return staffObj.transform;
    }

    private TextMeshProUGUI createText(string text, float scale, float yOffset, float xOffset = 0)
    {
        GameObject textObj = Object.Instantiate(textPrefab);
        textObj.transform.SetParent(config.Parent, false);
        textObj.transform.localScale = new Vector3(scale, scale, 1);
        textObj.transform.localPosition = config.InitialPosition + new Vector3(xOffset, yOffset, 0);
        
        TextMeshProUGUI txt = textObj.GetComponent<TextMeshProUGUI>();
        txt.text = text;
        return txt;
    }
    
    private GameObject createClef()
    {
        GameObject figureObj = Object.Instantiate(clefPrefab);
        config.NoteSkinner.LoadClef(figureObj.GetComponent<Renderer>());
        figureObj.transform.SetParent(config.Parent, false);
        figureObj.transform.SetLocalScaleYAndKeepAspect2D(sheetConfig.StaffHeight);
        
        figureObj.transform.localPosition = config.InitialPosition + new Vector3(0, 0, 0);
        
        return figureObj;
    }
    
    private GameObject createOctaveHigher()
    {
        GameObject figureObj = Object.Instantiate(octaveHigherPrefab);
        config.NoteSkinner.LoadOctaveHigher(figureObj.GetComponent<Renderer>());
        figureObj.transform.SetParent(config.Parent, false);
        figureObj.transform.SetLocalScaleYAndKeepAspect2D(sheetConfig.OctaveHigherScale);
        Vector3 offset = new Vector3(sheetConfig.OctaveHigherOffset.x, sheetConfig.OctaveHigherOffset.y, 0);
        figureObj.transform.localPosition = config.InitialPosition + offset;
        
        return figureObj;
    }
    
    private TextMeshProUGUI createTimeSignature(int upper, int lower)
    {
        TextMeshProUGUI t;
                
        // Both digits are placed at the same x with different vertical offsets, and only the lower
        // digit is returned.
        t = createText(upper.ToString(), sheetConfig.TimeSignatureTextScale, sheetConfig.TimeSignatureUpperOffset);
        t = createText(lower.ToString(), sheetConfig.TimeSignatureTextScale, sheetConfig.TimeSignatureLowerOffset);

        return t;
    }
    
    private GameObject createRepeatDot(float xOffset, float yOffset)
    {
        GameObject figureObj = Object.Instantiate(repeatDotPrefab);
        config.NoteSkinner.LoadDot(figureObj.GetComponent<Renderer>());
        figureObj.transform.SetParent(config.Parent, false);
        figureObj.transform.SetLocalScaleXAndKeepAspect2D(sheetConfig.RepeatDotScale);
        figureObj.transform.localPosition = config.InitialPosition + new Vector3(xOffset, yOffset, 0);
        
        return figureObj;
    }
    
    private GameObject createHorizontalLine(float width, float height, float xOffset, float yOffset)
    {
        GameObject horizontalLine = Object.Instantiate(horizontalThinLinePrefab);
        horizontalLine.transform.SetParent(config.Parent, false);
        horizontalLine.transform.localScale = new Vector3(width, height, 1);
        horizontalLine.transform.localPosition = config.InitialPosition + new Vector3(xOffset, yOffset, 0);
        
        return horizontalLine;
    }
    
    private GameObject createSeparator(float scale, float xOffset = 0)
    {
        GameObject separator = Object.Instantiate(measureSeparatorPrefab);
        separator.transform.SetParent(config.Parent, false);
        // Separators are scaled vertically to the height of the staff lines' section.
        separator.transform.localScale = new Vector3(scale, staffConfig.HeightOfLinesSection, 1f);
        separator.transform.localPosition = config.InitialPosition + new Vector3(xOffset, 0f, 0f);
        
        return separator;
    }

    private GameObject createMeasureSeparator()
    {
        return createSeparator(sheetConfig.ThinSeparatorXScale);
    }
        
    private GameObject createEndMarker()
    {
        // The end marker is a thin line just left of a thick line at the cursor.
        createSeparator(sheetConfig.ThinSeparatorXScale, -sheetConfig.ThinSeparatorXOffset);
        return createSeparator(sheetConfig.ThickSeparatorXScale);
    }
    
    private GameObject createRepeatStartMarker()
    {
        // The thick line sits at the cursor, the thin line to its right, and the dots beyond the
        // thin line, above and below the center.
        createRepeatDot(sheetConfig.ThinSeparatorXOffset + sheetConfig.RepeatDotXOffset, sheetConfig.RepeatDotYOffset);
        createRepeatDot(sheetConfig.ThinSeparatorXOffset + sheetConfig.RepeatDotXOffset, -sheetConfig.RepeatDotYOffset);
        
        createSeparator(sheetConfig.ThinSeparatorXScale, sheetConfig.ThinSeparatorXOffset);
        return createSeparator(sheetConfig.ThickSeparatorXScale);
    }
    
    private GameObject createRepeatEndMarker()
    {
        // This mirrors the start marker: the thin line and the dots are placed to the left of the
        // thick line.
        createRepeatDot(-sheetConfig.ThinSeparatorXOffset - sheetConfig.RepeatDotXOffset, sheetConfig.RepeatDotYOffset);
        createRepeatDot(-sheetConfig.ThinSeparatorXOffset - sheetConfig.RepeatDotXOffset, -sheetConfig.RepeatDotYOffset);
        
        createSeparator(sheetConfig.ThinSeparatorXScale, -sheetConfig.ThinSeparatorXOffset);
        return createSeparator(sheetConfig.ThickSeparatorXScale);
    }
}
