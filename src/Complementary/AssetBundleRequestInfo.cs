/*
 * Holds a resource ID, a requested type and one of two callback shapes; Cleanup clears both
 * callbacks.
 */
using UnityEngine;
using System;


namespace TelmeLor.Complementary
{
	public class AssetBundleRequestInfo
	{
		public string resourceID;
		public Type type;
		public Action<UnityEngine.Object, string> callBackRef;
		public Action<UnityEngine.Object> callBackReducedRef;
		
		/// <summary>
		/// Sets only callBackRef and leaves callBackReducedRef null; the other constructor does the
		/// reverse, so callers must check which callback is set.
		/// </summary>
		public AssetBundleRequestInfo(string resourceID, System.Type type, Action<UnityEngine.Object, string> callBack)
		{
			this.resourceID			= resourceID;
			this.type				= type;
			this.callBackRef		= callBack;
		}
		
		public AssetBundleRequestInfo(string resourceID, System.Type type, System.Action<UnityEngine.Object> callBack)
		{
			this.resourceID			= resourceID;
			this.type				= type;
			this.callBackReducedRef	= callBack;
		}
		
		public void Cleanup()
		{
			callBackRef				= null;
			callBackReducedRef		= null;
		}
	}
}
