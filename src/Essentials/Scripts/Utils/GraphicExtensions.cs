/*
 * Changes only the alpha of a UI graphic's color, writing the copied struct back.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GraphicExtensions
{
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}
}
