/*
 * Drives whole races through RacePlayer using the host's own commands and checks the HUD, the
 * level's results and the saved game status afterwards. Each case builds a fresh race from
 * RaceOptions, launches with a pedal value, then waits or drives to the results with a shift
 * offset and an optional per-call check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RaceTests
{
    [Fact]
    public void PlainRaceWithPerfectShiftsAndNitroIsWonWithItsPrizes()
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        // Presets the perfect-start count before launch; this race's perfect start is then
        // expected to submit the start achievement checked below.
        race.Status.achievementProperties[(int)PropetyToCount.PerfectStarts] = 9;
        race.Launch(0.69f);
        Assert.Equal("PERFECT START", race.Hud.startLaunchText.text);
        // The proximity sensor shows only while the player leads by less than 10 m.
        List<bool> proximity = new List<bool>();
        // 300 is the offset the band test rates as a perfect shift; the proximity state is sampled
        // on each callback.
        race.DriveToResults(300, () => proximity.Add(race.Hud.proximitySensor.gameObject.activeSelf));
        race.Do("wait 1.1");
        // Three samples are expected: the player first leads by 10 m or more, then by less.
        Assert.Equal(new[] { false, false, true }, proximity);

        Assert.Contains("finish canvas: WIN", race.output.ToString());
        Assert.True(race.Level.PlayerWin());
        Assert.Equal("4th", race.Hud.GetSpeedometer().gearNumberText.text);
        // Three perfect shifts at 50 each, matching the PerfectShifts count of 3.
        Assert.Equal(3 * 50, race.Level.GetPerfectShiftPrize());
        Assert.Equal(0, race.Level.GetGoodShiftPrize());
        Assert.Equal(3, race.Status.GetAchievementPropertyVaue(PropetyToCount.PerfectShifts));
        Assert.Contains(AchievementName.achievement_start_rookie, GameManager.Instance.AchievementsManager.submitted);
        Assert.InRange(race.Level.GetPlayerTopSpeed(), 150, 250);
        Assert.InRange(race.Level.GetSpeedTime(), 3, 7);
        Assert.True(race.Level.GetPlayerTime() < race.Level.GetBotTime(0));
        Assert.Equal(0, race.Car.NitroTime);
        Assert.Equal(0, race.Hud.nitroImageFill.fillAmount);
        Assert.Equal(1, race.Status.boxes);
        Assert.Equal(1, race.Status.completedRaces.Single(r => r.raceType == RaceTypes.Championship).raceNumber);
        Assert.Equal(1, race.Status.showInterstitialNumber);
    }

    /// <summary>
    /// Pedal values around the launch optimum: 0.69 is perfect, higher spins the wheels, lower is
    /// good or slow.
    /// </summary>
    [Theory]
    [InlineData(0.95f, "WHEELSPIN START", true)]
    [InlineData(0.69f, "PERFECT START", false)]
    [InlineData(0.58f, "GOOD START", false)]
    [InlineData(0.3f, "SLOW START", false)]
    public void LaunchIsRatedByThePedalAgainstTheLaunchOptimum(float pedal, string rating, bool wheelspin)
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        race.Launch(pedal);
        // A short wait lets the rating and skid state show before they are read.
        race.Do("wait 0.2");
        Assert.Equal(rating, race.Hud.startLaunchText.text);
        Assert.Equal(wheelspin, race.Car.IsSkidding);
        Assert.Equal(wheelspin, race.Hud.espSensor.activeSelf);
    }

    /// <summary>
    /// Shifts at a fixed distance below each optimum: the speedometer shows the band, perfect and good
    /// shifts are paid, and shifting far too early or past the optimum is slower than a perfect race.
    /// </summary>
    [Fact]
    public void ShiftsAreRatedByBandAndBadShiftsCostTime()
    {
        Dictionary<float, float> times = new Dictionary<float, float>();
        // Each tuple holds the offset below the optimum, the expected text, the perfect prize and
        // the good prize; 150 and 75 are three shifts paid at 50 and 25, and a negative offset
        // shifts past the optimum.
        foreach (var band in new[] { (300f, "PERFECT SHIFT", 150, 0), (800f, "GOOD SHIFT", 0, 75), (2200f, "EARLY SHIFT", 0, 0), (-400f, "LATE SHIFT", 0, 0) })
        {
            RacePlayer race = new RacePlayer(new RaceOptions());
            race.Launch(0.69f);
            Speedometer speedometer = race.Hud.GetSpeedometer();
            // Offsets 300 and 800 expect the perfect and good colours, other positive offsets the
            // early colour, negatives the late one.
            Color32 zone = band.Item1 == 300 ? speedometer.perfectColor : band.Item1 == 800 ? speedometer.goodColor : band.Item1 > 0 ? speedometer.earlyColor : speedometer.lateColor;
            race.DriveToResults(band.Item1, () => Assert.Equal((Color)zone, speedometer.speedText.color));
            Assert.Equal(band.Item2, race.Hud.shiftText.text);
            Assert.Equal(band.Item3, race.Level.GetPerfectShiftPrize());
            Assert.Equal(band.Item4, race.Level.GetGoodShiftPrize());
            times[band.Item1] = race.Level.GetPlayerTime();
        }
        // The message lists all times so a failure shows every band.
        Assert.True(times[300] < times[2200], string.Join(", ", times));
        Assert.True(times[300] < times[-400], string.Join(", ", times));
    }

    [Theory]
    [InlineData(-30, true)]
    [InlineData(60, false)]
    public void FirstCarOverTheLineWins(int botUpgrades, bool win)
    {
        // -30 bot upgrades should leave the player first over the line and 60 should not.
        RacePlayer race = new RacePlayer(new RaceOptions() { botUpgrades = botUpgrades, bots = new List<string>() { "DodgeChallenger", "PorschePanamera2017" } });
        race.Launch(0.69f);
        race.DriveToResults(300);

        Assert.Equal(win, race.Level.PlayerWin());
        Assert.Contains("finish canvas: " + (win ? "WIN" : "LOST"), race.output.ToString());
        Assert.Equal(win ? 1 : 0, race.Status.boxes);
        Assert.Equal(win, race.Status.completedRaces.Count == 1);
        // Bot 0 is expected to be the faster of the two, which is why its time is the opponent
        // time.
        Assert.True(race.Level.GetBotTime(0) <= race.Level.GetBotTime(1));
        Assert.Equal(win, race.Level.GetPlayerTime() < race.Level.GetBotTime(0));
    }

    /// <summary>
    /// A dashboard with a speed needle and no RPM needle: the car still drives and the speed needle
    /// shows 180 degrees at 240 km/h.
    /// </summary>
    [Fact]
    public void CarWithoutRpmNeedleDrivesAndShowsItsSpeed()
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        // Clears the private rpmNeedle field by reflection to build a dashboard without an RPM
        // needle.
        typeof(PlayerCar).GetField("rpmNeedle", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(race.Car, null);
        race.Launch(0.69f);
        race.Do("wait 2");
        Assert.True(race.Car.Distance > 10);
        // 120 km/h would give 90 degrees; a tolerance of 1.5 degrees allows for the frame lag.
        Assert.Equal(180 * race.Car.VelocityKMH / 240f, race.Car.GetComponent<CarSettings>().SpeedNeedle.localEulerAngles.z, 1.5f);
    }

    [Fact]
    public void RaceTimeShowsSecondsAndMillisecondsOnly()
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        // 75.25 s is 1 min 15.25 s, and only "15:250" is shown.
        race.Hud.UpdatePlayerTime(75.25f);
        Assert.Equal("15:250", race.Hud.playerTime.text);
    }
}
