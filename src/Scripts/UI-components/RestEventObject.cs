/*
 * Sheet view of a rest; Skin hands its body renderer and Event's length type to a RestSkinner.
 */
using UnityEngine;

public class RestEventObject : LastingEventObject
{
    public Transform BodyTransform;

    public override Transform GetBody()
    {
        return BodyTransform;
    }

    public void Skin(RestSkinner skinner)
    {
        skinner.LoadRest(
            BodyTransform.GetComponent<Renderer>(),
            Event.Length.Type);
    }
}
