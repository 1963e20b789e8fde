/*
 * Sets up a race level without the editor. RaceOptions holds the garage's choices, and Load resets
 * the engine, points persistent data at the options' folder, registers every prefab path the game
 * loads through Resources, creates the GameManager and the level's objects, and then writes the
 * choices into the game status. Prefab registration and level building run between
 * Engine.BeginLoad and Engine.EndLoad; ChooseRace runs after EndLoad and reads
 * GameManager.Instance. The small helpers each create one named child object, mostly with one
 * component, and SetField writes private serialized fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the player chose in the garage before the race.
/// </summary>
public class RaceOptions
{
    /// <summary>
    /// When true, Load deletes the save file and ChooseRace leaves the tutorial sequences unmarked,
    /// so the race starts as it would for a new player.
    /// </summary>
    public bool firstRun;
    public RaceTypes raceType = RaceTypes.Championship;
    /// <summary>
    /// Must be one of CarNames, because only those names get a Cars/Tier{tier}/{car} prefab.
    /// </summary>
    public string car = "FordMustang2015";
    /// <summary>
    /// Prefabs are registered for tiers 1 to 7 only. When online, this tier is also given to the
    /// opponent's car.
    /// </summary>
    public int tier = 1;
    public int distance = 402;
    public LevelNames level = LevelNames.Level_2_City;
    /// <summary>
    /// ChooseRace copies this list into a new one, so later changes to the options do not reach the
    /// game status.
    /// </summary>
    public List<string> bots = new List<string>() { "DodgeChallenger" };
    /// <summary>
    /// Copied to GameStatus.botUpgrades. Bot turns it into a power multiplier of 1 + botUpgrades /
    /// 100, so 25 gives 1.25.
    /// </summary>
    public int botUpgrades;
    /// <summary>
    /// Written as the Nitro upgrade level of the chosen car.
    /// </summary>
    public int nitro = 1;
    public float targetTime = 13;
    /// <summary>
    /// The fields from here to raceWithBot are applied only when online is true.
    /// </summary>
    public bool online;
    public bool master = true;
    /// <summary>
    /// Used for both the room's MaxPlayers and its PlayerCount, so the room is always full.
    /// </summary>
    public int players = 2;
    /// <summary>
    /// useRealOponent is set to the opposite of this value.
    /// </summary>
    public bool raceWithBot;
    /// <summary>
    /// Load creates this folder if needed and makes it Application.persistentDataPath.
    /// </summary>
    public string dataPath = Path.Combine(Path.GetTempPath(), "race-example");
}

/// <summary>
/// The engine's part of the race level: the prefabs the code loads by path, the scene's objects with
/// the fields the editor would set, and the garage's race choice. Art and clips are blank.
/// </summary>
public class RaceScene
{
    /// <summary>
    /// Each name gets a car prefab for every tier from 1 to 7, which makes 21 prefabs for these
    /// three names.
    /// </summary>
    public static readonly string[] CarNames = { "FordMustang2015", "DodgeChallenger", "PorschePanamera2017" };

    public static void Load(RaceOptions options)
    {
        // Engine.Reset runs first, so each load starts from a fresh engine state.
        Engine.Reset();
        Directory.CreateDirectory(options.dataPath);
        // Set before anything below touches save data.
        Application.persistentDataPath = options.dataPath;
        if (options.firstRun)
        {
            // File.Delete does nothing when the file does not exist, so a first run without a save
            // does not fail.
            File.Delete(GameStatusTracker.SavePath);
        }

        Engine.BeginLoad();
        // Prefabs are registered before any object of the level exists, so every path is already
        // in place whatever loads it.
        RegisterPrefabs();
        new GameObject("GameManager").AddComponent<GameManager>();
        BuildLevel();
        Engine.EndLoad();
        // Runs after EndLoad and reads the status through GameManager.Instance, which the line
        // that created GameManager provides.
        ChooseRace(GameManager.Instance.GameStatus, options);
    }

    /// <summary>
    /// Sets the race up in GameStatus and Photon as the garage and the lobby would.
    /// </summary>
    static void ChooseRace(GameStatusTracker status, RaceOptions options)
    {
        // On any run except the first, every TutorialTypes value is passed to AddTutorialSequence.
        // On a first run, none are.
        if (!options.firstRun)
        {
            foreach (TutorialTypes tutorial in Enum.GetValues(typeof(TutorialTypes)))
            {
                status.AddTutorialSequence(tutorial);
            }
        }
        // The chained assignment gives both fields the same value, and likewise on the next line
        // for all three tier fields.
        status.playerCarName = status.SelectedCar = options.car;
        status.playerTierNumber = status.CurrentTier = status.lastRaceTier = options.tier;
        status.lastRaceType = options.raceType;
        status.RaceDistance = options.distance;
        status.currentLevel = options.level;
        status.botName = new List<string>(options.bots);
        status.botUpgrades = options.botUpgrades;
        status.timeTrialTargetTime = options.targetTime;
        // Indexes the chosen car's upgrades list by the Nitro enum value, so GetOwnedCar must
        // return the chosen car with at least that many upgrade entries.
        status.GetOwnedCar(options.car).upgrades[(int)UpgradeType.Nitro].UpgradeNumber = options.nitro;
        if (options.online)
        {
            // Photon's static state is set directly, as a lobby would leave it.
            PhotonNetwork.connected = true;
            PhotonNetwork.isMasterClient = options.master;
            PhotonNetwork.room.MaxPlayers = PhotonNetwork.room.PlayerCount = options.players;
            MultiplayerWaitingInterface.raceWithBot = options.raceWithBot;
            // When raceWithBot is true, the race uses a bot instead of a real opponent.
            status.useRealOponent = !options.raceWithBot;
            status.oponentCar.tier = options.tier;
        }
    }

    /// <summary>
    /// Builds the LevelManager with the player's and three bots' start and race positions, the
    /// finish parking, the camera manager with its exterior camera, and two empty UI objects.
    /// </summary>
    static void BuildLevel()
    {
        GameObject level = new GameObject("LevelManager");
        LevelManager levelManager = level.AddComponent<LevelManager>();
        // Start points sit 12 units behind the race points (z -12 against 0). The player is at x
        // 0.
        levelManager.startCarPosition = Point(level, "StartCarPosition", 0, -12);
        levelManager.carPosition = Point(level, "CarPosition", 0, 0);
        levelManager.startBotPosition = new Transform[3];
        levelManager.botPosition = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // The bots stand beside the player at x = 3, 6 and 9 for i = 0, 1 and 2.
            levelManager.startBotPosition[i] = Point(level, "StartBotPosition" + i, 3 * (i + 1), -12);
            levelManager.botPosition[i] = Point(level, "BotPosition" + i, 3 * (i + 1), 0);
        }
        levelManager.loopEngine = Clip("LoopEngine", 3);
        levelManager.changeMaterialShader = new Material[0];

        GameObject parking = new GameObject("FinishParking");
        ParkingProperties parkingProperties = parking.AddComponent<ParkingProperties>();
        parkingProperties.carHolder = Child(parking, "CarHolder").transform;
        parkingProperties.glow = Child(parking, "Glow").AddComponent<MKGlowSystem.MKGlow>();
        // finishParking is not public, so it is set by reflection.
        SetField(levelManager, "finishParking", parking);

        GameObject cameraManager = new GameObject("CameraManager");
        cameraManager.AddComponent<CameraManager>();
        GameObject exteriorCamera = Child(cameraManager, "ExteriorCamera");
        exteriorCamera.AddComponent<Camera>();
        exteriorCamera.AddComponent<MKGlowSystem.MKGlow>();
        // Motion blur starts disabled. CameraManager switches it on only while the nitro effect
        // runs.
        exteriorCamera.AddComponent<UnityStandardAssets.ImageEffects.MotionBlur>().enabled = false;

        // Both objects are created by name only, with no component on the canvas.
        new GameObject("InterfaceCanvas");
        new GameObject("CanvasCamera").AddComponent<Camera>();
    }

    static void RegisterPrefabs()
    {
        // Each Register call ties a Resources path to an object built here.
        Resources.Register("Interfaces/InGameInterface", BuildInterface());
        Resources.Register("Interfaces/TopBar", new GameObject("TopBar"));
        // One empty object for each PopupNames name, under the Popups/ path that
        // AssetsLoaderManager.Load prefixes to a popup name.
        foreach (string popup in Enum.GetNames(typeof(PopupNames)))
        {
            Resources.Register("Popups/" + popup, new GameObject(popup));
        }
        // Tutorial popups share the Popups/ folder with the other popups, keyed by the
        // TutorialTypes name.
        foreach (string tutorial in Enum.GetNames(typeof(TutorialTypes)))
        {
            Resources.Register("Popups/" + tutorial, new GameObject(tutorial));
        }
        foreach (string sound in Enum.GetNames(typeof(SoundNames)))
        {
            // Each sound is a silent clip one second long.
            Resources.Register("Sounds/" + sound, Clip(sound, 1));
        }

        // One CarSounds instance is shared by all 21 car prefabs.
        CarSounds sounds = ScriptableObject.CreateInstance<CarSounds>();
        sounds.startEngine = Clip("StartEngine", 2);
        sounds.loopEngineHigh = Clip("LoopEngineHigh", 2);
        sounds.loopEngineLow = Clip("LoopEngineLow", 2);
        sounds.skid = Clip("Skid", 1);
        sounds.gearShift = Clip("GearShift", 0.3f);
        sounds.shiftPerfect = Clip("ShiftPerfect", 0.3f);
        sounds.shiftLate = Clip("ShiftLate", 0.3f);
        sounds.nitro = Clip("Nitro", 2);
        sounds.finishSound = Clip("Finish", 2);
        sounds.revSound = Clip("Rev", 1.2f);
        // 7 tiers times 3 car names gives 21 registered cars. Only their maxTorque differs by
        // tier.
        for (int tier = 1; tier <= 7; tier++)
        {
            foreach (string car in CarNames)
            {
                Resources.Register("Cars/Tier" + tier + "/" + car, BuildCar(car, tier, sounds));
            }
        }

        // The driver's IKDriver and Animator sit on the DriverBody child, not on the registered
        // root object.
        GameObject driver = new GameObject("Driver");
        GameObject driverBody = Child(driver, "DriverBody");
        driverBody.AddComponent<IKDriver>();
        driverBody.AddComponent<Animator>();
        Resources.Register("CarParts/Driver", driver);

        GameObject interiorCamera = new GameObject("CameraHolderInterior");
        Child(interiorCamera, "InteriorCamera").AddComponent<Camera>();
        Resources.Register("Cameras/CameraHolderInterior", interiorCamera);
        GameObject mirrorCamera = new GameObject("MirrorCamera");
        mirrorCamera.AddComponent<Camera>();
        Resources.Register("Cameras/MirrorCamera", mirrorCamera);

        // The finish prefab holds the canvas, with its win or loss text and two flag holders, and
        // its own camera.
        GameObject finish = new GameObject("Finish");
        FinishProperties finishProperties = finish.AddComponent<FinishProperties>();
        finishProperties.finishCanvas = Child(finish, "FinishCanvas");
        finishProperties.winLostText = Child(finishProperties.finishCanvas, "WinLost").AddComponent<TextMesh>();
        finishProperties.finishCamera = Child(finish, "FinishCamera");
        finishProperties.finishCamera.AddComponent<Camera>();
        finishProperties.leftFlagHolder = Flags(finishProperties.finishCanvas, "LeftFlags");
        finishProperties.rightFlagHolder = Flags(finishProperties.finishCanvas, "RightFlags");
        finishProperties.winColor = Color.green;
        finishProperties.lostColor = Color.red;
        Resources.Register("Level/Finish", finish);

        // A single object carries both PhotonView and Sync and is registered under the Multiplayer
        // path.
        GameObject photonView = new GameObject("PhotonViewHolder");
        photonView.AddComponent<PhotonView>();
        photonView.AddComponent<Sync>();
        Resources.Register("Multiplayer/PhotonViewHolder", photonView);
    }

    /// <summary>
    /// Builds the in-game HUD prefab: an Animator with Show and Hide triggers, the InGameInterface
    /// references as named children, and a Speedometer with its needle, texts, gauge images and
    /// colours.
    /// </summary>
    static GameObject BuildInterface()
    {
        GameObject ui = new GameObject("InGameInterface");
        Animator animator = ui.AddComponent<Animator>();
        // Each trigger name maps to the state it enters.
        animator.triggerStates["Show"] = "ShowInterfaceAnimation";
        animator.triggerStates["Hide"] = "HideInterfaceAnimation";
        // AnimatorManager's OnStateExit raises the static onDoneAnimation event.
        animator.behaviours.Add(ScriptableObject.CreateInstance<AnimatorManager>());

        InGameInterface hud = ui.AddComponent<InGameInterface>();
        hud.countdown = Child(ui, "Countdown");
        hud.accelerateButton = ButtonObject(ui, "Accelerate");
        hud.shiftButton = ButtonObject(ui, "ShiftUp");
        hud.shiftDownButton = ButtonObject(ui, "ShiftDown");
        hud.manualShiftGearbox = ButtonObject(ui, "ManualShiftGearbox");
        hud.nitroButton = ButtonObject(ui, "Nitro");
        // The menu and camera buttons are private fields, so the Button component itself is set by
        // reflection.
        SetField(hud, "menuButton", ButtonObject(ui, "Menu").GetComponent<Button>());
        SetField(hud, "cameraButton", ButtonObject(ui, "Camera").GetComponent<Button>());
        hud.shiftText = TextObject(ui, "ShiftText");
        hud.shiftText.gameObject.AddComponent<Animator>();
        hud.startLaunchText = TextObject(ui, "StartLaunchText");
        hud.startLaunchText.gameObject.AddComponent<Animator>();
        hud.tapToStartText = TextObject(ui, "TapToStartText");
        hud.playerTime = TextObject(ui, "PlayerTime");
        hud.targetTimeObj = Child(ui, "TargetTime");
        hud.targetTimeText = TextObject(hud.targetTimeObj, "TargetTimeText");
        hud.earlyColor = new Color32(255, 160, 0, 255);
        hud.lateColor = new Color32(255, 40, 40, 255);
        hud.goodColor = new Color32(40, 120, 255, 255);
        hud.perfectColor = new Color32(40, 255, 40, 255);
        // padelColor pairs each of the four ShiftPerformance values with the same colour as the
        // matching public field above.
        SetField(hud, "padelColor", new InGameInterface.PadelColor[]
        {
            new InGameInterface.PadelColor { type = ShiftPerformance.Early, color = hud.earlyColor },
            new InGameInterface.PadelColor { type = ShiftPerformance.Good, color = hud.goodColor },
            new InGameInterface.PadelColor { type = ShiftPerformance.Perfect, color = hud.perfectColor },
            new InGameInterface.PadelColor { type = ShiftPerformance.Late, color = hud.lateColor }
        });
        hud.proximitySensor = Child(ui, "ProximitySensor").AddComponent<Animator>();
        Child(hud.proximitySensor.gameObject, "Left").AddComponent<Image>();
        Child(hud.proximitySensor.gameObject, "Right").AddComponent<Image>();
        hud.espSensor = Child(ui, "ESP");
        hud.playerProgressBar = Child(ui, "PlayerProgress").AddComponent<Slider>();
        // Three opponent bars, the same as the level's three bot slots.
        hud.opponentProgressBar = new Slider[3];
        for (int i = 0; i < 3; i++)
        {
            hud.opponentProgressBar[i] = Child(ui, "OpponentProgress" + i).AddComponent<Slider>();
        }
        hud.nitroImageFill = Child(ui, "NitroFill").AddComponent<Image>();
        hud.nitroAnimator = Child(ui, "NitroGauge").AddComponent<Animator>();
        hud.nitroInteriorEffect = Child(ui, "NitroInteriorEffect");

        GameObject speedometerObject = Child(ui, "Speedometer");
        hud.speedometer = speedometerObject;
        Speedometer speedometer = speedometerObject.AddComponent<Speedometer>();
        GameObject marks = Child(speedometerObject, "Marks");
        speedometer.line = Child(marks, "Line");
        // The Line and SmallLine marks start inactive. The Line has a Label child with a Number
        // text.
        speedometer.line.SetActive(false);
        TextObject(Child(speedometer.line, "Label"), "Number");
        speedometer.smallLine = Child(marks, "SmallLine");
        speedometer.smallLine.SetActive(false);
        speedometer.needle = Child(speedometerObject, "Needle").transform;
        speedometer.speedText = TextObject(speedometerObject, "Speed");
        speedometer.speedMetricText = TextObject(speedometerObject, "Metric");
        speedometer.gearNumberText = TextObject(speedometerObject, "Gear");
        speedometer.black = Child(speedometerObject, "Black").AddComponent<Image>();
        speedometer.blue = Child(speedometerObject, "Blue").AddComponent<Image>();
        speedometer.green = Child(speedometerObject, "Green").AddComponent<Image>();
        speedometer.red = Child(speedometerObject, "Red").AddComponent<Image>();
        speedometer.follow = Child(speedometerObject, "Follow").AddComponent<Image>();
        // These sprites carry only a name.
        speedometer.blackBg = new Sprite() { name = "BlackBg" };
        speedometer.blueBg = new Sprite() { name = "BlueBg" };
        speedometer.greenBg = new Sprite() { name = "GreenBg" };
        // The speedometer reuses the HUD's four shift colours, so both always show the same colour
        // for each result.
        speedometer.earlyColor = hud.earlyColor;
        speedometer.goodColor = hud.goodColor;
        speedometer.perfectColor = hud.perfectColor;
        speedometer.lateColor = hud.lateColor;
        return ui;
    }

    /// <summary>
    /// Builds one car prefab. Every CarSettings reference is a named child of the car, and only
    /// carProperties.maxTorque depends on the tier.
    /// </summary>
    static GameObject BuildCar(string name, int tier, CarSounds sounds)
    {
        GameObject car = new GameObject(name);
        CarSettings settings = car.AddComponent<CarSettings>();
        settings.exterior = Child(car, "Exterior");
        settings.exteriorDriver = Child(settings.exterior, "ExteriorDriver");
        // Body and Windows each get their own renderer and their own white Standard material from
        // Paint.
        settings.carVisual = new CarVisual() { bodyRenderer = Paint(settings.exterior, "Body"), windowsRenderer = Paint(settings.exterior, "Windows") };
        settings.interior = Child(car, "Interior");
        settings.driverPosition = Child(settings.interior, "DriverPosition").transform;
        // The two steering wheel positions are given left first, then right.
        settings.wheelPositionsForDriver = new Transform[] { Child(settings.interior, "WheelLeft").transform, Child(settings.interior, "WheelRight").transform };
        settings.interiorCameraHolder = Child(settings.interior, "InteriorCameraHolder").transform;
        settings.mirrorCameraHolder = Child(settings.interior, "MirrorCameraHolder").transform;
        settings.RPMNeedle = Child(settings.interior, "RPMNeedle").transform;
        settings.SpeedNeedle = Child(settings.interior, "SpeedNeedle").transform;
        settings.digitalSpeedText = Child(settings.interior, "DigitalSpeed").AddComponent<TextMesh>();
        settings.digitalGearText = Child(settings.interior, "DigitalGear").AddComponent<TextMesh>();
        settings.steeringWheelController = Child(settings.interior, "SteeringWheel").AddComponent<Animator>();
        // The steering wheel's transform is that of the same object that holds its Animator.
        settings.steeringWheelObject = settings.steeringWheelController.transform;
        settings.ReflectionCameraHolder = Child(car, "ReflectionCamera").transform;
        settings.cameraIntroAnimator = Child(car, "CameraIntro").AddComponent<Animator>();
        GameObject introCamera = Child(settings.cameraIntroAnimator.gameObject, "IntroCamera");
        introCamera.AddComponent<Camera>();
        introCamera.AddComponent<MKGlowSystem.MKGlow>();
        settings.carLights = Child(car, "CarLights");
        settings.projectorLeftLight = Child(car, "ProjectorLeft");
        settings.projectorRightLight = Child(car, "ProjectorRight");
        settings.lensFlares = Child(car, "LensFlares");
        settings.nitroParticleHolder = Child(car, "NitroParticles").transform;
        settings.nitroLightsParticleHolder = Child(car, "NitroLights").transform;
        settings.dustParticleHolder = Child(car, "Dust").transform;
        settings.botColor = new Color(0.8f, 0.1f, 0.1f);
        settings.carProperties = ScriptableObject.CreateInstance<CarProperties>();
        // Tier 1 gives 350 and tier 7 gives 650. CarEngine then scales this by upgrades, for
        // example by 1.16 with Engine level 2 and Turbo level 1.
        settings.carProperties.maxTorque = 300 + 50 * tier;
        settings.carProperties.carSounds = sounds;
        return car;
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new child's default local transform, so it
    /// sits at its parent's origin.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// Points always lie at y 0. Only x and z come from the caller.
    /// </summary>
    static Transform Point(GameObject parent, string name, float x, float z)
    {
        Transform point = Child(parent, name).transform;
        point.localPosition = new Vector3(x, 0, z);
        return point;
    }

    static GameObject ButtonObject(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        return button;
    }

    public static Text TextObject(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<Text>();
    }

    static Transform Flags(GameObject parent, string name)
    {
        GameObject holder = Child(parent, name);
        Child(holder, "Flag1").AddComponent<Image>();
        Child(holder, "Flag2").AddComponent<Image>();
        return holder.transform;
    }

    static Renderer Paint(GameObject parent, string name)
    {
        MeshRenderer renderer = Child(parent, name).AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.white };
        return renderer;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // One channel at 1000 samples a second, so the sample count is seconds times 1000, cut
        // down to an integer: 0.3 gives 300 samples.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>
    /// Sets a serialized private field, as the editor's inspector does.
    /// </summary>
    public static void SetField(object target, string field, object value)
    {
        // Finds instance fields, public or private, on the target's runtime type. A private field
        // declared on a base class is not found, and then GetField returns null and SetValue
        // throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
