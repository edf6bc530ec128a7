/*
 * Editor-side view of one collectible. InitOnce gathers the tintable materials of the listed
 * renderers. Refresh colours them by the collectible's SectorType and places the object on a
 * circle from its angle and radius offset. SetCollectibleData swaps the data and refreshes, and
 * OnDestroy reports to destroyCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Complementary;
using TelmeLor.Framework;

namespace TelmeLor.Tools.Complementary
{
	[ExecuteInEditMode]
	public class CollectibleEditorData : MonoBehaviourBase
	{
		public Renderer[] renderers;
		public Color blueCollectibleColor;
		public Color orangeCollectibleColor;
		public CollectibleData collectibleData;

		[HideInInspector]
		public int oldLayerNum;

		[HideInInspector]
		public int oldGroupNum;

		// Callback
		public System.Action <CollectibleEditorData> destroyCallback;
		public System.Action <CollectibleEditorData> duplicateCallback;
		public System.Action <CollectibleEditorData> changeCallback;

		List <Material> matList;

		public override void InitOnce ()
		{
			if (!isInitOnceDone)
			{
				matList = new List<Material> ();

				foreach (Renderer renderer in renderers)
				{
					// Reading renderer.material gives each renderer its own material instance, so
					// tinting one collectible leaves others sharing the asset unchanged.
					if (renderer.material.HasProperty ("_Color"))
					{
						matList.Add (renderer.material);
					}
				}
			}

			base.InitOnce ();
		}

		public override void Init ()
		{
			// Call base class's function
			base.Init ();
		}

		public override void Cleanup ()
		{
			// Call base class's function
			base.Cleanup ();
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

		public void SetCollectibleData (CollectibleData data)
		{
			collectibleData = data;

			Refresh ();
		}

		public void Refresh ()
		{
			if (gameObject == null)
			{
				return;
			}

			// Color
			switch (collectibleData.type)
			{
				case SectorType.Blue:
				{
					foreach (Material mat in matList)
					{
						mat.color = blueCollectibleColor;
					}

					break;
				}

				case SectorType.Orange:
				{
					foreach (Material mat in matList)
					{
						mat.color = orangeCollectibleColor;
					}

					break;
				}

				case SectorType.Green:
				{
					foreach (Material mat in matList)
					{
						mat.color = Color.black;
					}

					break;
				}
			}

			// Position
			float angle = (collectibleData.rotateAngle + 90) * Mathf.Deg2Rad;
						
			float r = collectibleData.radiusOffset + 10;
			
			transform.position = new Vector3 (r * Mathf.Cos (angle), 
			                                  r * Mathf.Sin (angle), 
			                                  transform.position.z);
		}
		
		protected override void OnDestroy ()
		{
			if (destroyCallback != null)
			{
				destroyCallback (this);
			}
			
			base.OnDestroy ();
		}
	}
}
