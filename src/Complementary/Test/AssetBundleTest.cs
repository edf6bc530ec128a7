/*
 * Asset bundle test driven by the D-pad. Up opens a bundle from a fixed file path when none is
 * held, Left loads all its objects into objs, and Down unloads it with true. InitOnce sets a
 * bundle name and path and shows the DebugWindow singleton, but Update reads neither field. Each
 * step is wrapped in DebugConsole logs, so a stall shows as a missing "done" line.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;


namespace TelmeLor.Complementary.Test
{
    public class AssetBundleTest : MonoBehaviourBase
    {
        string abname;
        string abpath;
        AssetBundle tempBundleRef;
        UnityEngine.Object[] objs;
        
        #region public override
        
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                abname = "Chapter1_Dark";
                abpath = Application.dataPath + "Media/Raw/AssetBundles/PS3/";

                // The DebugWindow is initialized before it is made visible.
                SingletonMonoBase<DebugWindow>.Instance.InitOnce();
                SingletonMonoBase<DebugWindow>.Instance.SetWindowVisible(true);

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
        
        #endregion                                                
        
        protected virtual void Update()
        {
            // The null check keeps a second press from opening the bundle again while a reference
            // is held.
            if (UniInput.GetButtonDown(UniButtonCode.DPadUp) && tempBundleRef == null)
            {

               
                DebugConsole.Log("createfromfile..");
                // CreateFromFile reads the bundle synchronously, so the frame waits until it
                // returns.
                tempBundleRef = AssetBundle.CreateFromFile("/app_home/PS3_GAME/USRDIR/Media/Raw/AssetBundles/PS3/testbundle.unity3d");
                DebugConsole.Log("createfromfile done..");

            }

            if(UniInput.GetButtonDown(UniButtonCode.DPadLeft) && tempBundleRef != null)
            {
                DebugConsole.Log("loadall..");
                objs = tempBundleRef.LoadAll();
                DebugConsole.Log("loadall done");
            }

            if (UniInput.GetButtonDown(UniButtonCode.DPadDown) && tempBundleRef != null)
            {
                DebugConsole.Log("unloading..");
                // Passing true also destroys the objects already loaded from the bundle, including
                // those in objs.
                tempBundleRef.Unload(true); 
                
                if (tempBundleRef == null)
                {
                    DebugConsole.Log("unloaded");
                }

            } 
        }
    }
}
