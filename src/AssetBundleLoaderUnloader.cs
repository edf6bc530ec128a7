/*
 * Debug driver for one asset bundle. Pressing Cross asks the ResourceManager singleton to load
 * "Chapter 6_tunnel" via WWW and pressing Circle unloads it with true passed. OnDoneCallBack only
 * logs when loading finishes.
 */
using UnityEngine;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using TelmeLor;

public class AssetBundleLoaderUnloader : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
	    
	}
	
    // Update is called once per frame
    void Update () 
    {
	    if(UniInput.GetButtonDown(UniButtonCode.Cross))
        {
            SingletonMonoBase<ResourceManager>.Instance.LoadAssetBundleUsingWWW("Chapter 6_tunnel" ,OnDoneCallBack);
        }

        if(UniInput.GetButtonDown(UniButtonCode.Circle))
        {
            SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle("Chapter 6_tunnel",true);
        }
	}

    void OnDoneCallBack()
    {
        DebugConsole.Log("(AssetBundleLoaderUnloader) Done Loading ");

    }
}
