/*
 * Sets a rest sprite from SheetSprites, chosen by the name of the length's closest non-tuplet
 * type.
 */
using UnityEngine;

public abstract class DefaultRestSkinner : RestSkinner
{
    public override void LoadRest(Renderer body, BeatLengthType beatLengthType)
    {
        // Tuplet and plain lengths both go through ClosestNonTupletType, so only its name decides
        // the sprite.
        var closestNonTuplet = beatLengthType.ClosestNonTupletType();
        string closestNonTupletName = null;

        closestNonTupletName = closestNonTuplet.GetName();
        loadBody(body as SpriteRenderer, size, closestNonTupletName);
    }
    /// <summary>
    /// Knows Whole through SixtyFourth. Any other name leaves the sprite as it was and logs
    /// nothing, unlike the note-head lookup. body must be a SpriteRenderer, because the cast gives
    /// null otherwise.
    /// </summary>
    protected void loadBody(SpriteRenderer body, string size, string name)
    {
        switch (name)
        {
            case "Whole":
                body.sprite = SheetSprites.Instance.RestWhole;
                break;
            case "Half":
                body.sprite = SheetSprites.Instance.RestHalf;
                break;
            case "Quarter":
                body.sprite = SheetSprites.Instance.RestQuarter;
                break;
            case "Eighth":
                body.sprite = SheetSprites.Instance.RestEighth;
                break;
            case "Sixteenth":
                body.sprite = SheetSprites.Instance.RestSixteenth;
                break;
            case "ThirtySecond":
                body.sprite = SheetSprites.Instance.RestThirtySecond;
                break;
            case "SixtyFourth":
                body.sprite = SheetSprites.Instance.RestSixtyFourth;
                break;
        }
    }
}
