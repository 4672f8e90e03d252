/*
 * Assigns the shared beam sprites to three renderers, each cast to SpriteRenderer, so each must be
 * a sprite renderer.
 */
using UnityEngine;

public abstract class DefaultBeamSkinner : BeamSkinner {

	public void LoadBeam(Renderer union, Renderer left, Renderer right) {
		(union as SpriteRenderer).sprite = SheetSprites.Instance.Beam;
		(left as SpriteRenderer).sprite = SheetSprites.Instance.BeamLeft;
		(right as SpriteRenderer).sprite = SheetSprites.Instance.BeamRight;
	}
}
