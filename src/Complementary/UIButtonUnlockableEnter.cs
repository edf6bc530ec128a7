/*
 * Shows a count badge on a direct button: a positive count is written into the text and its
 * background blinks in scale between two configured sizes, while zero or a negative count hides
 * both.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public class UIButtonUnlockableEnter : UIButtonDirect
	{
		public TextMesh numText;
		public TelmeLor.Framework.UITweenScale numBgTweenScale;
		
		public Vector3 blinkMaxScale;
		public Vector3 blinkNormalScale;
		
		public void Init(int num)
		{
			if (num > 0)
			{
				numText.text = num.ToString();
				numText.gameObject.SetActive(true);
				numBgTweenScale.gameObject.SetActive(true);
				numBgTweenScale.Blink(blinkNormalScale, blinkMaxScale, 0.2f, 0.8f, TelmeLor.Framework.TweenType.Linear, TelmeLor.Framework.TweenType.Linear);
			}
			else
			{
				numText.gameObject.SetActive(false);
				numBgTweenScale.gameObject.SetActive(false);
			}

		}
	}
}
