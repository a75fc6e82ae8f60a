/*
 * Keeps the running score for a play session by listening for event-system notifications. Match
 * awards, point power-ups and enemy deaths each add points and then broadcast ScoreChanged with
 * the new total. Match points come from GetScoreForMatch, which reads the board's match tracker
 * and scales most terms by a combo multiplier. Large match awards raise that multiplier, and
 * Update drops it back to 1 once the board has stayed settled for scoreMultiplierTimeOut seconds.
 * CtrlGotoInitPlay must arrive before any award, because that is when the floating-text blaster is
 * set.
 */
using System;
using System.Diagnostics;
using Game;
using UnityEngine;

[AddComponentMenu("GamePlay Systems/TBDEngine/Manager/Score Manager")]
public class GameScore : MonoBehaviour, ILbEventListener
{
	public int baseScoreTileMatching;

	public int baseScoreSlateMatching;

	public int baseScoreBarrierMatching;

	public int baseScoreStatueMatching;

	public int baseScoreEnemyMatching;

	public int baseScoreTreasure;

	public int baseScoreTNT;

	public int tntPartyEachDynamite;

	public float scoreMultiplierTimeOut;

	protected int mScoreMultiplier = 1;

	protected LbUtilTimer mMultiplierTimer = new LbUtilTimer();

	protected int mScoreCurrent;

	protected int mScorePerTile;

	private TextBlaster mTextBlaster;

	/// <summary>
	/// Holds the Time.time of the latest slate clear. A gap longer than scoreMultiplierTimeOut
	/// resets mSlateRecentHitCount, which restarts the slate chain bonus.
	/// </summary>
	private float mLastSlateClearTime;

	private int mSlateRecentHitCount;

	private float mLastBarricadeClearTime;

	private int mBarricadeRecentHitCount;

	public int CurrentScore()
	{
		return mScoreCurrent;
	}

	public void IncMultiplier()
	{
		mScoreMultiplier++;
	}

	public void ResetMultiplier()
	{
		mScoreMultiplier = 1;
	}

	/// <summary>
	/// Returns 0 when there is no tracker or no pending match. TallyScoreRelatedSpecialTiles is
	/// called before any tracker count is read.
	/// </summary>
	public int GetScoreForMatch()
	{
		MatchTracker matchTracker = GameControl.Board().mMatchTracker;
		if (matchTracker != null && matchTracker.HaveMatches())
		{
			matchTracker.TallyScoreRelatedSpecialTiles();
			int score = 0;
			int extraMatchedTiles = 0;
			Game.MatchAward matchResults = matchTracker.GetMatchResults();
			// Three tiles earn the base score once, and each extra tile earns one more base. For
			// example, 5 tiles with base 100 and multiplier 2 give 2 * (100 + 2 * 100) = 600.
			// Fewer than 3 tiles give no tile score.
			if (matchTracker.matchCountForScore >= 3)
			{
				extraMatchedTiles = Mathf.Max(matchTracker.matchCountForScore - 3, 0);
				score = mScoreMultiplier * (baseScoreTileMatching + extraMatchedTiles * baseScoreTileMatching);
			}
			if (matchTracker.matchCountSlates > 0)
			{
				if (mLastSlateClearTime + scoreMultiplierTimeOut < Time.time)
				{
					mSlateRecentHitCount = 0;
				}
				mLastSlateClearTime = Time.time;
				// Each slate adds the base times (1 + 0.5 * recent hits), so a chain of three with
				// base 50 gives 50, 75 and 100, each times the multiplier. The hit count carries
				// across calls within the timeout.
				for (int i = 0; i < matchTracker.matchCountSlates; i++)
				{
					score += mScoreMultiplier * Mathf.RoundToInt((float)baseScoreSlateMatching * (float)((mSlateRecentHitCount != 0) ? (1.0 + (double)((float)mSlateRecentHitCount * 0.5f)) : 1.0));
					mSlateRecentHitCount++;
				}
			}
			if (matchTracker.matchCountBarricade > 0)
			{
				if (mLastBarricadeClearTime + scoreMultiplierTimeOut < Time.time)
				{
					mBarricadeRecentHitCount = 0;
				}
				mLastBarricadeClearTime = Time.time;
				// Barricades follow the same chain rule as slates, but the combo multiplier is
				// applied before rounding instead of after.
				for (int j = 0; j < matchTracker.matchCountBarricade; j++)
				{
					score += Mathf.RoundToInt((float)baseScoreBarrierMatching * (float)mScoreMultiplier * (float)((mBarricadeRecentHitCount != 0) ? (1.0 + (double)((float)mBarricadeRecentHitCount * 0.5f)) : 1.0));
					mBarricadeRecentHitCount++;
				}
			}
			if (matchTracker.matchCountCollected > 0)
			{
				score += matchTracker.matchCountCollected * baseScoreStatueMatching * mScoreMultiplier;
			}
			// The TNT bonus is a flat amount and is not scaled by the multiplier.
			if (GameControl.GameVFX().IsEffectExplosive(matchTracker.matchAwardForced))
			{
				score += baseScoreTNT;
			}
			return score;
		}
		return 0;
	}

	public int GetScoreForEnemy(Actor enemy)
	{
		int result = 0;
		if (enemy != null)
		{
			// Multiplies the enemy's own multiplier, the base enemy score and the combo multiplier
			// in float, then rounds. A null enemy scores 0.
			result = Mathf.RoundToInt(enemy.mScoreMultiplier * (float)baseScoreEnemyMatching * (float)mScoreMultiplier);
		}
		return result;
	}

