/*
 * Builds one layer of sectors inside an obstacle, all at the same z distance, and judges whether
 * the blue and orange players got through it. Init with layer data resets the layer and creates
 * one sector per data entry through createCallback. It parents each sector under the obstacle,
 * records which colours appear and reports each sector to the obstacle controller. CheckPass tests
 * the player positions against the sectors and sets the pass flags; a colour the layer lacks
 * counts as passed. RecycleSectors and PlayPassEffect end the layer's use, and both leave the list
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class SectorLayerController
	{
		private LayerData layerData;
		private ObstacleController obstacleController;
		public List<SectorController> sectorControllerList;

		private bool hasBlue;
		private bool hasOrange;
		private bool hasGreen;

		public int originOrder;

		public bool BluePassed { get; private set; }

		public bool OrangePassed { get; private set; }

		public bool IsPassGreen { get; private set; }

		public float ZOffset { get { return layerData.distToFirst; } }

		public SectorType type {
			get {
				// A layer with any green sector, or with both blue and orange, reports Green; a
				// layer with no sectors reports None.
				if (hasGreen || (hasBlue && hasOrange)) {
					return SectorType.Green;
				} else {
					if (hasBlue) {
						return SectorType.Blue;
					} else if (hasOrange) {
						return SectorType.Orange;
					}
				}
				return SectorType.None;
			}
		}

		public SectorLayerController ()
		{
			sectorControllerList = new List<SectorController> ();
			// The parameterless Init only clears the list and flags; layer data is assigned in the
			// other Init.
			Init ();
		}

		public void Init ()
		{
			sectorControllerList.Clear ();
			hasBlue = false;
			hasOrange = false;
			hasGreen = false;

			BluePassed = false;
			OrangePassed = false;
		}

		public void Init (LayerData layerData, ObstacleController obstacleController, 
			Texture2D blueTex, Texture2D orangeTex, Texture2D greenTex, Texture2D maskTex, Func<SectorController> createCallback)
		{
			// Starts each build from an empty list and cleared colour and pass flags.
			Init ();

			this.layerData = layerData;
			this.obstacleController = obstacleController;

			for (int i = 0; i < this.layerData.sectorDataList.count; i++) {
				SectorController sectorController = createCallback ();
				// InitOnce runs before Init on every newly created sector, and the parent is set
				// before localPosition so that the z offset distToFirst is measured from the
				// obstacle.
				sectorController.InitOnce ();
				sectorController.Init (blueTex, orangeTex, greenTex, maskTex);
				sectorController.transform.parent = obstacleController.transform;
				sectorController.transform.localPosition = new Vector3 (0, 0, this.layerData.distToFirst);
				sectorController.transform.localScale = new Vector3 (1, 1, 1);
				sectorController.SetSectorData (this.layerData.sectorDataList.buffer [i]);

				switch (this.layerData.sectorDataList.buffer [i].type) {
				case SectorType.Blue:
					this.hasBlue = true;
					break;
				case SectorType.Orange:
					this.hasOrange = true;
					break;
				case SectorType.Green:
					this.hasGreen = true;
					break;
				}
                sectorControllerList.Add(sectorController);
                // The obstacle controller is told about each sector only after the sector is fully
                // set up and stored in the list.
                this.obstacleController.OnCreateSector(sectorController);
			}
		}

		public void UpdateSectorVisual (float gradient)
		{
			for (int i = 0; i < sectorControllerList.Count; i++) {
				sectorControllerList [i].SetGradient (gradient);
			}
		}

		public void SetFirst ()
		{
			for (int i = 0; i < sectorControllerList.Count; i++) {
				sectorControllerList [i].SetFirst ();
			}
		}

		public void CheckPass (ref Vector3 bluePlayerPosition, ref Vector3 orangePlayerPosition)
		{
			for (int i = 0; i < sectorControllerList.Count; i++) {
				SectorController sectorController = sectorControllerList [i];

				switch (sectorController.Type) {
				case SectorType.Blue:
					{
						// Blue sectors test only the blue player's position and orange sectors
						// only the orange one. Green sectors require both positions inside the
						// same sector.
						if (sectorController.IsPointInSector (ref bluePlayerPosition)) {
							BluePassed = true;
							// IsPassGreen ends up reflecting the last sector in list order that
							// the players were inside.
							IsPassGreen = false;
							sectorController.isPassed = true;
						}
						break;
					}
				case SectorType.Orange:
					{
						if (sectorController.IsPointInSector (ref orangePlayerPosition)) {
							OrangePassed = true;
							IsPassGreen = false;
							sectorController.isPassed = true;
						}
						break;
					}
				case SectorType.Green:
					{
						if (sectorController.IsPointInSector (ref orangePlayerPosition) && sectorController.IsPointInSector (ref bluePlayerPosition)) {
							BluePassed = true;
							OrangePassed = true;
							IsPassGreen = true;
							sectorController.isPassed = true;
						}
						break;
					}
				}
			}

			// A missing colour counts as passed: for an orange-only layer, BluePassed becomes true
			// however the blue player moved.
			if (!hasBlue && !hasGreen) {
				BluePassed = true;
			} 

			if (!hasOrange && !hasGreen) {
				OrangePassed = true;
			}
		}

		public void RecycleSectors ()
		{
			for (int i = 0; i < sectorControllerList.Count; i++) {
				SectorController sectorController = sectorControllerList [i];
				// Skips entries whose Unity objects are already gone; each remaining sector is
				// unparented and cleaned up before being handed back to RecycleManager.
				if (sectorController != null && sectorController.gameObject != null) {
					sectorController.transform.parent = null;
					sectorController.Cleanup ();
					RecycleManager.Despawn (sectorController.gameObject);
				}
			}

			sectorControllerList.Clear ();
		}

		public void PlayPassEffect ()
		{
			for (int i = 0; i < sectorControllerList.Count; i++) {
				SectorController sectorController = sectorControllerList [i];
				if (sectorController != null && sectorController.gameObject != null) {
					if (sectorController.isPassed) {
						// Passed sectors move under the gameplay camera to play their effect, and
						// the other sectors are recycled; in both cases the list is then cleared.
						sectorController.transform.parent = StageController.Instance.GameplayCamera.transform;
						sectorController.PlayPassEffect ();
					} else {
						sectorController.transform.parent = null;
						sectorController.Cleanup ();
						RecycleManager.Despawn (sectorController.gameObject);
					}
				}
			}

			sectorControllerList.Clear ();
		}

	}
}
