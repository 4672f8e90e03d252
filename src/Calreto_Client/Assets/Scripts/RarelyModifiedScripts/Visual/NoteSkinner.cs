/*
 * Base class that puts sprites from the shared SheetSprites instance onto a note's renderers.
 * Subclasses implement LoadNote with setTail for the stem and flag and loadBody for the head,
 * while the Load methods below each set one symbol. Every renderer must be a SpriteRenderer. The
 * as-cast gives null for any other type, and setting the sprite then throws a
 * NullReferenceException.
 */
using UnityEngine;

public abstract class NoteSkinner
{
    protected string size;
    /// <summary>
    /// In melody skinners, name picks the head sprite; rhythm skinners replace it with Base.
    /// </summary>
    public abstract void LoadNote(Renderer body, Renderer tail, Renderer tailTop, BeatLengthType beatLength, string name = null);

    /// <summary>
    /// Each of these sets one fixed sprite and touches no skinner state, so they can be called in
    /// any order.
    /// </summary>
    public void LoadDot(Renderer renderer)
    {
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Dot;
    }
    public void LoadFlat(Renderer renderer)
    {
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Flat;
    }
    public void LoadSharp(Renderer renderer)
    {
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Sharp;
    }
    public void LoadTie(Renderer renderer)
    {
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Tie;
    }
    public void LoadClef(Renderer renderer)
    {
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Clef;
    }
    public void LoadOctaveHigher(Renderer renderer) {
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.OctaveHigher;
    }
    public void LoadPlayingStick(Renderer renderer){
        (renderer as SpriteRenderer).sprite = SheetSprites.Instance.PlayingStick;
    }
    /// <summary>
    /// Only 3, 5, 6 and 7 have numeral sprites. Any other number, such as 2, leaves the renderer's
    /// sprite unchanged.
    /// </summary>
    public void LoadTuplet(Renderer renderer, int number)
    {
        switch (number)
        {
            case 3:
                (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Number3;
                break;
            case 5:
                (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Number5;
                break;
            case 6:
                (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Number6;
                break;
            case 7:
                (renderer as SpriteRenderer).sprite = SheetSprites.Instance.Number7;
                break;
        }
    }
    /// <summary>
    /// Sets a stem and flag only for lengths up to Half. For Whole and longer, both tail renderers
    /// keep their current sprites.
    /// </summary>
    protected void setTail(Renderer tail, Renderer tailTop, BeatLengthType beatLengthType)
    {
        // Relies on enum order: every value from TwoHundredFiftySixth to Half compares <= Half.
        if (beatLengthType <= BeatLengthType.Half) {
            BeatLengthType closestNonTuplet = beatLengthType.ClosestNonTupletType();
            string closestNonTupletName = null;

            // A half note has a plain stem like a quarter, so it uses the Quarter flag sprite.
            if (closestNonTuplet == BeatLengthType.Half)
            {
                closestNonTupletName = "Quarter";
            }
            else
            {
                closestNonTupletName = closestNonTuplet.GetName();
            }

            (tail as SpriteRenderer).sprite = SheetSprites.Instance.Tail;
            // Any name other than these five still gets the stem, but tailTop's sprite stays as it
            // was.
            switch (closestNonTupletName)
            {
                case "ThirtySecond":
                    (tailTop as SpriteRenderer).sprite = SheetSprites.Instance.TailTopThirtySecond;
                    break;
                case "SixtyFourth":
                    (tailTop as SpriteRenderer).sprite = SheetSprites.Instance.TailTopSixtyFourth;
                    break;
                case "Sixteenth":
                    (tailTop as SpriteRenderer).sprite = SheetSprites.Instance.TailTopSixteenth;
                    break;
                case "Quarter":
                    (tailTop as SpriteRenderer).sprite = SheetSprites.Instance.TailTopQuarter;
                    break;
                case "Eighth":
                    (tailTop as SpriteRenderer).sprite = SheetSprites.Instance.TailTopEighth;
                    break;
            }
        }
    }
    /// <summary>
    /// Builds the lookup key from name plus append, so "C" + " Long" gives "C Long". Base and A to
    /// G exist in both plain and long form. Any other key, including a null name, logs an error and
    /// keeps the old sprite.
    /// </summary>
    protected void loadBody(SpriteRenderer body, string size, string name, string append)
    {
        switch (name + append)
        {
            case "Base":
                body.sprite = SheetSprites.Instance.BodyBase;
                break;
            case "A":
                body.sprite = SheetSprites.Instance.BodyA;
                break;
            case "B":
                body.sprite = SheetSprites.Instance.BodyB;
                break;
            case "C":
                body.sprite = SheetSprites.Instance.BodyC;
                break;
            case "D":
                body.sprite = SheetSprites.Instance.BodyD;
                break;
            case "E":
                body.sprite = SheetSprites.Instance.BodyE;
                break;
            case "F":
                body.sprite = SheetSprites.Instance.BodyF;
                break;
            case "G":
                body.sprite = SheetSprites.Instance.BodyG;
                break;
            case "Base Long":
                body.sprite = SheetSprites.Instance.BodyBaseLong;
                break;
            case "A Long":
                body.sprite = SheetSprites.Instance.BodyALong;
                break;
            case "B Long":
                body.sprite = SheetSprites.Instance.BodyBLong;
                break;
            case "C Long":
                body.sprite = SheetSprites.Instance.BodyCLong;
                break;
            case "D Long":
                body.sprite = SheetSprites.Instance.BodyDLong;
                break;
            case "E Long":
                body.sprite = SheetSprites.Instance.BodyELong;
                break;
            case "F Long":
                body.sprite = SheetSprites.Instance.BodyFLong;
                break;
            case "G Long":
                body.sprite = SheetSprites.Instance.BodyGLong;
                break;
            default:
                Debug.LogError("Tried to loadBody for " + name + append);
                break;
        }
    }
}
