/*
 * Holds one leaderboard's parsed results and notifies a listener when they change.
 * RefreshFriendsLeaderboard turns a JSON array of entries into the friends list, keeping positive
 * scores from the signed-in Facebook user or from players in the Facebook friend list.
 * RefreshGlobalLeaderboard keeps only the first entry's score as the global high score. Each
 * refresh reports through RefreshLeaderboardCallback with this board's id and the kind of data
 * refreshed.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;
using TelmeLor.Framework.Networking;

namespace TelmeLor.Complementary
{
    public class Leaderboard
    {
        private string _id;
        private PlayerInfo _ownInfo;
        private List<PlayerInfo> _global;
        private List<PlayerInfo> _friends;

        private int _globalHighScore;

        public RefreshLeaderboardDelegate RefreshLeaderboardCallback;

        public Leaderboard(string id) {
            _id = id;
            _ownInfo = new PlayerInfo();
            _global = new List<PlayerInfo>();
            _friends = new List<PlayerInfo>();
        }

        public string Id { get { return _id; } }
        public PlayerInfo OwnInfo { get { return _ownInfo; } }
        public List<PlayerInfo> Global { get { return _global; } }
        public List<PlayerInfo> Friends { get { return _friends; } }
        public int GlobalHighScore { get { return _globalHighScore; } }

        public void RefreshFriendsLeaderboard(string jsonData) {
            JSONNode data = JSON.Parse(jsonData);

            // An empty array leaves the previous friends list untouched and sends no Friends
            // callback, but OwnRank is still sent below.
            if (data.Count > 0) {
                _friends.Clear();

                // Friend rank follows array order among kept entries, not the score values. For
                // example, entries scored 50, 0 and 30 from two kept players rank 1 and 2, the
                // zero being skipped.
                int rankAmongFriend = 1;
                for (int i = 0; i < data.Count; ++i) {
                    string playerId = (string)data[i]["entrant"]["id"];
                    int score = data[i]["score"].AsInt;

                    if(score > 0) {
                        // The user's entry goes into the list and is also copied field by field
                        // into OwnInfo, which keeps its earlier values whenever the user has no
                        // positive-scored entry.
                        if (FB.UserId.Equals(playerId)) {
                            PlayerInfo info = new PlayerInfo();
                            info.playerid = playerId;
                            info.displayName = SingletonMonoBase<FCFacebook>.Instance.Name;
                            info.rankGlobal = data[i]["position"].AsInt;
                            info.rankAmongFriends = rankAmongFriend;
                            info.score = data[i]["score"].AsInt;

                            _ownInfo.playerid = playerId;
                            _ownInfo.displayName = SingletonMonoBase<FCFacebook>.Instance.Name;
                            _ownInfo.rankGlobal = data[i]["position"].AsInt;
                            _ownInfo.rankAmongFriends = rankAmongFriend;
                            _ownInfo.score = data[i]["score"].AsInt;

                            _friends.Add(info);

                            ++rankAmongFriend;
                        } else if (SingletonMonoBase<FCFacebook>.Instance.FriendList.ContainsKey(playerId)) {
                            PlayerInfo info = new PlayerInfo();
                            info.playerid = playerId;
                            info.displayName = SingletonMonoBase<FCFacebook>.Instance.FriendList[playerId];
                            info.rankGlobal = data[i]["position"].AsInt;
                            info.rankAmongFriends = rankAmongFriend;
                            info.score = data[i]["score"].AsInt;

                            _friends.Add(info);

                            ++rankAmongFriend;
                        } else {
                            // Do nothing
                        }
                    }
                }

                SendCallback(RequestType.Friends);
            }

            SendCallback(RequestType.OwnRank);
        }

        public void RefreshGlobalLeaderboard(string jsonData) {
            JSONNode data = JSON.Parse(jsonData);

            if (data.Count > 0) {
                // Only the first entry is read, so the top score must come first. An empty array
                // changes nothing and sends no callback.
                _globalHighScore = data[0]["score"].AsInt;

                SendCallback(RequestType.Global);
            }
        }
        
        private void SendCallback(RequestType requestType) {
            if (RefreshLeaderboardCallback != null) {
                RefreshLeaderboardCallback(_id, requestType);
            }
        }
    }
}
