/// <summary>
/// Determines the tempo of the track as beats per minute. Is used in <see cref="Measure"/>
/// </summary>
public class TempoEvent : TimedEvent
{
    /// <summary>
    /// Measure.GenerateMeasuresFrom attaches this to the first measure ending after Time.
    /// </summary>
    public float Bpm;
    
    public TempoEvent(float time, float bpm) : base(time)
    {
        Bpm = bpm;
    }
}
