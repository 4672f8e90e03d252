/*
 * Holds the notation sprites, read from a component on a prefab in Resources. Load must run before
 * anything reads Instance, such as the beam skinners, and Unload clears that static reference.
 */
using UnityEngine;

public class SheetSprites : MonoBehaviour {

	public static SheetSprites Instance;

	public Sprite Beam, BeamLeft, BeamRight, BodyBase, BodyBaseLong, BodyA, BodyALong, BodyB, BodyBLong, BodyC, BodyCLong, BodyD, BodyDLong, BodyE, BodyELong, BodyF, BodyFLong, BodyG, BodyGLong, Dot,  Flat, Sharp, Tie, Tail, TailTopEighth, TailTopQuarter,
		TailTopSixteenth, TailTopSixtyFourth, TailTopThirtySecond, Number3, Number5, Number6, Number7, RestEighth, RestHalf, RestQuarter, RestSixteenth, RestSixtyFourth, RestThirtySecond, RestWhole, Clef, OctaveHigher, PlayingStick;

	public static void Load() => Instance = Resources.Load<GameObject>("Sheet/Sheet Sprites").GetComponent<SheetSprites>();

	public static void Unload() => Instance = null;
	
}
