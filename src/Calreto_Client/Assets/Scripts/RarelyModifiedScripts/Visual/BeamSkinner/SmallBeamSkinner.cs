/// <summary>
/// Beam skinner for the small size, identical to DefaultBeamSkinner.
/// </summary>
public class SmallBeamSkinner : DefaultBeamSkinner { }
