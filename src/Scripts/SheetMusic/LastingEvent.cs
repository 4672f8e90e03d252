/// <summary>
/// A timed event with a BeatLength; EndTime adds Length.Value to its start Time.
/// </summary>
public abstract class LastingEvent : TimedEvent
{
    public BeatLength Length;
    
    public LastingEvent(float time, BeatLength length) : base(time)
    {
        Length = length;
    }
    
    public float EndTime()
    {
        return Time + Length.Value;
    }
}
