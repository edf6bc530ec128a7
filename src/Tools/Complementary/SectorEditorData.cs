namespace TelmeLor.Tools.Complementary
{
	using UnityEngine;
	using System;
	using TelmeLor.Tools.Framework;
	using TelmeLor.Complementary;

	/// <summary>
	/// Sector editor data is the data for sector gameobject. In the scene,
	/// it has its own script and visual. It's used as a visualization helper
	/// in editor scene.
	/// </summary>
	[ExecuteInEditMode]
	public class SectorEditorData : MonoBehaviourBase
	{
		public Texture2D blueSectorTexture;
		public Texture2D orangeSectorTexture;
		public Texture2D greenSectorTexture;
		
		public Color blueSectorOutlineColor;
		public Color orangeSectorOutlineColor;
		public Color greenSectorOutlineColor;

		public Renderer visual;

		public SectorData sectorData;

		[HideInInspector]
		public int oldLayerNum;
		[HideInInspector]
		public int oldGroupNum;

		public Action<SectorEditorData> destroyCallback;
		public Action<SectorEditorData> duplicateCallback;
		public Action<SectorEditorData> changeCallback;

		private Material mat0;


		/// <summary>
		/// Half the angle.
		/// </summary>
		public float HalfAngle
		{
			get {
				return sectorData.angle * 0.5f;
			}
		}


		/// <summary>
		/// Raises the destroy event.
		/// If a destroy callback method assigned, it's called.
		/// </summary>
		protected override void OnDestroy()
		{
			// Frees the material instance taken from the renderer before telling listeners.
			DestroyImmediate(mat0);
			if (null != destroyCallback) {
				destroyCallback(this);
			}
			base.OnDestroy();
		}

		
		/// <summary>
		/// Initializes the once.
		/// </summary>
		public override void InitOnce()
		{
			// The material is read only once, so repeated init calls reuse the same instance.
			if (false == isInitOnceDone) {
				mat0 = visual.renderer.materials[0];
			}
			base.InitOnce();
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public override void Init()
		{
			base.Init();
		}
		
		/// <summary>
		/// Cleanup this instance.
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
		}


		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		protected virtual void Update()
		{	
		}

		
		/// <summary>
		/// Sets the sector data.
		/// </summary>
		/// <param name="data">Data.</param>
		public void SetSectorData(SectorData data)
		{
			sectorData = data;
			Refresh();
		}
		
		/// <summary>
		/// Refresh this instance by its data.
		/// </summary>
		public void Refresh()
		{
			// Called from data code that may outlive the object.
			if (null == gameObject) {
				return;
			}

			// Refresh the texture
			switch (sectorData.type) {
			case SectorType.Blue:
				mat0.mainTexture = blueSectorTexture;
				break;
			case SectorType.Orange:
				mat0.mainTexture = orangeSectorTexture;
				break;
			case SectorType.Green:
				mat0.mainTexture = greenSectorTexture;
				break;
			}

			// The shader receives the half angle both as a cosine and in radians; e.g. a 90 degree
			// sector sends cos 45° ≈ 0.707 and 0.785.
			float angleCos 				= Mathf.Cos(Mathf.Deg2Rad * HalfAngle);			
			mat0.SetFloat("_AngleCos", angleCos);
			mat0.SetFloat("_Angle", Mathf.Deg2Rad * HalfAngle);

			transform.localRotation	= Quaternion.Euler(new Vector3(
				0, 0, sectorData.rotateAngle
			));
		}
	}
}
