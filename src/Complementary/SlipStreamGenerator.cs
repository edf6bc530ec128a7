/*
 * Singleton that keeps track of live slip-stream objects in two lists and removes them. It can
 * remove one object at a time, returning it to RecycleManager's pool, or destroy all of them at
 * once. InitOnce creates both lists, so it must run before DestroyCurrent or CleanAllCurrent.
 */
using UnityEngine;
using TelmeLor.Framework;
using System.Collections.Generic;

namespace TelmeLor.Complementary
{
	public class SlipStreamGenerator : TelmeLor.SingletonMonoBase<SlipStreamGenerator>
	{
		public List<SlipStreamObject> currentObjList;
		public List<SlipStreamObject> visualObjList;

		private float currentAngle;

		private float theta = 70.0f;
		private float thetaIncrement = 0.1f;
		private float speed = 10.0f;

		public override void InitOnce()
		{	
			if(isInitOnceDone == false)
			{
				DebugConsole.Log("[SlipStreamGenerator] InitOnce");
				
				currentObjList = new List<SlipStreamObject>();
				visualObjList = new List<SlipStreamObject>();
			}
			base.InitOnce();
		}
		/// <summary>
		/// Removes the object from whichever lists hold it and marks it unused, which resets its
		/// tint to white. It is despawned even if it was in neither list.
		/// </summary>
		public void DestroyCurrent(SlipStreamObject currentObj)
		{
			if(currentObjList.Contains(currentObj))
			{
				currentObjList.Remove(currentObj);
			}
			if(visualObjList.Contains(currentObj))
			{
				visualObjList.Remove(currentObj);
			}
			currentObj.SetIsUsed(false);
			RecycleManager.Despawn(currentObj.gameObject);
		}
		/// <summary>
		/// Objects here are destroyed rather than despawned, so they do not go back to the recycle
		/// pool.
		/// </summary>
		public void CleanAllCurrent()
		{
			foreach(SlipStreamObject e in currentObjList)
			{
				Destroy(e.gameObject);
			}
			foreach(SlipStreamObject e in visualObjList)
			{
				Destroy(e.gameObject);
			}
			currentObjList.Clear();
			visualObjList.Clear();
		}
	}
}
