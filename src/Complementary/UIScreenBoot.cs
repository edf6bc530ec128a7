/*
 * Plays the boot logo sequence: four logos (sce, studio, unity, audio) fade in, hold and fade out
 * in turn. After that, the main controller switches to its LoadSave state and this screen hides
 * itself. Tween and timer callbacks chain each step to the next, so the order is fixed by those
 * callbacks. While the first logo is shown, game initialization runs synchronously, and its cost
 * is taken out of that logo's hold. Once a stage is under way, pressing Start runs that stage's
 * skip method and jumps to the next logo.
 */
using UnityEngine;
using System.Diagnostics;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	//=========================================
	/// <summary>
	/// sce,studio,unity 로고 컨트롤 + 게임 초기화를 다룬다.
	/// </summary>
	public class UIScreenBoot : UIScreen
	{
		#region field

		public Renderer background;

		public UITweenAlpha backgroundTweenAlpha;
		public UITweenAlpha sceTweenAlpha;
		public UITweenAlpha studioTweenAlpha;
		public UITweenAlpha unityTweenAlpha;
		public UITweenAlpha audioTweenAlpha;	

		//Yield(Yield(EndOfFrame())) sce tween 1회 후 게임 초기화. launch test에서 sce 시간이 줄어듦
		public float sceTime = 2.2f;

		public float studioTime = 1.7f;
		public float unityTime = 1.5f;
		public float audioTime = 1.5f;	
		
		/// <summary>
		/// Duration used for every fade in and fade out of each logo.
		/// </summary>
		public float fadeTime;

		/// <summary>
		/// Update clears canSkip before calling skipCallback. Each following fade-in sets it again,
		/// together with that stage's skip method.
		/// </summary>
		private bool canSkip;
		private System.Action skipCallback;

		#endregion // field

		#region BASE
		//=========================================
		/// <summary>
		/// UIScreenBase로부터 오버라이딩되었다.
		/// </summary>
		public override void Init()
		{
			backgroundTweenAlpha.InitOnce();
			backgroundTweenAlpha.Set(0.0f);
			
			sceTweenAlpha.InitOnce();
			sceTweenAlpha.Set(0.0f);

			
			studioTweenAlpha.InitOnce();
			studioTweenAlpha.Set(0.0f);

			
			unityTweenAlpha.InitOnce();
			unityTweenAlpha.Set(0.0f);

			audioTweenAlpha.InitOnce();
			audioTweenAlpha.Set(0.0f);

			// Skipping stays off until the first logo has faded in and initialization has started
			// in OnSce.
			canSkip = false;
			
			base.Init();
		}	
		/// <summary>
		/// UIScreenBase로부터 오버라이딩되었다.
		/// </summary>
		public override void OnBringInEnd()
		{
			// The sequence starts only after the screen's bring-in ends; the timer argument is not
			// used.
			StartProcess(null);
			base.OnBringInEnd();
		}
		protected override void Update()
		{
			if (canSkip && GameInput.GetActionOn(InputActionType.Start))
			{
				canSkip = false;
				if (skipCallback != null)
				{
					skipCallback();
				}
			}
			base.Update();
		}
		/// <summary>
		/// UIScreenBase로부터 오버라이딩되었다.
		/// 자신이 SingletonBase(UIManager)에 의해서 완전히 파괴 및 초기화된 이후 호출된다.
		/// </summary>
		public override void Cleanup()
		{
			backgroundTweenAlpha.StopTween();
			sceTweenAlpha.StopTween();
			studioTweenAlpha.StopTween();
			unityTweenAlpha.StopTween();
			audioTweenAlpha.StopTween();

			timer.Reset();

			base.Cleanup();
		}
		#endregion // BASE

		#region sce, studio, unity logo 시퀀스
		//---------

		private GeneralTimer timer = new GeneralTimer();
		/// <summary>
		/// Times the synchronous init steps so their cost can be deducted from the first logo's
		/// hold time.
		/// </summary>
		private Stopwatch stopWatch = new Stopwatch();

		/// <summary>
		/// logo 처리 부분의 진입점.
		/// </summary>
		public void StartProcess(GeneralTimer timer)
		{
			FadeInSce(null);
		}

		private void FadeInSce(UITweenBase tween)
		{
			sceTweenAlpha.Tween(1.0f, fadeTime, TweenType.Linear, OnSce);
		}
		private void OnSce(UITweenBase tween)
		{
			// The stopwatch must start before the init steps so their duration is included in
			// ElapsedMilliseconds.
			stopWatch.Start();

			MainController.Instance.StepInit_1();
			MainController.Instance.StepInit_2();
			MainController.Instance.StepInit_3();

			canSkip = true;
			skipCallback = SkipSce;
			// Example: if the three init steps take 1500 ms, the hold is 2.2 - 1.5 = 0.7 s. If
			// they take longer than sceTime, Mathf.Max clamps the hold to 0.
			timer.Start(Mathf.Max(0.0f, sceTime - stopWatch.ElapsedMilliseconds / 1000.0f), FadeOutSce);

			// Reset stops and zeroes the stopwatch, so the next stage's Start begins from zero.
			stopWatch.Reset();
		}
		private void FadeOutSce(GeneralTimer timer)
		{
			sceTweenAlpha.Tween(0.0f, fadeTime, TweenType.Linear, FadeInStudio);
		}
		private void SkipSce()
		{
			// A skip resets the hold timer, stops the current fade, hides the logo at once, then
			// enters the next stage directly.
			timer.Reset();
			sceTweenAlpha.StopTween();
			sceTweenAlpha.Set(0.0f);

			FadeInStudio(null);
		}
		private void FadeInStudio(UITweenBase tween)
		{
			canSkip = true;
			skipCallback = SkipStudio;

			studioTweenAlpha.Tween(1.0f, fadeTime, TweenType.Linear, OnStudio);
		}
		private void OnStudio(UITweenBase tween)
		{
			stopWatch.Start();

			// Little runs between Start and this read, so the hold is nearly the full studioTime.
			timer.Start(Mathf.Max(0.0f, studioTime - stopWatch.ElapsedMilliseconds / 1000.0f), FadeOutStudio);

			stopWatch.Reset();
		}
		private void FadeOutStudio(GeneralTimer timer)
		{
			studioTweenAlpha.Tween(0.0f, fadeTime, TweenType.Linear, FadeInUnity);
		}
		private void SkipStudio()
		{
			timer.Reset();
			studioTweenAlpha.StopTween();
			studioTweenAlpha.Set(0.0f);
			FadeInUnity(null);
		}

		private void FadeInUnity(UITweenBase tween)
		{
			canSkip = true;
			skipCallback = SkipUnity;

			unityTweenAlpha.Tween(1.0f, fadeTime, TweenType.Linear, OnUnity);
		}
		private void OnUnity(UITweenBase tween)
		{
			stopWatch.Start();

			timer.Start(Mathf.Max(0.0f, unityTime - stopWatch.ElapsedMilliseconds / 1000.0f), FadeOutUnity);

			stopWatch.Reset();
		}
		private void FadeOutUnity(GeneralTimer timer)
		{
			unityTweenAlpha.Tween(0.0f, fadeTime, TweenType.Linear, FadeInAudio);
		}
		private void SkipUnity()
		{
			timer.Reset();
			unityTweenAlpha.StopTween();
			unityTweenAlpha.Set(0.0f);
			FadeInAudio(null);
		}

		private void FadeInAudio(UITweenBase tween)
		{
			canSkip = true;
			skipCallback = SkipAudio;

			audioTweenAlpha.Tween(1.0f, fadeTime, TweenType.Linear, OnAudio);
		}
		private void OnAudio(UITweenBase tween)
		{
			stopWatch.Start();

			timer.Start(Mathf.Max(0.0f, audioTime - stopWatch.ElapsedMilliseconds / 1000.0f), FadeOutAudio);

			stopWatch.Reset();
		}
		private void FadeOutAudio(GeneralTimer timer)
		{
			audioTweenAlpha.Tween(0.0f, fadeTime, TweenType.Linear, EndProcess);
		}
		private void SkipAudio()
		{
			timer.Reset();
			audioTweenAlpha.StopTween();
			audioTweenAlpha.Set(0.0f);
			EndProcess(null);
		}
		private void EndProcess(UITweenBase tween)
		{
			// Switches the controller to LoadSave first, then hides this screen.
			SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.LoadSave);
			SingletonBase<UIManagerGame>.Instance.HideUI(this);
		}

		//=========================================
		/// <summary>
		/// UIScreenBase로부터 오버라이딩되었다.
		/// </summary>
		protected override void OnDestroy()
		{
			// Reading Renderer.material yields a per-renderer copy, which is destroyed explicitly
			// here.
			Object.DestroyImmediate(background.material);

			base.OnDestroy();
		}

		//=========================================
		/// <summary>
		/// 쓰이지 않는다.
		/// </summary>
		private Texture2D GetTexture(LocalizedTextureBlock[] texBlockArray)
		{
			// Returns the first block whose language matches the current one, otherwise the first
			// block's texture. An empty array makes the fallback index out of range.
			for (int i = 0; i < texBlockArray.Length; i++)
			{
				if (LocalizationManager.CurrentLanguage == texBlockArray[i].language)
				{
					return texBlockArray[i].tex;
				}
			}
			//default texture: englien(US)
			return texBlockArray[0].tex;
		}
		#endregion // SEQ
	}
}
