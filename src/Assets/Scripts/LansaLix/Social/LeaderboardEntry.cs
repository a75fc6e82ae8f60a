/*
 * One leaderboard row. Only Rank can change after construction, and Leaderboard sets it from the
 * sorted position.
 */
namespace LansaLix.Social
{
	public class LeaderboardEntry
	{
		public LeaderboardEntry(bool isPlayer, int score, SocialFriendWithApp socialFriend)
		{
			IsPlayer = isPlayer;
			Score = score;
			SocialFriend = socialFriend;
		}

		public bool IsPlayer
		{
			get;
			private set;
		}

		public int Score
		{
			get;
			private set;
		}

		public SocialFriendWithApp SocialFriend
		{
			get;
			private set;
		}

		public int Rank
		{
			get;
			set;
		}
	}
}
