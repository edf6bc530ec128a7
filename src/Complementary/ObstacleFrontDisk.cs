/*
 * Tints an obstacle's front disk with the texture and colour of a sector type, using a per-object
 * material instance created in InitOnce or lazily in SetColor and destroyed in OnDestroy. A type
 * other than Blue, Orange or Green leaves the material unchanged.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary {
	public class ObstacleFrontDisk : MonoBehaviourBase {

		public Texture2D blueTex;
		public Color blueColor;
		public Texture2D orangeTex;
		public Color orangeColor;
		public Texture2D greenTex;
		public Color greenColor;

		public Renderer visual;

		private Material mat;

		public override void InitOnce() {
			if (!isInitOnceDone) {
				mat = visual.renderer.material;
			}
			base.InitOnce();
		}

		public void SetColor (SectorType type) {
			if ( mat == null ){
				mat = visual.renderer.material;
			}
			switch(type){
			case SectorType.Blue:
				mat.mainTexture = blueTex;
				mat.color = blueColor;
				break;
			case SectorType.Orange:
				mat.mainTexture = orangeTex;
				mat.color = orangeColor;
				break;
			case SectorType.Green:
				mat.mainTexture = greenTex;
				mat.color = greenColor;
				break;
			}
		}

		protected override void OnDestroy() {
			if (mat != null) {
				DestroyImmediate(mat);
			}
			base.OnDestroy();
		}
	}
}
