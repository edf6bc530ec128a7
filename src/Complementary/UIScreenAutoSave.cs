using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenAutoSave : UIScreen
	{
		// 초기화
		// Init() 이전에 한 번 호출됩니다. 한 씬에 한 번씩만 들어옵니다.
		public override void InitOnce()
		{
			// Nothing is done here yet, but this is the place for first-time setup before the base
			// call marks it done.
			if (!isInitOnceDone)
			{
			}

			base.InitOnce();
		}
	}
}
