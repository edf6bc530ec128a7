/*
 * Drives a halo's color and scale, and this object's local position, through tween components
 * fetched once in InitOnce. InitOnce also caches the halo's starting scale, this object's starting
 * local position and the halo's material, which Reset and Cleanup restore. Init(Color, Color) must
 * run before any effect method, because every effect reads haloColor or greenColor. isGreen is set
 * by SetGreen and cleared by Init(); it picks which base color the white flash, grey flash and
 * blink start from.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary {
	public class CollectibleCircle : MonoBehaviourBase {
		public GameObject halo;

		// tween
		UITweenColor haloTweenColor;
		UITweenScale haloTweenScale;
		UITweenLocalPosition tweenLocalPos;

		Color haloColor;
		Vector3 haloScale;
		Vector3 localPos;
		Color greenColor;

		bool isGreen = false;

		float maxHaloScale = 1.4f;
		Vector3 glowScale = new Vector3(1.2f, 1.2f, 1f);
		Material haloMat;
		Transform haloTrans;

		public override void InitOnce() {
			if(!isInitOnceDone) {
				// The halo field must be assigned before InitOnce runs; the tweeners are created
				// on it if they are missing.
				haloTweenColor = halo.GetOrAddComponent<UITweenColor>();
				haloTweenScale = halo.GetOrAddComponent<UITweenScale>();
				tweenLocalPos = gameObject.GetOrAddComponent<UITweenLocalPosition>();

				localPos = transform.localPosition;
				haloScale = halo.transform.localScale;
				
				// Reading renderer.material gives this halo its own material instance, so
				// OnDestroy destroys it.
				haloMat = halo.renderer.material;
				haloTrans = halo.transform;
			}
			base.InitOnce();
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			if(haloMat != null) {
				DestroyImmediate(haloMat);
			}
		}

		public override void Init() {
			// Only stops tweens and clears the green state; restoring color, scale and position is
			// left to Cleanup or Reset.
			isGreen = false;
			haloTweenColor.StopTween();
			haloTweenScale.StopTween();
			tweenLocalPos.StopTween();
			base.Init();
		}

		public override void Cleanup() {
			haloTweenColor.Cleanup();
			haloTweenScale.Cleanup();
			tweenLocalPos.Cleanup();

			if(haloMat != null) {
				haloMat.color = haloColor;
			}

			// Checked because Cleanup can run while the object is being torn down.
			if(gameObject != null) {
				transform.localPosition = localPos;
			}

			if(haloTrans != null) {
				haloTrans.localScale = haloScale;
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

		}

		public void Reset() {
			haloTweenColor.StopTween();
			haloTweenScale.StopTween();
			tweenLocalPos.StopTween();

			haloMat.color = haloColor;
			haloTrans.localScale = haloScale;
		}

		/// <summary>
		/// Sets the base and green colors that every effect below uses, and applies the base color
		/// at once.
		/// </summary>
		public void Init(Color color, Color greenColor) {
			haloColor = color;
			this.greenColor = greenColor;
			haloMat.color = color;
		}

		public void PunchAndFlashWhite(float time) {
			// The peak grows from the halo's current scale and is capped: at x 1.0 it is 1.2,
			// while at x 1.3 it would be 1.56 and is clamped to 1.4.
			float scale = Mathf.Min(maxHaloScale, haloTrans.localScale.x * 1.2f);
			// The peak color is halfway between white and the current base. The time splits 25/75
			// into rise and fall, so 0.4 s gives 0.1 s up and 0.3 s back.
			haloTweenColor.Punch(isGreen ? greenColor : haloColor, Color.Lerp(Color.white, isGreen ? greenColor : haloColor, 0.5f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
			haloTweenScale.Punch(haloScale, new Vector3(scale, scale, 1f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void PunchAndFlashRed(float time) {
			// A lerp factor of 0 makes the peak pure red. This flash starts from haloColor
			// whatever isGreen is.
			haloTweenColor.Punch(haloColor, Color.Lerp(Color.red, haloColor, 0.0f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
			haloTweenScale.Punch(haloScale, haloScale * 1.2f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void PunchAndFlashGrey(float time) {
			haloTweenColor.Punch(isGreen ? greenColor : haloColor, Color.Lerp(Color.grey, isGreen ? greenColor : haloColor, 0.5f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
			// Shrinks toward 35% of the cached scale instead of growing.
			haloTweenScale.Punch(haloScale, haloScale * 0.35f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void StartBlink(float time) {
			haloTweenColor.Blink(isGreen ? greenColor : haloColor, Color.Lerp(Color.white, isGreen ? greenColor : haloColor, 0.5f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
			haloTweenScale.Blink(haloScale, haloScale * 1.4f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void StartRedBlink(float time) {
			haloTweenColor.Blink(Color.Lerp(Color.red, haloColor, 0.2f), Color.Lerp(Color.red, haloColor, 0.0f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
			haloTweenScale.Blink(haloScale, haloScale * 1.4f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void TweenLocalPos(float time) {
			// Passes the position cached in InitOnce, so this moves the object back to where it
			// started.
			tweenLocalPos.Tween(ref localPos, time, TweenType.QuadInOut);
		}

		public void SetGreen(float time) {
			isGreen = true;
			// Marks the halo green, then punches from green toward a white-and-base mix, with the
			// scale peak at 1.8 times the current scale.
			haloTweenColor.Punch(greenColor, Color.Lerp(Color.white, haloColor, 0.5f), time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
			haloTweenScale.Punch(haloScale, haloTrans.localScale * 1.8f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void SetGreen() {
			isGreen = true;
			// A zero-length tween switches the color to green without an animation.
			haloTweenColor.Tween(greenColor, 0f, TweenType.Linear);
		}

		public void SetGrey(float time) {
			haloTweenColor.Tween(Color.grey, time, TweenType.QuadOut);
			haloTweenScale.Punch(haloScale, haloTrans.localScale * 0.5f, time * 0.25f, time * 0.75f, TweenType.QuadOut, TweenType.QuadIn);
		}

		public void DragonTweenWhite(float time) {
			// Pairs with DragonTweenBack: this glows toward white-green at glowScale, and
			// DragonTweenBack returns to green and the cached scale.
			haloTweenColor.Tween(Color.Lerp(Color.white, greenColor, 0.5f), time, TweenType.QuadOut);
			haloTweenScale.Tween(glowScale, time, TweenType.QuadOut);
		}

		public void DragonTweenBack(float time) {
			haloTweenColor.Tween(greenColor, time, TweenType.QuadOut);
			haloTweenScale.Tween(haloScale, time, TweenType.QuadOut);
		}
	}
}
