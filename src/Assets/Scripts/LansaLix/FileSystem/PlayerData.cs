/*
 * Holds one player's saved state, mostly in a string-keyed object dictionary that the typed
 * properties read and write through GetValue and SetValue. The same entries feed JSON
 * serialization and the key-by-key upload in RemoteSave. Gameplay methods change lives, scores,
 * stars, losses, currency, tool charges and gates. Currency and tool changes are also tracked as
 * uncommitted deltas, which last until SuccessfulRemoteSave clears them. MergeRemoteData folds a
 * fetched ParseUser into local state, keeping the better value per field and re-applying the
 * deltas, while BecomeRemoteData replaces local state with the remote one. Many members broadcast
 * through LbEventSys or read tuning values and level digests from the AppConfig singleton, so
 * those singletons must exist when those members run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Parse;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LansaLix.FileSystem
{
    /// <summary>
    /// When serialized with Newtonsoft JSON, public properties without JsonIgnore are included. The
    /// dictionary-backed ones are read through their getters, which store their defaults on first
    /// read.
    /// </summary>
    public class PlayerData
    {
        /// <summary>
        /// Stored in the data dictionary as its int value, and Unspecified is 0, the getter's
        /// default. Both remote merge paths treat a remote Unspecified as no choice and never let
        /// it overwrite the local avatar.
        /// </summary>
        public enum AvatarType
        {
            Unspecified,
            Male, 
            Female,
        }

        public const Game.ToolType GLOBAL_TOOL = Game.ToolType.Shuffle; //Depricated. Replaced by global mallet.
        public static readonly TimeSpan INVITE_NAG_TIME = TimeSpan.FromHours(72);
        /// <summary>
        /// Number of distinct gifters AcceptGateTicket needs before it completes the next gate.
        /// </summary>
        public const int GATE_TICKET_UNLOCK_COUNT = 3;
        /// <summary>
        /// Upper bound of the Lives clamp, and the most lives Update can award in one call.
        /// </summary>
        public const int MAX_LIVES = 5;
        /// <summary>
        /// Floor for Currency and CurrencyVersion in their setters, and the default both getters
        /// return for a missing key.
        /// </summary>
        public const int STARTING_CURRENCY = 0;
        /// <summary>
        /// ApplyCurrencyVersionUpgrades runs its one-time conversion for any stored version below
        /// this value and then stamps it.
        /// </summary>
        public const int CURRENT_CURRENCY_VERSION = 1;

        /// <summary>
        /// Limit checked by CanAddToolCharge; AddToolCharges itself does not clamp to it.
        /// </summary>
        public const int MAX_TOOL_CHARGES = 99;

        /// <summary>
        /// Both constructors run this, so every instance starts with a 30 minute life recharge
        /// interval. The data dictionary starts empty and fills with defaults as properties are
        /// first read.
        /// </summary>
        public PlayerData()
        {
            LifeRechargeTimeSpan = new TimeSpan(0, 0, 30, 0);
        }

        /// <summary>
        /// The user can be replaced later by MergeRemoteData or BecomeRemoteData. While it is null,
        /// RemoteSave returns null instead of a task.
        /// </summary>
        public PlayerData(ParseUser user) : this()
        {
            _parseUser = user;
        }

        /// <summary>
        /// Kept out of JSON, so the remote link lives only in memory and comes from the constructor
        /// or the merge methods.
        /// </summary>
        [JsonIgnore]
        public ParseUser ParseUser
        {
            get { return _parseUser; }
            set { _parseUser = value; }
        }
        private ParseUser _parseUser;
        // user info
        public string DebugName
        {
            get { return GetValue<string>("DebugName", string.Empty); }
            set { SetValue("DebugName", value); }
        }
        public int Lives
        {
            // A player with no stored value reads as full lives, and that default is written into
            // the dictionary on that first read.
            get { return GetValue("Lives", MAX_LIVES); }
            set
            {
                // Captured before the write, because the recharge timer restarts only when the
                // setter is called while at full lives.
                bool wasMaxLives = Lives == MaxLives;
                int oldLives = Lives;
                // valid range
                SetValue("Lives", Mathf.Clamp(value, 0, MaxLives));
                // reset recharge time when max lives are reached
                if (wasMaxLives)
                {
                    // Example: at 5 lives with a 30 minute interval, setting 4 schedules the next
                    // free life 30 minutes from now. Setting 5 again while at 5 also restarts the
                    // timer.
                    NextFreeLifeTimeUtc = DateTime.UtcNow + LifeRechargeTimeSpan;
                }

                //Announce lives change
                if (oldLives != Lives)
                {
                    // Listeners get the clamped count, and only when it actually changed. Setting
                    // 7 while at 5 restarts the timer but broadcasts nothing.
                    MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerLivesChanged, Lives);
                }
            }
        }
        [JsonIgnore]
        public int MaxLives
        {
            get { return MAX_LIVES; }
        }

        public DateTime NextFreeLifeTimeUtc
        {
            // The default is the time of the first read, so a timer never set reads as already
            // due; the free tool timer below works the same way.
            get { return GetValue<DateTime>("NextFreeLifeTimeUtc", DateTime.UtcNow); }
            set { SetValue("NextFreeLifeTimeUtc", value); }
        }
        public DateTime NextFreeToolTimeUtc
        {
            get { return GetValue<DateTime>("NextFreeToolTimeUtc", DateTime.UtcNow); }
            set { SetValue("NextFreeToolTimeUtc", value); }
        }
        /// <summary>
        /// Plain auto-property outside the data dictionary, so RemoteSave does not upload it and
        /// neither merge method touches it.
        /// </summary>
        public DateTime NextInviteAskTimeUtc { get; set; }

        public DateTime IntroductoryPackageWindowUtc
        {
            // MinValue means no window has been opened, and MergeRemoteData relies on that
            // sentinel when combining windows.
            get { return GetValue<DateTime>("IntroductoryPackageWindowUtc", DateTime.MinValue); }
            set { SetValue("IntroductoryPackageWindowUtc", value); }
        }
        [JsonIgnore]
        public TimeSpan TimeUntilIntroductoryPackageUnavailable
        {
            get {
                // A negative or zero remaining time is reported as zero. This lets
                // SetIntroductoryPackageTimer compare before and after values without treating two
                // expired windows as different.
                TimeSpan unavailableTime = IntroductoryPackageWindowUtc - DateTime.UtcNow;
                if (unavailableTime > TimeSpan.Zero)
                {
                    return unavailableTime;
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }
        }

        [JsonIgnore]
        public TimeSpan TimeUntilNextLife
        {
            get
            {
                // At or above full lives nothing is pending, and Update reads zero as nothing to
                // award.
                if (Lives >= MaxLives)
                {
                    return TimeSpan.Zero;
                }
                // Below full lives this goes negative once the scheduled time has passed, and
                // Update uses that overdue amount to count the lives it awards.
                return NextFreeLifeTimeUtc - DateTime.UtcNow;
            }
        }

        [JsonIgnore]
        public TimeSpan TimeUntilNextFreeTool
        {
            get
            {
                // Not clamped, so a negative value means a free tool is due. GiveFreeTool pushes
                // the time forward again.
                return NextFreeToolTimeUtc - DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Only the constructor sets it, to 30 minutes, and it is kept out of JSON.
        /// </summary>
        [JsonIgnore]
        public TimeSpan LifeRechargeTimeSpan { get; private set; }

        //progression
        public int HighestLevelCompletedIndex
        {
            // Level numbers here are 1-based, so 0 means no level completed. CompletedLevel and
            // MergeRemoteData only raise it, while BecomeRemoteData can set any value.
            get { return GetValue<int>("HighestLevelCompletedIndex", 0); }
            set { SetValue("HighestLevelCompletedIndex", value); }
        }
        public List<int> LevelScores
        {
            // The getter returns the list object stored in the dictionary, so Add, Clear and index
            // writes made through the property change the saved data. Slot i holds the best score
            // for level i + 1.
            get { return GetValue("LevelScores", new List<int>()); }
            set { SetValue("LevelScores", value); }
        }
        public List<int> LevelStars
        {
            // Parallel to LevelScores, with gaps padded with 1 star. It is written through
            // CompletedLevel and BecomeRemoteData.
            get { return GetValue("LevelStars", new List<int>()); }
            set { SetValue("LevelStars", value); }
        }
        public List<int> LevelLossesBeforeCompletion
        {
            // Slot i holds the most losses recorded for level i + 1 before it was completed; gap
            // slots hold 0.
            get { return GetValue("LevelLossesBeforeCompletion", new List<int>()); }
            set { SetValue("LevelLossesBeforeCompletion", value); }
        }

        //upsells
        public string FacebookId
        {
            // MergeRemoteData takes the remote id only when the local one is null or empty, while
            // BecomeRemoteData takes any remote id.
            get { return GetValue<string>("FacebookId", string.Empty); }
            set { SetValue("FacebookId", value); }
        }
        public Dictionary<string, int> Inventory
        {
            // Charges per tool, keyed by the tool enum's ToString name; a missing key means zero
            // charges.
            get { return GetValue<Dictionary<string, int>>("Inventory", new Dictionary<string, int>()); }
            set { SetValue("Inventory", value); }
        }
        public Dictionary<string, int> UncommittedDeltaInventory
        {
            // Net change per tool since the last SuccessfulRemoteSave, kept outside the data
            // dictionary. MergeRemoteData adds it onto the remote inventory so unsaved gains and
            // spends survive a fetch.
            get { return _uncommittedDeltaInventory; }
            set { _uncommittedDeltaInventory = value; }
        }
        public int CurrencyVersion
        {
            get
            {
                // A missing value reads as 0, which makes the next ApplyCurrencyVersionUpgrades
                // call run the conversion.
                return GetValue<int>("CurrencyVersion", STARTING_CURRENCY);
            }
            set
            {
                SetValue("CurrencyVersion", Mathf.Max(STARTING_CURRENCY, value));
            }
        }
        public int Currency
        {
            // Never stored below 0 because the setter floors the value. A large negative
            // AddCurrency therefore leaves Currency at 0 while the delta still records the full
            // amount.
            get { return GetValue("Currency", STARTING_CURRENCY); }
            set { SetValue("Currency", Mathf.Max(STARTING_CURRENCY, value)); }
        }
        /// <summary>
        /// Net currency change not yet confirmed by a remote save. MergeRemoteData adds it to the
        /// fetched remote balance, and MergeLevelScoreBonus may reduce it.
        /// </summary>
        public int UncommittedDeltaCurrency { get; set; }

        public bool IsPayer
        {
            get { return GetValue<bool>("IsPayer", false); }
            set { SetValue("IsPayer", value); }
        }

        /// <summary>
        /// Written to JSON as the enum name, while the data dictionary and the remote user hold the
        /// int.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public AvatarType Avatar
        {
            get { return (AvatarType)GetValue<int>("AvatarType", 0); }
            set
            {
                SetValue("AvatarType", (int)value);
            }
        }
        public List<int> CompletedGates
        {
            // Level indices whose gate has been passed. CompleteGate and MergeRemoteData add only
            // values not yet present, so entries added locally stay unique.
            get { return GetValue<List<int>>("CompletedGates", new List<int>()); }
            set { SetValue("CompletedGates", value); }
        }

        public List<string> GateTicketGifters
        {
            // Ids of players whose tickets count toward the next gate. The list is cleared
            // whenever a new highest level is reached or a gate at or past the next level is
            // completed.
            get { return GetValue<List<string>>("GateTicketGifters", new List<string>()); }
            set { SetValue("GateTicketGifters", value); }
        }

        // settings
        public bool MuteSfx { get; set; }
        /// <summary>
        /// These settings, like the tutorial list, live outside the data dictionary, so RemoteSave
        /// does not upload them.
        /// </summary>
        public bool MuteMusic { get; set; }
        public bool DisableNotifications
        {
            get
            {
                return _notificationsDisabled;
            }
            set
            {
                _notificationsDisabled = value;
                // First time setting so lbEvenTsys instance is null
                if (MonoSingleton<LbEventSys>.Instance != null)
                {
                    MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.NotificationsDisablingChanged);
                }
            }
        }

        /// <summary>
        /// BecomeRemoteData clears this list and has no remote source to refill it from.
        /// IsToolUnlocked checks it as the last unlock route.
        /// </summary>
        public List<string> CompletedTutorials {
            get { return _completedTutorialNames; }
            set { _completedTutorialNames = value; }
        }

        public bool HasBeenAskedToReview { get; set; }

        public void DEBUGPRINT() {
        }

        /// <summary>
        /// Each call awards one life for every full recharge interval that has passed since
        /// NextFreeLifeTimeUtc, up to MaxLives at once, and carries the leftover part of an
        /// interval into the next timer.
        /// </summary>
        public void Update()
        {
            // check for life recharge over time
            if (TimeUntilNextLife >= TimeSpan.Zero)
            {
                return;
            }

            // compute new lives awarded
            int newLives = 0;
            // Example with a 30 minute interval and the timer 70 minutes overdue: -70 becomes -40,
            // then -10, then 20. That awards 3 lives and makes the next life due in 20 minutes.
            TimeSpan remainingRechargeTime = TimeUntilNextLife;
            while (remainingRechargeTime < TimeSpan.Zero)
            {
                remainingRechargeTime += LifeRechargeTimeSpan;
                newLives++;

                // skip ahead to the max lives (prevent infinite looping)
                if (newLives >= MaxLives)
                {
                    // Stopping after MaxLives awards is enough because the Lives setter clamps
                    // anyway. A timer days overdue therefore costs at most five iterations.
                    break;
                }
            }
            // accumulate and save the life changes if the user hasn't already hit Max Lives
            // This is due to a bug that will cause the lives to change when they refetch data at very bottom of Title Screen
            // You're already at max lives at that point, so why would you want new time added
            Lives += newLives;
            // Reaching full lives here leaves the timer and the local save untouched. The Lives
            // setter restarts the timer later, when a life is lost from full.
            if (Lives < MaxLives)
            {
                NextFreeLifeTimeUtc = DateTime.UtcNow + remainingRechargeTime;
                // Saving right after moving the timer keeps the stored timer in step with the
                // lives just awarded.
                MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer();
            }
        }

        /// <summary>
        /// Records a win. It raises HighestLevelCompletedIndex when levelIndex passes it, keeps the
        /// best score and star count for the level, and pads any gap before it. Returns true only
        /// when a new highest level was reached, not when a better score was set. levelIndex is
        /// 1-based and must be at least 1.
        /// </summary>
        public bool CompletedLevel(int levelIndex, int score)
        {
            bool reachedNewHighestScore = false;

            // check for highest score
            if (levelIndex > HighestLevelCompletedIndex)
            {
                // A jump of more than one level is logged as an error but still accepted.
                if (levelIndex > (HighestLevelCompletedIndex + 1))
                {
                    DebugUtil.LogError("We completed a level without completing the one before it. This is not in line with game design.", this);
                }
                HighestLevelCompletedIndex = levelIndex;
                reachedNewHighestScore = true;

                // Tickets gifted for the old next gate are dropped once a new highest level is
                // reached.
                GateTicketGifters.Clear();
            }

            // set the level score
            int index = levelIndex - 1;
            // Existing slot: keep the higher score and the higher star count. For example, stored
            // 800 and new 600 keeps 800, but stars are still computed for 600 and the larger star
            // count is kept.
            if (index < LevelScores.Count)
            {
                if (LevelScores[index] < score)
                {
                    LevelScores[index] = score;
                }
                LevelDigestData digest = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(levelIndex);
                // Without a digest for the level, any score counts as 1 star.
                int starsEarned = digest != null ? digest.GetStarsForScore(score) : 1;
                // LevelStars can be shorter than LevelScores, so it is padded with 1 up to this
                // slot before the slot is read.
                for (int i = LevelStars.Count; i <= index; i++)
                {
                    LevelStars.Add(1);
                }
                if (LevelStars[index] < starsEarned)
                {
                    LevelStars[index] = starsEarned;
                }
            }
            else
            {
                // insert any empty slots, leaving a score of 0 can't be done in advance, so we must interpolate
                for (int i = LevelScores.Count; i < index; i++)
                {
                    // Example: with 2 scores stored, completing level 5 adds 0 for levels 3 and 4,
                    // then appends the score as level 5.
                    LevelScores.Add(0);
                }
                for (int i = LevelStars.Count; i < index; i++)
                {
                    // Gap levels get 1 star, matching the padding in the branch above.
                    LevelStars.Add(1);
                }
                // add the score
                LevelScores.Add(score);
                LevelDigestData digest = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(levelIndex);
                LevelStars.Add(digest != null ? digest.GetStarsForScore(score) : 1);
            }

            return reachedNewHighestScore;
        }

        /// <summary>
        /// Returns 0 for levels with no stored slot. levelIndex is 1-based and must be at least 1.
        /// </summary>
        public int GetBestScoreForLevel(int levelIndex)
        {
            int index = levelIndex - 1;
            if (index >= LevelScores.Count)
            {
                return 0;
            }
            return LevelScores[index];
        }

        /// <summary>
        /// Keeps the larger loss count per level and pads any earlier gap with 0, using the same
        /// 1-based slot layout as LevelScores.
        /// </summary>
        public void SetLevelLossesBeforeCompletion(int levelIndex, int losses)
        {
            int index = levelIndex - 1;
            if (index < LevelLossesBeforeCompletion.Count)
            {
                if (LevelLossesBeforeCompletion[index] < losses)
                {
                    LevelLossesBeforeCompletion[index] = losses;
                }
            }
            else
            {
                // insert any empty slots, leaving a score of 0 can't be done in advance, so we must interpolate
                for (int i = LevelLossesBeforeCompletion.Count; i < index; i++)
                {
                    LevelLossesBeforeCompletion.Add(0);
                }

                // add the score
                LevelLossesBeforeCompletion.Add(losses);
            }
        }

        /// <summary>
        /// Sets the introductory package window to end timer from now, and broadcasts
        /// IntroDealTimerChanged only if the clamped remaining time changed. A zero timer closes a
        /// window that is open.
        /// </summary>
        public void SetIntroductoryPackageTimer(TimeSpan timer)
        {
            TimeSpan startingTime = TimeUntilIntroductoryPackageUnavailable;
            IntroductoryPackageWindowUtc = DateTime.UtcNow + timer;
            // Both readings are clamped at zero, so moving an already expired window to another
            // past time raises no event.
            if (startingTime != TimeUntilIntroductoryPackageUnavailable)
            {
                MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.IntroDealTimerChanged);
            }
        }

        /// <summary>
        /// Same as the overload above, with the window length read in whole hours from the tuning
        /// value introductory_package_time_hours.
        /// </summary>
        public void SetIntroductoryPackageTimer()
        {
            TimeSpan startingTime = TimeUntilIntroductoryPackageUnavailable;
            IntroductoryPackageWindowUtc = DateTime.UtcNow + new TimeSpan(MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("introductory_package_time_hours"), 0, 0);
            if (startingTime != TimeUntilIntroductoryPackageUnavailable)
            {
                MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.IntroDealTimerChanged);
            }
        }

        /// <summary>
        /// Returns 0 instead of indexing when levelIndex is below 1 or past the stored list.
        /// </summary>
        public int GetLevelLossesBeforeCompletion(int levelIndex)
        {
            int losses = 0;
            // set the level score
            if ((levelIndex >= 1) && (LevelLossesBeforeCompletion.Count >= levelIndex))
            {
                losses = LevelLossesBeforeCompletion[levelIndex - 1];
            }

            return losses;
        }
        /// <summary>
        /// Returns 0 for every range; neither bound is read.
        /// </summary>
        public int GetStarsEarnedForChapter(int chapterStartLevel, int chapterEndLevel)
        {
            int starsEarned = 0;
            return starsEarned;
        }

        /// <summary>
        /// Updates the balance and the unsaved delta together, so a later MergeRemoteData can
        /// re-apply this change on top of the remote balance.
        /// </summary>
        public void AddCurrency(int addedCurrency)
        {
            Currency += addedCurrency;
            UncommittedDeltaCurrency += addedCurrency;
        }

        /// <summary>
        /// Refuses, changing nothing, when the balance is short. Spending exactly the balance is
        /// allowed and leaves 0.
        /// </summary>
        public bool SpendCurrency(int spentCurrency)
        {
            if (spentCurrency > Currency)
            {
                return false;
            }

            Currency -= spentCurrency;
            UncommittedDeltaCurrency -= spentCurrency;
            return true;
        }

        public void ResetCurrency()
        {
            // Setting the balance to 10 and clearing both upgrade flags makes the next
            // ApplyCurrencyVersionUpgrades convert it again. With no 3-star levels that yields
            // 100, and the conversion is announced again.
            Currency = 10;
            CurrencyVersion = 0; // Will get reset to current version on currency upgrade (see ApplyCurrencyVersionUpgrades())
            _didUpgradeCurrencyVersion = false;
            _didAnnounceCurrencyVersionUpgrade = false;
        }

        /// <summary>
        /// Always grants one MonkeyStorm charge through AddToolCharges, so the gain lands in the
        /// unsaved inventory delta. It then moves the free tool timer forward by
        /// free_tool_time_minutes from the tuning bag.
        /// </summary>
        public Game.ToolType GiveFreeTool()
        {
            Game.ToolType gainedTool = Game.ToolType.MonkeyStorm;
            AddToolCharges(gainedTool, 1);

            NextFreeToolTimeUtc = DateTime.UtcNow + new TimeSpan(0, MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("free_tool_time_minutes"), 0);

            MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerGiftedFreeTool);
            return gainedTool;
        }

        /// <summary>
        /// Returns 0 for a type with no stored id. Ids live only in memory and are not part of the
        /// data dictionary.
        /// </summary>
        public int GetNotificationId(NotificationManager.NotificationType type)
        {
            if (!_notificationIds.ContainsKey(type))
            {
                return 0;
            }

            return _notificationIds[type];
        }
        public void SetNotificationId(NotificationManager.NotificationType type, int id)
        {
            // Replaces any earlier id for the type.
            _notificationIds[type] = id;
        }

        /// <summary>
        /// Always costs a life, clamped at 0 by the Lives setter, which also restarts the recharge
        /// timer when the loss is from full lives.
        /// </summary>
        public void LoseLevel(int levelIndex)
        {
            Lives--;

            // if "losing" because you aren't able to play the level because its ahead of you, don't increment losses
            if (HighestLevelCompletedIndex < levelIndex)
            {
                // Losses count only for levels not yet completed, so replaying an old level never
                // changes its recorded losses.
                int losses = GetLevelLossesBeforeCompletion(levelIndex) + 1;
                SetLevelLossesBeforeCompletion(levelIndex, losses);
            }
        }

        /// <summary>
        /// Copies every data dictionary entry onto the ParseUser under the same key, then starts
        /// the remote save. Values outside the dictionary, such as the deltas and settings, are not
        /// sent. Returns null, not a task, when no user is set, so callers must check before
        /// awaiting. The deltas stay until SuccessfulRemoteSave is called.
        /// </summary>
        public Task RemoteSave()
        {
            if (_parseUser == null)
            {
                return null;
            }

            foreach (var kvp in _dataDictionary)
            {
                // Values implementing RemoteSaveSerializable are sent as the string their
                // RemoteSaveSerialize returns; everything else is assigned as it is.
                if (kvp.Value is RemoteSaveSerializable)
                {
                    string remoteSaveData = (kvp.Value as RemoteSaveSerializable).RemoteSaveSerialize();
                    _parseUser[kvp.Key] = remoteSaveData;
                }
                else
                {
                    _parseUser[kvp.Key] = kvp.Value;
                }
            }
            return _parseUser.SaveAsync();
        }

        /// <summary>
        /// Merges remote data with previous data to ensure user retains the best stats from the two
        /// </summary>
        /// <param name="remoteUser">Remote user.</param>
        /// /// <returns>True, when the local save needs to be updated because the remote file had new information</returns>
        public bool MergeRemoteData(ParseUser remoteUser)
        {
            // Merges field by field, with the better or more complete value winning. The result is
            // true only when the remote highest level was above the local one; other values taken
            // from the remote do not set it. Lives, the life timer, remote LevelStars and
            // tutorials are not read here.
            bool shouldResaveLocalPlayer = false;

            // The merged user becomes the target of later RemoteSave calls.
            ParseUser = remoteUser;

            // user info
            if (remoteUser.ContainsKey("DebugName"))
            {
                // The remote debug name overwrites the local one whenever the remote has one.
                DebugName = remoteUser.Get<string>("DebugName");
            }

            // UPSELL UserIDs
            if (remoteUser.ContainsKey("FacebookId") && string.IsNullOrEmpty(FacebookId))
            {
                FacebookId = remoteUser.Get<string>("FacebookId");
            }

            //progression
            if (remoteUser.ContainsKey("HighestLevelCompletedIndex"))
            {
                // Only a strictly higher remote value asks for a local resave, and the stored
                // value becomes the larger of the two.
                var newHighestLevelCompleted = remoteUser.Get<int>("HighestLevelCompletedIndex");
                if (newHighestLevelCompleted > HighestLevelCompletedIndex)
                {
                    shouldResaveLocalPlayer = true;
                }
                HighestLevelCompletedIndex = Mathf.Max(HighestLevelCompletedIndex, newHighestLevelCompleted);
            }
            if (remoteUser.ContainsKey("LevelScores"))
            {
                IList<int> remoteScores = remoteUser.Get<IList<int>>("LevelScores");
                for (int remoteLevelIndex = 0; remoteLevelIndex < remoteScores.Count; remoteLevelIndex++)
                {
                    // MergeLevelScoreBonus runs first so it compares the remote score with the
                    // local score before CompletedLevel replaces it with the better one. Both run
                    // before Currency is set below, so any bonus taken out of the delta shows in
                    // the merged balance.
                    MergeLevelScoreBonus(remoteLevelIndex + 1, remoteScores[remoteLevelIndex]);
                    // CompletedLevel keeps the higher score and stars per slot. For a level past
                    // the current highest, it also raises the highest level and clears
                    // GateTicketGifters before the gifter union below.
                    CompletedLevel(remoteLevelIndex + 1, remoteScores[remoteLevelIndex]);
                }
            }


            if (remoteUser.ContainsKey("LevelLossesBeforeCompletion"))
            {
                IList<int> remoteLevelLosses = remoteUser.Get<IList<int>>("LevelLossesBeforeCompletion");
                for (int remoteLevelIndex = 0; remoteLevelIndex < remoteLevelLosses.Count; remoteLevelIndex++)
                {
                    // Keeps the larger loss count per level.
                    SetLevelLossesBeforeCompletion(remoteLevelIndex + 1, remoteLevelLosses[remoteLevelIndex]);
                }
            }

            // Currency version upgrade backwards-compatibility for existing saved files.
            if (remoteUser.ContainsKey("CurrencyVersion"))
            {
                CurrencyVersion = remoteUser.Get<int>("CurrencyVersion");
            }
            else
            {
                // A missing remote version becomes 0, so the upgrade below runs the one-time
                // conversion on the merged balance.
                CurrencyVersion = 0;
            }

            if (remoteUser.ContainsKey("Currency"))
            {
                // Remote balance plus local unsaved changes: remote 120 with a local delta of -30
                // gives 90, and the setter floors the result at 0. The delta itself is kept for
                // the next save.
                Currency = remoteUser.Get<int>("Currency") + UncommittedDeltaCurrency;
            }

            //Honor new scoring values
            ApplyCurrencyVersionUpgrades(MonoSingleton<AppConfig>.Instance.DataManager.TuningBag);

            if (remoteUser.ContainsKey("AvatarType"))
            {
                AvatarType remoteAvatar = (AvatarType)remoteUser.Get<int>("AvatarType");
                if (remoteAvatar != AvatarType.Unspecified)
                {
                    Avatar = remoteAvatar;
                }
            }

            if (remoteUser.ContainsKey("Inventory"))
            {
                // Re-applies each non-zero local tool delta onto the remote counts, flooring at 0,
                // then replaces the local inventory with a copy. Local counts not backed by a
                // delta are replaced by the remote ones.
                IDictionary<string, int> remoteInventory = remoteUser.Get<IDictionary<string, int>>("Inventory");
                if (UncommittedDeltaInventory != null)
                {
                    // export the uncommitted deltas to the remote file (they were not)
                    foreach (string remoteToolKey in UncommittedDeltaInventory.Keys)
                    {
                        int deltaToolAmount = UncommittedDeltaInventory[remoteToolKey];
                        if (deltaToolAmount != 0)
                        {
                            if (remoteInventory.ContainsKey(remoteToolKey))
                            {
                                // Example: 4 remote charges with a local delta of -6 gives 0, not
                                // -2. A tool missing remotely gets the delta itself when it is
                                // positive, and 0 otherwise.
                                remoteInventory[remoteToolKey] = Math.Max(remoteInventory[remoteToolKey] + deltaToolAmount, 0);
                            }
                            else
                            {
                                remoteInventory[remoteToolKey] = Math.Max(deltaToolAmount, 0);
                            }
                        }
                    }
                }

                Inventory = new Dictionary<string, int>(remoteInventory);
            }

            if (remoteUser.ContainsKey("NextFreeToolTimeUtc"))
            {
                // Keeps the later of the two free tool times, so the wait set by either side is
                // honoured.
                this.NextFreeToolTimeUtc = remoteUser.Get<DateTime>("NextFreeToolTimeUtc") > this.NextFreeToolTimeUtc ? remoteUser.Get<DateTime>("NextFreeToolTimeUtc") : this.NextFreeToolTimeUtc;
            }

            //Make local min value if Parse time is later than local timer. Only update if time changes if remote value is more recent than local
            if (remoteUser.ContainsKey("IntroductoryPackageWindowUtc"))
            {
                // An unset local window takes any set remote window; otherwise the earlier time
                // wins. A window closed by purchase on either side therefore stays closed, and a
                // remote MinValue also replaces a set local value.
                if (remoteUser.Get<DateTime>("IntroductoryPackageWindowUtc") != DateTime.MinValue && this.IntroductoryPackageWindowUtc == DateTime.MinValue)
                {
                    this.IntroductoryPackageWindowUtc = remoteUser.Get<DateTime>("IntroductoryPackageWindowUtc");
                }
                else
                {
                    this.IntroductoryPackageWindowUtc = remoteUser.Get<DateTime>("IntroductoryPackageWindowUtc") < this.IntroductoryPackageWindowUtc ? remoteUser.Get<DateTime>("IntroductoryPackageWindowUtc") : this.IntroductoryPackageWindowUtc;
                }
            }

            if (remoteUser.ContainsKey("CompletedGates"))
            {
                IList<int> remoteCompletedGates = remoteUser.Get<IList<int>>("CompletedGates");
                // Union of the gate lists: remote entries not present locally are appended, and
                // nothing is removed.
                foreach (int completedGate in remoteCompletedGates)
                {
                    if(!CompletedGates.Contains(completedGate))
                    {
                        CompletedGates.Add(completedGate);
                    }
                }
            }

            if (remoteUser.ContainsKey("GateTicketGifters"))
            {
                IList<string> remoteGiftedTickets = remoteUser.Get<IList<string>>("GateTicketGifters");
                // Union of gifter ids, added after CompletedLevel above may already have cleared
                // the local list.
                foreach (string remoteGiftedTicket in remoteGiftedTickets)
                {
                    if (!GateTicketGifters.Contains(remoteGiftedTicket))
                    {
                        GateTicketGifters.Add(remoteGiftedTicket);
                    }
                }
            }

            return shouldResaveLocalPlayer;
        }

        // the local player wants to become remote data as it is potentially new
        public void BecomeRemoteData(ParseUser remoteUser)
        {
            // Replaces local state with the remote user. Most fields are reset to a default first
            // and overwritten only if the remote has the key. FacebookId and NextFreeToolTimeUtc
            // keep their local value when the key is missing, and IsPayer and
            // IntroductoryPackageWindowUtc are not touched.
            ParseUser = remoteUser;

            // user info
            DebugName = string.Empty;
            if (remoteUser.ContainsKey("DebugName"))
            {
                DebugName = remoteUser.Get<string>("DebugName");
            }

            // UPSELL UserIDs
            if (remoteUser.ContainsKey("FacebookId"))
            {
                FacebookId = remoteUser.Get<string>("FacebookId");
            }

            //progression
            HighestLevelCompletedIndex = 0;
            if (remoteUser.ContainsKey("HighestLevelCompletedIndex"))
            {
                HighestLevelCompletedIndex = remoteUser.Get<int>("HighestLevelCompletedIndex");
            }
            // clear the local then add the remote scores
            LevelScores.Clear();
            if (remoteUser.ContainsKey("LevelScores"))
            {
                IList<int> scores = remoteUser.Get<IList<int>>("LevelScores");
                // The lists are cleared and refilled in place rather than replaced, so the same
                // objects stay in the data dictionary.
                LevelScores.AddRange(scores);
            }
            // clear the local then add the remote stars
            LevelStars.Clear();
            if (remoteUser.ContainsKey("LevelStars"))
            {
                IList<int> stars = remoteUser.Get<IList<int>>("LevelStars");
                LevelStars.AddRange(stars);
            }
            // clear the local then add the remote level losses
            LevelLossesBeforeCompletion.Clear();
            if (remoteUser.ContainsKey("LevelLossesBeforeCompletion"))
            {
                IList<int> losses = remoteUser.Get<IList<int>>("LevelLossesBeforeCompletion");
                LevelLossesBeforeCompletion.AddRange(losses);
            }

            // reset the recharge time
            NextFreeLifeTimeUtc = DateTime.UtcNow + LifeRechargeTimeSpan;

            // lives
            Lives = MAX_LIVES;
            // Lives is set before the timer because the Lives setter restarts the timer when
            // called at full lives, which would otherwise overwrite the remote time. Both keys are
            // required; with either missing, the player keeps full lives and a fresh 30 minute
            // timer.
            if (remoteUser.ContainsKey("Lives") && remoteUser.ContainsKey("NextFreeLifeTimeUtc"))
            {
                Lives = remoteUser.Get<int>("Lives");
                NextFreeLifeTimeUtc = remoteUser.Get<DateTime>("NextFreeLifeTimeUtc");
            }

            // reset the uncommitted deltas
            Currency = 0;
            // The remote balance replaces the local one with no unsaved delta, so local unsaved
            // currency changes are discarded.
            UncommittedDeltaCurrency = 0;

            // Currency version upgrade backwards-compatibility for existing saved files.
            if (remoteUser.ContainsKey("CurrencyVersion"))
            {
                CurrencyVersion = remoteUser.Get<int>("CurrencyVersion");
            }
            else
            {
                CurrencyVersion = 0;
            }

            if (remoteUser.ContainsKey("Currency"))
            {
                Currency = remoteUser.Get<int>("Currency");
            }

            //Honor new scoring values
            ApplyCurrencyVersionUpgrades(MonoSingleton<AppConfig>.Instance.DataManager.TuningBag);

            Avatar = AvatarType.Unspecified;
            if (remoteUser.ContainsKey("AvatarType"))
            {
                AvatarType remoteAvatar = (AvatarType)remoteUser.Get<int>("AvatarType");
                if (remoteAvatar != AvatarType.Unspecified)
                {
                    Avatar = remoteAvatar;
                }
            }

            Inventory.Clear();
            // Unsaved tool deltas are discarded along with the local inventory, matching the
            // currency reset above.
            UncommittedDeltaInventory.Clear();
            if (remoteUser.ContainsKey("Inventory"))
            {
                IDictionary<string, int> remoteInventory = remoteUser.Get<IDictionary<string, int>>("Inventory");
                Inventory = new Dictionary<string, int>(remoteInventory);
            }

            if (remoteUser.ContainsKey("NextFreeToolTimeUtc"))
            {
                this.NextFreeToolTimeUtc = remoteUser.Get<DateTime>("NextFreeToolTimeUtc");
            }

            CompletedGates.Clear();
            if (remoteUser.ContainsKey("CompletedGates"))
            {
                IList<int> remoteCompletedGates = remoteUser.Get<IList<int>>("CompletedGates");
                CompletedGates.AddRange(remoteCompletedGates);
            }

            GateTicketGifters.Clear();
            if (remoteUser.ContainsKey("GateTicketGifters"))
            {
                IList<string> remoteGifters = remoteUser.Get<IList<string>>("GateTicketGifters");
                GateTicketGifters.AddRange(remoteGifters);
            }

            // Tutorials are cleared with no remote source, so IsToolUnlocked then depends on the
            // highest level and the current level.
            CompletedTutorials.Clear();
        }

        /// <summary>
        /// Looks the tool up by its enum name; a tool never added returns 0.
        /// </summary>
        public int GetToolAmountOwned(Game.ToolType toolType)
        {
            string toolOwnedKey = toolType.ToString();
            return Inventory.ContainsKey(toolOwnedKey) ? Inventory[toolOwnedKey] : 0;
        }

        /// <summary>
        /// True for tools not yet in the inventory; otherwise true only below 99 charges.
        /// </summary>
        public bool CanAddToolCharge(Game.ToolType toolType)
        {            
            string toolOwnedKey = toolType.ToString();
            if (Inventory.ContainsKey(toolOwnedKey))
            {
                return Inventory[toolOwnedKey] < MAX_TOOL_CHARGES;
            }

            return true;
        }

        /// <summary>
        /// Adds count to both the inventory and the unsaved delta, creating either entry as needed.
        /// The cap is left to CanAddToolCharge.
        /// </summary>
        public void AddToolCharges(Game.ToolType toolType, int count)
        {
            string toolOwnedKey = toolType.ToString();
            // merge the deltas (for committing changes as remote players)
            if (Inventory.ContainsKey(toolOwnedKey))
            {
                Inventory[toolOwnedKey] += count;
            }
            else
            {
                Inventory[toolOwnedKey] = count;
            }

            if (UncommittedDeltaInventory.ContainsKey(toolOwnedKey))
            {
                UncommittedDeltaInventory[toolOwnedKey] += count;
            }
            else
            {
                UncommittedDeltaInventory[toolOwnedKey] = count;
            }
        }
        
        public void RemoveToolCharges(Game.ToolType toolType, int count)
        {
            if(toolType == Game.ToolType.Melee || toolType == Game.ToolType.Shuffle ) //Melee and Shuffle are global tools. Do not affect inventory.
            {
                return;
            }

            string toolOwnedKey = toolType.ToString();            
            // merge the deltas (for committing changes as remote players)
            if (Inventory.ContainsKey(toolOwnedKey))
            {
                int oldCount = Inventory[toolOwnedKey];
                // Counts floor at 0, and the delta records the change actually made. Removing 5
                // from 2 leaves 0 and adds -2 to the delta.
                Inventory[toolOwnedKey] = Mathf.Max(oldCount - count, 0);
                int actualDecline = Inventory[toolOwnedKey] - oldCount;
                if (UncommittedDeltaInventory.ContainsKey(toolOwnedKey))
                {
                    UncommittedDeltaInventory[toolOwnedKey] += actualDecline;
                }
                else
                {
                    UncommittedDeltaInventory[toolOwnedKey] = actualDecline;
                }
            }
            else
            {
                // A tool absent from the inventory is left unchanged and adds no delta.
                return;
            }
        }
        
        /// <summary>
        /// Adds the gate once; repeated calls for the same gate change nothing.
        /// </summary>
        public void CompleteGate(int gatedLevelIndex)
        {
            if (!CompletedGates.Contains(gatedLevelIndex))
            {
                CompletedGates.Add(gatedLevelIndex);
                // Always BUT only ONE gate available at any given time! We blow away your social gate results, if you unlock the gate independently
                if (gatedLevelIndex >= HighestLevelCompletedIndex + 1)
                {
                    // clear gifts sent for unlocking the passed gate
                    GateTicketGifters.Clear();
                }
            }
        }

        /// <summary>
        /// A gate counts as met only once it is in CompletedGates, whether it got there by tickets,
        /// by a merge or by CompleteGate.
        /// </summary>
        public bool HasMetGateCriteria(int gatedLevelIndex)
        {
            return (CompletedGates.Contains(gatedLevelIndex));
        }

        // triggered when a gate ticket is gifted from another player
        public bool AcceptGateTicket(string gifterFacebookId, int gatedLevelIndex)
        {
            // Returns true when the ticket was counted, even if it did not unlock the gate. A null
            // or already counted gifter, or any gate other than the next level, returns false with
            // no change.
            bool success = false;
            if ((gifterFacebookId != null) && (!GateTicketGifters.Contains(gifterFacebookId)))
            {
                // can only unlock the NEXT gate (the highest player gate)
                if (gatedLevelIndex == (HighestLevelCompletedIndex + 1))
                {
                    // GATE UNLOCK
                    GateTicketGifters.Add(gifterFacebookId);
                    // On the third distinct gifter the unlock is logged and broadcast.
                    // CompleteGate then records it and, since this gate is the next level, clears
                    // the gifter list.
                    if (GateTicketGifters.Count >= GATE_TICKET_UNLOCK_COUNT)
                    {
                        MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Gate_Unlocked", new Dictionary<string,object> {
                            {"Gate_Number",gatedLevelIndex.ToString()},
                            {"Method","Social"},
                        });
                        MonoSingleton<LbEventSys>.Instance.Broadcast<LbEventID>(LbEventID.GateUnlockedViaSocialTickets);

                        // we have unlocked the level gate
                        CompleteGate(gatedLevelIndex);
                    }
                    success = true;
                }
            }
            return success;
        }


        /// <summary>
        /// Call only after a remote save has succeeded. It drops the currency and tool deltas that
        /// MergeRemoteData would otherwise re-apply.
        /// </summary>
        public void SuccessfulRemoteSave()
        {
            UncommittedDeltaCurrency = 0;
            UncommittedDeltaInventory.Clear();
        }

        /// <summary>
        /// A tool counts as unlocked in three cases: the player has completed the level that
        /// teaches it, is playing that level outside the FrontEnd scene, or has its tutorial
        /// recorded as completed. Tools without a tutorial name in the switch always return false.
        /// </summary>
        public bool IsToolUnlocked(Game.ToolType toolType)
        {
            string tutorialName = string.Empty;
            switch (toolType)
            {
                case Game.ToolType.Melee:
                    tutorialName = "Tut_UseWhip";
                    break;
                case Game.ToolType.MonkeyStorm:
                    tutorialName = "Tut_UseMonkeyStorm";
                    break;
                case Game.ToolType.DestroyTiles3x3:
                    tutorialName = "Tut_UseDrBombington";
                    break;
                case Game.ToolType.Reshuffle:
                    tutorialName = "Tut_UseReshuffle";
                    break;
                case Game.ToolType.DigBot:
                    tutorialName = "Tut_UseDigBot";
                    break;
                default:
                    return false;
            }

            // The level digest maps each tutorial name to the level number that teaches it.
            int tutorialLevel = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetLevelNumberForTutorialName(tutorialName);
            if (HighestLevelCompletedIndex >= tutorialLevel)
            {
                return true;
            }
            // unlocked while playing the level that teaches the tool
            if (Application.loadedLevelName != "FrontEnd" && MonoSingleton<LevelData>.Instance.level == tutorialLevel)
            {
                return true;
            }
            return CompletedTutorials.Contains(tutorialName);
        }

        /// <summary>
        /// Returns false for every level and changes nothing.
        /// </summary>
        public bool CheckForAndStartSpecialContinueOffer(int levelJustPlayedAndFailed)
        {
            return false;
        }

        /// <summary>
        /// Returns false and does nothing with the caller.
        /// </summary>
        public bool OnEnteredTitleScreen(GameObject gameObjectCaller)
        {
            return false;
        }

        /// <summary>
        /// Returns false and does nothing with the caller.
        /// </summary>
        public bool OnEnteredMapScreen(GameObject gameObjectCaller)
        {
            return false;
        }

        /// <summary>
        /// Returns the stored value cast to T. For a missing key it stores defaultValue and returns
        /// it, so later reads get that same default object. A stored value of another type makes
        /// the cast throw.
        /// </summary>
        private T GetValue<T>(string key, T defaultValue)
        {
            if (_dataDictionary.ContainsKey(key))
            {
                return (T)_dataDictionary[key];
            }

            _dataDictionary[key] = defaultValue;
            return defaultValue;
        }

        /// <summary>
        /// Overwrites with no check or event; the typed setters apply their clamps before calling
        /// it.
        /// </summary>
        private void SetValue(string key, object value)
        {
            _dataDictionary[key] = value;
        }

        /// <summary>
        /// One-time conversion for stored versions below 1. It stamps the current version,
        /// multiplies the balance by 10 and adds the three star reward once per 3-star level.
        /// Example: 7 currency, two 3-star levels and a reward of 50 give 70 + 100 = 170. Stamping
        /// first makes a repeat call do nothing. The change is not added to
        /// UncommittedDeltaCurrency.
        /// </summary>
        public void ApplyCurrencyVersionUpgrades(TuningBag tuningBag)
        {
            //Downgrade silver for normal Dig mode.
            if (CurrencyVersion < 1)
            {
                CurrencyVersion = CURRENT_CURRENCY_VERSION;

				Currency *= 10;	// We moved the decimal and the money is worth less, but we want the amount the same to be fair!! REQUEST HONOR!!

				int	threeStarReward	= tuningBag.GetInt("currency_three_star_reward");

                //award a flat reward for previous completions.
                for (int i = 0; i < LevelStars.Count; i++)
                {
                    if (i < LevelStars.Count && LevelStars[i] == 3)
                    {
						Currency += threeStarReward;
                    }
                }

                // Marks the conversion, so ShouldAnnounceCurrencyConversion reports it until
                // AnnounceCurrencyConversion runs.
                _didUpgradeCurrencyVersion = true;
            }
        }
        /// <summary>
        /// True only when a conversion has run since the flags were last cleared and has not been
        /// announced yet.
        /// </summary>
        public bool ShouldAnnounceCurrencyConversion(){
            return _didUpgradeCurrencyVersion && !_didAnnounceCurrencyVersionUpgrade;
        }

        /// <summary>
        /// Marks the conversion as announced, then shows a popup. The caller's interactive UI is
        /// disabled while the popup opens and re-enabled in the callback passed to OpenPopup. A
        /// positive balance selects one body text and a zero balance another. Always returns true.
        /// </summary>
        public bool AnnounceCurrencyConversion(GameObject gameObjectCaller)
        {
            _didAnnounceCurrencyVersionUpgrade = true;
            if(Currency > 0){
                UIUtil.SetInteractiveUiElementsEnabled(gameObjectCaller, false);
                MonoSingleton<UIController>.Instance.GetWidget<AnnouncementPopupWidget>().OpenPopup(Localization.Get("TXTID_ANNOUNCE_SILVER_TITLE"), new [] { Localization.Get("TXTID_ANNOUNCE_SILVER_MORE_BODY"), Localization.Get("TXTID_ANNOUNCE_NEWTREASURE_BODY") }, true, () => {
                    UIUtil.SetInteractiveUiElementsEnabled(gameObjectCaller, true);
                });
            }else{
                UIUtil.SetInteractiveUiElementsEnabled(gameObjectCaller, false);
                MonoSingleton<UIController>.Instance.GetWidget<AnnouncementPopupWidget>().OpenPopup(Localization.Get("TXTID_ANNOUNCE_SILVER_TITLE"), new [] { Localization.Get("TXTID_ANNOUNCE_SILVER_NEW_BODY"), Localization.Get("TXTID_ANNOUNCE_NEWTREASURE_BODY") }, true, () => {
                    UIUtil.SetInteractiveUiElementsEnabled(gameObjectCaller, true);
                });
            }
            return true;
        }

        /// <summary>
        /// Adjusts player currency to revoke or award the added currency for three star scores when cloud save combines scores from different devices.
        /// </summary>
        /// <param name="remoteLevelIndex">Remote level index.</param>
        /// <param name="remoteScore">Remote score.</param>
        public void MergeLevelScoreBonus(int remoteLevelIndex, int remoteScore)
        {
            // Acts only on a level already stored locally whose local score differs from the
            // remote one, whose local stars are 3, and whose remote score would also earn 3 stars.
            // In that case it takes one three star reward back out of UncommittedDeltaCurrency
            // when the delta holds at least that much.
            int index = remoteLevelIndex - 1;
            if (index < LevelScores.Count)
            {
                if (LevelScores[index] != remoteScore && index < LevelStars.Count && LevelStars[index] == 3) //They have new award scores between server and local device and have given local device a three star score.
                { //Should revoke the three star bonus for scores that don't match.
                    LevelDigestData digest = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(remoteLevelIndex);
                    int remoteStarsEarned = digest != null ? digest.GetStarsForScore(remoteScore) : 1;
                    if (remoteStarsEarned == 3)
                    {//if the remote score was not a three star too, no bonus is needed!!
                        var threeStarReward = MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("currency_three_star_reward");
                        // A delta smaller than the reward is left untouched, so this path never
                        // takes the delta below zero.
                        if (UncommittedDeltaCurrency >= threeStarReward)
                        {//RevokeThreeStar Bonus
                            UncommittedDeltaCurrency -= threeStarReward;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the introductory window by setting it to now, which broadcasts
        /// IntroDealTimerChanged if the window was open, then broadcasts the purchase.
        /// </summary>
        public void PlayerPurchasedIntroPack()
        {
            //How do you know the local purchase succeeded and the server just hadn't been updated yet? Wait for intropack = true in cloud
            SetIntroductoryPackageTimer(TimeSpan.Zero);
            MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerPurchasedIntroPack);
        }

        /// <summary>
        /// Backing store for every dictionary-backed property. RemoteSave uploads its entries by
        /// key, and a key appears only once its property has been read or written.
        /// </summary>
        private readonly Dictionary<string, object> _dataDictionary = new Dictionary<string, object>();

        private bool _notificationsDisabled;
        /// <summary>
        /// Starts empty; SuccessfulRemoteSave and BecomeRemoteData clear it in place.
        /// </summary>
        private Dictionary<string, int> _uncommittedDeltaInventory = new Dictionary<string, int>();

        /// <summary>
        /// In-memory flags, outside the data dictionary, that link ApplyCurrencyVersionUpgrades to
        /// the announcement popup.
        /// </summary>
        private bool _didUpgradeCurrencyVersion;
        private bool _didAnnounceCurrencyVersionUpgrade;

        private List<string> _completedTutorialNames = new List<string>();

        /// <summary>
        /// Notification ids per type, kept only in memory.
        /// </summary>
        private Dictionary<NotificationManager.NotificationType, int> _notificationIds = new Dictionary<NotificationManager.NotificationType, int>();
    }
}
