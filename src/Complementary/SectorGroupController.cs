/*
 * Keeps the sectors of one group rotating in line with the group's settings and the obstacle
 * controller's speed. Init must be called first, because it stores the group data, creates the
 * sector list and computes the signed group speed. AddSector and RemoveSector push speeds into
 * each sector and call Refresh, which finds the two sectors whose edges reach furthest in the
 * positive and the negative direction. These two extremes bound the random start-angle range. In
 * FixedToGroup mode the extreme on the side of travel leads each update, and the other sectors
 * copy its angle change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class SectorGroupController
	{
		private GroupData groupData;
		private LazyList<SectorController> sectorControllerList;
		private ObstacleController obstacleController;
		/// <summary>
		/// Signed group speed: its sign is the direction of travel, and it picks the leading sector
		/// in FixedToGroup mode.
		/// </summary>
		private float currentSectorSpeed;
		/// <summary>
		/// Sector with the largest RotateAngle + HalfAngle and sector with the smallest RotateAngle
		/// - HalfAngle; both are null when the group is empty.
		/// </summary>
		private SectorController mostPosSector;
		private SectorController mostNegSector;

		/// <summary>
		/// These properties read groupData directly, so they are usable only after Init.
		/// </summary>
		public float GreenRotateLimitAngle { get { return groupData.greenRotateLimitAngle; } }
		public float ScaleSpeed { get { return groupData.scaleSpeed; } }
		public float ScaleMinAngle { get { return groupData.scaleMinAngle; } }
		public float ScaleMaxAngle { get { return groupData.scaleMaxAngle; } }
		public SectorType Type { get { return groupData.type; } }

		public float GetRotateSpeed (float sign)
		{
			// Example with parent speed 30: UseParentSpeed and sign -1 give -30; AddToParentSpeed
			// with rotateSpeed 10 and sign -1 gives -40; OverrideParentSpeed gives -10.
			switch (groupData.groupRotateOption) {
			case GroupRotateOption.UseParentSpeed:
				return obstacleController.RotateSpeed * sign;
			case GroupRotateOption.AddToParentSpeed:
				return sign * (obstacleController.RotateSpeed + Mathf.Abs (groupData.rotateSpeed));
			case GroupRotateOption.OverrideParentSpeed:
				return sign * Mathf.Abs (groupData.rotateSpeed);
			// An unknown option gives speed 0, and in FixedToGroup mode a zero speed means neither
			// leader branch runs, so nothing rotates.
			default:
				return 0;
			}
		}

		public SectorGroupController ()
		{
		}

		//==============================================================================================
		// Behaviour functions
		//==============================================================================================
		public void Init (GroupData groupData, ObstacleController obstacleController)
		{
			this.obstacleController = obstacleController;
			this.groupData = groupData;
			this.sectorControllerList = new LazyList<SectorController> ();

			// The sign of the configured rotateSpeed sets the initial direction; Unity's
			// Mathf.Sign returns 1 for zero, so a zero setting starts out positive.
			currentSectorSpeed = GetRotateSpeed (Mathf.Sign (groupData.rotateSpeed));
		}

		public void RefreshRotationSpeed ()
		{
			// Keeps the current direction while moving and falls back to the configured sign when
			// stopped. For example, speed -30 under UseParentSpeed with a new parent speed of 40
			// becomes -40.
			currentSectorSpeed = GetRotateSpeed (currentSectorSpeed != 0 ? Mathf.Sign (currentSectorSpeed) : Mathf.Sign (groupData.rotateSpeed));
			for (int i = 0; i < sectorControllerList.count; i++) {
				sectorControllerList.buffer [i].SetRotateSpeed (currentSectorSpeed);
			}
		}

		public void AddSector (SectorController sectorController)
		{
			// The new sector gets the group's current speed and scale speed before it joins the
			// list; Refresh then recomputes the extremes with it included.
			sectorController.SetGroupController (this);
			sectorController.SetRotateSpeed (currentSectorSpeed);
			sectorController.SetScaleSpeed (groupData.scaleSpeed);

			sectorControllerList.Add (sectorController);

			Refresh ();
		}

		public void RemoveSector (SectorController sectorController)
		{
			sectorControllerList.Remove (sectorController);

			// After the last sector is removed, Refresh sets both extremes to null, which disables
			// the random start angle and FixedToGroup updates.
			Refresh ();
		}

		public bool SetRandomAngle (bool isSnap, float snapAngle, out float diffAngle)
		{
			diffAngle = 0;

			// Returns false and leaves the sectors untouched, with diffAngle at 0, when random
			// start is off or the group has no sectors.
			if (!groupData.isRandomStartAngle) {
				return false;
			}

			if (mostPosSector == null || mostNegSector == null) {
				return false;
			}

			float minDiffAngle = 0;
			float maxDiffAngle = 0;

			// Blue keeps the group's edges within -180 to 0 and Orange within 0 to 180. Example
			// for Orange: a lead edge of 30 + 10 gives a max of 140, and a trailing edge of -10 -
			// 5 gives a min of 15. Other types leave both at 0.
			switch (groupData.type) {
			case SectorType.Blue:
				maxDiffAngle = (0 - (mostPosSector.RotateAngle + mostPosSector.MaxHalfAngle));
				minDiffAngle = (-180 - (mostNegSector.RotateAngle - mostNegSector.MaxHalfAngle));
				break;
			case SectorType.Orange:
				maxDiffAngle = (180 - (mostPosSector.RotateAngle + mostPosSector.MaxHalfAngle));
				minDiffAngle = (0 - (mostNegSector.RotateAngle - mostNegSector.MaxHalfAngle));
				break;
			}

			float maxAngle = maxDiffAngle - minDiffAngle;
			float randomAngle = 0;

			if (isSnap && snapAngle > 0) {
				// The integer Random.Range excludes its top, so with a width of 125 and a snap of
				// 20 it picks 0 to 6 steps, an offset of 0 to 120, and a final diff of 15 to 135.
				randomAngle = UnityEngine.Random.Range (0, Mathf.FloorToInt (maxAngle / snapAngle) + 1) * snapAngle;
			} else {
				// The float Random.Range includes both ends, so any offset from 0 to the full
				// width can occur.
				randomAngle = UnityEngine.Random.Range (0, maxAngle);
			}

			diffAngle = randomAngle + minDiffAngle;

			for (int i = 0; i < sectorControllerList.count; i++) {
				sectorControllerList.buffer [i].SetRotationByDiff (diffAngle);
			}

			return true;
		}

		public float SetDiffAngle (float diffAngle)
		{
			if (!groupData.isRandomStartAngle) {
				return 0;
			}

			// The returned value is the clamped diff minus the requested one. With an allowed
			// range of 15 to 140, a request of 150 returns -10. It is 0 when the request is within
			// range or when either extreme is null. The sectors move by the requested diffAngle as
			// given.
			float oldDiffAngle = diffAngle;

			if (mostPosSector != null && mostNegSector != null) {
				float minDiffAngle = 0;
				float maxDiffAngle = 0;

				switch (groupData.type) {
				case SectorType.Blue:
					maxDiffAngle = (0 - (mostPosSector.RotateAngle + mostPosSector.MaxHalfAngle));
					minDiffAngle = (-180 - (mostNegSector.RotateAngle - mostNegSector.MaxHalfAngle));
					break;
				case SectorType.Orange:
					maxDiffAngle = (180 - (mostPosSector.RotateAngle + mostPosSector.MaxHalfAngle));
					minDiffAngle = (0 - (mostNegSector.RotateAngle - mostNegSector.MaxHalfAngle));
					break;
				}

				oldDiffAngle = Mathf.Clamp (oldDiffAngle, minDiffAngle, maxDiffAngle);
			}

			foreach (SectorController sectorController in sectorControllerList) {
				sectorController.SetRotationByDiff (diffAngle);
			}

			return oldDiffAngle - diffAngle;
		}

		private void Refresh ()
		{
			// The first sector seeds both extremes, and strict comparisons mean that on a tie the
			// earlier sector in the list is kept.
			if (sectorControllerList.count > 0) {
				mostPosSector = sectorControllerList.buffer [0];
				mostNegSector = sectorControllerList.buffer [0];

				float mostPositiveAngle = mostPosSector.RotateAngle + mostPosSector.HalfAngle;
				float mostNegativeAngle = mostNegSector.RotateAngle - mostNegSector.HalfAngle;

				for (int i = 0; i < sectorControllerList.count; i++) {
					SectorController sectorController = sectorControllerList.buffer [i];
					float rotateAngle = sectorController.RotateAngle;
					float halfAngle = sectorController.HalfAngle;

					if (rotateAngle + halfAngle > mostPositiveAngle) {
						mostPositiveAngle = rotateAngle + halfAngle;
						mostPosSector = sectorController;
					}

					if (rotateAngle - halfAngle < mostNegativeAngle) {
						mostNegativeAngle = rotateAngle - halfAngle;
						mostNegSector = sectorController;
					}
				}
			} else {
				mostPosSector = null;
				mostNegSector = null;
			}
		}

		//==============================================================================================
		// Updating behaviour functions
		//==============================================================================================
		public void UpdateRotation (float deltaTime)
		{
			// Independent mode lets every sector update on its own. FixedToGroup mode updates only
			// the extreme sector on the side of travel and makes the rest follow it.
			switch (groupData.sectorRotateOption) {
			case SectorRotateOption.Independent:
				{
					for (int i = 0; i < sectorControllerList.count; i++) {
						sectorControllerList.buffer [i].UpdateRotation (deltaTime, obstacleController.CanPassMiddleLine);
					}
					break;
				}
			case SectorRotateOption.FixedToGroup:
				{
					if (currentSectorSpeed > 0 && mostPosSector != null) {
						float oldSectorRotateAngle = mostPosSector.RotateAngle;

						// When the leader's UpdateRotation returns true, the group speed is taken
						// again from the sign of the leader's own RotateSpeed. Every other sector
						// then gets that speed and is shifted by the leader's angle change, so the
						// group moves in lockstep. When it returns false, the other sectors each
						// update on their own.
						if (mostPosSector.UpdateRotation (deltaTime, obstacleController.CanPassMiddleLine)) {
							currentSectorSpeed = GetRotateSpeed (Mathf.Sign (mostPosSector.RotateSpeed));
							float diffAngle = mostPosSector.RotateAngle - oldSectorRotateAngle;

							for (int i = 0; i < sectorControllerList.count; i++) {
								SectorController sectorController = sectorControllerList.buffer [i];
                                if (sectorController == mostPosSector)
                                {
                                    continue;
                                }

                                sectorController.SetRotateSpeed (currentSectorSpeed);
								sectorController.SetRotationByDiff (diffAngle);
							}	
						} else {
							for (int i = 0; i < sectorControllerList.count; i++) {
								SectorController sectorController = sectorControllerList.buffer [i];
								if (sectorController == mostPosSector) {
									continue;
								}
								sectorController.UpdateRotation (deltaTime, obstacleController.CanPassMiddleLine);
							}
						}
					} else if (currentSectorSpeed < 0 && mostNegSector != null) {
						// Same as the positive branch, but led by the most negative sector while
						// the group speed is below zero.
						float oldSectorRotateAngle = mostNegSector.RotateAngle;

						if (mostNegSector.UpdateRotation (deltaTime, obstacleController.CanPassMiddleLine)) {
							currentSectorSpeed = GetRotateSpeed (Mathf.Sign (mostNegSector.RotateSpeed));
							float diffAngle = mostNegSector.RotateAngle - oldSectorRotateAngle;

							for (int i = 0; i < sectorControllerList.count; i++) {
								SectorController sectorController = sectorControllerList.buffer [i];
								if (sectorController == mostNegSector) {
									continue;
								}

								sectorController.SetRotateSpeed (currentSectorSpeed);
								sectorController.SetRotationByDiff (diffAngle);
							}	
						} else {
							for (int i = 0; i < sectorControllerList.count; i++) {
								SectorController sectorController = sectorControllerList.buffer [i];
								if (sectorController == mostNegSector) {
									continue;
								}
								sectorController.UpdateRotation (deltaTime, obstacleController.CanPassMiddleLine);
							}
						}
					}
					break;
				}
			}
		}

		public void UpdateScaleAngle (float deltaTime)
		{
			for (int i = 0; i < sectorControllerList.count; i++) {
				// Scale angles are always updated per sector, whatever the rotate option.
				sectorControllerList.buffer [i].UpdateScaleAngle (deltaTime);
			}
		}
	}

}
