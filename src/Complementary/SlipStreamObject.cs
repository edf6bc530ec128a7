/*
 * A pooled slip-stream object that fades in when given data, lives for data.survivalTime, then
 * fades out and passes itself to SlipStreamGenerator.DestroyCurrent for despawning. BlendIn stores
 * the data and starts the survival timer. The timer callback calls BlendOut, which removes the
 * object from the fade-out callback, or at once when there is no UITweenAlpha. InitOnce creates
 * the timers and caches the components, so it must run before BlendIn or Cleanup.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class SlipStreamObject : MonoBehaviourBase
	{
		public CurrentData data;
		
		private bool _isUsed;

		public bool isDistanceTrigger;
		public float triggerDistance;
		public bool speedUpPlayer;
		public bool isTweenColor;
		public Color tweenColor;
		
		private GeneralTimer survivalTimer;
		private GeneralTimer rotationTimer;

		private UITweenAlpha tweenAlphaRef;
		private UITweenColor tweenColorRef;
	
		private Material mat;

		public bool IsUsed
		{
			get
			{
				return _isUsed;
			}
		}

		public override void InitOnce()
		{
			if(isInitOnceDone == false)
			{
				survivalTimer = new GeneralTimer();
				rotationTimer = new GeneralTimer();
				
				tweenAlphaRef = GetComponent<UITweenAlpha>();
				tweenColorRef = GetComponent<UITweenColor>();
		
				if(renderer != null)
				{
					// Reading renderer.material gives this object its own material instance, so
					// SetIsUsed tints only this object.
					mat = renderer.material;
				}
			}
			base.InitOnce();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void Cleanup()
		{
			survivalTimer.Reset();
			rotationTimer.Reset();

			base.Cleanup();
		}
		
		protected override void Awake()
		{
			base.Awake();

		}
		protected override void Start ()
		{
			// A freshly started object counts as free, but its material tint is left as it is.
			_isUsed = false;

			base.Start();
		}
		protected virtual void Update ()
		{

		}

		// Setters
		public void SetIsUsed(bool val)
		{
			_isUsed = val;
			if(mat != null)
			{
				// Green at 0.1 alpha marks the object as used; white at 0.1 alpha marks it as
				// free.
				if(_isUsed) mat.color = new Color(0, 1.0f, 0, 0.1f);
				else mat.color = new Color(1.0f, 1.0f, 1.0f,0.1f);
			}
		}
		public void TweenColor()
		{
			tweenColorRef.Tween(tweenColor, 0.5f, TweenType.Linear);
		}
		
		public float blendInTime = 1.0f;
		public void BlendIn(CurrentData data)
		{
			SetCurrentData(data);
			StartSurvivalTimer();
			
			if(tweenAlphaRef != null)
			{	
				tweenAlphaRef.TweenIn();
			}
		}
		private void BlendOut()
		{
			if(tweenAlphaRef != null)
			{
				tweenAlphaRef.TweenOut(delegate(UITweenBase obj) {
					SlipStreamGenerator.Instance.DestroyCurrent(this);
				});
			}
			else
			{
				SlipStreamGenerator.Instance.DestroyCurrent(this);
			}
		}
		
		private void StartSurvivalTimer()
		{
			survivalTimer.Start(data.survivalTime, delegate(GeneralTimer obj) {
				BlendOut();
			});
		}
		
		public void SetCurrentData(CurrentData data)
		{
			this.data = data;
		}
	}
}
