using UnityEngine;
using System.Collections.Generic;
using Facebook;

namespace TelmeLor.Framework.Networking
{
	/// <summary>
	/// Facebook utility
	/// </summary>
	public class FCFacebook : SingletonMonoBase<FCFacebook>
	{
		#region Constants

		#endregion

		#region Properties

		/// <summary>
		/// Set only by OnInitComplete, so this stays false until FB.Init calls back, even after
		/// InitOnce has run.
		/// </summary>
		private bool _isInitialized;

		/// <summary>
		/// Created only in InitOnce. Cleanup and RefreshFriendList need InitOnce to have run first.
		/// </summary>
		private Dictionary<string, string>	_friendList;
		/// <summary>
		/// Null until the first RefreshFriendList. After that it holds comma-separated ids with no
		/// leading comma.
		/// </summary>
		private string						_friendListCSV;
		
		private string						_fb_first_name;
		private string						_fb_last_name;
		private string						_fb_name;

		/// <summary>
		/// Whether FB half has been initialized
		/// </summary>
		/// <value><c>true</c> if is initialized; otherwise, <c>false</c>.</value>
		public bool IsInitialized
		{
			get { return _isInitialized; }
		}

		/// <summary>
		/// Get friends list (empty if not retrieved yet)
		/// </summary>
		/// <value>The friend list.</value>
		public Dictionary<string, string> FriendList
		{
			get { return _friendList; }
		}

		/// <summary>
		/// Get Friends ID csv
		/// </summary>
		/// <value>The friends ID CSV</value>
		public string FriendListCSV
		{
			get { return _friendListCSV; }
		}

		/// <summary>
		/// Facebook first name (if available)
		/// </summary>
		/// <value>First name.</value>
		public string FirstName
		{
			get { return _fb_first_name; }
		}

		/// <summary>
		/// Facebook last name (if available)
		/// </summary>
		/// <value>The last name.</value>
		public string LastName
		{
			get { return _fb_last_name; }
		}

		/// <summary>
		/// Facebook display name (if available)
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return _fb_name; }
		}
		#endregion

		#region Init/Update/Cleanup

		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				_friendList = new Dictionary<string, string>();
				// FB.Init completes asynchronously. Graph calls made before OnInitComplete fires
				// run before IsInitialized is true.
				FB.Init(OnInitComplete, OnHideUnity);
			}
			
			base.InitOnce();
		}

		public override void Init()
		{
		}

		public override void Cleanup()
		{
			_friendList.Clear();
			base.Cleanup();
		}
		#endregion
	
		#region My Methods

		/// <summary>
		/// Login to Facebook
		/// </summary>
		/// <param name="callback">Callback method(s).</param>
		public void Login(FacebookDelegate callback)
		{
			// Only "user_friends" is requested, which the friends query in GetFriendList relies
			// on.
			FB.Login("user_friends", callback);
		}

		/// <summary>
		/// Logout of Facebook
		/// </summary>
		public void Logout()
		{
			Debug.Log("(FCFacebook) Logout");
			FB.Logout();
		}
		
		/// <summary>
		/// Init callback.
		/// </summary>
		private void OnInitComplete()
		{
			_isInitialized = true;
		}

		/// <summary>
		/// Hide game callback.
		/// </summary>
		/// <param name="isGameShown">Is game shown.</param>
		private void OnHideUnity(bool isGameShown)
		{
			Debug.Log("FCFacebook : OnHideUnity() : isGameShown? " + isGameShown);
		}

		/// <summary>
		/// Get user profile
		/// </summary>
		/// <param name="callback">Callback method(s).</param>
		public void GetProfile(FacebookDelegate callback)
		{
			FB.API("/me", HttpMethod.GET, callback);
		}

		/// <summary>
		/// Get user friend list
		/// </summary>
		/// <param name="callback">Callback method(s).</param>
		public void GetFriendList(FacebookDelegate callback)
		{
			// Only first and last names are asked for. RefreshFriendList also reads "id", which
			// the Graph API returns by default.
			FB.API("/me/friends?fields=first_name,last_name", HttpMethod.GET, callback);
		}

		/// <summary>
		/// Refresh local Facebook profile
		/// </summary>
		/// <param name="jsonResult">JSON result.</param>
		public void RefreshProfile(string jsonResult)
		{
			// Convert result to JSON obj
			JSONNode jsonObj = JSON.Parse(jsonResult);

			// Get valid JSON info
			_fb_name		= (string) jsonObj["name"];
			_fb_first_name	= (string) jsonObj["first_name"];
			_fb_last_name	= (string) jsonObj["last_name"];
		}
		
		/// <summary>
		/// Refresh local Facebook friend list
		/// </summary>
		/// <param name="jsonResult">JSON result.</param>
		public void RefreshFriendList(string jsonResult)
		{
			// Clear friend list first
			_friendListCSV = string.Empty;
			// Old entries are dropped before parsing, so the list only ever reflects the latest
			// response.
			_friendList.Clear();
			
			// Convert result to JSON obj
			JSONNode jsonObj = JSON.Parse(jsonResult);
			JSONArray jsonArr = jsonObj["data"].AsArray;
			
			// Get friends id & names
			for (int i=0; i < jsonArr.Count; i++)
			{
				// Get valid JSON info
				string fb_id = (string) jsonArr[i]["id"];
				// The display name is "first last", e.g. "Ann" and "Lee" give "Ann Lee".
				string fb_name = (string) jsonArr[i]["first_name"] + " " + (string) jsonArr[i]["last_name"];
				
				// Check duplicates before adding friend
				if (!_friendList.ContainsKey(fb_id))
				{
					// Each id gets a leading comma that is trimmed after the loop, e.g. ids 11 and
					// 22 build ",11,22" and end as "11,22". A repeated id keeps its first name and
					// is not added to the CSV again. Empty data leaves an empty string.
					_friendListCSV += "," + fb_id;
					_friendList.Add(fb_id, fb_name);
				}
			}
			
			_friendListCSV = _friendListCSV.TrimStart(',');
		}
		#endregion
		
		#region Pre-define Methods
		protected virtual void Update()
		{
			if (UniInput.TouchCount == 3 || Input.GetKeyDown(KeyCode.L))
			{
				if (FB.IsLoggedIn)
				{
				}
			}
		}

		/// <summary>
		/// This function is called when the MonoBehaviour will be destroyed.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		#endregion
	}
}
