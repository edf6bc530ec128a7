using UnityEngine;

namespace TelmeLor.Framework
{
public static class ColorExtensions
{
	/// <summary>
	/// only change the alpha.
	/// </summary>
	/// <returns>The changed color.</returns>
	/// <param name="color">Color.</param>
	/// <param name="alpha">Alpha.</param>
	public static Color WithAlpha(this Color color, float alpha)
	{
		// Returns a new color and leaves the input unchanged, as Color is a value type.
		return new Color(color.r, color.g, color.b, alpha);
	}

	/// <summary>
	/// only change the r,g,b.
	/// </summary>
	/// <returns>The changed color.</returns>
	/// <param name="color">Color.</param>
	/// <param name="r">The red component.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	public static Color WithRGB(this Color color, float r, float g, float b)
	{
		// Keeps the alpha of the input color while replacing the red, green and blue components.
		return new Color(r, g, b, color.a);
	}
}
}
