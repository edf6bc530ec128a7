/*
 * Fades the material alpha of every child renderer in or out over time with a coroutine. Start
 * (only with DoFadeOnAwake), DoFadeIn and both DoFadeOut overloads run FadeSequence with a signed
 * duration, positive to fade in and negative to fade out. Each renderer's first-seen color is
 * cached in colors and caps alpha in every later fade.
 */
using UnityEngine;
using System.Collections;

namespace TelmeLor.Complementary
{

	public class FadeOutObjectTime : MonoBehaviour {
		public float FadeOutTime = 1f;
		public float FadeInTime = 1f;
		
		public float MaxAlphaValue = 255f;
		
		public bool FadeIn;
		public bool DoFadeOnAwake;
		
		private bool _initialFadeSequence;

		private Color[] colors;
		
		
		private void Start()
		{
			
			//when enter editor, awake is called again
			if (!DoFadeOnAwake)
				return;
			
			StopAllCoroutines();
			
			_initialFadeSequence = false;
			if (DoFadeOnAwake)
			{
				//assume begins from existing alpha info
				if (FadeIn)
				{
					StartCoroutine(FadeSequence(FadeInTime));
				}
				else
				{
					StartCoroutine(FadeSequence(-FadeOutTime));
				}
			}
		}
		
		public void DoFadeIn()
		{
			StopAllCoroutines();
			
			_initialFadeSequence = false;
			StartCoroutine(FadeSequence(FadeInTime));
		}
		
		private float MaxAlpha()
		{
			float maxVal = 0;
			
			Renderer[] rendererObjects;
			rendererObjects = GetComponentsInChildren<Renderer>();
			//assume begins from existing alpha info
			for (int i = 0; i < rendererObjects.Length; i++)
			{
				maxVal = Mathf.Max(maxVal, rendererObjects[i].material.color.a);
			}
			
			return maxVal;
		}
		
		public void DoFadeOut(float time)
		{
			_initialFadeSequence = false;
			StartCoroutine(FadeSequence(-time));
		}
		
		public void DoFadeOut()
		{
			_initialFadeSequence = false;
			StartCoroutine(FadeSequence(-FadeOutTime));
		}
		
		/// <summary>
		/// The sign picks the direction and the reciprocal is the alpha change per second: -2 gives
		/// -0.5, so a fade-out from alpha 1 passes below 0 after about 2 seconds.
		/// </summary>
		private IEnumerator FadeSequence(float fadingOutTime){
			
			bool fadingOut = fadingOutTime < 0;
			float fadingOutSpeed = 1f / fadingOutTime;
			
			Renderer[] rendererObjects;
			rendererObjects = GetComponentsInChildren<Renderer>();
			
			if (colors == null){
				colors = new Color[rendererObjects.Length];
				for (int i = 0; i < rendererObjects.Length; i++)
				{
					colors[i] = rendererObjects[i].material.color;
				}
			}
			
			for (int i = 0; i < rendererObjects.Length; i++)
			{
				// Renderers are enabled first because a finished fade-out leaves them disabled.
				rendererObjects[i].enabled = true;
			}
			
			float alphaValue = MaxAlpha();
			
			
			// With the FadeIn flag set, a fade-in started through these entry points begins at
			// zero rather than at the highest alpha from MaxAlpha.
			if (FadeIn && !fadingOut && !_initialFadeSequence)
			{
				alphaValue = 0;
				_initialFadeSequence = true;
			}
			
			// && binds tighter than ||: a fade-out runs while alpha is at least 0, a fade-in while
			// it is at most MaxAlphaValue / 255, which is 1 for the default 255.
			while (alphaValue >= 0 && fadingOut || alphaValue <= MaxAlphaValue / 255 && !fadingOut)
			{
				alphaValue += Time.deltaTime * fadingOutSpeed;
				for (int i = 0; i < rendererObjects.Length; i++)
				{
					Color newColor = (colors != null) ? colors[i] : rendererObjects[i].material.color;
					
					// Capping by the cached alpha keeps a fade-in from making a renderer more
					// opaque than it first was.
					newColor.a = Mathf.Min(newColor.a, alphaValue);
					newColor.a = Mathf.Clamp(newColor.a, 0, 1);
					if (rendererObjects[i] != null)
					{
						rendererObjects[i].material.SetColor("_Color", newColor);
					}
				}
				
				yield return null;
			}
			
			if (fadingOut)
			{
				for (int i = 0; i < rendererObjects.Length; i++)
				{
					if (rendererObjects[i] != null)
					{
						rendererObjects[i].enabled = false;
					}
				}
			}
		}
	}
}
