/*
 * Implements ITouchable by forwarding each callback unchanged to the matching C# event, so other
 * code can subscribe to touch input instead of implementing the interface itself.
 */
using System;


namespace TelmeLor.Framework
{
    public class TouchEventDispatcher : ITouchable
    {
        /* Event */
        public event Action<UniTouch>  onTouchEvent;
        public event Action<UniTouch>  onTouchDownEvent;
        public event Action<UniTouch>  onTouchUpEvent;
        public event Action<UniTouch>  onTouchInEvent;
        public event Action<UniTouch>  onTouchOutEvent;
        public event Action<UniTouch>  onTapEvent;
        public event Action<FlickInfo> onFlickEvent;

        /* Public Method */
        public void OnTouch(UniTouch touch)
        {
            // The null-conditional call makes each callback a no-op while nothing is subscribed.
            // Handlers run synchronously in subscription order.
            onTouchEvent?.Invoke(touch);
        }

        public void OnTouchDown(UniTouch touch)
        {
            onTouchDownEvent?.Invoke(touch);
        }

        public void OnTouchUp(UniTouch touch)
        {
            onTouchUpEvent?.Invoke(touch);
        }

        public void OnTouchIn(UniTouch touch)
        {
            onTouchInEvent?.Invoke(touch);
        }

        public void OnTouchOut(UniTouch touch)
        {
            onTouchOutEvent?.Invoke(touch);
        }

        public void OnTap(UniTouch touch)
        {
            onTapEvent?.Invoke(touch);
        }

        public void OnFlick(FlickInfo flickInfo)
        {
            onFlickEvent?.Invoke(flickInfo);
        }
    }
}
