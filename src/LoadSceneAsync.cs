/*
 * When a collider enters its trigger, loads the scene named by levelName additively in a
 * coroutine, so current scene objects stay, and logs once the async operation completes.
 */
using UnityEngine;
using System.Collections;
using TelmeLor.Framework;


namespace TelmeLor
{
	public class LoadSceneAsync : MonoBehaviourBase
	{
		[SerializeField]
		protected string 						levelName;

		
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
		/// Every entry starts its own load coroutine.
		/// </summary>
		void OnTriggerEnter(Collider coll)
		{
			DebugConsole.Log("Loading Level : " + levelName);
			
			StartCoroutine(LoadLevel(levelName));
		}
		
		IEnumerator LoadLevel(string name)
		{
			// This loads levelName rather than the name parameter; the two are equal because
			// OnTriggerEnter passes levelName.
			AsyncOperation async = Application.LoadLevelAdditiveAsync (levelName);

			yield return async;
			
			DebugConsole.Log(name + " Level Loaded !");
		}
		
		
	}
}
