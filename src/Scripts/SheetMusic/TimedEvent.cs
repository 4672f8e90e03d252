/// <summary>
/// Holds a start time; HasType matches the exact runtime type, ignoring subclasses.
/// </summary>
public abstract class TimedEvent
{
    public float Time;
    
    public TimedEvent(float time)
    {
        Time = time;
    }

    public bool HasType<T>()
    {
        return GetType() == typeof(T);
    }
}
