/*
 * Quad widget covering the whole texture, sized by the transform's local scale and centred on the
 * widget origin.
 */
using UnityEngine;
using TelmeLor;

namespace TelmeLor.Framework
{
	public class PackableWidgetQuad : PackableWidget
	{
		public override void FillGeometry (LazyList<Vector3> verts, LazyList<Vector2> uvs, LazyList<Color32> cols)
		{
			Vector2 uvMin = new Vector2 (0, 0);
			Vector2 uvMax = new Vector2 (1, 1);
			
			Vector3 scale = CachedTransform.localScale;
			Vector4 vertSize = new Vector4 (-scale.x * 0.5f, -scale.y * 0.5f, scale.x * 0.5f, scale.y * 0.5f);
			
			
			// Scale (2, 1) gives corners (-1, -0.5) to (1, 0.5), listed bottom-left, top-left,
			// top-right, bottom-right to match the UVs below.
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
