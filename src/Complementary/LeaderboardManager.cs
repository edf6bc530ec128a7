/*
 * Signs the player in through FCFacebook, logs into the OTG service, posts high scores and fetches
 * global and friends leaderboards for every Challenge chapter. Login starts the chain:
 * OnFacebookLogin requests the profile and friend list and calls LoginOTG. LoginOTG first fetches
 * the zone hub URL if it is unknown, then posts the access token. OnOTGLogin stores the bearer
 * header and gateway URL, posts scores and starts the fetch coroutine. The got and isFetching
 * flags are shared state: the coroutine waits on them, IsFetchingData reports them, and
 * OnRequestTimeout resets the in-flight ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TelmeLor.Framework;
using TelmeLor.Framework.Networking;

namespace TelmeLor.Complementary
{
    public class LeaderboardManager : SingletonMonoBase<LeaderboardManager>
    {
        /// <summary>
        /// Signature of the OnError handler; it receives the error text from the failed step, or
        /// "Timed out".
        /// </summary>
        public delegate void LeaderboardErrorDelegate(string errorMsg);
        private string _token;
        /// <summary>
        /// Set in OnGotProfile as user id, first name and last name joined by underscores, as in
        /// &lt;id&gt;_&lt;first&gt;_&lt;last&gt;.
        /// </summary>
        private string _ownEntrantId;
        /// <summary>
        /// Keyed by Challenge chapter name; built once in InitOnce and updated in place by the
        /// fetch callbacks.
        /// </summary>
        private Dictionary<string, Leaderboard> _leaderboards;
        
        /// <summary>
        /// The got flags record finished steps and the isFetching flags record requests in flight;
        /// the fetch coroutine needs both to tell waiting apart from failure.
        /// </summary>
        private bool _isOTGLoggedIn = false;
        private bool _gotFriendList = false;
        private bool _gotProfile = false;
        private bool _gotZoneHubUrl = false;
        private bool _isFetchCoroutineRunning = false;
        private bool _isFetchingProfile = false;
        private bool _isFetchingFriendList = false;
        private bool _isFetchingLogin = false;

        /// <summary>
        /// Cached so the wait loops in the coroutine reuse one instance every frame.
        /// </summary>
        private WaitForEndOfFrame _waitForEndOfFrame;
        private IEnumerator _fetchCoroutine;

        /// <summary>
        /// Holds the Authorization bearer header set by OnOTGLogin and sent with every post and
        /// fetch request.
        /// </summary>
        private Dictionary<string, string> headers;
        
        public LeaderboardErrorDelegate OnError;
#region Public API

        public string OwnEntrantId
        {
            get{return _ownEntrantId;}
        }
        public Dictionary<string, Leaderboard> Leaderboards
        {
            get{return _leaderboards;}
        }

        public bool isOTGLoggedIn
        {
            get{return _isOTGLoggedIn;}
        }

#endregion

        /// <summary>
        /// Index into the service hub response that picks the entry whose auth field becomes the
        /// zone hub URL.
        /// </summary>
        private int _domainID = 3;

        public string _serviceHubUrl = "https://leaderboard-hub.example/titles/entwined/domains";
        /// <summary>
        /// Stays empty until OnGotZoneHubUrl succeeds; LoginOTG checks _gotZoneHubUrl rather than
        /// this value.
        /// </summary>
        private string _zoneHubUrl = String.Empty;
        /// <summary>
        /// Empty until OnOTGLogin succeeds; every chapter URL from getChapterUrl starts with it, so
        /// posts and fetches need a completed OTG login.
        /// </summary>
        private string _gatewayUrl = String.Empty;
        private string _access_token = String.Empty;

#region INIT

        public override void InitOnce()
        {
            if(!isInitOnceDone)
            {
                _waitForEndOfFrame = new WaitForEndOfFrame();
                headers = new Dictionary<string, string>();
                // Registers the timeout handler so a timed-out web request clears this manager's
                // in-flight flags.
                FCWebRequest.Instance.OnTimeout = OnRequestTimeout;
                // Requires the chapter data storage to be ready when InitOnce runs.
                CreateLeaderboards();
            }
            base.InitOnce();
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        void Start() 
        {
        }

        void Update()
        {
        }

#endregion

#region LEADERBOARD + PROFILE

        void CreateLeaderboards()
        {
            _leaderboards = new Dictionary<string, Leaderboard>();
            var chapters = GameDataCenter.chapterDataStorage.GetChaptersByType(ChapterType.Challenge);
            for(int i = 0; i < chapters.Count; ++i)
            {
                // Dictionary.Add throws on a repeated key, so Challenge chapter names must be
                // unique.
                _leaderboards.Add(chapters[i].name, new Leaderboard(chapters[i].name));
            }
        }

#endregion

        void GetZoneHubUrl()
        {
            FCWebRequest.Instance.Get(_serviceHubUrl, OnGotZoneHubUrl);
        }

        /// <summary>
        /// On success the hub URL is stored and LoginOTG is called again, which now posts instead
        /// of looping back here; on failure the flag stays false and the error goes to OnError.
        /// </summary>
        void OnGotZoneHubUrl(WWW wwwObj)
        {
            if(wwwObj.error == null)
            {
                Debug.Log("(LeaderboardManager) : OnGotZoneHubUrl : " + wwwObj.text);
                JSONNode dataNode = JSON.Parse(wwwObj.text);
                _zoneHubUrl = dataNode[_domainID]["auth"].Value;
                Debug.Log("(LeaderboardManager) : _zoneHubUrl : " + _zoneHubUrl);
                _gotZoneHubUrl = true;
                LoginOTG();
            }
            else
            {
                _gotZoneHubUrl = false;
                Debug.LogError("(OnGotZoneHubUrl) " + wwwObj.error);
                OnLeaderboardError(wwwObj.error);
            }
        }

#region OTG LOGIN AND FETCH
        
        public void Login()
        {
            // Marks the login as in flight so IsFetchingData stays true until OnFacebookLogin
            // runs.
            _isFetchingLogin = true;
            FCFacebook.Instance.Login(OnFacebookLogin);
        }

        public void OnLeaderboardError(string msg)
        {
            if(OnError != null)
                OnError(msg);
        }

        private void OnFacebookLogin(FBResult result)
        {
            _isFetchingLogin = false;
            if(result.Error == null)
            {
                Debug.Log("FCFacebook : OnLogin() : " + result.Text);
                // If there is no error but FB still reports no login, nothing further happens and
                // no error is raised.
                if(FB.IsLoggedIn)
                {
                    Debug.Log("user_id : " + FB.UserId);
                    Debug.Log("access_token received");
                    // Profile, friend list and OTG login run side by side; whichever of
                    // OnGotProfile and OnOTGLogin finishes last posts the scores, since PostScore
                    // needs _gotProfile and OnGotProfile posts only once logged in.
                    GetFacebookProfileAndFriendList();
                    LoginOTG();
                }
            }
            else
            {
                Debug.LogError("FCFacebook : OnLogin : " + result.Error);
                OnLeaderboardError(result.Error);
            }
        }

        /// <summary>
        /// Each in-flight flag is set before its request, so the fetch coroutine keeps waiting
        /// rather than giving up.
        /// </summary>
        private void GetFacebookProfileAndFriendList()
        {
            _isFetchingProfile = true;
            FCFacebook.Instance.GetProfile(OnGotProfile);
            _isFetchingFriendList = true;
            FCFacebook.Instance.GetFriendList(OnGotFriendList);
        }

        private void OnGotProfile(FBResult result)
        {
            _isFetchingProfile = false;
            if(result.Error == null)
            {
                Debug.Log("FCFacebook : OnGotProfile : " + result.Text);
                // RefreshProfile runs first so that FirstName and LastName are current when the
                // entrant id is built.
                FCFacebook.Instance.RefreshProfile(result.Text);
                _ownEntrantId = FB.UserId + "_" + FCFacebook.Instance.FirstName + "_" + FCFacebook.Instance.LastName;
                _gotProfile = true;
                if(_isOTGLoggedIn)
                    PostAllScores();
            }
            else
            {
                Debug.LogError("FCFacebook : OnGotProfile : " + result.Error);
                OnLeaderboardError(result.Error);
            }
        }

        private void OnGotFriendList(FBResult result)
        {
            _isFetchingFriendList = false;
            if(result.Error == null)
            {
                Debug.Log("FCFacebook : OnGotFriendList : " + result.Text);
                // FetchLeaderboard later reads FCFacebook.Instance.FriendListCSV, and the
                // coroutine does not fetch until _gotFriendList is set here.
                FCFacebook.Instance.RefreshFriendList(result.Text);
                _gotFriendList = true;
            }
            else
            {
                Debug.LogError("FCFacebook : OnGotFriendList : " + result.Error);
                OnLeaderboardError(result.Error);
            }
        }

#region Login

        private void LoginOTG()
        {
            // Without a zone hub URL, login is deferred: GetZoneHubUrl fetches the URL and its
            // callback calls back into this method.
            if(_gotZoneHubUrl)
            {
                // Sends the FB access token as the code query parameter with the literal body
                // "empty".
                FCWebRequest.Instance.Post(_zoneHubUrl + "/login/entwined?provider=facebook-token&code=" + FB.AccessToken, "empty", OnOTGLogin);                
            }
            else
            {
                GetZoneHubUrl();
            }
        }

        void OnOTGLogin(WWW wwwObj)
        {            
            if(wwwObj.error == null)
            {
                JSONNode dataNode = JSON.Parse(wwwObj.text);
                _token = dataNode["token"].Value;
                _gatewayUrl = dataNode["config"]["gateway"].Value;
                // If either value is empty the response is ignored: no flag changes and no error
                // is raised.
                if(_token != String.Empty && _gatewayUrl != String.Empty)
                {
                    Debug.Log("Received token");
                    Debug.Log("Received gatewayUrl : " + _gatewayUrl);
    
                    string authHeader = "Bearer " + _token;
                    // A repeat login replaces the old header instead of adding a second one, which
                    // Dictionary.Add would refuse.
                    if(!headers.ContainsKey("Authorization"))
                    {
                        headers.Add("Authorization", authHeader);
                    }
                    else
                    {
                        headers["Authorization"] = authHeader;
                    }
                    _isOTGLoggedIn = true;
                    
                    // PostAllScores sends nothing yet if the profile has not arrived; OnGotProfile
                    // covers that case.
                    PostAllScores();
                    FetchDataFromOTG();
                }
            }
            else
            {
                Debug.Log("(OnOTGLogin) " + wwwObj.error);
                OnLeaderboardError(wwwObj.error);
                _isOTGLoggedIn = false;
            }
        }
#endregion

#endregion

#region FETCH

        /// <summary>
        /// Counts every FCWebRequest in progress, not only this manager's, so unrelated requests
        /// also keep the result true.
        /// </summary>
        public bool IsFetchingData()
        {
            return _isFetchingLogin || _isFetchingProfile || _isFetchingFriendList || _isFetchCoroutineRunning || FCWebRequest.Instance.NumberOfRequestsInProgress > 0;
        }

        public void FetchDataFromOTG()
        {
            // A second call while the coroutine is running is ignored.
            if(!_isFetchCoroutineRunning)
            {
                if(_isOTGLoggedIn)
                {
                    _fetchCoroutine = OTGFetchDataCoroutine();
                    StartCoroutine(_fetchCoroutine);
                }
                else
                {
                    // When not logged in, the coroutine is not started here; the profile, friend
                    // list and OTG login are redone, and a successful OnOTGLogin calls this method
                    // again.
                    Debug.LogError("Cannot start fetch : " + _isOTGLoggedIn + " : " + FB.IsLoggedIn);
                    GetFacebookProfileAndFriendList();
                    LoginOTG();
                }
            }
        }

        private IEnumerator OTGFetchDataCoroutine()
        {
            _isFetchCoroutineRunning = true;
            //Wait for profiles and login
            while(!_gotFriendList || !_gotProfile || !_isOTGLoggedIn)
            {
                // Gives up when the profile or friend list is neither received nor in flight,
                // meaning its request failed or timed out; a pending OTG login alone keeps the
                // loop waiting.
                if((!_gotProfile && !_isFetchingProfile) || (!_gotFriendList && !_isFetchingFriendList))
                {
                    _isFetchCoroutineRunning = false;
                    yield break;
                }
                yield return _waitForEndOfFrame;
            }

            FetchAllLeaderboards();
            // Waits for all outstanding web requests, including the two per chapter queued by
            // FetchAllLeaderboards, before clearing the running flag.
            while(FCWebRequest.Instance.NumberOfRequestsInProgress > 0)
            {
                yield return _waitForEndOfFrame;
            }            
            _isFetchCoroutineRunning = false;
            yield return null;
        }

        /// <summary>
        /// Returns null for a name not among the Challenge chapters.
        /// </summary>
        public Leaderboard GetLeaderboard(string leaderboardName)
        {
            if(_leaderboards.ContainsKey(leaderboardName))
                return _leaderboards[leaderboardName];
            return null;
        }

#endregion 

#region POST 

        public void PostAllScores()
        {
            var chapters = GameDataCenter.chapterDataStorage.GetChaptersByType(ChapterType.Challenge);
            for(int i = 0; i < chapters.Count; ++i)
            {
                PostScore(chapters[i].name, StatusManager.GetHighScore(chapters[i].name));
            }
        }

        /// <summary>
        /// Does nothing until the profile is known, and skips scores of zero or less.
        /// </summary>
        public void PostScore(string leaderboardName, float score)
        {
            if(_gotProfile)
            {
                if(score > 0)
                {
                    string urlString = getChapterUrl(leaderboardName);
                    // The entrant sent here is the plain FB user id, not _ownEntrantId.
                    string uri = urlString + "?_method=post&entrant=" + FB.UserId + "&score=" + score;
                    Debug.Log("(PostScore) " + uri);
                    FCWebRequest.Instance.Post(uri, null, headers, OnPostScore);
                }
            }
        }

        void OnPostScore(WWW wwwObj)
        {
            if(wwwObj.error != null)
            {
                Debug.LogError("Unable to post score! : " + wwwObj.error);
                OnLeaderboardError(wwwObj.error);
            }
            else
            {
                Debug.Log("OnPostScore successful! : " + wwwObj.url);
            }
        }
#endregion

#region Fetch Data

        private void FetchAllLeaderboards()
        {
            var chapters = GameDataCenter.chapterDataStorage.GetChaptersByType(ChapterType.Challenge);
            for(int i = 0; i < chapters.Count; ++i)
            {
                FetchLeaderboard(chapters[i].name);
            }
        }

        /// <summary>
        /// Queues two requests per chapter: a page of the global board and a select of the player
        /// plus friends. For example, FriendListCSV "a,b" gives entrants=&lt;userId&gt;,a,b, and an
        /// empty list gives just the player.
        /// </summary>
        private void FetchLeaderboard(string leaderboardName)
        {
            string urlString = getChapterUrl(leaderboardName);
            string uri = urlString + "?_method=page";
            FCWebRequest.Instance.Post(uri, null, headers, OnFetchGlobalLeaderboard);

            if(FCFacebook.Instance.FriendListCSV.Length > 0)
            {
                string uri1 = urlString + "?_method=select&entrants=" + FB.UserId + "," + FCFacebook.Instance.FriendListCSV;
                FCWebRequest.Instance.Post(uri1, null, headers, OnFetchFriendsLeaderboard);
            }
            else
            {
                string uri1 = urlString + "?_method=select&entrants=" + FB.UserId;
                FCWebRequest.Instance.Post(uri1, null, headers, OnFetchFriendsLeaderboard);
            }
        }

        void OnFetchGlobalLeaderboard(WWW wwwObj)
        {
            if(wwwObj.error == null)
            {
                var chapters = GameDataCenter.chapterDataStorage.GetChaptersByType(ChapterType.Challenge);

                for(int i = 0; i < chapters.Count; ++i)
                {
                    // Responses are matched to chapters by finding the chapter name in the
                    // response URL, ignoring case, as Water matches .../water/~leaderboard. The
                    // first chapter whose name appears wins, and the > 0 test rejects only a match
                    // at position 0.
                    if(wwwObj.url.IndexOf(chapters[i].name, StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        if(_leaderboards.ContainsKey(chapters[i].name))
                        {
                            _leaderboards[chapters[i].name].RefreshGlobalLeaderboard(wwwObj.text);
                        }
                        else
                        {
                            Debug.LogError("(OnFetchGlobalLeaderboard) ERROR : Leaderboard " + chapters[i].name + " not found !");
                        }
                        break;
                    }
                }
            }
            else
            {
                OnLeaderboardError(wwwObj.error);
            }
        }

        /// <summary>
        /// Routed the same way as OnFetchGlobalLeaderboard, by chapter name in the URL, but
        /// refreshes the friends board instead.
        /// </summary>
        void OnFetchFriendsLeaderboard(WWW wwwObj)
        {
            if(wwwObj.error == null)
            {
                var chapters = GameDataCenter.chapterDataStorage.GetChaptersByType(ChapterType.Challenge);

                for(int i = 0; i < chapters.Count; ++i)
                {
                    if(wwwObj.url.IndexOf(chapters[i].name, StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        Debug.Log("(OnFetchFriendsLeaderboard) : " + chapters[i].name + " : " + wwwObj.text);
                        if(_leaderboards.ContainsKey(chapters[i].name))
                        {
                            _leaderboards[chapters[i].name].RefreshFriendsLeaderboard(wwwObj.text);
                        }
                        else
                        {
                            Debug.LogError("(OnFetchFriendsLeaderboard) ERROR : Leaderboard " + chapters[i].name + " not found !");
                        }
                        break;
                    }
                }
            }
            else
            {
                Debug.LogError("OnFetchFriendsLeaderboard : ERROR : " + wwwObj.url + " : " + wwwObj.error);
                OnLeaderboardError(wwwObj.error);
            }
        }

#endregion

#region Helper

        string getChapterUrl(string chapterName)
        {
            // Names other than the five listed return an empty string, so the request URI would be
            // only its query part.
            string urlString = String.Empty;

            switch(chapterName)
            {
                case "Water":
                    urlString = _gatewayUrl + "/entwined/prod/water/~leaderboard";
                    break;
                case "Wood":
                    urlString = _gatewayUrl + "/entwined/prod/wood/~leaderboard";
                    break;
                case "Fire":
                    urlString = _gatewayUrl + "/entwined/prod/fire/~leaderboard";
                    break;
                case "Earth":
                    urlString = _gatewayUrl + "/entwined/prod/earth/~leaderboard";
                    break;
                case "Metal":
                    urlString = _gatewayUrl + "/entwined/prod/metal/~leaderboard";
                    break;
                default:
                    break;
            }

            return urlString;
        }
        
        /// <summary>
        /// Clears only the in-flight flags and stops the coroutine; the got flags and _token stay,
        /// so a later FetchDataFromOTG can start a fresh coroutine.
        /// </summary>
        private void OnRequestTimeout()
        {
            _isFetchCoroutineRunning = false;
            _isFetchingProfile = false;
            _isFetchingFriendList = false;
            _isFetchingLogin = false;
            if(_fetchCoroutine != null)
                StopCoroutine(_fetchCoroutine);
            OnLeaderboardError("Timed out");
        }

#endregion
    }
}
