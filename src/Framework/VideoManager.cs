/*
 * Manages video playback as a singleton MonoBehaviour: GetVideoPath turns a video name into a path
 * under Movies/Mobile with an .mp4 extension, and the first Play overload hands that path to
 * Unity's Handheld full-screen movie player. The other Play overloads record the refName they
 * receive, and Stop clears the started flag that IsStarted reports.
 */
using UnityEngine;
using TelmeLor;

namespace TelmeLor.Framework
{
    public class VideoManager : SingletonMonoBase<VideoManager>
    {
        //*** PRIVATE VARIABLES ***//
        private bool isStarted = false;
        private string refName = null;

        /// <summary>
        /// The video name replaces {0}; for example the name intro yields Movies/Mobile/intro.mp4.
        /// </summary>
        private string pathTemplate = "Movies/Mobile/{0}.mp4";

        public VideoManager() { }

        #region SingletonMonoBase interface

        //*** SINGLETON INTERFACE ***//
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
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
        //*** SINGLETON INTERFACE ***//

        #endregion

        #region MonoBehaviour interface

        //*** MONOBEHAVIOUR INTERFACE ***//
        protected override void Awake()
        {
            base.Awake();
        }
        protected override void Start()
        {
            base.Start();
        }
        protected virtual void Update()
        {
        }
        //*** MONOBEHAVIOUR INTERFACE ***//

        #endregion

        public void SetRenderCameraActive(bool isActive)
        {
        }

        public void Play(string name, FullScreenMovieControlMode controlMode = default, FullScreenMovieScalingMode scalingMode = default)
        {
            // Plays on a black background; when no control or scaling mode is given, each enum's
            // default value is used.
            Handheld.PlayFullScreenMovie(GetVideoPath(name), Color.black, controlMode, scalingMode);
        }

        public void Play(string name, Renderer targetRenderer, bool loop, string refName = null)
        {
            // Overwrites any earlier refName, with null when the argument is left out.
            this.refName = refName;
        }

        public void Play(string name, RenderTexture tex, bool loop, string refName)
        {
            this.refName = refName;
        }

        public void Play(string name, bool loop, string refName)
        {
            this.refName = refName;
        }

        public string GetVideoPath(string name)
        {
            //Return a full path of a video
            return string.Format(this.pathTemplate, name);
        }

        public void Stop(string refName = null)
        {
            isStarted = false;
        }

        public bool IsPlaying()
        {
            return false;
        }

        public bool IsStarted()
        {
            return isStarted;
        }
    }
}
