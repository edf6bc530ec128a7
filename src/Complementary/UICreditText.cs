/*
 * Scrolls one credit line upward each frame at the owning screen's speed. It fades the line out
 * once it passes the screen's destroy height; the end line is instead pinned at its offset and
 * fades over four seconds. After the fade the screen is notified, and the object is deactivated if
 * embedded or else returned to the recycle pool.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UICreditText : MonoBehaviourBase
	{
		public UIScreenCredit screen;
		public bool isEmbeded;
		public bool isEnd;
		public float offset;
		
		public TextMesh textMesh;
		
		private UITweenAlpha uiTweenAlpha;
		
		private bool inTweenOut;

		private GeneralTimer timer = new GeneralTimer();
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone)
			{
				uiTweenAlpha = GetComponent<UITweenAlpha>();
				uiTweenAlpha.InitOnce();
			}
			
			base.InitOnce();
		}
		
		public override void Init ()
		{
			inTweenOut = false;

			base.Init ();
		}
		
		public void Update()
		{
			Vector3 pos = transform.localPosition;
			
			pos.y += screen.scrollSpeed * Time.deltaTime;
			
			if (isEnd && pos.y > offset)
			{
				pos.y = offset;
				if (!inTweenOut)
				{
					TweenOut(4.0f);
					inTweenOut = true;
				}
			}
			
			transform.localPosition = pos;
			
			// A pinned end line has already set inTweenOut, so this shorter fade cannot replace
			// its four-second one.
			if (!inTweenOut && pos.y >= screen.destroyY + offset)
			{
				TweenOut();
				inTweenOut = true;
			}
		}
		
		private float tweenTime = 0.4f;
		
		public void TweenIn()
		{
			uiTweenAlpha.Tween(0.0f, 1.0f, tweenTime, TelmeLor.Framework.TweenType.Linear);
		}
		
		public void TweenOut()
		{
			uiTweenAlpha.Tween(0.0f, tweenTime, TelmeLor.Framework.TweenType.Linear, OnTweenOutEnd);
		}
		
		public void TweenOut(float time)
		{
			uiTweenAlpha.Tween(0.0f, time, TelmeLor.Framework.TweenType.Linear, OnTweenOutEnd);
		}
		
		private void OnTweenOutEnd(UITweenBase tween)
		{
			screen.OnCreditTextRecycle();
			
			if (isEmbeded)
			{
				gameObject.SetActive(false);
			}
			else
			{
				RecycleManager.Despawn(gameObject);
			}
		}
	}
}
