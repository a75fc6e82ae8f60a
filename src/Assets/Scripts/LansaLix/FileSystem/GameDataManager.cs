/*
 * Loads four JSON files through a FileSystem whose PersistentData token is set here, then counts
 * down pending loads so that FinishLoading runs once, after the last read, filling defaults for
 * anything missing or unreadable and setting Initialized. Until then Update does nothing;
 * afterwards it ticks the player and writes saves asked for through SaveLocalPlayer. A login,
 * reported by the social manager's SocialUserChanged or made by ParseLogin, goes to
 * MergeRemotePlayer, which saves at once and raises CriticalPlayerDataUpdate. Each write goes to
 * the local file and, when RemoteSave returns a task, to the remote copy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Parse;
using Newtonsoft.Json;
using LansaLix.Audio;
using LansaLix.Social;
using LbBuildConfig;

namespace LansaLix.FileSystem
{
    /// <summary>
    /// Keeps the app's data: the local player (JSON under persistentDataPath, merged with the remote
    /// player on login), the tuning bag and what is built from it, the level digest, the audio
    /// definitions, and the social manager of the build's social network.
    /// </summary>
    public class GameDataManager
    {
        public const string LOCAL_PLAYER_URI = "{PersistentData}/LocalPlayer.json";
        public const string TUNING_BAG_URI = "{TuningData}/TuningBag.json";
        public const string LEVEL_DIGEST_URI = "{TuningData}/LevelDigest.json";
        public const string AUDIO_DEF_URI = "{TuningData}/AudioDef.json";
        private const string LOCAL_PLAYER_BACKUP_URI = "{PersistentData}/LocalPlayer.unreadable.json";

        // the player data was replaced by remote data: screens showing it must refresh
        public event EventHandler CriticalPlayerDataUpdate;

        public GameDataManager(MonoBehaviour coroutineContainer, AudioSystem audioSystem, LbBuildTypes.BuildSocialNet socialNet)
        {
            _audioSystem = audioSystem;
            _fileSystem = new FileSystem(coroutineContainer);
            _fileSystem.SetURIToken("PersistentData", Application.persistentDataPath);

            if (socialNet == LbBuildTypes.BuildSocialNet.FACEBOOK)
            {
                SocialManager = new SocialManagerFacebook();
            }
            else
            {
                SocialManager = new SocialManagerDummy();
            }
            // The handler is attached before Initialize, so a user change reported during
            // Initialize also reaches MergeRemotePlayer.
            SocialManager.SocialUserChanged += MergeRemotePlayer;
            SocialManager.Initialize();

            // This must equal the number of Load calls below: each callback takes one off, and
            // FinishLoading runs at zero, so a higher count never finishes and a lower one
            // finishes before every file is read.
            _pendingLoads = 4;
            Load(TUNING_BAG_URI, text => TuningBag = new TuningBag(text));
            // Text is null when the read failed; null results here are replaced with defaults in
            // FinishLoading.
            Load(LEVEL_DIGEST_URI, text => LevelDigest = text != null ? JsonConvert.DeserializeObject<LevelDigest>(text) : null);
            Load(AUDIO_DEF_URI, text => _audioSystem.LoadAudioGroups(text != null ? JsonConvert.DeserializeObject<List<AudioGroup>>(text) : null));
            Load(LOCAL_PLAYER_URI, text => LocalPlayerData = text != null ? JsonConvert.DeserializeObject<PlayerData>(text) : null);
        }

        public bool Initialized { get; private set; }
        public PlayerData LocalPlayerData { get; private set; }
        public SocialManager SocialManager { get; private set; }
        public TuningBag TuningBag { get; private set; }
        public CurrencyTuningData CurrencyData { get; private set; }
        public LevelDigest LevelDigest { get; private set; }

        public bool shouldMakeAnnouncement
        {
            // LocalPlayerData is only set once FinishLoading has run, so this is meant for after
            // Initialized.
            get { return LocalPlayerData.ShouldAnnounceCurrencyConversion(); }
        }

        public void Update()
        {
            // Before every load has finished, LocalPlayerData can still be null.
            if (!Initialized)
            {
                return;
            }

            // life recharge over time
            LocalPlayerData.Update();

            // However many deferred saves were asked for since the last Update, this makes one
            // write, and WriteLocalPlayer clears the flag.
            if (_saveRequested)
            {
                WriteLocalPlayer();
            }
        }

        // writes at once, or once at the end of the frame for all the saves asked for in it
        public void SaveLocalPlayer(bool saveImmediate = false)
        {
            if (saveImmediate)
            {
                WriteLocalPlayer();
            }
            else
            {
                _saveRequested = true;
            }
        }

        public void ResetLocalPlayer()
        {
            // The fresh player is written at once, and listeners are told, so no screen keeps
            // showing the old data.
            LocalPlayerData = new PlayerData();
            SaveLocalPlayer(true);
            OnCriticalPlayerDataUpdate();
        }

        public IAsyncToken<bool> ParseLogin(string username, string password)
        {
            AsyncToken<bool> token = new AsyncToken<bool>();
            // The continuation body is handed to UnityMainThreadRunner.Run rather than run where
            // the task finishes; a faulted login fails the token with the task's exception and
            // merges nothing.
            ParseUser.LogInAsync(username, password).ContinueWith(task => UnityMainThreadRunner.Run(() =>
            {
                if (task.IsFaulted)
                {
                    token.Fail(task.Exception);
                    return;
                }
                MergeRemotePlayer(task.Result);
                token.Succeed(true);
            }), TaskContinuationOptions.ExecuteSynchronously);
            return token;
        }

        public void OnEnteredTitleScreen(GameObject gameObjectCaller)
        {
            // The social manager hears of the first title screen entry only; every entry reaches
            // the player data.
            if (!_enteredTitleScreen)
            {
                _enteredTitleScreen = true;
                SocialManager.OnInitialLoadComplete();
            }
            LocalPlayerData.OnEnteredTitleScreen(gameObjectCaller);
        }

        public void OpenAnnouncementPopup(GameObject gameObjectCaller)
        {
            LocalPlayerData.AnnounceCurrencyConversion(gameObjectCaller);
        }

        private void Load(string uri, Action<string> onLoaded)
        {
            _fileSystem.Get(uri).Ready(token =>
            {
                try
                {
                    // A failed read passes null; an exception thrown while handling the text is
                    // logged instead of thrown.
                    onLoaded(token.Success ? Encoding.UTF8.GetString(token.Value) : null);
                }
                catch (Exception exception)
                {
                    Debug.LogError("GameDataManager: cannot read " + uri + ": " + exception.Message);
                    // Only a player file that was read but could not be handled is kept aside;
                    // LocalPlayerData stays null, so FinishLoading makes a new player and writes
                    // it over the original.
                    if (uri == LOCAL_PLAYER_URI && token.Success)
                    {
                        // keep the unreadable player file before a fresh player is written over it
                        _fileSystem.Set(LOCAL_PLAYER_BACKUP_URI, token.Value);
                    }
                }

                // This runs whether or not onLoaded threw, so one bad file cannot hold back
                // initialization.
                if (--_pendingLoads == 0)
                {
                    FinishLoading();
                }
            });
        }

        private void FinishLoading()
        {
            TuningBag = TuningBag ?? new TuningBag(null);
            LevelDigest = LevelDigest ?? new LevelDigest();
            CurrencyData = new CurrencyTuningData(TuningBag);

            if (LocalPlayerData == null)
            {
                LocalPlayerData = new PlayerData();
            }
            // Upgrades are applied before the first write below, so the saved file holds the
            // upgraded data.
            LocalPlayerData.ApplyCurrencyVersionUpgrades(TuningBag);
            // The mute flags only choose between silence (0) and full volume (1).
            _audioSystem.SetVolume(VolumeGroup.Music, LocalPlayerData.MuteMusic ? 0.0f : 1.0f);
            _audioSystem.SetVolume(VolumeGroup.SoundEffect, LocalPlayerData.MuteSfx ? 0.0f : 1.0f);

            // The loaded, upgraded or new player is written before Initialized lets Update run.
            WriteLocalPlayer();
            Initialized = true;
        }

        private void WriteLocalPlayer()
        {
            _saveRequested = false;
            if (LocalPlayerData == null)
            {
                return;
            }

            // Serializing happens now; the file write ends in the callback, where a failure is
            // only logged.
            byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LocalPlayerData));
            _fileSystem.Set(LOCAL_PLAYER_URI, json).Ready(token =>
            {
                if (!token.Success)
                {
                    Debug.LogError("GameDataManager: cannot save the local player: " + token.Error);
                }
            });

            // the remote copy, once logged in
            PlayerData savedPlayer = LocalPlayerData;
            // The saved instance is captured so the success mark goes to it even if
            // LocalPlayerData is replaced before the remote task ends.
            Task remoteSave = savedPlayer.RemoteSave();
            if (remoteSave != null)
            {
                remoteSave.ContinueWith(task => UnityMainThreadRunner.Run(() =>
                {
                    // A faulted remote save is dropped without a log, leaving the player unmarked.
                    if (!task.IsFaulted)
                    {
                        savedPlayer.SuccessfulRemoteSave();
                    }
                }), TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        // the player logged in: the remote player's data joins the local one, or replaces it when
        // the device held another account's progress
        private void MergeRemotePlayer(ParseUser remoteUser)
        {
            if (remoteUser == null)
            {
                return;
            }

            string remoteFacebookId = remoteUser.ContainsKey("FacebookId") ? remoteUser.Get<string>("FacebookId") : null;
            // Replacing happens only when both ids are non-empty and differ: local "a", remote "b"
            // gives BecomeRemoteData; a missing id on either side, or "a" and "a", merges instead.
            if (!string.IsNullOrEmpty(remoteFacebookId) && !string.IsNullOrEmpty(LocalPlayerData.FacebookId) && remoteFacebookId != LocalPlayerData.FacebookId)
            {
                LocalPlayerData.BecomeRemoteData(remoteUser);
            }
            else
            {
                LocalPlayerData.MergeRemoteData(remoteUser);
            }

            // After a merge or a replace, the player keeps the social manager's current user id,
            // when it has one.
            if (!string.IsNullOrEmpty(SocialManager.UserId))
            {
                LocalPlayerData.FacebookId = SocialManager.UserId;
            }
            SaveLocalPlayer(true);
            OnCriticalPlayerDataUpdate();
        }

        private void OnCriticalPlayerDataUpdate()
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null call.
            EventHandler handler = CriticalPlayerDataUpdate;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private readonly FileSystem _fileSystem;
        private readonly AudioSystem _audioSystem;
        private int _pendingLoads;
        private bool _saveRequested;
        private bool _enteredTitleScreen;
    }
}
