/*
 * Batches asynchronous loads of assets from one asset bundle and reports when all have finished.
 * Callers queue requests with DoRequest before Activate. StartRequests then loads the named bundle
 * through ResourceManager, and once it arrives asyncStart issues one LoadAsync per queued request.
 * Each frame ResourceManager calls UpdateRequestStatus, which checks the loads only when the
 * holder is active and at least one load exists. When every load is done, DoCallBacks hands each
 * asset to its callback, fires the final callback and then unloads the bundle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TelmeLor.Complementary
{
	public class FCRequestHolder
	{
		/// <summary>
		/// Holds the live loads in issue order. It stays empty until the bundle has arrived, which
		/// keeps UpdateRequestStatus from reporting done before anything was loaded.
		/// </summary>
		List<AssetBundleRequest> _requests;
		Dictionary<AssetBundleRequest, Action<UnityEngine.Object>> _reqCallBacks;
		Dictionary<AssetBundleRequest, Action<UnityEngine.Object, string>> _reqCallBacksWithRef;
		List<AssetBundleRequestInfo> _requestInfo;
		bool _isDone;
		AssetBundle _bundleRef;
		Action _finalCallback;
		bool _active;
		bool _isStarted;
		string _bundleName;
		
		public FCRequestHolder ()
		{
			_requests = new List<AssetBundleRequest>();
			_reqCallBacks = new Dictionary<AssetBundleRequest, Action<UnityEngine.Object>>();
			_reqCallBacksWithRef = new Dictionary<AssetBundleRequest, Action<UnityEngine.Object, string>>();
			_isDone = false;
			_finalCallback = null;
			_active = false;
			_bundleRef = null;
			_isStarted = false;
		}
		
		public FCRequestHolder(AssetBundle bundleRef, Action finalCallback)
		{
			_requests = new List<AssetBundleRequest>();
			_reqCallBacks = new Dictionary<AssetBundleRequest, Action<UnityEngine.Object>>();
			_reqCallBacksWithRef = new Dictionary<AssetBundleRequest, Action<UnityEngine.Object, string>>();
			_requestInfo = new List<AssetBundleRequestInfo>();
			_isDone = false;
			_finalCallback = finalCallback;
			_active = false;
			_bundleRef = bundleRef;
			_isStarted = false;
		}
		
		public FCRequestHolder(string bundleName, Action finalCallback)
		{
			_requests = new List<AssetBundleRequest>();
			_reqCallBacks = new Dictionary<AssetBundleRequest, Action<UnityEngine.Object>>();
			_reqCallBacksWithRef = new Dictionary<AssetBundleRequest, Action<UnityEngine.Object, string>>();
			_requestInfo = new List<AssetBundleRequestInfo>();
			_isDone = false;
			_finalCallback = finalCallback;
			_active = false;
			_bundleName = bundleName;
			_isStarted = false;
		}
		
		public bool AllRequestsDone()
		{
			return _isDone;
		}
		
		public void Activate()
		{
			if(_active)
				return;
			
			_active = true;
		}
		
		public bool IsActive()
		{
			return _active;
		}
		
		public void StartRequests()
		{
			if(_isStarted)
				return;
			
			SingletonMonoBase<ResourceManager>.Instance.LoadAssetBundleUsingWWW(_bundleName, asyncStart);
			_isStarted = true;
		}
		
		/// <summary>
		/// Runs when the WWW load finishes. The bundle is looked up by name because the coroutine
		/// registers it in ResourceManager just before calling back.
		/// </summary>
		void asyncStart()
		{
			_bundleRef = SingletonMonoBase<ResourceManager>.Instance.GetBundle(_bundleName);
			
			for(int i = 0; i < _requestInfo.Count; i++)
			{
				activateRequest(_requestInfo[i]);
			}
		}
		
		public bool IsStarted()
		{
			return _isStarted;
		}
		
		public void UpdateRequestStatus()
		{
			if(_isDone || !_active)
				return;
			
			if(_requests.Count == 0)
				return;
			
			// This is the AND of every load's isDone. With three loads where one is still running,
			// the holder stays not done and is checked again next frame.
			bool l_isDone = true;
			for(int i = 0; i < _requests.Count; i++)
			{
				l_isDone &= _requests[i].isDone;
			}
			_isDone = l_isDone;
			
			if(_isDone)
				DoCallBacks();
			
			PrintProgress();
		}
		
		public void DoCallBacks()
		{
			foreach(var key in _reqCallBacks.Keys)
			{
				if(_reqCallBacks[key] != null)
					_reqCallBacks[key](key.asset);
			}
			
			foreach(var key in _reqCallBacksWithRef.Keys)
			{
				if(_reqCallBacksWithRef[key] != null)
					_reqCallBacksWithRef[key](key.asset, key.asset != null ? key.asset.name : null);
			}
			
			if(_finalCallback != null)
				_finalCallback();
			
			for(int i = 0 ; i < _requestInfo.Count; i++)
			{
				_requestInfo[i].Cleanup();	
			}
			
			// Unload(false) frees the bundle's own data but keeps alive the assets already handed
			// to callbacks. UnloadUnusedAssets then clears anything no longer referenced.
			SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle(_bundleName, false);
			Resources.UnloadUnusedAssets();
		}
		
		public float PrintProgress()
		{
			if(!_active)
				return 0;
			
			float l_totalProgress;
			float l_prog = 0;
			
			for(int i = 0; i < _requests.Count; i++)
			{
				l_prog += _requests[i].progress;
			}
			
			// Gives the mean progress as a percentage: loads at 0.5, 1 and 0 give 1.5 / 3 = 0.5,
			// returned as 50.
			l_totalProgress = l_prog / _requests.Count;
			return l_totalProgress * 100;
		}
		
		public void DoRequest(string resourceId, System.Type type, Action<UnityEngine.Object> callback)
		{
			// Requests can be queued only before Activate; later calls are dropped without notice.
			if(_active)
				return;
			
			AssetBundleRequestInfo info = new AssetBundleRequestInfo(resourceId, type, callback);
			_requestInfo.Add(info);
		}
		
		public void DoRequest(string resourceId, System.Type type, Action<UnityEngine.Object, string> callback)
		{
			if(_active)
				return;
			
			AssetBundleRequestInfo info = new AssetBundleRequestInfo(resourceId, type, callback);
			_requestInfo.Add(info);
		}
		
		void activateRequest(AssetBundleRequestInfo info)
		{
			AssetBundleRequest req = _bundleRef.LoadAsync(info.resourceID, info.type);
			_requests.Add(req);
			
			// A request whose info carries callBackRef goes to the two-argument table, which also
			// receives the asset's name. Otherwise callBackReducedRef goes to the one-argument
			// table.
			if(info.callBackRef != null)
			{
				_reqCallBacksWithRef.Add(req, info.callBackRef);
			}else{
				_reqCallBacks.Add(req, info.callBackReducedRef);	
			}
		}
	}
}
