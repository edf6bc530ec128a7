/*
 * Holds a snapshot of a camera's field of view, clip planes, depth and background color. It can be
 * captured from a camera or from another snapshot, and written back to a camera or copied into
 * another snapshot.
 */
using UnityEngine;

namespace TelmeLor {
	public class CameraSettings {
		public float FOV;
		public float NearDrawDist;
		public float FarDrawDist;
		public float Depth;
		public Color BackGroundColor;
		
		/// <summary>
		/// Captures the same five values that SetSettings(Camera) reads.
		/// </summary>
		public CameraSettings ( Camera camRef ) {
			FOV = camRef.fieldOfView;
			NearDrawDist = camRef.nearClipPlane;
			FarDrawDist = camRef.farClipPlane;
			Depth = camRef.depth;
			BackGroundColor = camRef.backgroundColor;
		}

		public void AssignSettings(Camera camRef) {
			camRef.fieldOfView = FOV;
			camRef.nearClipPlane = NearDrawDist;
			camRef.farClipPlane = FarDrawDist;
			camRef.depth = Depth;
			camRef.backgroundColor = BackGroundColor;
		}
		
		/// <summary>
		/// Copies this instance's values into camSetRef, the reverse of
		/// SetSettings(CameraSettings).
		/// </summary>
		public void AssignSettings ( CameraSettings camSetRef ) {
			camSetRef.FOV = FOV;
			camSetRef.NearDrawDist = NearDrawDist;
			camSetRef.FarDrawDist = FarDrawDist;
			camSetRef.Depth = Depth;
			camSetRef.BackGroundColor = BackGroundColor;
	 	}
	

		
		public void LerpFOV ( Camera fromCam , Camera toCam , float lerpSpeed ) {
		}
		
		public void SetSettings(Camera camRef) {
			FOV = camRef.fieldOfView;
			NearDrawDist = camRef.nearClipPlane;
			FarDrawDist = camRef.farClipPlane;
			Depth = camRef.depth;
			BackGroundColor = camRef.backgroundColor;
		}
		
		public void SetSettings(CameraSettings camSetRef) {
			FOV = camSetRef.FOV;
			NearDrawDist = camSetRef.NearDrawDist;
			FarDrawDist = camSetRef.FarDrawDist;
			Depth = camSetRef.Depth;
			BackGroundColor = camSetRef.BackGroundColor;
		}
	}
}
