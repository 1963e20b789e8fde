/*
 * Chooses between two hosts from the command line and then feeds every standard-input line to the
 * chosen host's Execute until input ends. In race mode the options are parsed into a RaceOptions,
 * and RaceHost loads the scene, subscribes to scene loads and network sends, and steps the engine
 * once. Each command then becomes simulated input, a scene message or an RPC, followed by one or
 * more engine frames. After every frame the host reports the finish canvas once and each new
 * interface popup once. UpdatePosition sends are held back and attached to the next status line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the race level (or the save plugin's profile screen) and feeds it the player's input, one
/// command a line from standard input.
/// </summary>
public class Program
{
    public static int Main(string[] args)
    {
        // Both the default for new threads and the current thread are set, so all later parsing
        // and formatting is independent of the host locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0 && args[0] == "save-demo")
        {
            SaveDemoHost saveDemo = new SaveDemoHost(Console.Out);
            // Without a second argument the save demo uses a "save-demo" folder under the system
            // temp path.
            saveDemo.Start(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "save-demo"));
            return ReadInput(saveDemo.Execute);
        }
        // An empty command line or any first word other than "race" or "save-demo" prints usage
        // and exits with 1.
        if (args.Length == 0 || args[0] != "race")
        {
            Console.Error.WriteLine("usage: race [--first-run] [--type TYPE] [--car NAME] [--tier N] [--distance 402|804] [--level NAME]\n"
                + "  [--bots NAME,NAME] [--bot-upgrades N] [--nitro N] [--target S] [--online master|client] [--players N] [--race-with-bot] [--data DIR]\n"
                + "  | save-demo [DIR]");
            return 1;
        }
        RaceHost host = new RaceHost(Console.Out);
        host.Start(ParseOptions(args));
        return ReadInput(host.Execute);
    }

    /// <summary>
    /// Loops until Console.ReadLine returns null at end of input, then returns 0; only the three
    /// listed exception types are reported and skipped, and any other exception ends the loop.
    /// </summary>
    static int ReadInput(Action<string> execute)
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                execute(line);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is MissingMethodException)
            {
                // A mistyped line: a name the scene doesn't have, or an RPC's wrong arguments.
                Console.WriteLine(line + ": " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>
    /// Index 0 is the "race" verb, so scanning starts at 1; valued options read the next argument,
    /// and when such an option is last that value is null and goes to the parser or field as is.
    /// </summary>
    public static RaceOptions ParseOptions(string[] args)
    {
        RaceOptions options = new RaceOptions();
        for (int i = 1; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                // The two bare flags use continue so the increment at the end of the loop body is
                // skipped and the next argument is read as an option.
                case "--first-run": options.firstRun = true; continue;
                case "--race-with-bot": options.raceWithBot = true; continue;
                case "--type": options.raceType = Enum.Parse<RaceTypes>(value, true); break;
                case "--car": options.car = value; break;
                case "--tier": options.tier = int.Parse(value); break;
                case "--distance": options.distance = int.Parse(value); break;
                case "--level": options.level = Enum.Parse<LevelNames>(value, true); break;
                case "--bots": options.bots = value.Split(',').ToList(); break;
                case "--bot-upgrades": options.botUpgrades = int.Parse(value); break;
                case "--nitro": options.nitro = int.Parse(value); break;
                case "--target": options.targetTime = float.Parse(value, CultureInfo.InvariantCulture); break;
                // Any value other than "master" makes this a client; the race type is forced to
                // Multiplayer, but a later --type still overrides it, since options apply left to
                // right.
                case "--online": options.online = true; options.master = value == "master"; options.raceType = RaceTypes.Multiplayer; break;
                case "--players": options.players = int.Parse(value); break;
                case "--data": options.dataPath = value; break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
            // Steps over the value just consumed, so "--tier 3 --nitro 2" reads indices 1, 3 and
            // back to the loop head.
            i++;
        }
        return options;
    }
}

/// <summary>
/// Runs frames, turns input lines into what the engine's input would do, and prints what the player
/// sees: the HUD after each wait, and the finish, popups, scenes and network messages as they happen.
/// </summary>
public class RaceHost
{
    /// <summary>
    /// Every press lands on this one point; "down" additionally passes the interface object being
    /// pressed.
    /// </summary>
    static readonly Vector2 screenCenter = new Vector2(540, 960);

    TextWriter output;
    /// <summary>
    /// Holds object references, so a popup is reported once per instance; a new instance with the
    /// same name is reported again.
    /// </summary>
    HashSet<GameObject> shownPopups = new HashSet<GameObject>();
    /// <summary>
    /// Keeps the finish report to one line per host even though the canvas stays active for many
    /// frames.
    /// </summary>
    bool finishShown;
    /// <summary>
    /// Only the latest UpdatePosition message survives; PrintStatus appends it and clears it.
    /// </summary>
    string lastPositionSent = "";

    public RaceHost(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>
    /// Ends with one frame so that state and interface children present at start are reported
    /// before any input is read.
    /// </summary>
    public void Start(RaceOptions options)
    {
        RaceScene.Load(options);
        SceneManager.sceneLoaded += (scene, mode) => output.WriteLine("scene " + scene.name + " loaded");
        PhotonNetwork.onSent += Sent;
        output.WriteLine("race: " + options.raceType + ", " + options.car + " tier " + options.tier + ", " + options.distance + " m" + (options.firstRun ? ", first run" : ""));
        Frame();
    }

    /// <summary>
    /// Prints what goes to the other clients; positions, sent ten times a second, only with the HUD.
    /// </summary>
    void Sent(string method, object[] args)
    {
        string message = "sent " + method + "(" + string.Join(", ", args) + ")";
        if (method == "UpdatePosition")
        {
            lastPositionSent = " | " + message;
        }
        else
        {
            output.WriteLine(message);
        }
    }

    public void Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless and a blank line does
        // nothing.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            // The press and the release each get their own frame, so a tap spans two steps.
            case "touch":
                Input.Press(screenCenter, null);
                Frame();
                Input.Release();
                Frame();
                break;
            // The press is held across frames until an "up" command releases it.
            case "down":
                Input.Press(screenCenter, FindInterfaceObject(words[1]));
                Frame();
                break;
            case "up":
                Input.Release();
                Frame();
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                Frame();
                break;
            // Only one status line is printed per wait, after all its frames.
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                PrintStatus();
                break;
            case "send":
                GameObject target = GameObject.Find(words[1]) ?? throw new ArgumentException("no scene object " + words[1]);
                // Only a fourth word is passed, as a single string argument; any further words are
                // ignored.
                if (words.Length > 3)
                {
                    target.SendMessage(words[2], words[3]);
                }
                else
                {
                    target.SendMessage(words[2]);
                }
                Frame();
                break;
            case "rpc":
                (LevelManager.Instance.view ?? throw new ArgumentException("no online opponent in this race")).Receive(words[1], words.Skip(2).ToArray<object>());
                Frame();
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    public void Wait(float seconds)
    {
        // Rounds to whole frames, so with a step of 0.02 s "wait 1.1" runs 55 frames, and zero or
        // negative seconds run none.
        int frames = Mathf.RoundToInt(seconds / Engine.FrameStep);
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    void Frame()
    {
        Engine.Step();
        FinishProperties finish = UnityEngine.Object.FindObjectOfType<FinishProperties>();
        // The finish object may not exist before the race ends, so a null result is only skipped.
        if (!finishShown && finish != null && finish.finishCanvas.activeSelf)
        {
            finishShown = true;
            output.WriteLine("finish canvas: " + finish.winLostText.text);
        }
        GameObject canvas = GameObject.Find("InterfaceCanvas");
        for (int i = 0; canvas != null && i < canvas.transform.childCount; i++)
        {
            GameObject popup = canvas.transform.GetChild(i).gameObject;
            // The in-game HUD child is never reported; the level-complete popup also gets the
            // results line.
            if (popup.name != "InGameInterface" && shownPopups.Add(popup))
            {
                output.WriteLine("popup " + popup.name + " loaded" + (popup.name == PopupNames.LevelCompletePopup.ToString() ? ": " + Results() : ""));
            }
        }
    }

    /// <summary>
    /// Only bot 0's time is reported as the opponent's.
    /// </summary>
    static string Results()
    {
        LevelManager level = LevelManager.Instance;
        return (level.PlayerWin() ? "WIN" : "LOST") + string.Format(CultureInfo.InvariantCulture,
            ", time {0:F3} s, opponent {1:F3} s, perfect shifts prize {2}, good shifts prize {3}, top speed {4}, 0-100 in {5:F2} s, boxes {6}",
            level.GetPlayerTime(), level.GetBotTime(0), level.GetPerfectShiftPrize(), level.GetGoodShiftPrize(), level.GetPlayerTopSpeed(), level.GetSpeedTime(), GameManager.Instance.GameStatus.boxes);
    }

    void PrintStatus()
    {
        LevelManager level = LevelManager.Instance;
        GameObject hudObject = GameManager.Instance.AssetsLoader.currentInterface;
        InGameInterface hud = hudObject == null ? null : hudObject.GetComponent<InGameInterface>();
        // Before the race objects exist, prints the time and the current interface's name, or
        // "loading" while none is set.
        if (level == null || hud == null || level.playerCarScript == null)
        {
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:F2} s] {1}", Time.time, hudObject == null ? "loading" : hudObject.name));
            return;
        }
        PlayerCar player = level.playerCarScript;
        // The leader is the bot with the greatest Distance.
        GenericCar leader = level.botScript.OrderByDescending(bot => bot.Distance).First();
        Speedometer speedometer = hud.GetSpeedometer();
        // Shows the running time once its text is active, and the target time before that.
        string time = hud.playerTime.gameObject.activeSelf ? hud.playerTime.text : "target " + hud.targetTimeText.text;
        // Argument 12 puts a PAUSED marker inside the brackets whenever timeScale is zero.
        output.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[{0:F2} s{12}] time {1} | speed {2} gear {3} rpm {4:F0} | shift '{5}' start '{6}' | player {7:F1} m {8} km/h nitro {9:F1} s | leading bot {10:F1} m {11} km/h | {13} view",
            Time.time, time, speedometer.speedText.text, speedometer.gearNumberText.text, player.EngineRPM, hud.shiftText.text, hud.startLaunchText.text,
            player.Distance, player.VelocityKMH, player.NitroTime, leader.Distance, leader.VelocityKMH, Time.timeScale == 0 ? " PAUSED" : "", player.interior.activeSelf ? "interior" : "exterior") + lastPositionSent);
        lastPositionSent = "";
    }

    /// <summary>
    /// A button of the current interface by name, active or not.
    /// </summary>
    static GameObject FindInterfaceObject(string name)
    {
        // A missing current interface is reported like a missing name, with ArgumentException.
        GameObject current = GameManager.Instance.AssetsLoader.currentInterface;
        Transform found = current == null ? null : FindChild(current.transform, name);
        if (found == null)
        {
            throw new ArgumentException("no interface object " + name);
        }
        return found.gameObject;
    }

    /// <summary>
    /// Searches depth-first in child order, checking each child before its own subtree, so with
    /// duplicate names the first match in that order wins; the parent itself is never compared.
    /// </summary>
    static Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            Transform found = child.name == name ? child : FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
