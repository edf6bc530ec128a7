/*
 * Scrolls a texture offset on this object's renderer material once a start delay has passed. Start
 * may randomize the horizontal rate and the delay, caches renderer.material and starts a
 * GeneralTimer whose callback sets canStart. From then on LateUpdate writes the growing offset,
 * and OnDestroy destroys the cached material.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary
{
	public class AnimatedUVS : MonoBehaviour {
		public Vector2 uvAnimationRate = new Vector2(1f, 0f);
		public string textureName = "_MainTex";
		private Vector2 uvOffset = Vector2.zero;
		private Material _cacheMat;

		public bool randomRate;
		public float randomMin;
		public float randomMax;

		public float startDelay;
		public bool randomStartDelay;

		private GeneralTimer _startTimer = new GeneralTimer();
		private GeneralTimer _updateTimer = new GeneralTimer();

		private bool canStart;
		private bool hasCachedMaterial;

		private void Start () {	
			if (randomRate){
				uvAnimationRate.x = Random.Range(randomMin, randomMax);
			}
			if (randomStartDelay){
				startDelay = Random.Range(0, startDelay);
			}
			_cacheMat = renderer.material;
			hasCachedMaterial = true;
			_startTimer.Start(startDelay, OnTimerFinish);
		}
		
		private void LateUpdate () {
			if (!canStart)
				return;

			// The offset keeps growing even while the renderer is disabled, so scrolling resumes
			// where it would have been; at rate (1, 0) x grows by about 1 per second.
			uvOffset += (uvAnimationRate * Time.deltaTime);
			if (renderer.enabled && hasCachedMaterial) 
			{
				_cacheMat.SetTextureOffset (textureName, uvOffset);
			}
		}

		private void OnTimerFinish(GeneralTimer obj)
		{
			canStart = true;
		}

		void OnDestroy(){
			DestroyImmediate(_cacheMat);
		}
	}
}
