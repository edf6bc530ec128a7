/*
 * A button that swaps its background material's main texture when its enabled or focus state
 * changes, and can also tween its scale. Each state hook calls both updates. Textures switch at
 * once, while init hooks tween scale with time 0 and change hooks use tweenScaleTime.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UIButtonBasic : UIButton
	{
		public Renderer background;
		public Texture2D normalTex;
		public Texture2D focusTex;
		public Texture2D inactiveTex;
		
		protected Material _mat;
		
		public bool useFocusScale;
		public Vector3 focusScale;
		public Vector3 normalScale;
		
		public float tweenScaleTime;
		public UITweenScale tweenScale;
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				if (background != null) {
					// Renderer.material gives an instance owned by this component, which OnDestroy
					// destroys.
					_mat = background.material;
				}
				
				UpdateBackgroundTex ();

				if (useFocusScale) {
					if (tweenScale == null) {
						tweenScale = this.GetOrAddComponent<UITweenScale> ();
					}
					
					tweenScale.InitOnce ();
					
					UpdateScale (0);
				}
			}
			
			base.InitOnce ();
		}
		
		public override void Init ()
		{
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			base.Cleanup ();
		}

		protected override void Awake ()
		{
			base.Awake ();
		}
		
		protected override void Start ()
		{
			base.Start ();
		}
		
		public override void OnEnabledChange (bool value)
		{
			UpdateBackgroundTex ();

			UpdateScale (tweenScaleTime);
			
			base.OnEnabledChange (value);
		}
		
		public override void OnInitEnabled (bool value)
		{
			UpdateBackgroundTex ();

			UpdateScale (0);
			
			base.OnInitEnabled (value);
		}
		
		public override void OnFocusChange (bool value)
		{
			UpdateBackgroundTex ();

			UpdateScale (tweenScaleTime);
			
			base.OnFocusChange (value);
		}
		
		public override void OnInitFocus (bool value)
		{
			UpdateBackgroundTex ();
			
			UpdateScale (0);
			
			base.OnInitFocus (value);
		}
		
		protected virtual void UpdateBackgroundTex ()
		{
			// A null texture for the current state leaves the previous texture in place. For
			// example, a disabled button with no inactiveTex keeps its normal or focus texture.
			if (_mat != null) {
				if (isEnabled) {
					if (isFocus && focusTex != null) {
						_mat.mainTexture = focusTex;
					} else if (!isFocus && normalTex != null) {
						_mat.mainTexture = normalTex;
					}
				} else {
					if (inactiveTex != null) {
						_mat.mainTexture = inactiveTex;
					}
				}
			}
		}
		
		private void UpdateScale (float time)
		{
			if (useFocusScale && tweenScale != null) {
				if (isEnabled) {
					if (isFocus) {
						tweenScale.Tween (focusScale, time, TweenType.QuadOut);
					} else if (!isFocus) {
						tweenScale.Tween (normalScale, time, TweenType.QuadOut);
					}
				} else {
					// A disabled button always returns to normalScale, whether or not it has
					// focus.
					tweenScale.Tween (normalScale, time, TweenType.QuadOut);
				}
			}
		}

		protected override void OnDestroy ()
		{
			if (_mat != null) {
				DestroyImmediate (_mat);
			}
		
			base.OnDestroy ();
		}
	}
}
