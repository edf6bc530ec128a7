/*
 * Quad widget that shows one frame of a named atlas from its usedAtlases list, mapping that
 * frame's UV rectangle onto the same centred quad as PackableWidgetQuad. Changing the atlas name
 * or the frame number marks the widget for a geometry rebuild. The atlas itself is looked up
 * lazily during FillGeometry.
 */
using UnityEngine;
using System.Collections.Generic;
using JalveZo;
using TelmeLor;

namespace TelmeLor.Framework
{
	public class PackableWidgetQuadAtlas : PackableWidget
	{
		[SerializeField]
		protected string currentAtlasName;

		[SerializeField]
		protected int currentFrame;

		public List<Atlas> usedAtlases;

		Atlas _currentAltas;


		public string CurrentAtlasName {
			get {
				return currentAtlasName;
			}
			set {
				if (value != currentAtlasName) {
					currentAtlasName = value;
					// Clearing the cache makes the next FillGeometry look the atlas up by name
					// again.
					_currentAltas = null;
					_changed = true;
				}
			}
		}
		
		public int CurrentFrame {
			get {
				return currentFrame;
			}
			set {
				if (value != currentFrame) {
					currentFrame = value;
					_changed = true;
				}
			}
		}


		/// <summary>
		/// Returns the first atlas whose name matches exactly, or null.
		/// </summary>
		public Atlas GetAtlas (string atlasName)
		{
			for (int i = 0; i < usedAtlases.Count; i++) {
				if (usedAtlases [i].name.Equals (atlasName))
					return usedAtlases [i];
			}
			return null;
		}
		
		public bool ContainsAtlas (string atlasName)
		{
			for (int i = 0; i < usedAtlases.Count; i++) {
				if (usedAtlases [i].name.Equals (atlasName))
					return true;
			}
			return false;
		}




		public override void FillGeometry (LazyList<Vector3> verts, LazyList<Vector2> uvs, LazyList<Color32> cols)
		{
			Vector2 uvMin = new Vector2 (0, 0);
			Vector2 uvMax = new Vector2 (1, 1);
			
			#region Atlas
			if (_currentAltas == null)
				_currentAltas = GetAtlas (currentAtlasName);
			

			// A missing atlas or an out-of-range frame leaves the full 0 to 1 UVs.
			if(_currentAltas != null && currentFrame >=0 && currentFrame < _currentAltas.frames.Count) {
				Rect rct = _currentAltas.frames[currentFrame].uvRect;
				uvMin.x = rct.x;
				uvMin.y = rct.y;

				// A rect at (0.25, 0.5) sized 0.25 by 0.25 gives UVs from (0.25, 0.5) to (0.5,
				// 0.75).
				uvMax.x = rct.width + rct.x;
				uvMax.y = rct.height + rct.y;
			}
			#endregion


			Vector3 scale = CachedTransform.localScale;
			Vector4 vertSize = new Vector4 (-scale.x * 0.5f, -scale.y * 0.5f, scale.x * 0.5f, scale.y * 0.5f);


			verts.Add (new Vector3 (vertSize.x, vertSize.y));
			verts.Add (new Vector3 (vertSize.x, vertSize.w));
			verts.Add (new Vector3 (vertSize.z, vertSize.w));
			verts.Add (new Vector3 (vertSize.z, vertSize.y));

			uvs.Add (uvMin);
			uvs.Add (new Vector2 (uvMin.x, uvMax.y));
			uvs.Add (uvMax);
			uvs.Add (new Vector2 (uvMax.x, uvMin.y));

			UpdateColor32 ();
			cols.Add (color32);
			cols.Add (color32);
			cols.Add (color32);
			cols.Add (color32);

			base.FillGeometry (verts, uvs, cols);
		}


	}
}
