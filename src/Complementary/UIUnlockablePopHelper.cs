/*
 * Plays a timed pop on one object by chaining steps through one timer. After the delay it slides
 * to showPos over 0.4s; 0.3s later it punches the scale from normalScale toward popScale; 0.5s
 * after that it slides back to hidePos. Init snaps the object to hidden at normal scale, and
 * Cleanup resets the timer.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Complementary;

namespace TelmeLor.Complementary
{
    public class UIUnlockablePopHelper : MonoBehaviourBase
    {
        public Vector3 showPos;
        public Vector3 hidePos;
        public Vector3 normalScale;
        public Vector3 popScale;

        public UITweenLocalPosition tweenLocalPos;
        public UITweenScale tweenScale;
        public GeneralTimer popHelpTimer = new GeneralTimer();



        public override void Init()
        {
            tweenLocalPos.Tween(hidePos, 0f, TweenType.Linear);
            tweenScale.Tween(normalScale, 0f, TweenType.Linear);

            base.Init();
        }

        public void Pop(float delayTime)
        {
            popHelpTimer.Start(delayTime, OnExecutePop);
        }

        public void OnExecutePop(GeneralTimer timer)
        {
            tweenLocalPos.Tween(showPos, 0.4f, TweenType.QuadOut);

            // Each step starts popHelpTimer again with the next step as its callback.
            popHelpTimer.Start(0.3f, OnPopScale);
        }

        void OnPopScale(GeneralTimer timer)
        {
            tweenScale.Punch(normalScale, popScale, 0.3f, 0.2f, TweenType.QuadOut);

            popHelpTimer.Start(0.5f, OnPopHide);
        }

        void OnPopHide(GeneralTimer timer)
        {
            tweenLocalPos.Tween(hidePos, 0.4f, TweenType.QuadOut);
        }

        public override void Cleanup()
        {
            popHelpTimer.Reset();

            base.Cleanup();
        }
    }
}
