/*
 * Touch event kinds matching ITouchable's callbacks, with None as zero.
 */
namespace TelmeLor.Framework
{
	public enum TouchEventType
	{
		None,
		OnTouch,
		OnTouchDown, 
		OnTouchUp, 
		OnTouchIn, 
		OnTouchOut, 
		OnTap, 
		OnFlick 
	};
}
