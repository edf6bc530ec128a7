/*
 * Writes the player's score, the global score and the player's rank into three texts, showing a
 * dash when the rank is zero or negative.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UILeaderboardTextGroupHelper : MonoBehaviourBase 
	{
		public TextMesh myScoreText;
		public TextMesh globalScoreText;
		public TextMesh myRankText;

		public void Set(int myScore, int globalScore, int myRank)
		{
			myScoreText.text = myScore.ToString();
			globalScoreText.text = globalScore.ToString();
			myRankText.text = myRank > 0 ? myRank.ToString() : "-";
		}
	}
}
