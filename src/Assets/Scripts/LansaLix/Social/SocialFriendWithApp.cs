/*
 * Friend who has the app, carrying per-level scores and stars. Leaderboard builds one for the
 * local player as well as reading these from the friend list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaLix.Social
{
	public class SocialFriendWithApp : SocialFriendGeneric
	{
		public SocialFriendWithApp(string userId, string firstName, string lastName, int highestCompletedLevel, List<int> scores, List<int> stars, Texture profilePicture)
			: base(userId, firstName, lastName, hasApp: true)
		{
			HighestLevelCompleted = highestCompletedLevel;
			LevelScores = scores;
			LevelStars = stars;
			ProfilePicture = profilePicture;
		}

		public int HighestLevelCompleted
		{
			get;
			private set;
		}

		public List<int> LevelScores
		{
			get;
			private set;
		}

		public List<int> LevelStars
		{
			get;
			private set;
		}

		public Texture ProfilePicture
		{
			get;
			set;
		}

		/// <summary>
		/// Level indexes are 1-based, so level 1 reads LevelScores[0]. A missing list or an index
		/// outside 1..Count gives 0, which Leaderboard treats as no score.
		/// </summary>
		public int GetBestScoreForLevel(int levelIndex)
		{
			if (LevelScores != null && levelIndex >= 1 && levelIndex <= LevelScores.Count)
			{
				return LevelScores[levelIndex - 1];
			}
			return 0;
		}

		/// <summary>
		/// A null or empty star list totals 0.
		/// </summary>
		public int GetTotalStars()
		{
			if (LevelStars == null || LevelStars.Count == 0)
			{
				return 0;
			}
			return LevelStars.Sum();
		}

		public override string ToString()
		{
			return $"[SocialFriend: FacebookId={base.UserId}, Name={base.FirstName}, HighestLevelCompleted={HighestLevelCompleted}, LevelScores={LevelScores}, LevelStarsTotal={GetTotalStars()}, ProfilePicture={(!(ProfilePicture != null) ? "(null)" : "(texture)")}]";
		}
	}
}
