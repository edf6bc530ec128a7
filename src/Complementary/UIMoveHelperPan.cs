/*
 * Moves a panel between an in pose and an out pose using position, scale and alpha tweens, each
 * switched on per direction by its own flag. TweenIn starts every enabled tween from the out
 * values and TweenOut from the in values, so each call restarts from the opposite pose rather than
 * from where the panel is now. A timer of the same duration runs alongside, and IsInTween reports
 * whether it is still running.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary
{
	public class UIMoveHelperPan : MonoBehaviourBase
	{
		public Vector3 inLocalPos;
		public Vector3 inScale;
		public float inAlpha;
		public float inTime;
		public TweenType inTweenType;
		public bool inUseScale = true;
		public bool inUsePos = true;
		public bool inUseAlpha;

		public Vector3 outLocalPos;
		public Vector3 outScale;
		public float outAlpha;
		public float outTime;
		public TweenType outTweenType;
		public bool outUseScale = true;
		public bool outUsePos = true;
		public bool outUseAlpha;

		UITweenLocalPosition tweenLocalPos;
		UITweenScale tweenScale;
		UITweenAlpha tweenAlpha;
		GeneralTimer tweenTimer = new GeneralTimer(true);

		public bool IsInTween
		{
			get
			{
				return tweenTimer.IsStarted;
			}
		}

		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				// Each component is added when missing and initialised here, before the first
				// tween call can reach it.
				tweenLocalPos = this.GetOrAddComponent<UITweenLocalPosition>();
				tweenLocalPos.InitOnce();

				tweenScale = this.GetOrAddComponent<UITweenScale>();
				tweenScale.InitOnce();

				tweenAlpha = this.GetOrAddComponent<UITweenAlpha>();
				tweenAlpha.InitOnce();
			}
			
			base.InitOnce();
		}

		public void TweenIn()
		{
			if (inUsePos)
			{
				tweenLocalPos.Tween(ref outLocalPos, ref inLocalPos, inTime, inTweenType);
			}

			if (inUseScale)
			{
				tweenScale.Tween(outScale, inScale, inTime, inTweenType);
			}

			if (inUseAlpha)
			{
				tweenAlpha.Tween(outAlpha, inAlpha, inTime, inTweenType);
			}

			tweenTimer.Start(inTime);
		}

		public void TweenOut()
		{
			if (outUsePos)
			{
				tweenLocalPos.Tween(ref inLocalPos, ref outLocalPos, outTime, outTweenType);
			}

			if (outUseScale)
			{
				tweenScale.Tween(inScale, outScale, outTime, outTweenType);
			}

			if (outUseAlpha)
			{
				tweenAlpha.Tween(inAlpha, outAlpha, outTime, outTweenType);
			}

			tweenTimer.Start(outTime);
		}
	}
}
