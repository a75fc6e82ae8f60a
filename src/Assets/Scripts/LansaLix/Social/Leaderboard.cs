/*
 * Builds one level's leaderboard from the local player's best score and the friends' scores. The
 * list stays empty until the social manager has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LansaLix.Social
{
	public static class Leaderboard
	{
		public static List<LeaderboardEntry> GetLeaderboardEntries(int levelIndex, int maxCount)
		{
			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			FileSystem.GameDataManager dataManager = MonoSingleton<AppConfig>.Instance.DataManager;
			if (dataManager.SocialManager.Loaded)
			{
				int bestScoreForLevel = dataManager.LocalPlayerData.GetBestScoreForLevel(levelIndex);
				if (bestScoreForLevel > 0)
				{
					SocialFriendWithApp playerSocialFriend = new SocialFriendWithApp(dataManager.LocalPlayerData.FacebookId, dataManager.SocialManager.PlayerFirstName, dataManager.SocialManager.PlayerLastName, dataManager.LocalPlayerData.HighestLevelCompletedIndex, dataManager.LocalPlayerData.LevelScores, dataManager.LocalPlayerData.LevelStars, dataManager.SocialManager.PlayerProfilePicture);
					entries.Add(new LeaderboardEntry(isPlayer: true, bestScoreForLevel, playerSocialFriend));
				}
				// Friends scoring 0 for the level are left out, as is a player with no score.
				List<SocialFriendWithApp> rankedFriends = (from friend in dataManager.SocialManager.SocialFriendWithAppList
					where friend.GetBestScoreForLevel(levelIndex) > 0
					orderby friend.GetBestScoreForLevel(levelIndex) descending
					select friend).ToList();
				foreach (SocialFriendWithApp rankedFriend in rankedFriends)
				{
					entries.Add(new LeaderboardEntry(isPlayer: false, rankedFriend.GetBestScoreForLevel(levelIndex), rankedFriend));
				}
				entries.Sort((LeaderboardEntry x, LeaderboardEntry y) => y.Score.CompareTo(x.Score));
				foreach (LeaderboardEntry entry in entries)
				{
					// Rank is the 1-based position after the descending sort.
					entry.Rank = entries.IndexOf(entry) + 1;
				}
				// Friends ranked past maxCount are dropped, but the player stays. If the list is
				// still too long, the last friend is removed: with maxCount 3 and the player 5th,
				// ranks 1, 2 and 5 remain.
				entries.RemoveAll((LeaderboardEntry entry) => !entry.IsPlayer && entry.Rank > maxCount);
				if (entries.Count > maxCount)
				{
					entries.RemoveAt(entries.FindLastIndex((LeaderboardEntry entry) => !entry.IsPlayer));
				}
			}
			return entries;
		}
	}
}
