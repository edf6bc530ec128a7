/*
 * Sends usage analytics through a GoogleAnalyticsForApps client created on first Connect:
 * InitSession connects, opens a session and logs platform and language events, story events are
 * sent one frame later through a coroutine, and quitting the application closes the session. The
 * isConnected flag gates every tracking call, so calls made before Connect are silently dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class AnalyticsCenter : SingletonMonoBase<AnalyticsCenter>
    {
        //*** PRIVATE VARIABLES ***//
        private GoogleAnalyticsForApps ga;
        /// <summary>
        /// Becomes true only together with ga being assigned, so checking it keeps the tracking
        /// methods from calling a null client.
        /// </summary>
        private bool isConnected = false;
        private string appname = "Entwined™";
        private string profileId = "YOUR_GA_PROFILE_ID";
        private string appversion = "0.0.1";
        private string catPlatform = "Platform";
        private string catLanguage = "Language";
        private string catStory = "Story";
        private string actionStoryBegin = "Begin";
        private string actionStoryStar = "StarMode";
        private string actionStoryNormal = "NormalMode";
        private string actionStoryDragon = "DragonMode";
        private string actionStoryEnd = "End";

        public AnalyticsCenter() { }

        //*** PUBLIC METHODS ***//
        public void InitSession()
        {
            Connect();
            BeginSession();
            LogInitEvents();
        }

        public void Connect() 
        {
            //Connect to a GA server
            if (ga == null)
            {
                // Created only while ga is null, so repeated Connect or InitSession calls reuse
                // the same client instead of replacing it.
                ga = new GoogleAnalyticsForApps(profileId, appname, appversion, this);
                isConnected = true;
            }
        }

        public void BeginSession() 
        {
            //Generate a new session
            if (isConnected)
                ga.TrackSession(true);
        }

        public void EndSession() 
        {
            //End the session
            if (isConnected)
                ga.TrackSession(false);
        }

        public void LogInitEvents()
        {
            if (isConnected)
            {
                // Platform and language events pass an empty third argument and a value of 0.
                ga.TrackEvent(catPlatform, SystemUtil.CurrentPlatform.ToString(), string.Empty, 0);
                ga.TrackEvent(catLanguage, LocalizationManager.CurrentLanguage.ToString(), string.Empty, 0);
            }
        }

        public void LogStoryEvent(string storyName, AnalyticsStoryAction action)
        {
            //Log a story event with a specific action
            LogStoryEvent(storyName, action, 0);
        }

        public void LogStoryEvent(string storyName, AnalyticsStoryAction action, int value)
        {
            //Log a story event with a specific action and a value
            if(isConnected)
                StartCoroutine(LogStoryEventProcess(storyName, action, value));
        }

        //*** MONOBEHAVIOUR CALLBACKS ***//
        protected override void OnApplicationQuit()
        {
            // Closes the session before the base quit handling runs; if Connect never ran, this
            // does nothing.
            EndSession();
            base.OnApplicationQuit();
        }

        /// <summary>
        /// Runs as a coroutine on this component; yielding null defers the send by one frame, and
        /// storyName goes second with the enum's name third.
        /// </summary>
        private IEnumerator LogStoryEventProcess(string storyName, AnalyticsStoryAction action, int value)
        {
            //Waiting a additional frame
            yield return null;
            ga.TrackEvent(catStory, storyName, action.ToString(), value);
        }
    }
}
