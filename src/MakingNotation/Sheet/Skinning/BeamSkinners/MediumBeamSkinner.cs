/// <summary>
/// Adds nothing to its base, so beams get the shared default sprites.
/// </summary>
public class MediumBeamSkinner : DefaultBeamSkinner {
}
