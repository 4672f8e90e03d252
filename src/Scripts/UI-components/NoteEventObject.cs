/*
 * Sheet view of a note: exposes its body, flips tail and tail top to the other side, hides the
 * tail top, and passes its renderers, length type and pitch step to a NoteSkinner.
 */
using UnityEngine;

public class NoteEventObject : LastingEventObject
{
    public Transform BodyTransform;
    public Transform TailTransform;
    public Transform TailTopTransform;

    public override Transform GetBody()
    {
        return BodyTransform;
    }

    public void InvertFigure()
    {
        var loc = TailTransform.localPosition;
        // A positive x moves the tail to -1.22 and anything else to 0.4, so repeated calls
        // alternate sides while y and the y scale are negated each time.
        float xOffset = loc.x > 0 ? -1.22f /*tail offset*/: 0.4f /*pintis offset*/;
        loc.x = xOffset;
        loc.y = -loc.y;
        TailTransform.localPosition = loc;
        TailTransform.SetLocalScaleY(-TailTransform.localScale.y);
        
        loc = TailTopTransform.localPosition;
        loc.x = xOffset;
        loc.y = -loc.y;
        TailTopTransform.localPosition = loc;
        TailTopTransform.SetLocalScaleY(-TailTopTransform.localScale.y);
    }

    public void Skin(NoteSkinner skinner)
    {
        skinner.LoadNote(
            BodyTransform.GetComponent<Renderer>(), 
            TailTransform.GetComponent<Renderer>(),
            TailTopTransform.GetComponent<Renderer>(),
            Event.Length.Type,
            XmlEvent.Pitch.Step.ToString());
    }

    public void DisableTailTop()
    {
        TailTopTransform.GetComponent<Renderer>().enabled = false;
    }
}
