/*
 * Merges the geometry of its registered widgets into one hidden draw-call object that follows the
 * root's transform, in edit mode as well as play mode. Each LateUpdate records whether the root
 * moved, refreshes its world-to-local matrix, syncs the layer, and asks every enabled widget to
 * update; any change marks an existing draw call dirty. A dirty, missing or freshly enabled draw
 * call is refilled by writing all widget geometry into shared buffers and submitting them, after
 * which the buffers are cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor;


namespace TelmeLor.Framework
{
	[ExecuteInEditMode]
	public class WidgetPackerRoot : MonoBehaviourBase
	{
		[HideInInspector]
		public PackedDrawCall dc;

		public Material material;

		public bool useNormal;
		public List<PackableWidget> widgets;

		[HideInInspector]
		public Matrix4x4 worldToLocal = Matrix4x4.identity;

		GameObject _cachedGo;

		public GameObject CachedGameObject {
			get {
				if (_cachedGo == null)
					_cachedGo = gameObject;
				return _cachedGo;
			}
		}

		Transform _cachedTrans;

		public Transform CachedTransform {
			get {
				if (_cachedTrans == null)
					_cachedTrans = transform;
				return _cachedTrans;
			}
		}

		bool _isFullRebuild;




		public bool HasTransformChangedThisFrame {
			get;
			private set;
		}

		/// <summary>
		/// Clears Unity's hasChanged flag, so each move is reported once.
		/// </summary>
		bool HasTransformChanged ()
		{
			if (CachedTransform.hasChanged) {
				_cachedTrans.hasChanged = false;
				return true;
			}
			return false;
		}

		int _cachedLayer = -1;
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				_cachedGo = gameObject;
				_cachedTrans = transform;

				_cachedLayer = _cachedGo.layer;

				if (widgets == null)
					widgets = new List<PackableWidget> ();
			}
			base.InitOnce();
		}
		
		public override void Init ()
		{
			base.Init ();
		}

		public override void Cleanup ()
		{
			_verts.Release ();
			_norms.Release ();
			_tans.Release ();
			_uvs.Release ();
			_cols.Release ();
			base.Cleanup ();
		}


		void OnEnable ()
		{
			_isFullRebuild = true;
		
			if (dc != null) {
				dc.gameObject.SetActive (true);
			}
		}
		
		void OnDisable ()
		{
			
			if (dc != null) {
				dc.gameObject.SetActive (false);
			}
		}
		
		void OnDestroy ()
		{
			if (dc != null) {
				// Destroy is deferred and only valid in play mode, so edit mode needs
				// DestroyImmediate.
				if (Application.isPlaying)
					GameObject.Destroy (dc.gameObject);
				else
					GameObject.DestroyImmediate (dc.gameObject);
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

		LazyList<Vector3> _verts = new LazyList<Vector3> ();
		LazyList<Vector3> _norms = new LazyList<Vector3> ();
		LazyList<Vector4> _tans = new LazyList<Vector4> ();
		LazyList<Vector2> _uvs = new LazyList<Vector2> ();
		LazyList<Color32> _cols = new LazyList<Color32> ();

		void LateUpdate ()
		{
			// Order matters: widgets read HasTransformChangedThisFrame and worldToLocal during
			// UpdateWidgets, so both are set first.
			HasTransformChangedThisFrame = HasTransformChanged ();
			UpdateMatrix ();
			UpdateLayer ();
			UpdateWidgets ();
			if (_isFullRebuild || dc == null || dc.isDirty) {
				FillDrawCall ();
			}
			UpdateDrawCall ();
			// A full rebuild is requested only on enable and lasts for one frame.
			_isFullRebuild = false;

		}


		void UpdateMatrix ()
		{
			worldToLocal = CachedTransform.worldToLocalMatrix;
		}
		
		void UpdateLayer ()
		{
			if (_cachedLayer != CachedGameObject.layer) {
				
				_cachedLayer = CachedGameObject.layer;
				if (dc != null) {
					dc.gameObject.layer = _cachedLayer;
				}
			}
		}

		void UpdateWidgets ()
		{
			bool anyChanged = false;
			for (int i = 0; i < widgets.Count; i++) {
				if (widgets [i].enabled && widgets [i].UpdateGeometry (this)) {
					anyChanged = true;
				}
			}
			
			if (anyChanged && dc != null) {
				dc.isDirty = true;
			}
		}

		void FillDrawCall ()
		{
			if (dc == null) {
				CreateDrawCall ();
			}

			// With no material no draw call can be created, so nothing is drawn.
			if (dc == null)
				return;

			dc.isDirty = false;

			for (int i = 0; i < widgets.Count; i++) {
				// Every listed widget is written, not just the changed ones, because the buffers
				// are cleared after each submit.
				if(useNormal)
					widgets [i].WriteToBuffers (_verts, _uvs, _cols, _norms, _tans);
				else
					widgets [i].WriteToBuffers (_verts, _uvs, _cols, null, null);
			}

			SubmitDrawCall ();
		}

		void CreateDrawCall ()
		{
			if (material != null) {
				var go = new GameObject ("_DrawCall_" + material.name);
				// Hidden in the hierarchy and not saved with the scene.
				go.hideFlags = HideFlags.HideAndDontSave;
				go.layer = CachedGameObject.layer;
				dc = go.AddComponent<PackedDrawCall> ();
				dc.material = material;
			}
		}

		void SubmitDrawCall ()
		{
			dc.Set (_verts, useNormal ? _norms : null, useNormal ? _tans : null, _uvs, _cols);
			_verts.Clear (false);
			_norms.Clear (false);
			_tans.Clear (false);
			_uvs.Clear (false);
			_cols.Clear (false);
		}

		void UpdateDrawCall ()
		{
			if (dc != null) {
				var trans = dc.transform;
				var t = CachedTransform;
				trans.position = t.position;
				trans.rotation = t.rotation;
				// The draw-call object is created without a parent, so the root's world scale is
				// copied as its local scale.
				trans.localScale = t.lossyScale;
			}
		}

		/// <summary>
		/// Lets widgets force a refill on the next LateUpdate.
		/// </summary>
		public void SetDirty ()
		{
			if (dc != null)
				dc.isDirty = true;
		}
	}
}
