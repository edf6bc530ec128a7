/*
 * Drives one leaderboard row: it fills the rank, player and score texts, toggles a background bar,
 * moves the row with a local-position tween and fades it with an alpha tween. The show flag makes
 * the fade play only when visibility actually changes, so repeated TweenIn or TweenOut calls just
 * move the row.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UILeaderboardLineHelper : MonoBehaviourBase 
	{
		public TextMesh rankText;
		public TextMesh playerText;
		public TextMesh scoreText;

		public GameObject bar;

	    private bool show = true;

		private UITweenAlpha tweenAlpha;
		private UITweenLocalPosition tweenLocalPos;

		public override void InitOnce ()
		{	
			if (!isInitOnceDone)
			{
				// GetOrAddComponent lets the row prefab work whether or not the tween components
				// are already attached.
				tweenAlpha = this.GetOrAddComponent<UITweenAlpha>();
				tweenLocalPos = this.GetOrAddComponent<UITweenLocalPosition>();
			}
			
			base.InitOnce ();	
		}

		public void Tween(Vector3 localPos, float time)
		{
			tweenLocalPos.Tween(ref localPos, time);
		}
		
		public void TweenOut(Vector3 localPos, float time)
		{
			tweenLocalPos.Tween(ref localPos, time);
			if (show)
			{
				show = false;
				tweenAlpha.TweenActiveOut(0.0f, time);
			}
		}
		
		public void TweenIn(Vector3 localPos, float time)
		{
			tweenLocalPos.Tween(ref localPos, time);
			if (!show)
			{
				show = true;
				tweenAlpha.TweenActiveIn(1.0f, time);
			}
		}
		
		public void SetInfo(string player, int rank, int score)
		{
			rankText.text = rank.ToString();
			playerText.text = player;
			scoreText.text = score.ToString();
		}
		
		public void SetInfo(string player, string rank, int score)
		{
			rankText.text = rank;
			playerText.text = player;
			scoreText.text = score.ToString();
		}
		
		public void SetEmpty()
		{
			rankText.text = string.Empty;
			playerText.text = string.Empty;
			scoreText.text = string.Empty;
		}
		
		public void SetBar(bool isShow)
		{
			bar.SetActive(isShow);
		}
	}
}
