/*
 * Selective glow with two separate strengths: Update turns the glow on when either factor is above
 * zero, and OnPreRender hands both to all shaders as global floats before the base glow pass; the
 * other overrides only call the base.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	[ExecuteInEditMode]
	public class CharacterGlowEffect : SelectiveGlowEffect {
		[Range(0f, 1f)]	public float birdGlowFactor=0;
		[Range(0f, 1f)]	public float fishGlowFactor=0;

		//Framework related code
		public override void InitOnce ()
		{
			if (!isInitOnceDone){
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
		
		protected override void Update ()
		{
			isGlowActive = birdGlowFactor > 0 || fishGlowFactor > 0;
		}

		protected override void OnPreRender(){
			// Globals are written only while active, so once both factors reach zero shaders keep
			// the last values set.
			if(isGlowActive){
				Shader.SetGlobalFloat("_BirdGlowFactor", birdGlowFactor);
				Shader.SetGlobalFloat("_FishGlowFactor", fishGlowFactor);
			}
			base.OnPreRender();
		}

		protected override void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			base.OnRenderImage (source, destination);
		}
	}
}
