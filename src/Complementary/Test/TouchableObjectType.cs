/*
 * Touch target kinds: global foreground or background, or a 2D or 3D collider.
 */
namespace TelmeLor.Complementary.Test
{
	public enum TouchableObjectType
	{
		GlobalForeground,
		GlobalBackground,
		ColliderObject2D,
		ColliderObject3D
	}
}
