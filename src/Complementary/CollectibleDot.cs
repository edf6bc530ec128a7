/*
 * Animates a dot built from a foreground and a background quad widget: the foreground's color and
 * scale, the background's scale, and the dot's local position, all through tweeners cached once in
 * InitOnce with their starting scales. Init(Color, Color) stores the base and green colors,
 * precomputes the light-on end color and hides the foreground by setting its alpha to zero. The
 * effect methods punch or tween from these cached values. Reset and Cleanup stop the tweens and
 * make the foreground invisible again in its base color.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary {
	public class CollectibleDot: MonoBehaviourBase {
		public PackableWidgetQuad foregroundWidget;
		public PackableWidgetQuad backgroundWidget;
		GameObject backgroundObj;
		GameObject foregroundObj;
		public float baseLocalX;

		public Vector3 tmpPos;

		UITweenScale fgTweenScale;
		UITweenWidgetAlpha fgTweenAlpha;
		UITweenWidgetColor fgTweenColor;

		UITweenScale bgTweenScale;
		UITweenLocalPosition tweenLocalPos;

		Vector3 fgScale;
		Vector3 bgScale;
		Color fgColor;
		Color greenColor;
		Color lightOnEndColor;
		/// <summary>
		/// Target color of Bright.
		/// </summary>
		Color brightColor = Color.white;

		public override void InitOnce() {
			if(!isInitOnceDone) {
				foregroundObj = foregroundWidget.gameObject;
				backgroundObj = backgroundWidget.gameObject;

				fgTweenScale = foregroundObj.GetOrAddComponent<UITweenScale>();
				fgTweenAlpha = foregroundObj.GetOrAddComponent<UITweenWidgetAlpha>();
				fgTweenColor = foregroundObj.GetOrAddComponent<UITweenWidgetColor>();
				bgTweenScale = backgroundObj.GetOrAddComponent<UITweenScale>();
				tweenLocalPos = gameObject.GetOrAddComponent<UITweenLocalPosition>();

				fgScale = foregroundObj.transform.localScale;
				bgScale = backgroundObj.transform.localScale;
			}
			base.InitOnce();
		}

		public override void Init() {
			base.Init();
		}

		public override void Cleanup() {
			fgTweenScale.Cleanup();
			fgTweenAlpha.Cleanup();
			fgTweenColor.Cleanup();
			bgTweenScale.Cleanup();
			tweenLocalPos.Cleanup();

			if(foregroundWidget != null) {
				// Zero alpha keeps the dot hidden until LightOn runs; Init and Reset do the same.
				foregroundWidget.Color = fgColor.WithAlpha(0f);
			}
			if(foregroundObj != null) {
				foregroundObj.transform.localScale = fgScale;
			}
			if(backgroundObj != null) {
				backgroundObj.transform.localScale = bgScale;
			}
			
			base.Cleanup();
		}

		protected override void Awake() {
			base.Awake();
		}

		// Use this for initialization
		protected override void Start() {
			base.Start();
		}
		
		// Update is called once per frame
		protected virtual void Update() {
			// Pressing U runs a 0.2 s LightOn on every dot that is updating.
			if(Input.GetKeyDown(KeyCode.U)) {
				LightOn(0.2f);
			}
		}

		public void Init(Color color, Color greenColor) {
			fgColor = color;
			// Halfway between white and the base color; it is the final color of LightOn's punch.
			lightOnEndColor = Color.Lerp(Color.white, fgColor, 0.5f);
			this.greenColor = greenColor;
			foregroundWidget.Color = color.WithAlpha(0f);
		}

		public void Reset() {
			fgTweenScale.StopTween();
			fgTweenAlpha.StopTween();
			fgTweenColor.StopTween();
			bgTweenScale.StopTween();
			tweenLocalPos.StopTween();

			foregroundWidget.Color = fgColor.WithAlpha(0f);
		}

		public void LightOn(float time) {			
			// A three-value punch: it starts from the current widget color at half alpha, moves to
			// the full base color, then ends at lightOnEndColor. The time splits 25/75, so 0.2 s
			// gives 0.05 s and 0.15 s.
			fgTweenColor.Punch(foregroundWidget.Color.WithAlpha(0.5f), fgColor, lightOnEndColor, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);			
			// The foreground scale goes from half size through normal size to 1.9 times normal.
			fgTweenScale.Punch(fgScale / 2f, fgScale * 1f, fgScale * 1.9f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);
			bgTweenScale.Punch(bgScale * 1f, bgScale * 1.7f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);
		}

		public void LightOff(float time) {
			// Fades only the alpha to zero and keeps the base RGB.
			fgTweenColor.Tween(fgColor.WithAlpha(0f), time, TweenType.QuadOut);
		}

		public void Bright(float time) {
			fgTweenColor.Tween(brightColor, time, TweenType.QuadOut);
			fgTweenScale.Punch(fgScale * 1f, fgScale * 1.7f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);
			bgTweenScale.Punch(bgScale * 1f, bgScale * 1.7f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);
		}

		public void Green(float time) {
			fgTweenColor.Tween(greenColor, time, TweenType.QuadOut);
			// Uses the same half, normal, 1.9x scale sequence as LightOn, while the color moves to
			// green.
			fgTweenScale.Punch(fgScale /2f, fgScale, fgScale * 1.9f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);
			bgTweenScale.Punch(bgScale * 1f, bgScale * 1.7f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.BounceIn);
		}

		public void TweenLocalPos(Vector3 target, float time) {
			// The target is a by-value parameter, so passing it by ref cannot change the caller's
			// vector.
			tweenLocalPos.Tween(ref target, time, TweenType.QuadInOut);
		}
	}
}
