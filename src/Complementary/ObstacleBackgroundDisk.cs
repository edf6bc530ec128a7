/*
 * Shows the background disk of an obstacle in one of three sector colours, with a separate texture
 * and tint when the disk is marked single. The material is taken from the renderer, set up once in
 * InitOnce or lazily in SetColor, and destroyed when the component is destroyed; a type other than
 * Blue, Orange or Green leaves the material as it was.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary {
	public class ObstacleBackgroundDisk : MonoBehaviourBase {
		public Texture2D blueTex;
		public Color blueColor;
		public Texture2D orangeTex;
		public Color orangeColor;
		public Texture2D greenTex;
		public Color greenColor;

		public Texture2D blueTexSingle;
		public Color blueColorSingle;
		public Texture2D orangeTexSingle;
		public Color orangeColorSingle;
		public Texture2D greenTexSingle;
		public Color greenColorSingle;

		public Renderer visual;

		/// <summary>
		/// Per-object material instance from Renderer.material, so colour changes affect only this
		/// disk; OnDestroy destroys it.
		/// </summary>
		private Material mat;

		public override void InitOnce() {
			if (!isInitOnceDone) {
				mat = visual.renderer.material;
			}
			base.InitOnce();
		}

		/// <summary>
		/// Picks the single or regular texture and tint for the given type.
		/// </summary>
		public void SetColor (SectorType type, bool isSingle) {
			if ( mat == null ){
				mat = visual.renderer.material;
			}
			switch(type){
			case SectorType.Blue:
				mat.mainTexture = isSingle ? blueTexSingle : blueTex;
				mat.color = isSingle ? blueColorSingle : blueColor;
				break;
			case SectorType.Orange:
				mat.mainTexture = isSingle ? orangeTexSingle : orangeTex;
				mat.color = isSingle ? orangeColorSingle : orangeColor;
				break;
			case SectorType.Green:
				mat.mainTexture = isSingle ? greenTexSingle : greenTex;
				mat.color = isSingle ? greenColorSingle : greenColor;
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
