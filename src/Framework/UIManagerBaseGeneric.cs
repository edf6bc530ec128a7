/*
 * Creates UI screens from the prefabs in uiPrefabDic, keyed by enum value, and disposes of them.
 * ShowUI instantiates the prefab, puts it under the 2D or 3D root according to its uiType and sets
 * its depth from uiLayer. It then links the screen back to this manager, runs InitOnce and then
 * Init, calls initCallback and starts BringIn. HideUI only starts Dismiss; when the dismiss
 * finishes, the screen calls OnRecycleUI, which detaches it, cleans it up and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	public class UIManagerBase<TEnum> : UIManagerBase
	{
		protected Dictionary<TEnum,GameObject> uiPrefabDic = new Dictionary<TEnum,GameObject>();
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				
			}
			
			base.InitOnce();
		}
		
		public UIScreenBase<TEnum> ShowUI(TEnum uiEnum, System.Action<UIScreenBase<TEnum> > initCallback = null,
			System.Action<UIScreenBase<TEnum> > bringInEndCallback = null)
		{
			// An enum value with no registered prefab returns null and creates nothing.
			if(!uiPrefabDic.ContainsKey(uiEnum))
			{
				return null;
			}
			
			UIScreenBase<TEnum> uiScreenInstance = ((GameObject)GameObject.Instantiate(uiPrefabDic[uiEnum])).GetComponent<UIScreenBase<TEnum> >();
			
			switch(uiScreenInstance.uiType)
			{
				case UIType.UI2D:
					uiScreenInstance.transform.parent = uiRoot2D.transform;
					break;
				case UIType.UI3D:
					uiScreenInstance.transform.parent = uiRoot3D.transform;
					break;
			}
			
			// The local z is the screen's uiLayer, so the layer sets its depth inside the root.
			uiScreenInstance.transform.localPosition = new Vector3(0,0,uiScreenInstance.uiLayer);
			uiScreenInstance.transform.localScale = Vector3.one;
			
			uiScreenInstance.uiEnum = uiEnum;
			uiScreenInstance.uiManager = this;
			
			uiScreenInstance.InitOnce();
			
			uiScreenInstance.Init();
			
			// The callback runs after Init but before the bring-in animation starts.
			if(initCallback != null)
			{
				initCallback(uiScreenInstance);
			}
			
			uiScreenInstance.BringIn(bringInEndCallback);
			
			return uiScreenInstance;
		}
		
		public UIScreenBase<TEnum> GetUI(TEnum uiEnum)
		{
			return null;
		}
		
		public void PrepareUI(TEnum uiEnum, int num = 1)
		{
			
		}
		
		public void HideUI(UIScreenBase<TEnum> uiScreen, System.Action<UIScreenBase<TEnum> > dismissEndCallback = null)
		{
			uiScreen.Dismiss(dismissEndCallback);
		}
		
		/// <summary>
		/// 把该UI对象收回
		/// </summary>
		public void OnRecycleUI(UIScreenBase<TEnum> uiScreen)
		{
			uiScreen.transform.parent = null;
			
			uiScreen.Cleanup();
			
			Object.Destroy(uiScreen.gameObject);
		}
	}
}
