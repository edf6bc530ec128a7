namespace TelmeLor.Framework
{
	/// <summary>
	/// The name the screens and controllers use for PackableAnimatedTexture, whose behaviour it is.
	/// </summary>
	public class AnimatedTexture : PackableAnimatedTexture
	{
	}
}
