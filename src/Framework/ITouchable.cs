/*
 * Touch callbacks: down, up, in, out, tap and plain touch get a UniTouch, while flick gets a
 * FlickInfo.
 */
namespace TelmeLor.Framework
{
	public interface ITouchable
	{
		void OnTouch(UniTouch touch);
		void OnTouchDown(UniTouch touch);
		void OnTouchUp(UniTouch touch);
		void OnTouchIn(UniTouch touch);
		void OnTouchOut(UniTouch touch);
		void OnTap(UniTouch touch);
		void OnFlick(FlickInfo flickInfo);
	}
}
