using System.Linq;
using UnityEngine;
using LansaLix.AdNetwork;
using LansaLix.Audio;
using LansaLix.FileSystem;
using LbBuildConfig;

/// <summary>
/// The app's root: lives for the whole run and holds the services every screen and state reaches for
/// (audio, player and tuning data, ads, purchases, analytics) and the build's scene table.
/// </summary>
public class AppConfig : MonoSingleton<AppConfig>
{
    #region Inspector

    // Scenes of the build and what each one is for
    [SerializeField] private LbSceneEntry[] _sceneEntries =
    {
        new LbSceneEntry("FrontEnd") { sceneType = (int)Game.SceneType.TitleScreen },
        new LbSceneEntry("Chapter_01") { sceneType = (int)Game.SceneType.Chapter_01 },
    };

    #endregion

    private LbSceneManifest<Game.SceneType> _sceneManifest;

    public LbBuildConfigDesc BuildConfigDesc { get; private set; }
    public AudioSystem AudioSystem { get; private set; }
    public GameDataManager DataManager { get; private set; }
    public AdManager AdManager { get; private set; }
    public LansaLix.IAP.IAP IAPManager { get; private set; }
    public LansaLix.Analytics.Analytics Analytics { get; private set; }

    public static AudioSystem Audio()
    {
        return MonoSingleton<AppConfig>.Instance.AudioSystem;
    }

    #region Unity lifecycle

    public override void Awake()
    {
        // the FrontEnd scene brings a new one each time it loads: the first one stays
        if (MonoSingleton<AppConfig>.Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        base.Awake();
        DontDestroyOnLoad(gameObject);

        _sceneManifest = new LbSceneManifest<Game.SceneType>(_sceneEntries);
        BuildConfigDesc = BuildConfigPuzzleRaiders.Instance;

        Analytics = new LansaLix.Analytics.Analytics();
        Analytics.StartSession();
        AudioSystem = new AudioSystem();
        DataManager = new GameDataManager(this, AudioSystem, BuildConfigDesc.currentSocialNet);
        AdManager = new AdManager(new AdNetUnity());
        IAPManager = new LansaLix.IAP.IAP();
    }

    private void Update()
    {
        AudioSystem.Update();
        DataManager.Update();
    }

    #endregion

    #region Scenes

    public string[] GetSceneNamesOfType(Game.SceneType sceneType)
    {
        return _sceneManifest.Where(entry => entry.sceneType == (int)sceneType).Select(entry => entry.sceneName).ToArray();
    }

    // a scene missing from the table is a developer's test scene
    public Game.SceneType GetCurrentSceneType()
    {
        LbSceneEntry entry = _sceneManifest.GetSceneEntryByName(Application.loadedLevelName);
        return entry != null ? (Game.SceneType)entry.sceneType : Game.SceneType.Dev;
    }

    #endregion
}