	[Conditional("LANSALIX_DEVELOPMENT")]
	private void DebugLogScore(object format, params object[] paramList)
	{
	}

	/// <summary>
	/// Returns true when the event is consumed: a start or restart, a match award, or a points
	/// power-up.
	/// </summary>
	public virtual bool NotifyEvent(LbEventID eventID, LbEventData data = null)
	{
		if (eventID == LbEventID.CtrlGotoInitPlay)
		{
			mTextBlaster = MonoSingleton<UIController>.Instance.GetHud<InGameHud>().TextBlaster;
		}
		else if (eventID == LbEventID.CtrlStartPlay || eventID == LbEventID.CtrlRestartPlay)
		{
			mScoreCurrent = 0;
			ResetMultiplier();
			MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ScoreChanged, new LbEventData(mScoreCurrent));
			return true;
		}
		if (eventID == LbEventID.PlayerAwardMatch)
		{
			// The score is added even when the event carries no tile. Only the multiplier bump,
			// the text blast and the broadcast need one.
			int scoreForMatch = GetScoreForMatch();
			mScoreCurrent += scoreForMatch;
			EventTile eventTile = data.AsType<EventTile>();
			if (eventTile != null && eventTile.mGameTile != null)
			{
				// The multiplier rises after this match has been scored, so the bonus applies from
				// the next award on.
				if (eventTile.mAward >= Game.MatchAward.x4 && eventTile.mAward <= Game.MatchAward.RainbowBomb)
				{
					IncMultiplier();
				}
				Color blastColor = Color.white;
				switch (eventTile.mGameTile.GetMatchType())
				{
				case Tile.MatchType.Matches_A:
					blastColor = new Color32(246, 27, 44, byte.MaxValue);
					break;
				case Tile.MatchType.Matches_B:
					blastColor = new Color32(72, 202, byte.MaxValue, byte.MaxValue);
					break;
				case Tile.MatchType.Matches_C:
					blastColor = new Color32(175, 240, 53, byte.MaxValue);
					break;
				case Tile.MatchType.Matches_E:
					blastColor = new Color32(218, 124, 253, byte.MaxValue);
					break;
				case Tile.MatchType.Matches_F:
					blastColor = new Color32(byte.MaxValue, byte.MaxValue, 131, byte.MaxValue);
					break;
				}
				if (scoreForMatch > 0)
				{
					mTextBlaster.TextBlast(UIUtil.ToFormattedString(scoreForMatch), eventTile.GetEventPosition(), 25f, blastColor, 1f);
					MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ScoreChanged, new LbEventData(mScoreCurrent));
				}
			}
			return true;
		}
		if (eventID == LbEventID.PlayerAwardPowerup)
		{
			EventPowerup eventPowerup = data.AsType<EventPowerup>();
			if (eventPowerup != null && eventPowerup.IsPowerupTypePoints())
			{
				// Power-up points are added as given, without the combo multiplier. TNT party uses
				// smaller, lower white text; every other points type uses large yellow text.
				mScoreCurrent += eventPowerup.GetAmount();
				Color blastColor;
				float size;
				Vector3 offset;
				switch (eventPowerup.PowerupType())
				{
				default:
					blastColor = Color.yellow;
					size = 40f;
					offset = new Vector3(0f, 50f);
					break;
				case Tile.Type.PwrUpTntParty:
					blastColor = Color.white;
					size = 25f;
					offset = new Vector3(0f, 25f);
					break;
				}
				mTextBlaster.TextBlast(UIUtil.ToFormattedString(eventPowerup.GetAmount()), eventPowerup.GetPos() + offset, size, blastColor, 1.5f);
				MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ScoreChanged, new LbEventData(mScoreCurrent));
				return true;
			}
		}
		else if (eventID != LbEventID.PlayerCompletedPrimaryGoals && eventID == LbEventID.ActorDeath)
		{
			// Only enemy deaths score. PlayerCompletedPrimaryGoals and other actor types fall
			// through and return false.
			EventActor eventActor = data.AsType<EventActor>();
			if (eventActor != null && eventActor.mSender.type == Actor.Type.Enemy)
			{
				mScoreCurrent += GetScoreForEnemy(eventActor.mSender);
				MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ScoreChanged, new LbEventData(mScoreCurrent));
			}
		}
		return false;
	}

	private void Start()
	{
		LbEventSys eventSys = MonoSingleton<LbEventSys>.Instance;
		eventSys.AddListener(this, LbEventID.CtrlGotoInitPlay);
		eventSys.AddListener(this, LbEventID.CtrlStartPlay);
		eventSys.AddListener(this, LbEventID.CtrlRestartPlay);
		eventSys.AddListener(this, LbEventID.PlayerAwardMatch);
		eventSys.AddListener(this, LbEventID.PlayerAwardPowerup);
		eventSys.AddListener(this, LbEventID.PlayerCompletedPrimaryGoals);
		eventSys.AddListener(this, LbEventID.ActorDeath);
		mScorePerTile = baseScoreTileMatching / 3;
	}

	private void Update()
	{
		// During a combo, every unsettled frame re-arms the timer, so the multiplier resets only
		// after the board has stayed settled for scoreMultiplierTimeOut.
		if (mScoreMultiplier > 1)
		{
			if (GameControl.Board().statusTilesSettled)
			{
				if (mMultiplierTimer.IsTimerExpired())
				{
					ResetMultiplier();
				}
			}
			else
			{
				mMultiplierTimer.SetExpireDuration(scoreMultiplierTimeOut);
			}
		}
	}
}
