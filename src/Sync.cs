/*
 * Receives Photon RPCs that mirror the remote player onto the local bot car and settle the race:
 * gear changes, nitro, start throttle, position and finish time. On the master client,
 * SetStartValue broadcasts StartRace to everyone. StartRace then starts the local race with the
 * throttle stored earlier by SetStartAcceleration. The static myMultiplayerLog string collects a
 * text trace of these events and is reset in Start.
 */
using UnityEngine;

public class Sync : MonoBehaviour
{
    public GUIStyle myStyle;
    public GUIStyle otherStyle;
    private PhotonView view;

    /// <summary>
    /// Static so that PlayerCar.ShiftGear can append its own shift lines. Start resets it to
    /// "Mine:\n".
    /// </summary>
    public static string myMultiplayerLog;

    private PlayerCar car;
    private PlayerCar Car
    {
        get
        {
            if (car == null)
            {
                car = LevelManager.Instance.playerCarScript;
            }
            return car;
        }
    }

    private MultiplayerOpponent bot;
    private MultiplayerOpponent Bot
    {
        get
        {
            if (bot == null)
            {
                // The opponent is the MultiplayerOpponent on the first bot in LevelManager, cached
                // after the first lookup.
                bot = LevelManager.Instance.botScript[0].GetComponent<MultiplayerOpponent>();
            }
            return bot;
        }
    }
    private float newPoz;
    private double time;
    private float step = 0.01f;

    private float velocity;
    private float RPM;

    [PunRPC]
    public void RaceFinished(float botTime)
    {
        myMultiplayerLog += "Opponent times: my time for oponent:" + LevelManager.Instance.GetBotTime(0) + "real opponent time: " + botTime + "\n";
        myMultiplayerLog +=  "Times difference: " + (LevelManager.Instance.GetBotTime(0) - botTime) + "\n";


        // Stores the remote player's finish time. The local player wins only when strictly faster,
        // so a tie counts as a loss.
        LevelManager.Instance.botTimeMultiplayer = botTime;

        LevelManager.Instance.SetPlayerWinTheRace(LevelManager.Instance.GetPlayerTime() < botTime);
        // The coroutine is started on LevelManager, so it runs on that object.
        LevelManager.Instance.StartCoroutine(LevelManager.Instance.ShowLevelComplete());
    }

    [PunRPC]
    public void ChangeGear()
    {
        // Always shifts the local copy of the opponent up by one gear.
        Bot.carEngine.ShiftGear(1);
        myMultiplayerLog += "BOT Shift Gear "+bot.carEngine.GearNumber + " RPM " + bot.carEngine.EngineRPM + " time " + PhotonNetwork.time + "\n";
    }

    [PunRPC]
    public void UseNitro()
    {
        Bot.UseNitro();
        myMultiplayerLog += "BOT Nitro Gear  RPM " + bot.carEngine.EngineRPM + " time " + PhotonNetwork.time + "\n";
    }

    [PunRPC]
    public void SkipIntro()
    {
        LevelManager.Instance.SkipIntro();
    }

    [PunRPC]
    public void SetStartValue(float percent)
    {
        Bot.accelerationPercent = percent;
        myMultiplayerLog += "Bot Acceleration : " + percent + " time " + PhotonNetwork.time + "\n";
        // Only the master client answers. PhotonTargets.All makes StartRace run on both clients,
        // the master included.
        if (PhotonNetwork.isMasterClient)
        {
            view.RPC("StartRace", PhotonTargets.All);
        }
    }

    /// <summary>
    /// The local start throttle. SetStartAcceleration sets it before StartRace reads it.
    /// </summary>
    private static float acc;

    public static void SetStartAcceleration(float _acc)
    {
        myMultiplayerLog += "My Acceleration : " + _acc + " time " + PhotonNetwork.time + "\n";
        acc = _acc;
    }

    [PunRPC]
    public void StartRace()
    {
        myMultiplayerLog += "Start Time :" + PhotonNetwork.time + "\n";
        LevelManager.Instance.StartRace(acc);
    }

    public void Start()
    {
        myMultiplayerLog = "Mine:\n";
        view = GetComponent<PhotonView>();
    }

    [PunRPC]
    public void UpdatePosition(float distance, double time)
    {
        // The bot only moves forward, and only when the remote distance is more than 0.1 ahead of
        // it. Its Z position is then set to that distance. The check on the cached bot field means
        // nothing moves until Bot has been looked up once.
        if (bot && distance - Bot.Distance > 0.1f)
        {
            Bot.Distance = distance;
            Bot.transform.position = new Vector3(Bot.transform.position.x, Bot.transform.position.y, Bot.Distance);
        }

    }

    private bool updateRequired = false;

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (Car != null && Bot != null)
        {
            // The sending side streams its car's distance. The receiving side keeps the latest
            // value in newPoz and sets updateRequired.
            if (stream.isWriting)
            {
                stream.SendNext(Car.Distance);
            }
            else
            {
                newPoz = (float)stream.ReceiveNext();

                updateRequired = true;

            }
        }
    }

    [PunRPC]
    void AddSkipEvent()
    {
        LevelManager.Instance.AddSkipEvent();
    }

}
