/*
 * Platform query plus a ref-based Vector3 copy.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
    /// <summary>
    /// 提供系统相关的实用方法
    /// </summary>
    public class SystemUtil
    {
        /// <summary>
        /// 当前设备平台
        /// </summary>
        public static ProcessBuildTarget CurrentPlatform
        {
            // Always reports Android, whatever the device.
            get { return ProcessBuildTarget.Android; }
        }

        
        public static void Copy(ref Vector3 from, ref Vector3 to)
        {
            to.x = from.x;
            to.y = from.y;
            to.z = from.z;
        }
    }
}
