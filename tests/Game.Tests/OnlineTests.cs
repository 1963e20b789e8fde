/*
 * Plays online races as the master client, delivering the opponent's RPCs with "rpc" lines and
 * reading what was sent back through PhotonNetwork.sent. Each step waits on the other side: the
 * intro skips only after both players have touched, the race starts only after both start values
 * are known, and the result depends on the opponent's reported time. A one-player room with a bot
 * instead starts without waiting and sends neither start values nor a finish time.
 */
using System.Globalization;
using System.Linq;
using Xunit;

public class OnlineTests
{
    static bool Sent(string message)
    {
        // Matches by prefix of the "METHOD(args)" strings, so a bare name matches a call with any
        // arguments.
        return PhotonNetwork.sent.Any(m => m.StartsWith(message));
    }

    /// <summary>
    /// The master plays against a real opponent whose RPCs the test delivers; the opponent's finish
    /// time decides, and a tie is a loss.
    /// </summary>
    [Theory]
    [InlineData(0.5f, true)]
    [InlineData(0f, false)]
    public void OnlineRaceIsDecidedByTheOpponentsTime(float opponentBehind, bool win)
    {
        RacePlayer race = new RacePlayer(new RaceOptions() { online = true, raceType = RaceTypes.Multiplayer });
        MultiplayerOpponent opponent = (MultiplayerOpponent)race.Level.botScript.Single();
        race.Do("wait 2", "touch");
        Assert.False(Sent("SkipIntro"));
        race.Do("rpc AddSkipEvent", "touch");
        Assert.True(Sent("SkipIntro()"));
        race.Do("down Accelerate", "wait 2.2", "up Accelerate");
        race.WaitUntil(() => Sent("SetStartValue("), 3);
        Assert.False(race.Car.driving);

        race.Do("rpc SetStartValue 0.7");
        Assert.True(Sent("StartRace()") && race.Car.driving && opponent.driving);
        Assert.Equal(0.7f, opponent.accelerationPercent);
        race.Do("wait 2", "rpc ChangeGear", "wait 0.5", "rpc UseNitro", "down ShiftUp", "up ShiftUp", "down Nitro", "up Nitro", "rpc UpdatePosition 200 5");
        Assert.Equal(2, opponent.carEngine.GearNumber);
        Assert.True(opponent.NitroTime < 1.5f);
        Assert.InRange(opponent.Distance, 200, 201);
        Assert.True(Sent("ChangeGear()") && Sent("UseNitro()") && Sent("UpdatePosition("));

        race.WaitUntil(() => Sent("RaceFinished("));
        float opponentTime = race.Level.GetPlayerTime() + opponentBehind;
        // "R" keeps the float exact through the text, so GetBotTime can be compared with Equal;
        // with opponentBehind 0 the times tie and the player loses.
        race.Do("rpc RaceFinished " + opponentTime.ToString("R", CultureInfo.InvariantCulture), "wait 2.1");
        Assert.Contains("popup LevelCompletePopup loaded: " + (win ? "WIN" : "LOST"), race.output.ToString());
        Assert.Equal(opponentTime, race.Level.GetBotTime(0));
        Assert.Equal(0, race.Status.boxes);
    }

    [Fact]
    public void OnePlayerRoomWithABotStartsAtOnce()
    {
        RacePlayer race = new RacePlayer(new RaceOptions() { online = true, players = 1, raceWithBot = true, raceType = RaceTypes.Multiplayer });
        Assert.IsType<Bot>(race.Level.botScript.Single());
        race.Do("wait 2", "touch", "wait 3.5");
        Assert.True(race.Car.driving);
        Assert.False(Sent("SetStartValue"));
        race.DriveToResults(300);
        Assert.False(Sent("RaceFinished"));
    }
}
