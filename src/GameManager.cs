using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives across scenes and holds the game's managers and the player's saved status.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public GameStatusTracker GameStatus;
    public SoundLoaderManager SoundLoader;
    public AssetsLoaderManager AssetsLoader = new AssetsLoaderManager();
    public SettingsManager SettingsManager = new SettingsManager();
    public TutorialManager TutorialManager = new TutorialManager();
    public BoxManager BoxManager = new BoxManager();
    public AchievementsManager AchievementsManager = new AchievementsManager();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SoundLoader = gameObject.AddComponent<SoundLoaderManager>();
        gameObject.AddComponent<UserInputManager>();
        SaveManager.Instance.Load<GameStatusTracker>(GameStatusTracker.SavePath, StatusWasLoaded, true, false);
    }

    void StatusWasLoaded(GameStatusTracker data, SaveResult result, string message)
    {
        GameStatus = data;
    }
}

/// <summary>
/// Reads the player's settings.
/// </summary>
public class SettingsManager
{
    private SettingsProperties Settings
    {
        get { return GameManager.Instance.GameStatus.Settings; }
    }

    public bool Mirror
    {
        get { return Settings.mirror; }
    }

    public Metrics Metric
    {
        get { return Settings.metric; }
    }

    public QualityLevel QualityLevel
    {
        get { return Settings.quality.qualityLevel; }
    }

    public float SoundVolume
    {
        get { return Settings.soundVolume; }
    }
}

/// <summary>
/// Gives the player a prize box.
/// </summary>
public class BoxManager
{
    public void GenerateBox()
    {
        GameManager.Instance.GameStatus.boxes++;
    }
}

/// <summary>
/// Submits achievements to the platform's sign-in service.
/// </summary>
public class AchievementsManager
{
    public List<AchievementName> submitted = new List<AchievementName>();

    public void SumbitAchievement(AchievementName achievement)
    {
        submitted.Add(achievement);
        Social.ReportProgress(achievement.ToString(), 100, success => Debug.Log(achievement + " reported: " + success));
    }
}

/// <summary>
/// Opens the in-race tutorial popups; a press of the button they point at closes them.
/// </summary>
public class TutorialManager
{
    private static GameObject openTutorial;

    /// <summary>
    /// Opens the tutorial's popup in place of the one still open.
    /// </summary>
    public void ShowInterfaceTutorial(TutorialTypes tutorial)
    {
        TriggerInterfaceTutorialDone();
        AssetsLoaderManager assetsLoader = GameManager.Instance.AssetsLoader;
        openTutorial = assetsLoader.Load(tutorial.ToString(), assetsLoader.currentInterface.GetComponent<GenericInterfaceController>());
    }

    public static void TriggerInterfaceTutorialDone()
    {
        if (openTutorial != null)
        {
            Object.Destroy(openTutorial);
            openTutorial = null;
        }
    }
}
