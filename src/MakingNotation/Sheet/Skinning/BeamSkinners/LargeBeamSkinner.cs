/// <summary>
/// Inherits LoadBeam unchanged, so it uses the same beam sprites.
/// </summary>
public class LargeBeamSkinner : DefaultBeamSkinner {
}
