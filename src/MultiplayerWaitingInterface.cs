/// <summary>
/// Choice made on the multiplayer waiting screen: no opponent was found, so the race is against a bot.
/// </summary>
public class MultiplayerWaitingInterface
{
    public static bool raceWithBot;
}
