/*
 * Screen that plays, stops and reports on a named video through the shared VideoManager. Its
 * display plane is deactivated in InitOnce. When the screen is dismissed it reloads the sound
 * effects, and when it is destroyed it frees the plane's material.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenMovie : UIScreen
    {
        public String videoName;
        public Renderer plane;

        public override void InitOnce()
        {
            plane.gameObject.SetActive(false);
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

        protected override void Update()
        {
            base.Update();
        }

        public void Play()
        {
            VideoManager.Instance.Play(videoName, false, videoName);
        }

        public void Stop()
        {
            VideoManager.Instance.Stop(videoName);
        }

        /// <summary>
        /// Asks the manager as a whole; the question is not limited to the video named by
        /// videoName.
        /// </summary>
        public bool IsPlaying()
        {
            return VideoManager.Instance.IsPlaying();
        }

        public bool IsStarted()
        {
            return VideoManager.Instance.IsStarted();
        }

        public override void OnDismissEnd()
        {
            AudioManager.LoadSFX();
            base.OnDismissEnd();
        }

        protected override void OnDestroy()
        {
            // In Unity, reading Renderer.material gives a per-renderer material instance, which is
            // destroyed here together with the screen.
            DestroyImmediate(plane.material);
            base.OnDestroy();
        }
    }
}
