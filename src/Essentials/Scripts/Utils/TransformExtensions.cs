/*
 * Sets one component of a transform's world position, local position or local scale, or rescales
 * it while keeping proportions. Each setter copies the Vector3 struct, changes one field and
 * assigns the copy back, since changing a field of the property's copy would leave the transform
 * unchanged.
 */
using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// Works in world space, so on a parented transform the local position changes by whatever the
	/// parents' rotation and scale imply.
	/// </summary>
	public static void SetPositionX(this Transform transform, float x)
	{
		Vector3 position = transform.position;
		position.x = x;
		transform.position = position;
	}

	public static void SetPositionY(this Transform transform, float y)
	{
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}

	public static void SetLocalPositionX(this Transform transform, float x)
	{
		Vector3 position = transform.localPosition;
		position.x = x;
		transform.localPosition = position;
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}

	public static void SetLocalPositionZ(this Transform transform, float z)
	{
		Vector3 position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	public static void AddToLocalPositionX(this Transform transform, float x)
	{
		// Adds to the current local x, so passing 0 leaves the position as it is.
		transform.SetLocalPositionX(transform.localPosition.x + x);
	}

	public static void AddToLocalPositionY(this Transform transform, float y)
	{
		transform.SetLocalPositionY(transform.localPosition.y + y);
	}

	public static void SetLocalScaleX(this Transform transform, float x)
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}

	public static void SetLocalScaleY(this Transform transform, float y)
	{
		Vector3 scale = transform.localScale;
		scale.y = y;
		transform.localScale = scale;
	}

	public static void SetLocalScaleZ(this Transform transform, float z)
	{
		Vector3 scale = transform.localScale;
		scale.z = z;
		transform.localScale = scale;
	}

	// sets one axis and scales the others by the same factor (the 2D forms leave z alone)
	public static void SetLocalScaleXAndKeepAspect(this Transform transform, float x)
	{
		// Multiplies all three axes by x divided by the current x: from (2, 4, 1) with x = 1 the
		// factor is 0.5, giving (1, 2, 0.5). The current x must be nonzero.
		transform.localScale *= x / transform.localScale.x;
	}

	public static void SetLocalScaleYAndKeepAspect(this Transform transform, float y)
	{
		transform.localScale *= y / transform.localScale.y;
	}

	public static void SetLocalScaleXAndKeepAspect2D(this Transform transform, float x)
	{
		Vector3 scale = transform.localScale;
		// From (2, 4, 1) with x = 1 this gives (1, 2, 1): y keeps its ratio to x and z stays the
		// same. The current x must be nonzero.
		transform.localScale = new Vector3(x, scale.y * x / scale.x, scale.z);
	}

	public static void SetLocalScaleYAndKeepAspect2D(this Transform transform, float y)
	{
		Vector3 scale = transform.localScale;
		// From (2, 4, 1) with y = 2 this gives (1, 2, 1); the current y must be nonzero.
		transform.localScale = new Vector3(scale.x * y / scale.y, y, scale.z);
	}
}
