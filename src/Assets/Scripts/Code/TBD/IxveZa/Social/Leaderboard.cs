using System;
using System.Collections.Generic;
using System.Linq;

namespace LansaLix.Social
{
	public static class Leaderboard
	{
		public static List<LeaderboardEntry> GetLeaderboardEntries(int levelIndex, int maxCount)
		{
			List<LeaderboardEntry> list = new List<LeaderboardEntry>();
			FileSystem.GameDataManager dataManager = MonoSingleton<AppConfig>.Instance.DataManager;
			if (dataManager.SocialManager.Loaded)
			{
				int bestScoreForLevel = dataManager.LocalPlayerData.GetBestScoreForLevel(levelIndex);
				if (bestScoreForLevel > 0)
				{
					SocialFriendWithApp social = new SocialFriendWithApp(dataManager.LocalPlayerData.FacebookId, dataManager.SocialManager.PlayerFirstName, dataManager.SocialManager.PlayerLastName, dataManager.LocalPlayerData.HighestLevelCompletedIndex, dataManager.LocalPlayerData.LevelScores, dataManager.LocalPlayerData.LevelStars, dataManager.SocialManager.PlayerProfilePicture);
					list.Add(new LeaderboardEntry(isPlayer: true, bestScoreForLevel, social));
				}
				List<SocialFriendWithApp> list2 = (from friend in dataManager.SocialManager.SocialFriendWithAppList
					where friend.GetBestScoreForLevel(levelIndex) > 0
					orderby friend.GetBestScoreForLevel(levelIndex) descending
					select friend).ToList();
				foreach (SocialFriendWithApp item in list2)
				{
					list.Add(new LeaderboardEntry(isPlayer: false, item.GetBestScoreForLevel(levelIndex), item));
				}
				list.Sort((LeaderboardEntry x, LeaderboardEntry y) => y.Score.CompareTo(x.Score));
				foreach (LeaderboardEntry item2 in list)
				{
					item2.Rank = list.IndexOf(item2) + 1;
				}
				list.RemoveAll((LeaderboardEntry entry) => !entry.IsPlayer && entry.Rank > maxCount);
				if (list.Count > maxCount)
				{
					list.RemoveAt(list.FindLastIndex((LeaderboardEntry entry) => !entry.IsPlayer));
				}
			}
			return list;
		}
	}
}
