/*
 * Holds inspector-assigned camera and helper references and has no behavior.
 */
using UnityEngine;



namespace TelmeLor.Complementary {
	public class CameraReferences : MonoBehaviourBase {
		public Camera ArtCamera;
		public Camera GameplayCamera;
		public GameObject StarToDragonAnimationHelper;
	}
}
