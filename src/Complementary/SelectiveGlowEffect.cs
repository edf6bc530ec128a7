/*
 * Camera image effect that makes only some objects glow. OnPreRender renders the scene again
 * through a hidden copy of the camera with glowReplacementShader into renderTex; OnRenderImage
 * halves that texture, blurs it with the bloom material and blends it over the frame with the
 * composite material, then releases renderTex. Both materials and the hidden camera are created on
 * first use and destroyed in OnDisable. The effect runs only while isGlowActive is true, which
 * subclasses set in Update.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	[ExecuteInEditMode]
	public class SelectiveGlowEffect : MonoBehaviourBase {

		#region Attributes
		protected RenderTexture renderTex;
		protected Camera shaderCam;
		public Shader glowReplacementShader;
		public Shader fastBloomShader;
		public Shader compositeShader;

		protected Material _fastBloomMaterial=null;
		protected Material _compMaterial=null;
		#endregion

		#region Accessors
		/// <summary>
		/// Created on first use; HideAndDontSave keeps it out of the scene and out of saving, so
		/// OnDisable has to destroy it.
		/// </summary>
		protected Material fastBloomMaterial {
			get{
				if(_fastBloomMaterial == null){
					_fastBloomMaterial = new Material(fastBloomShader);
					_fastBloomMaterial.hideFlags = HideFlags.HideAndDontSave;
				}
				
				return _fastBloomMaterial;
			}
		}
		
		protected Material compMaterial {
			get {
				if (_compMaterial == null){
					_compMaterial = new Material(compositeShader);
					_compMaterial.hideFlags = HideFlags.HideAndDontSave;
				}
				return _compMaterial;
			}
		}
		#endregion

		#region Framework related code
		public override void InitOnce ()
		{
			if (!isInitOnceDone){
				if(!SystemInfo.supportsImageEffects){
					enabled = false;
					return;
				}
				
				// A missing or unsupported shader among the three disables the component, since
				// each glow frame needs all of them.
				if(!glowReplacementShader || !glowReplacementShader.isSupported ||
				   !fastBloomShader       || !fastBloomShader.isSupported || 
				   !compositeShader       || !compositeShader.isSupported){
					enabled = false;	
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
		
		protected virtual void Update ()
		{
			
		}
		#endregion

		void OnDisable () {
			if (_compMaterial != null)
				DestroyImmediate(_compMaterial);
			if (_fastBloomMaterial != null)
				DestroyImmediate(_fastBloomMaterial);
			if (shaderCam != null)	
				DestroyImmediate(shaderCam.gameObject);
			if (renderTex != null){
				RenderTexture.ReleaseTemporary(renderTex);
				renderTex = null;
			}
		}
		
		protected virtual void OnPreRender() {

			if (!isGlowActive || !enabled || !gameObject.activeSelf)
				return;
			
			// A texture left by an earlier pre-render that never reached OnRenderImage is released
			// before a new one is taken.
			if (renderTex){
				RenderTexture.ReleaseTemporary(renderTex);
				renderTex = null;
			}
			renderTex = RenderTexture.GetTemporary((int)camera.pixelWidth, (int)camera.pixelHeight, 16);
			
			// The hidden camera stays disabled so it renders only when RenderWithShader is called
			// below.
			if (!shaderCam) {
				GameObject cgo = new GameObject("GlowCamera", typeof(Camera));  
				cgo.hideFlags = HideFlags.HideAndDontSave;
				shaderCam = cgo.camera;
				shaderCam.enabled = false; 
			}
			
			shaderCam.CopyFrom (camera);
			// After copying the main camera, the viewport covers the whole texture and is cleared
			// to transparent black, so only what the replacement shader draws adds glow.
			shaderCam.rect = new Rect(0,0,1,1);
			shaderCam.backgroundColor = new Color(0,0,0,0);
			shaderCam.clearFlags = CameraClearFlags.SolidColor;
			shaderCam.targetTexture = renderTex;
			shaderCam.RenderWithShader (glowReplacementShader, "RenderType");
		}

		protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination) {			

			if (!isGlowActive || !enabled || !gameObject.activeSelf){
				Graphics.Blit(source, destination);
				return;
			}

			fastBloomMaterial.SetVector("_Parameter", new Vector4(blurSize, 0.0f, threshold, intensity));
			source.filterMode = FilterMode.Bilinear;

			// The glow is blurred at half resolution, e.g. 1920 x 1080 becomes 960 x 540.
			var rtW = renderTex.width>>1;
			var rtH = renderTex.height>>1;
			
			RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, renderTex.format);
			rt.filterMode = FilterMode.Bilinear;
			
			Graphics.Blit (renderTex, rt, fastBloomMaterial, 1);
			
			// Each iteration runs passes 2 and 3 with a blur size that grows by one (1, then 2 for
			// blurSize 1 and two iterations), releasing each input so only rt stays held.
			for(int i = 0; i < blurIterations; ++i) {
				fastBloomMaterial.SetVector ("_Parameter", new Vector4 (blurSize + i*1.0f, 0.0f, threshold, intensity));
				
				RenderTexture rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, renderTex.format);
				rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit (rt, rt2, fastBloomMaterial, 2);
				RenderTexture.ReleaseTemporary (rt);
				rt = rt2;
				
				rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, renderTex.format);
				rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit (rt, rt2, fastBloomMaterial, 3);
				RenderTexture.ReleaseTemporary (rt);
				rt = rt2;
			}
			
			compMaterial.SetTexture ("_GlowTex", rt);
			compMaterial.SetFloat("_Power", power);
			compMaterial.SetFloat("_GlowFactor", glowFactor);
			SetCompositeMaterialColor();
			
			Graphics.Blit (source, destination, compMaterial);
			// Releasing both here leaves no temporary held between frames when pre-render and
			// render-image run as a pair.
			RenderTexture.ReleaseTemporary (rt);
			RenderTexture.ReleaseTemporary (renderTex);
			renderTex = null;
		}
		
		[Range(0, 1.5f)] public float threshold = 0.25f;
		[Range(0, 2.5f)] public float intensity = 0.75f;
		[Range(0.25f, 5.5f)] 	 public float blurSize = 1.0f;
		[Range(1, 4)] public int blurIterations = 1;
		
		[Range(-20f, 20f)]
		public float power = 1.0f;
		[Range(0f, 1f)]
		public float glowFactor = 1f;
		
		public Color glowColor = Color.white;
		
		/// <summary>
		/// Starts true and the base Update never changes it, so only subclasses switch the effect
		/// off.
		/// </summary>
		protected bool isGlowActive = true;

		protected virtual void SetCompositeMaterialColor(){
			compMaterial.SetColor("_Color", glowColor);
		}
	}
}
