/*
 * When a collider enters its trigger, loads an asset bundle from a fixed file path in a coroutine.
 * It instantiates each GameObject in the bundle at that object's stored position and rotation,
 * then a frame later unloads the bundle while keeping the loaded objects.
 */
using UnityEngine;
using System.Collections;
using TelmeLor.Framework;


namespace TelmeLor
{
	public class LoadAssetBundle : MonoBehaviourBase
	{
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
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
		
		/// <summary>
		/// Every entry starts its own LoadBundle coroutine.
		/// </summary>
		void OnTriggerEnter(Collider coll)
		{
			DebugConsole.Log("Loading AssetBundle..");
			
			StartCoroutine(LoadBundle());
		}
		
		
		IEnumerator LoadBundle()
		{
			
			AssetBundle ab = AssetBundle.CreateFromFile("/app_home/PS3_GAME/USRDIR/Media/Raw/CubeSphere.unity3d");
			
			Object[] objs = ab.LoadAll();
			
			for (int i = 0; i < objs.Length; i++)
			{
				// The exact type comparison skips subclasses and every non-GameObject asset,
				// though all of them still count in the total logged at the end.
				if (objs[i].GetType() == typeof(GameObject))
				{	
					GameObject t = objs[i] as GameObject;					
					
					Object.Instantiate(t, t.transform.position, t.transform.rotation);
				}	
			}
			
			
			// Waits one frame, then Unload(false) frees only the bundle, keeping the objects
			// loaded from it.
			yield return null;
			
			ab.Unload(false);
			
			DebugConsole.Log("Loading AssetBundle completed!" + objs.Length);
			
			yield break;
		}
		
		
	}
}
