using UnityEngine;
using System.Collections;

using TelmeLor;
using TelmeLor.Complementary;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// When the target comes within DistanceToTrigger, plays AnimationsToPlay in order and can also
	/// fade the object out. Fires once per Initialize.
	/// </summary>
	public class AnimationTrigger : MonoBehaviourBase 
	{
		public float DistanceToTrigger;
		float _distanceToTarget;
		GameObject _target;
		bool _initialized;
		bool _triggered;
		public AnimationClip[] AnimationsToPlay;
		int _currentAnim;
		public bool FadeOut;
		public float FadeTime;
		Color[] colors;
		
		#region IBase Interface
		
		//Default value must be assigned before entering InitOnce
		public override void InitOnce() {
			if(!isInitOnceDone) {

			}
			
			base.InitOnce ();
		}
		
		
		public void Initialize(GameObject target) {
			_currentAnim = 0;
			_target = target;
			_initialized = true;
			_triggered = false;
		}

		public override void Init() {
			// Disarms the trigger until Initialize supplies a target.
			_initialized = false;
			
			base.Init ();
		}
		
		public override void Cleanup() {
			StopAllCoroutines();
			base.Cleanup ();
		}
		
		#endregion
		
		protected override void Awake() {
			base.Awake ();
		}

		protected override void Start() {
			base.Start ();
		}

		protected virtual void Update() 
		{
			if(!_initialized || _triggered) {
				return;
			}

			_distanceToTarget = (transform.position - _target.transform.position).sqrMagnitude;

			if(_distanceToTarget < DistanceToTrigger*DistanceToTrigger && !_triggered)
			{
				// An empty clip list marks the trigger as used, so the length check is not
				// repeated each frame.
				if(AnimationsToPlay.GetLength(0) == 0)
				{
					_triggered = true;
					return;
				}
				StartCoroutine(PlayAnimSeq(AnimationsToPlay,_currentAnim));
				if(FadeOut)
				{
					// A negative time selects a fade-out in FadeSequence.
					StartCoroutine(FadeSequence(-FadeTime));
				}

				_triggered = true;
			}
		}

		/// <summary>
		/// Each clip waits its full length and then starts the next as a new coroutine, until the
		/// list ends.
		/// </summary>
		IEnumerator PlayAnimSeq(AnimationClip[] animationsToPlay, int currentClip)
		{
			animation.CrossFade(animationsToPlay[currentClip].name);
			yield return new WaitForSeconds(animationsToPlay[currentClip].length);
			
			currentClip++;
			if(currentClip < animationsToPlay.GetLength(0))
			{
				StartCoroutine(PlayAnimSeq(animationsToPlay,currentClip));
			}
		}

		float MaxAlpha() 
		{
			float alpha  = 0.0f;
			var renderers = GetComponentsInChildren<Renderer>();
			
			foreach (var r in renderers)
			{
				alpha = Mathf.Max(alpha, r.material.color.a);
			}
			
			return alpha;
		}
		
		private IEnumerator FadeSequence(float fadingOutTime)
		{	
			bool fadingOut = fadingOutTime < 0.0f;
			// The sign carries the direction. For example, -2 gives a speed of -0.5 alpha per
			// second, so fading out from 1 takes 2 s.
			float fadingOutSpeed = 1.0f / fadingOutTime;
			
			var rendererObjects = GetComponentsInChildren<Renderer>();	
			
			// Original colors are captured only once. Later fades start from these values, not
			// from partly faded ones.
			if(colors == null)
			{
				colors = new Color[rendererObjects.Length];
				for (int i = 0; i < rendererObjects.Length; ++i) 
				{
					colors[i] = rendererObjects[i].material.color;
				}
			}

			// Enable rendering again to be able to fade in
			for (int i = 0; i < rendererObjects.Length; ++i ) {
				rendererObjects[i].enabled = true;
			}
			
			float alphaValue = MaxAlpha();

			while ( (alphaValue >= 0f && fadingOut) || (alphaValue <= 1f && !fadingOut) )
			{
				alphaValue += Time.deltaTime * fadingOutSpeed;

				// Fade out each of the renderers
				for (int i=0;i<rendererObjects.Length;i++)
				{
					Color newColor = colors != null ? colors[i] : rendererObjects[i].material.color;
					// Each renderer's alpha is capped by its original alpha, so an opaque value is
					// never forced on a partly transparent material.
					newColor.a = Mathf.Min(newColor.a, alphaValue);
					newColor.a = Mathf.Clamp(newColor.a, 0, 1);
					if (rendererObjects[i]!=null) rendererObjects[i].material.SetColor("_Color", newColor);
				}

				yield return null;
			}

			// After fading out, the renderers are disabled so they no longer draw.
			if(fadingOut) {
				for (int i = 0; i < rendererObjects.Length; ++i ) {
					if (rendererObjects[i] != null) rendererObjects[i].enabled = false;
				}
			}
		}
		
		
		void OnDestroy() {
			#region Temporary Code Section
			//Hack solution for deleting material
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			
			for(int i = 0; i < renderers.Length; i++)
			{
				// Accessing .material creates per-renderer instances, and these are destroyed here
				// so they do not pile up.
				DestroyImmediate(renderers[i].material);
			}
			#endregion
		}
	}
}
