using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TelmeLor.Framework.Networking
{
	/// <summary>
	/// TelmeLor WWW loader.
	/// </summary>
	public class FCWebRequest : SingletonMonoBase<FCWebRequest>
	{
		#region Delegates

		public delegate void RequestTimeoutDelegate();
		public delegate void ResponseDelegate(WWW wwwObj);

		#endregion

		#region Constants

		#endregion

		#region Properties

		/// <summary>
		/// WWW request time-out
		/// </summary>
		private float _requestTimeout = 5.0f;


		/// <summary>
		/// Raised when Get/Post starts a coroutine and lowered when its response arrives. A timeout
		/// sets it back to 0.
		/// </summary>
		private int _numberOfRequestsInProgress;

		/// <summary>
		/// Number of requests in progress
		/// </summary>
		/// <value>The number of requests in progress.</value>
		public int NumberOfRequestsInProgress
		{
			get { return _numberOfRequestsInProgress; }
		}

		/// <summary>
		/// Request time-out timer for WWW
		/// </summary>
		private GeneralTimer _requestTimer;

		/// <summary>
		/// On Request time-out delegate
		/// </summary>
		public RequestTimeoutDelegate OnTimeout;
		#endregion

		#region Init/Update/Cleanup

		/// <summary>
		/// Init just once (only executed once per application session)
		/// </summary>
		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				// One timer serves every request, so starting or stopping it for one request also
				// affects the countdown of the others still pending.
				_requestTimer = new GeneralTimer(true);
			}
			
			base.InitOnce();
		}

		/// <summary>
		/// Init (can be executed multiple times per application session)
		/// </summary>
		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start()
		{
			base.Start();
		}
		#endregion

		#region My Methods

		/// <summary>
		/// HTTP Request: GET
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="callback">On Get complete</param>
		public void Get(string url, ResponseDelegate callback)
		{
			_numberOfRequestsInProgress++;
			// Coroutines run on the singleton so that StopAllCoroutines in StopAllRequests can
			// cancel them.
			Instance.StartCoroutine(WWWGetRoutine(url, callback));
		}
		
		/// <summary>
		/// HTTP Request: POST
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="postData">Post data.</param>
		/// <param name="callback">On Post complete</param>
		public void Post(string url, string postData, ResponseDelegate callback)
		{
			_numberOfRequestsInProgress++;
			Instance.StartCoroutine(WWWPostRoutine(url, postData, callback));
		}

		/// <summary>
		/// HTTP Request: POST
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="postData">Post data.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="callback">On Post complete</param>
		public void Post(string url, string postData, Dictionary<string, string> headers, ResponseDelegate callback)
		{
			_numberOfRequestsInProgress++;
			Instance.StartCoroutine(WWWPostRoutine(url, postData, headers, callback));
		}
		
		/// <summary>
		/// HTTP Request: POST (with WWWForm)
		/// </summary>
		public void Post(string url, WWWForm form, ResponseDelegate callback)
		{
			_numberOfRequestsInProgress++;
			Instance.StartCoroutine(WWWPostRoutine(url, form, callback));
		}
		
		/// <summary>
		/// Stop all HTTP requests
		/// </summary>
		private void StopAllRequests()
		{
			// A timeout cancels every request in flight, not just the slow one. Their callbacks
			// never run, so the count is zeroed to match.
			_numberOfRequestsInProgress = 0;

			// Stop all coroutines
			StopAllCoroutines();

			// Call on timeout ?
			if (OnTimeout != null)
				OnTimeout();
		}



		/// <summary>
		/// HTTP Request (GET) routine
		/// </summary>
		/// <returns>The GET routine.</returns>
		/// <param name="url">URL.</param>
		/// <param name="callback">On GET complete callback.</param>
		public IEnumerator WWWGetRoutine(string url, ResponseDelegate callback)
		{
			StartRequestTimer();

			WWW wwwObj = new WWW(url);
			yield return wwwObj;
			
			// The count is lowered before the callback runs, so the callback sees a total that
			// excludes this request.
			_numberOfRequestsInProgress--;

			// The timer is stopped before the callback, so a slow callback cannot trigger a
			// timeout.
			StopRequestTimer();

			// Callback
			callback(wwwObj);
		}

		/// <summary>
		/// HTTP Request (POST) routine
		/// </summary>
		/// <returns>The POST routine.</returns>
		/// <param name="url">URL.</param>
		/// <param name="postData">Post data.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="callback">On POST complete callback.</param>
		public IEnumerator WWWPostRoutine(string url, string postData, Dictionary<string, string> headers, ResponseDelegate callback)
		{
			StartRequestTimer();

			WWW wwwObj;
			if (postData != null)
			{
				byte[] pData = System.Text.Encoding.UTF8.GetBytes(postData.ToCharArray());
				wwwObj = new WWW(url, pData, headers);
			}
			else
			{
				// A null body is still sent with the given headers.
				wwwObj = new WWW(url, null, headers);
			}
			
			yield return wwwObj;
			
			_numberOfRequestsInProgress--;
			
			StopRequestTimer();

			// Callback
			callback(wwwObj);
		}
		
		/// <summary>
		/// HTTP Request (POST) routine
		/// </summary>
		/// <returns>The POST routine.</returns>
		/// <param name="url">URL.</param>
		/// <param name="postData">Post data.</param>
		/// <param name="callback">On POST complete callback.</param>
		public IEnumerator WWWPostRoutine(string url, string postData, ResponseDelegate callback)
		{
			StartRequestTimer();

			WWW wwwObj;
			if (postData != null)
			{
				byte[] pData = System.Text.Encoding.UTF8.GetBytes(postData.ToCharArray());
				wwwObj = new WWW(url, pData);
			}
			else
			{
				// A typed null is needed here. A bare null literal would be ambiguous between the
				// byte[] and WWWForm constructors.
				byte[] pData = null;
				wwwObj = new WWW(url, pData);
			}
			
			yield return wwwObj;
			
			_numberOfRequestsInProgress--;
			
			StopRequestTimer();
			
			// Callback
			callback(wwwObj);
		}
		
		/// <summary>
		/// HTTP Request (POST) routine (with WWWForm)
		/// </summary>
		/// <returns>The POST routine.</returns>
		/// <param name="url">URL.</param>
		/// <param name="form">Form.</param>
		/// <param name="callback">On POST complete callback.</param>
		public IEnumerator WWWPostRoutine(string url, WWWForm form, ResponseDelegate callback)
		{
			StartRequestTimer();
			
			WWW wwwObj = new WWW(url, form);
			yield return wwwObj;
			
			_numberOfRequestsInProgress--;

			StopRequestTimer();
			
			// Callback
			callback(wwwObj);
		}
		
		/// <summary>
		/// Starts the request timer.
		/// </summary>
		private void StartRequestTimer()
		{
			// After 5 seconds without a stop, the timer cancels all requests and raises OnTimeout.
			_requestTimer.Start(_requestTimeout,
			                    delegate(GeneralTimer obj) { StopAllRequests(); } );
		}
		
		/// <summary>
		/// Stops the request timer.
		/// </summary>
		private void StopRequestTimer()
		{
			_requestTimer.Reset();
		}
		#endregion
	}
}
