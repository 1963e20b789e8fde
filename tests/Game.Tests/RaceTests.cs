using UnityEngine;
using Xunit;

public class RaceTests
{
    [Fact]
    public void PlainRaceWithPerfectShiftsIsWonWithItsPrizes()
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        race.Launch(0.68f);
        race.DriveToResults(300);
        System.Console.WriteLine(race.output.ToString());
        Assert.True(race.Level.PlayerWin());
    }
}
