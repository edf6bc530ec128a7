/*
 * Base widget that builds a small vertex, UV and colour mesh in its packer root's space and keeps
 * it for the root to merge. Each frame the root calls UpdateGeometry. That call refreshes the
 * widget-to-root matrix when either transform moved, lets UpdateChanged decide whether the
 * geometry is stale, and refills it through the FillGeometry override. The root later copies the
 * stored geometry into its shared buffers through WriteToBuffers. Colour changes and detected
 * moves set _changed, so the next update rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor;

namespace TelmeLor.Framework
{
	public class PackableWidget : MonoBehaviourBase
	{
		public float order;


		WidgetPackerRoot root;

		GameObject _cachedGo;
		bool _isCachedGoSet;
		public GameObject CachedGameObject {
			get {
				if (!_isCachedGoSet) {
					_cachedGo = gameObject;
					_isCachedGoSet = true;
				}
				return _cachedGo;
			}
		}


		bool _isCachedTransSet;
		Transform _cachedTrans;
		public Transform CachedTransform {
			get {
				if (!_isCachedTransSet) {
					_cachedTrans = transform;
					_isCachedTransSet = true;
				}
				return _cachedTrans;
			}
		}

		Matrix4x4 _localToRoot;
		bool _relativeTransformChangedThisFrame;

		bool HasTransformChanged ()
		{
			// Reading the flag clears Unity's hasChanged, so only the first check after a move
			// reports true.
			if (CachedTransform.hasChanged) {
				_cachedTrans.hasChanged = false;
				return true;
			}
			return false;
		}

		[SerializeField]
		protected Color color = new Color (1, 1, 1, 1);
		public Color Color {
			get {
				return color;
			}
			set {
				if (color != value) {
					color = value;
					_changed = true;
				}
			}
		}

		protected Color32 color32 = new Color32 (255, 255, 255, 255);

		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				_cachedGo = gameObject;
				_cachedTrans = transform;
				_isCachedGoSet = true;
				_isCachedTransSet = true;
			}
			base.InitOnce();
		}
		
		// Use this for initialization
		public override void Init ()
		{
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			geometry.Release ();
			base.Cleanup ();
		}

		protected virtual void OnEnabled ()
		{
			_changed = true;
			// Re-registers only with a root already known from an earlier UpdateGeometry.
			if (root != null)
				root.widgets.Add (this);
		}

		protected virtual void OnDisabled ()
		{
			if (root != null) {
				root.widgets.Remove (this);
				root.SetDirty ();
			}
		}

		void OnDestroy ()
		{
			if (root != null) {
				root.widgets.Remove (this);
				root.SetDirty ();
			}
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

		protected bool _changed;

		PackableGeometry geometry = new PackableGeometry ();

		/// <summary>
		/// Returns whether the root must rebuild its draw call. It is true for fresh non-empty
		/// geometry. When the refill is empty, it returns whether geometry existed before, so a
		/// widget that became empty still triggers a rebuild.
		/// </summary>
		public bool UpdateGeometry (WidgetPackerRoot root)
		{
			if (root != this.root) {
				// If parenting was changed, we should refresh geometry no matter what
				this.root = root;
				_relativeTransformChangedThisFrame = true;
			} else {
				// HasTransformChanged runs first, so its flag is cleared even when the root also
				// moved.
				_relativeTransformChangedThisFrame = HasTransformChanged () || root.HasTransformChangedThisFrame;
			}
			
			if (_relativeTransformChangedThisFrame) {
				// Maps widget-local vertices into root space by applying local-to-world and then
				// world-to-root.
				_localToRoot = root.worldToLocal * CachedTransform.localToWorldMatrix;
			}
			
			UpdateChanged ();
			
			if (_changed) {
				_changed = false;
				bool pre = geometry.HasVertices;
				
				geometry.Clear ();
				FillGeometry (geometry.verts, geometry.uvs, geometry.cols);
					
				if (geometry.HasVertices) {
					geometry.ApplyTransform (_localToRoot);
					return true;
				} else {
					PostProcessGeometry ();
					return pre;
				}
			}
			
			return false;
		}

		protected Vector3 _oldRelativeMinPoint;
		protected Vector3 _oldRelativeMaxPoint;

		protected virtual void UpdateChanged ()
		{
			if(_relativeTransformChangedThisFrame)
			{
				Transform cachedTransform = CachedTransform;
				Vector3 minPoint = cachedTransform.TransformPoint(-0.5f * cachedTransform.localScale.x, -0.5f * cachedTransform.localScale.y, 0f);
				Vector3 maxPoint = cachedTransform.TransformPoint(0.5f * cachedTransform.localScale.x, 0.5f * cachedTransform.localScale.y, 0f);
				
				minPoint = root.worldToLocal.MultiplyPoint3x4(minPoint);
				maxPoint = root.worldToLocal.MultiplyPoint3x4(maxPoint);
				
				// A squared-distance threshold of 0.000001 means a corner must move more than
				// 0.001 root units to count.
				if(Vector3.SqrMagnitude(_oldRelativeMinPoint - minPoint) > 0.000001f || Vector3.SqrMagnitude(_oldRelativeMaxPoint - maxPoint) > 0.000001f)
				{
					_changed = true;
				
					_oldRelativeMinPoint = minPoint;
					_oldRelativeMaxPoint = maxPoint;
				}
			}
		}

		public void WriteToBuffers (LazyList<Vector3> v, LazyList<Vector2> u,
		                            LazyList<Color32> c, LazyList<Vector3> n,LazyList<Vector4> t)
		{
			geometry.WriteToBuffers (v, u, c, n, t);
		}

		public virtual void FillGeometry (LazyList<Vector3> verts, LazyList<Vector2> uvs, LazyList<Color32> cols)
		{
			
		}

		public virtual void PostProcessGeometry ()
		{
			
		}

		/// <summary>
		/// The byte cast truncates, so a channel of 0.5 becomes 127 and 1 becomes 255.
		/// </summary>
		protected void UpdateColor32 ()
		{
			color32.r = (byte)(color.r * 255);
			color32.g = (byte)(color.g * 255);
			color32.b = (byte)(color.b * 255);
			color32.a = (byte)(color.a * 255);
		}


	}
}
