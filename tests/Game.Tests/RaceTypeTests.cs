/*
 * Runs one race of each special type and checks its rules. Time trials are judged against
 * targetTime rather than the bot, and pilot challenges shift only when the manual gearbox is
 * released. Mirror challenges give nitro and a turbo boost for that race alone, and quick races
 * are won against weak bots without awarding a box. Bots in mirror and quick races are tinted red
 * while the player's car stays white.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RaceTypeTests
{
    [Theory]
    [InlineData(14f, true)]
    [InlineData(11f, false)]
    public void TimeTrialCountsDownToTheTargetAndIsWonWithinIt(float target, bool win)
    {
        RacePlayer race = new RacePlayer(new RaceOptions() { raceType = RaceTypes.TimeTrial, targetTime = target, botUpgrades = 60 });
        race.Launch(0.69f);
        race.Do("wait 1");
        Assert.False(race.Hud.playerTime.gameObject.activeSelf);
        // With a target of 14 the text must start "13:", the whole seconds left shown in two
        // digits.
        Assert.StartsWith(((int)target - 1).ToString("D2") + ":", race.Hud.targetTimeText.text);
        race.DriveToResults(300);

        Assert.Equal(win, race.Level.PlayerWin());
        Assert.Equal(!win, race.Hud.targetTimeText.text.StartsWith("<color=#FF002F>+"));
        // The bot still finishes first in both cases, so the result comes only from the target
        // time.
        Assert.True(race.Level.GetBotTime(0) < race.Level.GetPlayerTime());
    }

    [Fact]
    public void PilotChallengeShiftsWithTheManualGearbox()
    {
        RacePlayer race = new RacePlayer(new RaceOptions() { raceType = RaceTypes.PilotChallenge });
        race.Launch(0.69f);
        Assert.True(race.Hud.manualShiftGearbox.activeSelf);
        Assert.False(race.Hud.shiftButton.activeSelf);

        race.WaitUntil(() => race.Car.EngineRPM >= 6700);
        race.Do("down ManualShiftGearbox", "wait 0.5");
        // Holding the lever does not shift; the gear changes on release.
        Assert.Equal(1, race.Car.GearNumber);
        race.Do("up ManualShiftGearbox");
        Assert.Equal(2, race.Car.GearNumber);
        Assert.Equal("PERFECT SHIFT", race.Hud.shiftText.text);
        Assert.Equal(50, race.Level.GetPerfectShiftPrize());
    }

    static float RaceTime(RaceOptions options)
    {
        RacePlayer race = new RacePlayer(options);
        race.Launch(0.69f);
        race.DriveToResults(300);
        return race.Level.GetPlayerTime();
    }

    [Fact]
    public void MirrorChallengeForcesTurboForThatRaceKeepsNitroAndColoursTheBots()
    {
        RaceOptions mirror = new RaceOptions() { raceType = RaceTypes.MirrorChallenge, nitro = 0 };
        RacePlayer race = new RacePlayer(mirror);
        Assert.True(race.Hud.nitroButton.activeSelf);
        Assert.Equal(CarColor(race.Level.botScript[0]), new Color(0.8f, 0.1f, 0.1f));
        Assert.Equal(Color.white, CarColor(race.Car));
        race.Launch(0.69f);
        race.DriveToResults(300);
        Assert.Equal(0, race.Status.GetMyCarUpgrades(mirror.car)[(int)UpgradeType.Turbo].UpgradeNumber);
        // RaceTime plays a second, ordinary race with the same nitro setting to compare the times.
        Assert.True(race.Level.GetPlayerTime() < RaceTime(new RaceOptions() { nitro = 0 }));
    }

    [Fact]
    public void QuickRaceColoursTheBotsAndGivesNoBox()
    {
        RacePlayer race = new RacePlayer(new RaceOptions() { raceType = RaceTypes.QuickRace, botUpgrades = -30 });
        Assert.Equal(CarColor(race.Level.botScript[0]), new Color(0.8f, 0.1f, 0.1f));
        race.Launch(0.69f);
        race.DriveToResults(300);
        Assert.True(race.Level.PlayerWin());
        Assert.Equal(0, race.Status.boxes);
    }

    static Color CarColor(GenericCar car)
    {
        // Reads the color through the renderer's own material copy rather than sharedMaterial.
        return car.GetComponent<CarSettings>().carVisual.bodyRenderer.material.color;
    }
}
