/*
 * Callback taking a leaderboard id and a request type, which is global, friends or own rank.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public delegate void RefreshLeaderboardDelegate(string leaderboardId, RequestType requestType);
	
	
	public enum RequestType
	{
        Global,
        Friends,
        OwnRank
    }
}
