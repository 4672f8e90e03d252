/// <summary>
/// The tolerance is inclusive: 2.5 and 2.0 with a tolerance of 0.5 differ by 0.5, which counts as
/// approximately equal.
/// </summary>
public static class FloatExtensions
{
    public static bool Approximately(this float a, float b, float tolerance)
    {
        return System.Math.Abs(a - b) <= tolerance;
    }
}
