using UnityEngine;

public static class Maths
{
	/// <summary>
	/// The unit vector at that angle in degrees, e.g. 90 gives (0, 1).
	/// </summary>
	public static Vector2 FloatToVector2(float degrees)
	{
		float radians = degrees * (float)System.Math.PI / 180f;
		return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
	}
}
