/*
 * Holds the player's whole saved state as one serializable object: GameManager loads it from
 * SavePath when it wakes, and SaveGameStatus writes it back through SaveManager, both with
 * encryption on. Per-car data is reached by name through GetOwnedCar, which adds a car with every
 * upgrade at level 0 the first time that name is asked for, so even a read can grow myCars.
 * Finished races are counted per race type and tier in a list. Achievement properties are counted
 * in an array indexed by the enum's int value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's saved state: tutorials, race choice, cars and their upgrades, counters.
/// </summary>
[Serializable]
public class GameStatusTracker
{
    public static string SavePath
    {
        // A file named GameStatus in the platform's persistent data folder; the same path is used
        // for both loading and saving.
        get { return Application.persistentDataPath + "/GameStatus"; }
    }

    public List<TutorialTypes> tutorialsSeen = new List<TutorialTypes>();
    /// <summary>
    /// A fresh player starts with these settings; SettingsManager and TextLoaderManager read them
    /// through GameManager.Instance.GameStatus.Settings.
    /// </summary>
    public SettingsProperties Settings = new SettingsProperties(1, false, false, Metrics.KM, DeviceResolution.Native, new Quality(false, false, QualityLevel.High, QualityLevel.High), SuportedLanguages.English);

    public RaceTypes lastRaceType = RaceTypes.Championship;
    public int lastRaceTier = 3;
    public SceneNames lastScene = SceneNames.MainScene;
    public LevelNames currentLevel = LevelNames.Level_2_City;
    public int RaceDistance = 402;
    public float timeTrialTargetTime;

    public int CurrentTier = 3;
    public string SelectedCar = "FordMustang2015";
    public int playerTierNumber = 3;
    public string playerCarName = "FordMustang2015";
    public int TierCompleteChampionship;
    public FineTuning tuning = new FineTuning(1, 1, 1);
    public List<OwnedCar> myCars = new List<OwnedCar>();

    public List<string> botName = new List<string>();
    public int botUpgrades;
    public bool useRealOponent;
    public OponentCar oponentCar = new OponentCar();
    public UpgradeVisual upgradeVisual;

    public List<CompletedRace> completedRaces = new List<CompletedRace>();
    /// <summary>
    /// One counter for each PropetyToCount value, sized when the object is built; the two methods
    /// at the end index it with the property cast to int.
    /// </summary>
    public int[] achievementProperties = new int[Enum.GetValues(typeof(PropetyToCount)).Length];
    public int boxes;
    public int raceNumberToWatchToOpponent;
    public int raceNumberForAnimationToWatchToOpponent;
    public int showInterstitialNumber;
    public int interstitialFrequency = 3;
    public bool AdsFree;

    public bool TutorialWasSeen(TutorialTypes type)
    {
        return tutorialsSeen.Contains(type);
    }

    public void AddTutorialSequence(TutorialTypes type)
    {
        // Does nothing for a tutorial that is already listed, so each type appears at most once.
        if (!tutorialsSeen.Contains(type))
        {
            tutorialsSeen.Add(type);
        }
    }

    public void SaveGameStatus()
    {
        // Passes no completion callback, so the caller never learns whether the write succeeded.
        SaveManager.Instance.Save<GameStatusTracker>(this, SavePath, null, true);
    }

    public FineTuning GetTuningValues
    {
        get { return tuning; }
    }

    public int NumberOfUpgradesTypes
    {
        get { return Enum.GetValues(typeof(UpgradeType)).Length; }
    }

    /// <summary>
    /// A copy of the car's upgrades, one per UpgradeType, so a race can change them for itself only.
    /// </summary>
    public List<UpgradeMechanic> GetMyCarUpgrades(string car)
    {
        // Builds new UpgradeMechanic objects, so changing their levels leaves the stored car
        // unchanged.
        return GetOwnedCar(car).upgrades.Select(u => new UpgradeMechanic(u.type, u.UpgradeNumber)).ToList();
    }

    public UpgradeVisual GetMyCarVisualUpgrade(string car)
    {
        return GetOwnedCar(car).visual;
    }

    public OwnedCar GetOwnedCar(string car)
    {
        // Compares names exactly; the first car with a matching name wins.
        OwnedCar owned = myCars.Find(c => c.name == car);
        if (owned == null)
        {
            // A car that was never owned is added here and is written to disk at the next
            // SaveGameStatus.
            owned = new OwnedCar(car, NumberOfUpgradesTypes);
            myCars.Add(owned);
        }
        return owned;
    }

    public void IncreaseRaceNumber(RaceTypes raceType, int tier)
    {
        CompletedRace race = completedRaces.Find(r => r.raceType == raceType && r.tier == tier);
        if (race == null)
        {
            // The first finish of a type and tier pair starts its count at 1; after that, each
            // call adds 1 to the same entry.
            completedRaces.Add(new CompletedRace(raceType, tier, 1));
        }
        else
        {
            race.raceNumber++;
        }
    }

    public int GetAchievementPropertyVaue(PropetyToCount property)
    {
        return achievementProperties[(int)property];
    }

    public void IncreaseAchievementProperty(PropetyToCount property)
    {
        achievementProperties[(int)property]++;
    }
}

/// <summary>
/// A car in the player's garage with its upgrades and look.
/// </summary>
[Serializable]
public class OwnedCar
{
    public string name;
    public List<UpgradeMechanic> upgrades = new List<UpgradeMechanic>();
    public UpgradeVisual visual = new UpgradeVisual();

    public OwnedCar(string _name, int numberOfUpgradeTypes)
    {
        this.name = _name;
        for (int i = 0; i < numberOfUpgradeTypes; i++)
        {
            // Entry i gets the UpgradeType whose value is i; for example, with three upgrade types
            // the list holds the values 0, 1 and 2, each at level 0.
            upgrades.Add(new UpgradeMechanic((UpgradeType)i, 0));
        }
    }
}
