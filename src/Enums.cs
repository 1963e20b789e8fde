/// <summary>
/// Rating of a launch or a gear shift against the optimum RPM.
/// </summary>
public enum ShiftPerformance { Early, Good, Perfect, Late }

public enum RaceTypes { Championship, TimeTrial, PilotChallenge, MirrorChallenge, QuickRace, Multiplayer }

public enum LevelNames { Level_2_City, Level_5_Airport, Level_6_City_Night }

/// <summary>
/// CarQuality turns on reflections and the reflective shader only for High; Low and Medium both get
/// the mobile diffuse shader.
/// </summary>
public enum QualityLevel { Low, Medium, High }

public enum Metrics { KM, Imperial }

public enum DeviceResolution { Native, Reduced }

public enum SuportedLanguages { English }

/// <summary>
/// Mechanic upgrade kinds; the value is the index in a car's upgrade list (Nitro is index 4).
/// </summary>
public enum UpgradeType { Engine, Turbo, Transmission, Tires, Nitro }

/// <summary>
/// ShowInterfaceTutorial loads the popup whose name is the member's text from Resources under
/// Popups, so each name must match a prefab there.
/// </summary>
public enum TutorialTypes
{
    TutorialAccPedalPopup, TutorialShiftGearPopup, TutorialForceShiftGearPopup, TutorialBlueprintsPopup,
    TutorialBuyNitroSecondUpgradePopup, TutorialNitroInGamePopup, TutorialManualShiftInGamePopup
}

public enum PopupNames { LevelCompletePopup, InGameMenuPopup, TutorialNitroInGamePopup, TutorialManualShiftInGamePopup }

public enum SceneNames { MainScene, Garage }

public enum GUIInterfaceNames { TopBar }

/// <summary>
/// Clips are loaded from Resources under Sounds by the member's name, so renaming a member changes
/// which clip plays.
/// </summary>
public enum SoundNames { CountdownBeep, CountdownGo, EndLevel_Music, ButtonGenericTap }

public enum LevelCameras { Interior, Exterior, Finish }

/// <summary>
/// IKDriver fires the Animator trigger whose name is the member's text.
/// </summary>
public enum DriverAnimations { Start, Damnyou, Win, Lost }

public enum PropetyToCount { PerfectStarts, PerfectShifts }

/// <summary>
/// Each member's text is sent to Social.ReportProgress as the achievement id, at 100 percent
/// progress.
/// </summary>
public enum AchievementName
{
    achievement_start_rookie, achievement_start_pro, achievement_start_master,
    achievement_pro_shifter, achievement_master_shifter, achievement_ultimate_shifter
}

public enum TextIds { TapToStartRace, EarlyShift, GoodShift, PerfectShift, LateShift, Slow, Start, Good, Perfect, Wheelspin }

public delegate void ChangePadelColor(ShiftPerformance type);
