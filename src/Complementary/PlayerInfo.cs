/*
 * Plain data record for one leaderboard entrant: global and friends rank, id, display name and
 * score.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public class PlayerInfo
	{
		public int rankGlobal;
		public int rankAmongFriends;
		public string playerid;
		public string displayName;
		public int score;
	}
}
