/*
 * Cross-fades a sequence of textures on this object's material by driving its _Ratio, _FromTex and
 * _ToTex properties from a chained timer. InitOnce builds the chain once; with useWait, wait steps
 * alternate with fade steps. Each fade uses the image's own fadeOutTime when positive and the
 * shared one otherwise. At the start of each fade the current texture becomes the source and the
 * index advances to the target. Updates feed the eased rate into _Ratio, and in Once mode the
 * optional callback runs after the fade into the last image.
 */
using UnityEngine;
using System;

namespace TelmeLor.Complementary
{
	[Serializable]
	public class FadeImageInfo
	{
		public Texture2D tex;
		public float fadeOutTime;
	}
	
	public class UIImageFade : MonoBehaviourBase
	{
		public bool useRealTime = true;
		
		public TelmeLor.Framework.TweenType tweenType;
		public TelmeLor.Framework.ChainType chainType;
		
		public float fadeOutTime;
		public float waitTime;
		public bool useWait;
		public FadeImageInfo[] infoArray;
		
		private TelmeLor.Framework.GeneralTimer fadeTimer = new TelmeLor.Framework.GeneralTimer(true);
		private TelmeLor.Framework.GeneralTimerChainParams[] chainParams;
		
		private int index;

		private System.Action callback;

		public override void InitOnce ()
		{
			fadeTimer.useRealTime = useRealTime;
			
			// Once mode needs one fade fewer than images, because the last image is not faded
			// back to the first. With useWait and 3 images that is 5 steps, against 6 when
			// looping.
			if (chainType == TelmeLor.Framework.ChainType.Once)
			{
				chainParams = new TelmeLor.Framework.GeneralTimerChainParams[useWait ? 2 * infoArray.Length - 1 : infoArray.Length - 1];
			}
			else
			{
				chainParams = new TelmeLor.Framework.GeneralTimerChainParams[useWait ? 2 * infoArray.Length : infoArray.Length];
			}
			
			bool isFadeOut = true;
			for (int i = 0; i < chainParams.Length; i++)
			{
				if (useWait)
				{
					// Even steps are waits and odd steps are fades, so step i fades image i / 2;
					// for example, step 3 uses image 1's time.
					if (isFadeOut)
					{
						chainParams[i] = new TelmeLor.Framework.GeneralTimerChainParams(waitTime);
					}
					else
					{
						chainParams[i] = new TelmeLor.Framework.GeneralTimerChainParams(infoArray[i / 2].fadeOutTime > 0.0 ? infoArray[i / 2].fadeOutTime : fadeOutTime,
																						OnFadeTimerFinish, OnFadeTimerUpdate, null, OnFadeTimerStart);	
					}
					
					isFadeOut = !isFadeOut;
				}
				else
				{
					chainParams[i] = new TelmeLor.Framework.GeneralTimerChainParams(infoArray[i].fadeOutTime > 0.0 ? infoArray[i].fadeOutTime : fadeOutTime,
																					OnFadeTimerFinish, OnFadeTimerUpdate, null, OnFadeTimerStart);
				}
			}
			
			base.InitOnce();
		}
		
		public void Play()
		{
			Play(null);
		}
		
		public void Play(System.Action callback)
		{
			this.callback = callback;
			index = 0;
			fadeTimer.StartChain(chainType, true, null, chainParams);
		}
		
		public void Stop()
		{
			fadeTimer.Reset();
		}
		
		public void SkipFrame()
		{
			fadeTimer.Interrupt();
		}
		
		private void OnFadeTimerStart(TelmeLor.Framework.GeneralTimer timer)
		{
			renderer.material.SetFloat("_Ratio", timer.Rate);
			renderer.material.SetTexture("_FromTex", infoArray[index].tex);
			
			// The index wraps here, so in looping mode the fade after the last image goes back to
			// the first.
			index = TelmeLor.Framework.MathUtil.Repeat(index + 1, infoArray.Length);
			renderer.material.SetTexture("_ToTex", infoArray[index].tex);
		}
		
		private void OnFadeTimerFinish(TelmeLor.Framework.GeneralTimer timer)
		{
			renderer.material.SetFloat("_Ratio", 1.0f);
			
			// The index already points at the target texture, so this holds after the fade into
			// the last image; clearing the callback keeps it from running twice.
			if (chainType == TelmeLor.Framework.ChainType.Once && index == infoArray.Length - 1)
			{
				if (callback != null)
				{
					callback();
				}
				callback = null;
			}
		}
		
		private void OnFadeTimerUpdate(TelmeLor.Framework.GeneralTimer timer)
		{
			renderer.material.SetFloat("_Ratio", timer.GetEaseRate(tweenType));
		}
		
		public override void Cleanup ()
		{
			fadeTimer.Reset();

			base.Cleanup ();
		}
		
		protected override void OnDestroy ()
		{
			DestroyImmediate(renderer.material);
			
			base.OnDestroy ();
		}
	}
}
