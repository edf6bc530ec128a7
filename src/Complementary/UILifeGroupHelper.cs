/*
 * Animates one life icon through three states (filled, empty and invincible) by swapping its
 * texture and playing scale tweens, with a glow that spins while the icon is invincible. Init
 * restores the filled state, and TweenEmpty cannot be undone until the next Init. Invincibility
 * can only be entered or left while a life remains. Entering it punches the scale up, and
 * OnTweenInvincibleEnd then keeps the icon blinking between normal and enlarged size until
 * TweenNormal.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UILifeGroupHelper : MonoBehaviourBase 
	{
		public Renderer lifeRend;
		public Transform glowTrans;
		public UITweenScale tweenScale;
		
		public Texture2D lifeFilled;
		public Texture2D lifeEmpty;
		public Texture2D lifeInvincible;
		
		public float rotateSpeed;
		
		private bool hasLife;
		private bool isInvincible;
		
		private Vector3 normalScale = new Vector3(1.0f, 1.0f, 1.0f);
		private Vector3 emptyScale = new Vector3(0.8f, 0.8f, 1.0f);
		private Vector3 emptyScaleMax = new Vector3(0.5f, 0.5f, 1.0f);
		private Vector3 invincibleScaleMax = new Vector3(1.4f, 1.4f, 1.0f);
		private Vector3 rotateAxis = new Vector3(0.0f, 0.0f, 1.0f);
		
		public void Init()
		{
			hasLife = true;
			isInvincible = false;
			
			lifeRend.material.mainTexture = lifeFilled;
			tweenScale.Set(ref normalScale);
			
			glowTrans.gameObject.SetActive(false);
		}
		
		public void TweenEmpty()
		{
			if (hasLife)
			{
				hasLife = false;
				
				lifeRend.material.mainTexture = lifeEmpty;
				tweenScale.Punch(emptyScale, emptyScaleMax, 0.1f, 0.4f);
			}
		}
		
		public void TweenInvincible()
		{
			if (hasLife && !isInvincible)
			{
				isInvincible = true;
				
				lifeRend.material.mainTexture = lifeInvincible;
				
				tweenScale.Punch(normalScale, normalScale, invincibleScaleMax,
					0.1f, 0.4f, TweenType.QuadOut, TweenType.QuadIn, OnTweenInvincibleEnd);
				
				glowTrans.gameObject.SetActive(true);
				// Update rotates the glow only while the icon is invincible and otherwise leaves
				// it where it stopped, so resetting the rotation starts each spin from upright.
				glowTrans.rotation = Quaternion.identity;
			}
		}
		
		private void OnTweenInvincibleEnd(UITweenBase tween)
		{
			tweenScale.Blink(normalScale, invincibleScaleMax, 0.4f, 0.4f);
		}
		
		public void TweenNormal()
		{
			if (hasLife && isInvincible)
			{
				isInvincible = false;
				
				lifeRend.material.mainTexture = lifeFilled;
				tweenScale.Punch(normalScale, invincibleScaleMax, 0.1f, 0.4f);
				glowTrans.gameObject.SetActive(false);
			}
		}

		protected override void OnDestroy ()
		{
			DestroyImmediate(lifeRend.material);
			base.OnDestroy ();
		}
		
		private void Update()
		{
			if (isInvincible)
			{
				glowTrans.Rotate(rotateAxis, Time.deltaTime * rotateSpeed);
			}
		}
	}
}
