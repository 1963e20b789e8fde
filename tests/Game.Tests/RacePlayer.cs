using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays a race through example's scene as a player would: it reads the HUD and the needle, and
/// presses buttons through the example's input.
/// </summary>
public class RacePlayer
{
    public StringWriter output = new StringWriter();
    public RaceHost host;

    public RacePlayer(RaceOptions options)
    {
        options.dataPath = Path.Combine(Path.GetTempPath(), "race-tests-" + Guid.NewGuid());
        host = new RaceHost(output);
        host.Start(options);
    }

    public LevelManager Level
    {
        get { return LevelManager.Instance; }
    }

    public PlayerCar Car
    {
        get { return LevelManager.Instance.playerCarScript; }
    }

    public InGameInterface Hud
    {
        get { return GameManager.Instance.AssetsLoader.currentInterface.GetComponent<InGameInterface>(); }
    }

    public GameStatusTracker Status
    {
        get { return GameManager.Instance.GameStatus; }
    }

    public void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            host.Execute(line);
        }
    }

    public void WaitUntil(Func<bool> condition, float seconds = 60)
    {
        for (float t = 0; t < seconds && !condition(); t += Engine.FrameStep)
        {
            host.Wait(Engine.FrameStep);
        }
        Assert.True(condition(), "waited " + seconds + " s\n" + output);
    }

    /// <summary>
    /// Skips the intro, starts the countdown and holds the pedal so the launch is at pedal.
    /// </summary>
    public void Launch(float pedal)
    {
        Do("wait 2", "touch", "down Accelerate", "up Accelerate");
        host.Wait(3 - pedal / 0.8f);
        Do("down Accelerate");
        WaitUntil(() => Car.driving, 5);
    }

    /// <summary>
    /// Shifts up at rpmBelowOptimum under each gear's optimum, uses nitro in third gear, and waits
    /// for the results popup.
    /// </summary>
    public void DriveToResults(float rpmBelowOptimum, Action afterShift = null)
    {
        while (Car.GearNumber < Car.NrOfGears && Car.Distance < Level.GetRaceDistance())
        {
            int gear = Car.GearNumber;
            WaitUntil(() => Car.EngineRPM >= Car.OptimumGearShift[gear] - rpmBelowOptimum || Car.Distance >= Level.GetRaceDistance());
            if (Car.Distance >= Level.GetRaceDistance())
            {
                break;
            }
            Do("down ShiftUp", "up ShiftUp");
            if (afterShift != null)
            {
                afterShift();
            }
            WaitUntil(() => Car.GearNumber != gear, 2);
            if (gear == 2)
            {
                Do("down Nitro", "up Nitro");
            }
        }
        WaitUntil(() => output.ToString().Contains("popup LevelCompletePopup"));
    }
}
