/*
 * On first InitOnce, initializes the debug window, the video manager and the game UI manager. Each
 * frame after that, it plays videoName on the quad renderer when D-pad down is pressed and stops
 * playback when D-pad up is pressed.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
	public class VideoTest : MonoBehaviourBase
	{
		public string videoName;
		
		public Renderer quad;
		
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
				DebugWindow.Instance.InitOnce();
				VideoManager.Instance.InitOnce();
				
				UIManagerGame.Instance.InitOnce();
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
			if (UniInput.GetButtonDown(UniButtonCode.DPadDown))
			{
				VideoManager.Instance.Play(videoName, quad, true);
			}
			
			
			if (UniInput.GetButtonDown(UniButtonCode.DPadUp))
			{
				VideoManager.Instance.Stop();
			}
			
			
			
		}
	}
}
