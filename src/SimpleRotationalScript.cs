using UnityEngine;

	public class SimpleRotationalScript : MonoBehaviour 
	{
		public float angleOfRot;
		public bool enableFreeRot = false;
		bool rotDir;
		public bool rotateAroundX;
		public bool getEulerPerFrame;
		public bool noInitialRotate;

		Vector3 _tempEuler;
		Vector3 _forward;
		Vector3 _up;
		
		void Start () 
		{
			_tempEuler = transform.eulerAngles;
			// Picks a random start roll between 0 and 180 degrees, so copies of the object do not
			// line up.
			if (!noInitialRotate) {
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, UnityEngine.Random.Range(0.0f, 180.0f));
			}
		}
		
		void Update () 
		{
			if(!enableFreeRot)
			{
				return;
			}

			if(getEulerPerFrame)
			{
				// Re-reading the angles each frame lets rotation applied elsewhere be kept, not
				// overwritten.
				_tempEuler = transform.eulerAngles;
			}

			if(angleOfRot == 0)
			{return;}
				
			if(!rotateAroundX)
			{
				_tempEuler.z += angleOfRot*Time.deltaTime;
				// Euler angles are applied as a local rotation, while they were read in world
				// space.
				transform.localRotation = Quaternion.Euler(_tempEuler);
			}
			else
			{
				_tempEuler.y += angleOfRot*Time.deltaTime;
				transform.localRotation = Quaternion.Euler(_tempEuler);
			}
		}
		
		public void ManualUpdate(float deltaTime)
		{
			if(!rotateAroundX)
			{
				// transform.Rotate defaults to local space, so passing a world axis here mixes
				// spaces unless the object is unrotated.
				transform.Rotate(transform.forward, angleOfRot*deltaTime);
			}
			else
			{
				transform.Rotate(transform.up, angleOfRot*deltaTime);
			}
		}
}
