using MusicXml.Domain;
using UnityEngine;

/// <summary>
/// Abstract class for <see cref="LastingEvent"/> sheet documentation. It doesn't contain the
/// nessesary components that something has a length and is visual component.
/// Those should be implemented by children.
/// </summary>
public abstract class LastingEventObject : MonoBehaviour
{
    /// <summary>
    /// Subclasses read both fields when skinning, so both must be set first.
    /// </summary>
    public LastingEvent Event;
    public Note XmlEvent;
    
    public abstract Transform GetBody();
}
