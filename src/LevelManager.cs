/*
 * Runs one drag race in the scene, from spawning the cars through the intro, countdown, race and
 * finish to the results popup. Start picks one of two paths: on the first run two demo cars drive
 * for ten seconds and then PrepareForRace runs; otherwise PrepareForRace runs at once and plays a
 * camera intro. A screen touch or a network message leads to SkipIntro, and then the Accelerate
 * button or DriverAnim starts the Count countdown, which calls StartRace or sends the launch to
 * the other players. After that, Update drives the speedometer, timers, win flags and finish
 * checks each frame, and LevelCompleted swaps to the parking scene and shows the result. Race
 * settings, counters and tutorial state are read from and written back to GameStatus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.ImageEffects;
using System;

/// <summary>
/// Subscribes to several static events (onLevelComplete, CarEngine.onGearChanged,
/// UserInputManager.onScreenTouch and onButtonDown, GenericCar.onStopNitro); OnDestroy removes
/// every one of them, because static events would otherwise keep calling into a destroyed manager.
/// </summary>
public class LevelManager : Singleton<LevelManager> { //  you can call: LevelManager.Instance.YourCallback()

    public delegate void LevelComplete();
    /// <summary>
    /// Static, so it outlives any one LevelManager; PrepareForRace adds LevelCompleted to it and
    /// OnDestroy takes it off again.
    /// </summary>
    public static event LevelComplete onLevelComplete;

    /// <summary>
    /// Backing field for the SoundLoader property, which fills it lazily from GameManager.
    /// </summary>
    private SoundLoaderManager soundLoader;

    //for level design
    public Transform startCarPosition;
    /// <summary>
    /// Start slot the player car drives to after spawning at startCarPosition; SkipIntro snaps the
    /// car here with SetStartPosition. On the first run the first demo car is parented here
    /// instead.
    /// </summary>
    public Transform carPosition;
    /// <summary>
    /// Entry i is the spawn parent of bot i and botPosition[i] is its start slot, so both arrays
    /// need at least as many entries as GameStatus.botName.
    /// </summary>
    public Transform[] startBotPosition;
    public Transform[] botPosition;
    /// <summary>
    /// Optional extra finish object, placed at z = raceDistance next to the Level/Finish resource.
    /// </summary>
    public GameObject finishPrefab;
    /// <summary>
    /// The children of these three holders are switched on by championship tier in
    /// SetTierLevelGraphics.
    /// </summary>
    public Transform quarterMileHolder;
    public Transform halfMileHolder;
    public Transform startHolder;
    /// <summary>
    /// Static and shared across scenes; Start sets it to 2 for a normal race and 0 for the first
    /// run, and StartTheRace ignores the Accelerate button while it is below 0.5.
    /// </summary>
    public static float timeToStartRace = 0.5f;

    internal CameraManager cameraManager;
    /// <summary>
    /// Grows by Time.deltaTime in CalculateTimes only while the player is short of raceDistance, so
    /// it stops at the finish time.
    /// </summary>
    private float playerTime;
    /// <summary>
    /// One timer per bot, filled in CalculateTimes; GetBotTime sorts the array in place before
    /// reading it.
    /// </summary>
    private float[] botTime;
    public PlayerCar playerCarScript;
    public GenericCar[] botScript;     //bot=Generic car

    /// <summary>
    /// Set to 2 by LoadCarsForTutorial and later to GameStatus.botName.Count by
    /// InstantiateOpponent; every bot loop in this class is bounded by it.
    /// </summary>
    private int nrOfBots;
    /// <summary>
    /// Refreshed each driving frame from GetFastestBot and returned by GetBotDistance.
    /// </summary>
    private float fastestBotDistance;

    private InGameInterface inGameInterface;
    /// <summary>
    /// Makes LevelCompleted run its body once, since both the onLevelComplete event and the Invoke
    /// in Update can reach it.
    /// </summary>
    private bool levelComplete = false;
    private bool isPaused = false;
    /// <summary>
    /// False until StartRace; while false, Update runs its pre-launch branch that lets the player
    /// rev the engine.
    /// </summary>
    private bool drive = false;

    /// <summary>
    /// Flipped by SwitchCamera; it starts false, so the first SwitchCamera, in SkipIntro, moves to
    /// the interior view.
    /// </summary>
    private bool interiorIsActive = false;
    private bool finishReached = false;
    private int raceDistance;
    /// <summary>
    /// Set by the first car to reach raceDistance, as decided in CalculateTimes; LevelCompleted and
    /// CanWatchOpponent read them through PlayerWin and BotWin.
    /// </summary>
    private bool playerWinTheRace = false;
    private bool botWinTheRace = false;
    /// <summary>
    /// Keeps the finish camera switch and end music in Update to a single time.
    /// </summary>
    private bool cameraFinishIsActive = false;
    /// <summary>
    /// Keeps finishScript.FinishReached and the delayed LevelCompleted to a single call.
    /// </summary>
    private bool finishWasSeen = false;


    private string selectedCar;
    private int selectedTier;
    internal Speedometer speedometer;
    private GameObject finish;
    private FinishProperties finishScript;
    /// <summary>
    /// Makes the interface Hide trigger and the topSpeed capture in CalculateTimes happen once.
    /// </summary>
    private bool inGameInterfaceHide = false;
    [SerializeField]
    private GameObject finishParking;
    private GameObject exteriorDriver;

    /// <summary>
    /// Rev sound taken from the first bot's car; only that bot's rev coroutine plays and stops it.
    /// </summary>
    private SpecialSounds revEngineSound;
    /// <summary>
    /// Counts every start of ExhaustNitroAtStartBot, including each restart, to choose short or
    /// long gaps.
    /// </summary>
    private int revEngineNumber = 0;

    /// <summary>
    /// Nitro amount captured in PrepareForRace, used as the divisor for the nitro fill image while
    /// nitroInUse is true.
    /// </summary>
    private float nitroTime = 0;
    private bool nitroInUse = false;

    private int numberOfPerfectShifts;
    private int numberOfGoodShifts;
    /// <summary>
    /// Coins per shift: 3 perfect and 2 good shifts give 3 * 50 = 150 and 2 * 25 = 50 through the
    /// getter methods.
    /// </summary>
    private int prizeForPerfectShift = 50;
    private int prizeForGoodShift = 25;

    /// <summary>
    /// topSpeed is the speed on the frame the player first reaches raceDistance, in the chosen
    /// unit; timeSpeed is playerTime when the player first reaches 100 km/h.
    /// </summary>
    private float topSpeed;
    private float timeSpeed;
    private bool timeSpeedReached;

    /// <summary>
    /// Armed by a Good shift during the first run; each one lets its shift tutorial popup show once
    /// per arming.
    /// </summary>
    private bool allowToShowShiftTutorial;
    private bool allowToShowForceShiftTutorial;

    private Camera inputCamera;
    /// <summary>
    /// -1 means unset; any other value makes GetBotTime return it for every index.
    /// </summary>
    public float botTimeMultiplayer = -1;

    //Tutorial option
    private Animator playerIntroAnimator;
    private Animator[] botsIntroAnimator;
    private bool[] botsEndSound;
    /// <summary>
    /// Cleared by CanWatchOpponent the first time a bot pulls ahead.
    /// </summary>
    private bool allowToWatchAtTheOpponent = true; // for watch at Opponent
    private CarSettings playerCarSettings;
    /// <summary>
    /// Set when the player crosses the line; bot finish sounds in Update wait for it.
    /// </summary>
    public bool driveBySoundPlayed = false;
    CarSettings[] botsSettings;
    /// <summary>
    /// True only during the first-run demo; Update and LateUpdate return at once while it is set.
    /// </summary>
    bool isTutorial = false;
    /// <summary>
    /// False on the very first run; it chooses the demo and tutorial path throughout this class.
    /// </summary>
    bool tutorialWasSeenIntro = false;
    /// <summary>
    /// Follows the player along z each frame in Update.
    /// </summary>
    public Transform rain;
    /// <summary>
    /// Created only on the first run when loopEngine is set, and faded in by StartLoopSoundEngine
    /// after the race.
    /// </summary>
    private SpecialSounds engineLoopSound;
    public AudioClip loopEngine;
    bool spoilerAnimStart;
    private Metrics unitMetrics;

    /// <summary>
    /// Assigned only when Photon is connected; every RPC sent through it in this class is inside a
    /// connected check.
    /// </summary>
    public PhotonView view;

    private float initialSoundVolume;

    /// <summary>
    /// Shaders on these materials are changed in Start according to the level and quality setting.
    /// </summary>
    public Material[] changeMaterialShader;
    public Material asphaltMaterial;


    /// <summary>
    /// Fetched from GameManager on first use and cached; GameStatus and AssetsLoader below follow
    /// the same pattern.
    /// </summary>
    public SoundLoaderManager SoundLoader
    {
        get
        {
            if (soundLoader == null)
            {
                soundLoader = GameManager.Instance.SoundLoader;
            }
            return soundLoader;
        }
    }

    /// <summary>
    /// Lets other scripts raise the static event; it does nothing when no handler is subscribed.
    /// </summary>
    public static void TriggerLevelCompleteEvent()  //used to trigger from another script
    {
        if (onLevelComplete != null)
        {
            onLevelComplete();
        }
    }

    GameStatusTracker gameStatus;
    private GameStatusTracker GameStatus
    {
        get
        {
            if (gameStatus == null)
            {
                gameStatus = GameManager.Instance.GameStatus;
            }
            return gameStatus;
        }
    }

    AssetsLoaderManager assetsLoaded;
    private AssetsLoaderManager AssetsLoader
    {
        get
        {
            if (assetsLoaded == null)
            {
                assetsLoaded = GameManager.Instance.AssetsLoader;
            }
            return assetsLoaded;
        }
    }

    void Start()
    {
        if (changeMaterialShader.Length > 0)
        {
            for(int i = 0; i < changeMaterialShader.Length; i++)
            {
                // City uses a mobile diffuse shader; on City Night, quality below High turns off
                // the planar reflection and gives the asphalt a plain diffuse shader, while High
                // turns the reflection on and uses the reflective asphalt shader.
                if (GameStatus.currentLevel == LevelNames.Level_2_City)
                {
                    changeMaterialShader[i].shader = Shader.Find("Mobile/Diffuse");
                }
                else if (GameStatus.currentLevel == LevelNames.Level_6_City_Night)
                {
                    if (GameStatus.Settings.quality.qualityLevel != QualityLevel.High)
                    {
                        GameObject.Find("oras_modern").GetComponent<PlanarRealtimeReflection>().enabled = false;
                        changeMaterialShader[i].shader = Shader.Find("MK/MKGlow/Emission/Diffuse");
                        asphaltMaterial.shader = Shader.Find("Mobile/Diffuse");
                    }
                    else
                    {
                        GameObject.Find("oras_modern").GetComponent<PlanarRealtimeReflection>().enabled = true;
                        changeMaterialShader[i].shader = Shader.Find("MK/MKGlow/Emission/Diffuse");
                        asphaltMaterial.shader = Shader.Find("Realtime Reflections/Planar Reflection");
                    }
                }
            }
        }
      

        // The networked view holder carries the RPCs this class sends: AddSkipEvent, SkipIntro,
        // SetStartValue and RaceFinished.
        if (PhotonNetwork.connected)
        {
            view = PhotonNetwork.Instantiate("Multiplayer/PhotonViewHolder", Vector3.zero, Quaternion.identity, 0).GetComponent<PhotonView>();
        }

        // Seeing the accelerator-pedal tutorial marks the first run as done, so this flag picks
        // the path for the whole level.
        tutorialWasSeenIntro = GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup);
        unitMetrics = GameManager.Instance.SettingsManager.Metric;

        if (tutorialWasSeenIntro)
        {
            PrepareForRace();
            timeToStartRace = 2f;
        }
        else
        {
            InitTutorialSequence();
            timeToStartRace = 0f;
        }
    }
    
    /// <summary>
    /// Order matters here: the interface must exist before LoadCars, because InstantiatePlayer may
    /// hide its nitro button; LoadCars must come before InitializeSpeedometers and the camera
    /// setup, which read playerCarScript; raceDistance must be read before SetTierLevelGraphics and
    /// the finish placement.
    /// </summary>
    private void PrepareForRace()
    {
        Time.timeScale = 1; //resume level : 1=normalspeed >1 faster <1 slower;
        onLevelComplete += LevelCompleted;
        CarEngine.onGearChanged += GearChanged;

        // The interface is made once and kept on AssetsLoader; sibling index 0 draws it behind the
        // other canvas children.
        if (AssetsLoader.currentInterface == null)
        {
            AssetsLoader.currentInterface = Instantiate(Resources.Load("Interfaces/InGameInterface")) as GameObject;
            AssetsLoader.currentInterface.transform.SetParent(GameObject.Find("InterfaceCanvas").transform, false);
            AssetsLoader.currentInterface.transform.SetSiblingIndex(0);
            AssetsLoader.currentInterface.name = "InGameInterface";
        }

        inGameInterface = AssetsLoader.currentInterface.GetComponent<InGameInterface>();
        speedometer = inGameInterface.GetSpeedometer();
        raceDistance = GameStatus.RaceDistance;
        SetTierLevelGraphics();

        // The normal path races the player's own car; the first run uses the selected car and tier
        // instead.
        if (tutorialWasSeenIntro)
        {
            selectedCar = GameStatus.playerCarName;
            selectedTier = GameStatus.playerTierNumber;
        }
        else
        {
            selectedCar = GameStatus.SelectedCar;
            selectedTier = GameStatus.CurrentTier;
        }

        LoadCars();
        InitializeSpeedometers();   //in inGameInterface

        // Distances in this class are measured along z, so the finish line sits at z =
        // raceDistance.
        finish = Instantiate(Resources.Load("Level/Finish")) as GameObject;
        finish.transform.position = new Vector3(0, 0, raceDistance);
        finish.transform.rotation = Quaternion.identity;
        finishScript = finish.GetComponent<FinishProperties>();
        if (finishPrefab != null)
        {
            GameObject finishCopy = Instantiate(finishPrefab);
            finishCopy.transform.position = new Vector3(0, 0, raceDistance);
            finishCopy.transform.rotation = Quaternion.identity;
        }
        cameraManager = GameObject.Find("CameraManager").GetComponent<CameraManager>();
        cameraManager.InitializeCameraManager(playerCarScript.GetComponent<CarSettings>(), playerCarScript.GetInteriorCamera(), cameraManager.transform.GetChild(0).gameObject, finishScript.finishCamera, LevelCameras.Interior, GameManager.Instance.SettingsManager.QualityLevel);
        playerCarScript.SetInteriorCamera(false);


        playerTime = 0;

        playerWinTheRace = false;
        botWinTheRace = false;

        // Only the normal path starts in the exterior view and plays the camera intro; the first
        // run skips straight to the HUD below.
        if (tutorialWasSeenIntro)
        {
            SetInteriorCamera();  //for exterior camera
            StartCoroutine(IntroSequence());

            if (PhotonNetwork.connected)
            {
                // A non-master client asks the master over RPC to listen for the skip touch, so
                // only the master decides when the intro ends; a master racing a bot subscribes
                // itself.
                if (!PhotonNetwork.isMasterClient)
                {
                    view.RPC("AddSkipEvent", PhotonTargets.MasterClient);
                }
                else
                {
                    if (MultiplayerWaitingInterface.raceWithBot)
                    {
                        AddSkipEvent();
                    }
                }
            }
            else
            {
                UserInputManager.onScreenTouch += AccelerationButtonPressed;    //wait for player input to skip the intro
            }
        }

        // The active camera stays off until SkipIntro turns it back on.
        cameraManager.GetActiveCameraScript().EnableCamera(false);
        // SkipIntro stops all coroutines, including this one; if the skip comes within the first
        // second, SetStartPosition places the player car instead of DriveTo.
        StartCoroutine(StartDrivePlayerTo());   //wait for a second just for nice effect

        //positioning bots for the race
        for (int i = 0; i < nrOfBots; i++)
        {
            botScript[i].DriveTo(botPosition[i]);
        }

        finishParking.SetActive(false);

        if (inputCamera == null)
        {
            inputCamera = GameObject.Find("CanvasCamera").GetComponent<Camera>();
        }
        UserInputManager.SetInputCamera(inputCamera);

        //sound loop engine
        if (!tutorialWasSeenIntro)
        {
            if (loopEngine != null)
            {
                engineLoopSound = new SpecialSounds(loopEngine);
                SoundLoader.AddSpecialSound(engineLoopSound, true);
                engineLoopSound.StopSound();
            }
        }

        nitroTime = playerCarScript.NitroTime;

        // Counts races since the look-back animation last played; the target is picked from 2 to 4
        // when unset, and LateUpdate resets both values when it fires.
        GameStatus.raceNumberForAnimationToWatchToOpponent++;
        if (GameStatus.raceNumberToWatchToOpponent == 0)
        {
            GameStatus.raceNumberToWatchToOpponent = UnityEngine.Random.Range(2,5);
        }

        isTutorial = false;

        // Glow runs only on High quality, both on the race camera and on the player intro camera.
        if (GameStatus.Settings.quality.qualityLevel != QualityLevel.High)
        {
            EnableGlow(false);
        }
        else
        {
            EnableGlow(true);
        }

        // The first run has no intro to skip: the HUD shows and the Accelerate button waits at once.
        if (!tutorialWasSeenIntro)
        {
            AccelerationButtonPressed(Vector2.zero);
        }
    }

    /// <summary>
    /// Called directly or through the RPC on the master client; the touch it adds is removed again
    /// in AccelerationButtonPressed.
    /// </summary>
    public void AddSkipEvent()
    {
        UserInputManager.onScreenTouch += AccelerationButtonPressed;
    }

    IEnumerator StartDrivePlayerTo()
    {
        yield return new WaitForSeconds(1f);
        playerCarScript.DriveTo(carPosition);
    }

    /// <summary>
    /// 402 and 804 are the quarter-mile and half-mile distances in metres. For the matching holder,
    /// children up to index TierCompleteChampionship are enabled and the rest disabled; with a
    /// value of 1, children 0 and 1 show. The other holder is hidden, and any other distance leaves
    /// both untouched.
    /// </summary>
    private void SetTierLevelGraphics()
    {
        if (quarterMileHolder != null && halfMileHolder != null)
        {
            if (raceDistance == 402)
            {
                halfMileHolder.gameObject.SetActive(false);
                for (int i = 0; i < quarterMileHolder.childCount; i++)
                {
                    if (i <= GameStatus.TierCompleteChampionship)
                    {
                        quarterMileHolder.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        quarterMileHolder.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            else if (raceDistance == 804)
            {
                quarterMileHolder.gameObject.SetActive(false);
                for (int i = 0; i < halfMileHolder.childCount; i++)
                {
                    if (i <= GameStatus.TierCompleteChampionship)
                    {
                        halfMileHolder.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        halfMileHolder.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
        }

        if (startHolder != null)
        {
            for (int i = 0; i < startHolder.childCount; i++)
            {
                if (i <= GameStatus.TierCompleteChampionship)
                {
                    startHolder.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    startHolder.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// First-run path: the demo cars drive for ten seconds, and only then does DestroyBots call
    /// PrepareForRace.
    /// </summary>
    private void InitTutorialSequence()
    {
        isTutorial = true;
        finishParking.SetActive(false);
        LoadCarsForTutorial();
    }

    /// <summary>
    /// Two demo cars, one parented to the player's start slot and one to the first bot slot, have
    /// no upgrades and neutral tuning, with intro cameras and lights switched off.
    /// InstantiateOpponent later replaces this botScript array.
    /// </summary>
    private void LoadCarsForTutorial()
    {
        nrOfBots = 2;
        botScript = new Bot[nrOfBots];

        GameObject car = Instantiate(Resources.Load<GameObject>("Cars/Tier3/DodgeChallenger"));
        car.transform.SetParent(carPosition, false);
        botScript[0] = car.AddComponent<Bot>();
        CarSettings carSettings = car.GetComponent<CarSettings>();
        carSettings.cameraIntroAnimator.gameObject.SetActive(false);
        carSettings.carLights.SetActive(false);
        botScript[0].InitializeCar(carSettings, new List<UpgradeMechanic>(), new FineTuning(1, 1, 1));

        GameObject car2 = Instantiate(Resources.Load<GameObject>("Cars/Tier3/FordMustang2015"));
        car2.transform.SetParent(botPosition[0], false);
        botScript[1] = car2.AddComponent<Bot>();
        CarSettings carSettings2 = car2.GetComponent<CarSettings>();
        carSettings2.cameraIntroAnimator.gameObject.SetActive(false);
        carSettings2.carLights.SetActive(false);
        botScript[1].InitializeCar(carSettings2, new List<UpgradeMechanic>(), new FineTuning(1, 1, 1));
        StartBotsOnTutorial();
    }

    private void StartBotsOnTutorial()
    {
        for (int i = 0; i < nrOfBots; i++)
        {
            botScript[i].StartDriving();
        }
        // After ten seconds DestroyBots removes both demo cars and starts the real race setup.
        Invoke("DestroyBots", 10);
    }

    private void DestroyBots()
    {
        // Each dust particle holder is destroyed on its own before its car.
        Destroy(botScript[0].gameObject.GetComponent<CarSettings>().dustParticleHolder.gameObject);
        Destroy(botScript[1].gameObject.GetComponent<CarSettings>().dustParticleHolder.gameObject);
        Destroy(botScript[0].gameObject);
        Destroy(botScript[1].gameObject);
        PrepareForRace();
    }

    /// <summary>
    /// Each Random.Range with ints excludes its upper bound, so Range(1, 3) gives 1 or 2 and
    /// Range(1, 5) gives 1 to 4. After 4.8 s on the player, a random bot's intro plays, or the
    /// player's again in a time trial; after 5 s the player's camera plays once more, and after
    /// another 5 s the Finish trigger fires.
    /// </summary>
    IEnumerator IntroSequence()
    {
        int botAnimNumber = UnityEngine.Random.Range(0, botsIntroAnimator.Length);
        int frontOrBack = UnityEngine.Random.Range(0, 2);

        playerIntroAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(4.8f);

        if (GameStatus.lastRaceType != RaceTypes.TimeTrial)
        {
            playerIntroAnimator.gameObject.SetActive(false);
            botsIntroAnimator[botAnimNumber].gameObject.SetActive(true);

            if (frontOrBack == 0)
            {
                botsIntroAnimator[botAnimNumber].SetTrigger("Front");
                botsIntroAnimator[botAnimNumber].SetInteger("AnimNumber", UnityEngine.Random.Range(1, 3));
            }
            else
            {
                botsIntroAnimator[botAnimNumber].SetTrigger("Back");
                botsIntroAnimator[botAnimNumber].SetInteger("AnimNumber", UnityEngine.Random.Range(1, 5));
            }
        }
        else
        {
             frontOrBack = UnityEngine.Random.Range(0, 2);
            if (frontOrBack == 0)
            {
                playerIntroAnimator.SetTrigger("Front");
                playerIntroAnimator.SetInteger("AnimNumber", UnityEngine.Random.Range(1, 3));
            }
            else
            {
                playerIntroAnimator.SetTrigger("Back");
                playerIntroAnimator.SetInteger("AnimNumber", UnityEngine.Random.Range(1, 4));
            }
        }

        yield return new WaitForSeconds(5f);
        if (GameStatus.lastRaceType != RaceTypes.TimeTrial)
        {
            botsIntroAnimator[botAnimNumber].gameObject.SetActive(false);
        }

        playerIntroAnimator.gameObject.SetActive(true);
        frontOrBack = UnityEngine.Random.Range(0, 2);

        if (frontOrBack == 0)
        {
            playerIntroAnimator.SetTrigger("Front");
            playerIntroAnimator.SetInteger("AnimNumber", UnityEngine.Random.Range(1, 3));
        }
        else
        {
            playerIntroAnimator.SetTrigger("Back");
            playerIntroAnimator.SetInteger("AnimNumber", UnityEngine.Random.Range(1, 4));
        }

        yield return new WaitForSeconds(5f);
        playerIntroAnimator.SetTrigger("Finish");
    }

    bool dramaticStart;

    /// <summary>
    /// Bots start with -1, while the player starts with the acceleration measured when the
    /// countdown ended; the dramatic-start camera runs until Update sees a gear above 1 or
    /// skidding.
    /// </summary>
    public void StartRace(float acc)
    {
        dramaticStart = true;
        playerCarScript.StartDriving(acc);
        for (int i = 0; i < nrOfBots; i++)
        {
            botScript[i].StartDriving(-1);
        }
        inGameInterface.StartRace();
        drive = true;
		
		cameraManager.DramaticStart();
        playerCarScript.DramaticStartLaunch();
    }

    /// <summary>
    /// Unsubscribing first means a touch can skip the intro only once. Online, only the master
    /// acts, broadcasting SkipIntro to every client; offline, the intro is skipped locally and the
    /// Accelerate button is armed.
    /// </summary>
    public void AccelerationButtonPressed(Vector2 position)
    {
        UserInputManager.onScreenTouch -= AccelerationButtonPressed;
        if (PhotonNetwork.connected)
        {
            if (PhotonNetwork.isMasterClient)
            {
                view.RPC("SkipIntro", PhotonTargets.All);
            }
        }
        else
        {
            SkipIntro();
            UserInputManager.onButtonDown += StartTheRace;
        }
    }

    /// <summary>
    /// Stops every coroutine on this object, which includes the intro camera sequence, the endless
    /// bot rev loops and a pending StartDrivePlayerTo, so cars are snapped to their start slots
    /// here. SwitchCamera toggles the view, which moves to the interior when coming from the
    /// exterior intro.
    /// </summary>
    public void SkipIntro()
    {
        StopAllCoroutines();
        playerCarScript.ExhaustNitroAtStart(false);
        for (int i = 0; i < nrOfBots; i++)
        {
            botScript[i].ExhaustNitroAtStart(false);
            botScript[i].SetStartPosition(botPosition[i]);
            botsIntroAnimator[i].gameObject.SetActive(false);
        }
        AssetsLoaderManager.TriggerInterfaceWasLoadedEvent();
        inGameInterface.GetComponent<Animator>().SetTrigger("Show");
        UserInputManager.SetInputCamera(null);  //ignore inputs until start pressed
        inGameInterface.startAnimWawSkipped = true;
        inGameInterface.tapToStartText.gameObject.SetActive(false);
        SwitchCamera();
        playerIntroAnimator.gameObject.SetActive(false);
        cameraManager.DisableEnableActiveCamera(true);
        revEngineSound.StopSound();
        playerCarScript.SetStartPosition(carPosition);
        Invoke("DriverAnim", 0.3f);
    }

    /// <summary>
    /// Only the button named Accelerate counts, and only once timeToStartRace is at least 0.5; the
    /// handler removes itself so a second press cannot start a second countdown.
    /// </summary>
    void StartTheRace(GameObject button)
    {
        if (button.name == "Accelerate")
        {
            if (timeToStartRace >= 0.5f)
            {
                StartCoroutine(Count());
                UserInputManager.onButtonDown -= StartTheRace;
            } 
        }
    }

    /// <summary>
    /// Runs 0.3 s after SkipIntro. Online the countdown starts on its own here, while offline it
    /// waits for StartTheRace.
    /// </summary>
    void DriverAnim()
    {
        playerCarScript.AnimationDriver(DriverAnimations.Start);
        if (PhotonNetwork.connected)
        {
            StartCoroutine(Count());
        }
    }

    /// <summary>
    /// On the first run the opponent list is forced to a single named car with botUpgrades set to
    /// -30 before the opponents are spawned.
    /// </summary>
    private void LoadCars()
    {
        InstantiatePlayer();
        if (!tutorialWasSeenIntro)
        {
            GameStatus.botName = new List<string>();
            GameStatus.botName.Add("PorschePanamera2017");
            GameStatus.botUpgrades = -30;
        }
        InstantiateOpponent();
    }

    /// <summary>
    /// Needs at least one name in GameStatus.botName, because botsSettings[0] is read after the
    /// loop. A real opponent loads from its own tier with its own upgrades and tuning as a
    /// MultiplayerOpponent; otherwise a Bot loads from tier 4 on the first run or from the player's
    /// tier.
    /// </summary>
    private void InstantiateOpponent()
    {
        nrOfBots = GameStatus.botName.Count;
        botScript = new GenericCar[nrOfBots];
        botTime = new float[nrOfBots];
        botsIntroAnimator = new Animator[nrOfBots];
        botsEndSound = new bool[nrOfBots];
        botsSettings = new CarSettings[nrOfBots];

        for (int i = 0; i < nrOfBots; i++)
        {
            GameObject car;
            UpgradeVisual upgradevisual = GameStatus.upgradeVisual;
            List<UpgradeMechanic> upgradeMechanic = new List<UpgradeMechanic>();
            FineTuning fineTuning = new FineTuning(1, 1, 1);

            if (GameStatus.useRealOponent)
            {
                upgradevisual = GameStatus.oponentCar.upgradeVisual;
                upgradeMechanic = GameStatus.oponentCar.upgradeMechanic;
                fineTuning = GameStatus.oponentCar.fineTuning;

                car = Instantiate(Resources.Load<GameObject>("Cars/Tier" + GameStatus.oponentCar.tier + "/" + GameStatus.botName[i]));
                botScript[i] = car.AddComponent<MultiplayerOpponent>();
            }
            else
            {
                if (!tutorialWasSeenIntro)
                {
                    car = Instantiate(Resources.Load<GameObject>("Cars/Tier4/" + GameStatus.botName[i]));               
                }
                else {
                    car = Instantiate(Resources.Load<GameObject>("Cars/Tier" + selectedTier+"/" + GameStatus.botName[i]));
                }
                botScript[i] = car.AddComponent<Bot>();//GenericCar or Bot
            }

            car.transform.SetParent(startBotPosition[i], false);
            car.name = GameStatus.botName[i];
            CarSettings carSettings = car.GetComponent<CarSettings>();

            botsIntroAnimator[i] = carSettings.cameraIntroAnimator;
            if (GameStatus.Settings.quality.qualityLevel != QualityLevel.High)
            {
                botsIntroAnimator[i].transform.GetChild(0).GetComponent<MKGlowSystem.MKGlow>().enabled = false;
            }
            else
            {
                botsIntroAnimator[i].transform.GetChild(0).GetComponent<MKGlowSystem.MKGlow>().enabled = true;
            }
            // Airport and City Night races use headlights, with projector lights only on High
            // quality; other levels, and any tutorial, switch lights and lens flares off.
            if (GameStatus.currentLevel == LevelNames.Level_5_Airport || GameStatus.currentLevel == LevelNames.Level_6_City_Night)
            {
                if (!isTutorial)
                {
                    carSettings.carLights.SetActive(true);
                    if (GameStatus.Settings.quality.qualityLevel != QualityLevel.High)
                    {
                        carSettings.projectorLeftLight.SetActive(false);
                        carSettings.projectorRightLight.SetActive(false);
                    }
                    else
                    {
                        carSettings.projectorLeftLight.SetActive(true);
                        carSettings.projectorRightLight.SetActive(true);
                    }
                }
                else
                {
                    carSettings.carLights.SetActive(false);
                    carSettings.lensFlares.SetActive(false);
                }
            }
            else
            {
                carSettings.carLights.SetActive(false);
                carSettings.lensFlares.SetActive(false);
            }
            botsIntroAnimator[i].gameObject.SetActive(false);//animator
            botsEndSound[i] = false;

            botScript[i].InitializeCar(carSettings, upgradeMechanic, fineTuning, upgradevisual);
            botsSettings[i] = carSettings;

            // Every bot revs, but only the first one plays and stops the shared rev sound.
            if (i == 0)
            {                                                   //activate the sound of the first bot only
                StartCoroutine(ExhaustNitroAtStartBot(botScript[i], true));
            }
            else
            {
                StartCoroutine(ExhaustNitroAtStartBot(botScript[i]));
            }

            if (GameStatus.lastRaceType == RaceTypes.MirrorChallenge || GameStatus.lastRaceType == RaceTypes.QuickRace)
            {
                carSettings.SetColorOnBot();
            }
        }
        //end for

        AudioClip revEngine = botsSettings[0].carProperties.carSounds.revSound;
        revEngineSound = new SpecialSounds(revEngine);
        SoundLoader.AddSpecialSound(revEngineSound, true);
        revEngineSound.StopSound();

        // Cleared so the next race does not reuse this race's opponent visuals or real-opponent
        // mode.
        GameStatus.upgradeVisual = null;
        GameStatus.useRealOponent = false;

    }

    /// <summary>
    /// The finish-parking copy is cloned before PlayerCar is added, so it carries no driving
    /// script; its driver, intro camera, particles and interior are then turned off. Lights are set
    /// the same way on both cars.
    /// </summary>
    private void InstantiatePlayer()
    {
        GameObject car = Instantiate(Resources.Load<GameObject>("Cars/Tier" + selectedTier + "/" + selectedCar));
        car.name = selectedCar;
        car.transform.SetParent(startCarPosition, false);

        GameObject carFinish = Instantiate(car);
        CarSettings carFinishSettings = carFinish.GetComponent<CarSettings>();
        carFinishSettings.exteriorDriver.SetActive(false);
        carFinishSettings.cameraIntroAnimator.gameObject.SetActive(false);
        carFinishSettings.nitroParticleHolder.gameObject.SetActive(false);
        carFinishSettings.nitroLightsParticleHolder.gameObject.SetActive(false);
        carFinishSettings.dustParticleHolder.gameObject.SetActive(false);

        carFinish.transform.SetParent(finishParking.GetComponent<ParkingProperties>().carHolder, false);
        carFinishSettings.SetCarForGame(GameStatus.GetMyCarVisualUpgrade(selectedCar));
        carFinishSettings.interior.SetActive(false);

        playerCarScript = car.AddComponent<PlayerCar>();
        playerCarSettings = car.GetComponent<CarSettings>();
        exteriorDriver = playerCarSettings.exteriorDriver;

        if (GameStatus.currentLevel == LevelNames.Level_5_Airport || GameStatus.currentLevel == LevelNames.Level_6_City_Night)
        {
            if (!isTutorial)
            {
                playerCarSettings.carLights.SetActive(true);
                carFinishSettings.carLights.SetActive(true);
                if (GameStatus.Settings.quality.qualityLevel != QualityLevel.High)
                {
                    playerCarSettings.projectorLeftLight.SetActive(false);
                    carFinishSettings.projectorLeftLight.SetActive(false);

                    playerCarSettings.projectorRightLight.SetActive(false);
                    carFinishSettings.projectorRightLight.SetActive(false);
                }
                else
                {
                    playerCarSettings.projectorLeftLight.SetActive(true);
                    carFinishSettings.projectorLeftLight.SetActive(true);

                    playerCarSettings.projectorRightLight.SetActive(true);
                    carFinishSettings.projectorRightLight.SetActive(true);
                }
                

            }
            else
            {
                playerCarSettings.carLights.SetActive(false);
                carFinishSettings.carLights.SetActive(false);

                playerCarSettings.lensFlares.SetActive(false);
                carFinishSettings.lensFlares.SetActive(false);
            }
        }
        else
        {
            playerCarSettings.carLights.SetActive(false);
            carFinishSettings.carLights.SetActive(false);

            playerCarSettings.lensFlares.SetActive(false);
            carFinishSettings.lensFlares.SetActive(false);
        }

        playerCarScript.InitializeCar(playerCarSettings, GameStatus.GetMyCarUpgrades(selectedCar), GameStatus.GetTuningValues, GameStatus.GetMyCarVisualUpgrade(selectedCar));

        playerIntroAnimator = playerCarSettings.cameraIntroAnimator;
        playerIntroAnimator.gameObject.SetActive(false);

        // The nitro button stays hidden when the nitro upgrade is not bought, except in mirror
        // challenges.
        if (GameStatus.GetMyCarUpgrades(selectedCar)[(int)UpgradeType.Nitro].UpgradeNumber <= 0)
        {
            if (GameStatus.lastRaceType != RaceTypes.MirrorChallenge)
            {
                inGameInterface.DisableNitroButton();
            }
        }
    }

    /// <summary>
    /// Pulses the player's start nitro on for 0.1 to 0.3 s after a 0.4 to 0.7 s gap, restarting
    /// itself until StopAllCoroutines ends it.
    /// </summary>
    private IEnumerator ExhaustNitroAtStartPlayer()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f, 0.7f));
        playerCarScript.ExhaustNitroAtStart(true);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
        playerCarScript.ExhaustNitroAtStart(false);

        StartCoroutine(ExhaustNitroAtStartPlayer());
    }

    /// <summary>
    /// Restarts itself after each rev until StopAllCoroutines ends it. Because revEngineNumber
    /// counts every start, with one bot the first three revs come 1 to 1.5 s apart and later ones 3
    /// to 4 s apart. The nitro stays on for secondToHighPartRevSound, and the sound stops at the
    /// end of the rev clip.
    /// </summary>
    private IEnumerator ExhaustNitroAtStartBot(GenericCar botScript, bool sound = false)
    {
        revEngineNumber++;
        float rand;
        if (revEngineNumber <= 3)
        {
            rand = UnityEngine.Random.Range(1f, 1.5f);
        }
        else
        {
            rand = UnityEngine.Random.Range(3f, 4f);
        }
        yield return new WaitForSeconds(rand);
        
        if (sound)
        {
            revEngineSound.PlaySound();
        }
        botScript.ExhaustNitroAtStart(true);
        yield return new WaitForSeconds(botsSettings[0].carProperties.carSounds.secondToHighPartRevSound);
        botScript.ExhaustNitroAtStart(false);
        if (sound)
        {
            yield return new WaitForSeconds(botsSettings[0].carProperties.carSounds.revSound.length - botsSettings[0].carProperties.carSounds.secondToHighPartRevSound);
            revEngineSound.StopSound();
        }

        
        StartCoroutine(ExhaustNitroAtStartBot(botScript, sound));
    }

    /// <summary>
    /// One mark per thousand RPM, rounded up: a MaxRPM of 7500 gives 7 + 1 = 8 marks, and 7000
    /// gives 7.
    /// </summary>
    private void InitializeSpeedometers()
    {
        int rpmMarks = (int)playerCarScript.MaxRPM / 1000;
        if (playerCarScript.MaxRPM % 1000 != 0)
            rpmMarks += 1;
        speedometer.InitializeSpeedometer(rpmMarks, (int)playerCarScript.MaxRPM, playerCarScript.space);
    }

    /// <summary>
    /// Close-finish camera: the player is within the last 100 m, within 7 m of the leading bot and
    /// within 10 km/h of its speed. Otherwise, a bot pulling ahead plays the look-back animation
    /// only in races where the counter has reached its target, which is then reset.
    /// </summary>
    void LateUpdate()
    {
        if (isTutorial)
        {
            return;
        }
        cameraManager.UpdateCamera(playerCarScript.VelocityKMH, playerCarScript.Acceleration, GetFastestBot() - playerCarScript.Distance);

        if (playerCarScript.Distance > (raceDistance - 100) && Mathf.Abs(GetFastestBot() - playerCarScript.Distance) <= 7 && Mathf.Abs(GetFastestBotSpeed() - playerCarScript.VelocityKmh ) <= 10)
        {
            cameraManager.WatchAtTheOpponentIfIsClose();
        }else if (CanWatchOpponent())
        {
            if (GameStatus.raceNumberToWatchToOpponent <= GameStatus.raceNumberForAnimationToWatchToOpponent)
            {
                GameStatus.raceNumberToWatchToOpponent = UnityEngine.Random.Range(2, 5);
                GameStatus.raceNumberForAnimationToWatchToOpponent = 0;
                cameraManager.WatchAtOponent();
                playerCarScript.AnimationDriver(DriverAnimations.Damnyou);
            }
        }
    }

    /// <summary>
    /// Returns 0 when there are no bots or none has moved past 0, so callers treat that as no bot
    /// ahead.
    /// </summary>
    private float GetFastestBot()
    {
        float fastestBot = 0;
        for (int i = 0; i < nrOfBots; i++)
        {
            if (botScript[i].Distance > fastestBot)
            {
                fastestBot = botScript[i].Distance;
            }
        }
        return fastestBot;
    }

    private float GetFastestBotSpeed()
    {
        float fastestBot = 0;
        for (int i = 0; i < nrOfBots; i++)
        {
            if (botScript[i].VelocityKMH > fastestBot)
            {
                fastestBot = botScript[i].VelocityKMH;
            }
        }
        return fastestBot;
    }

    /// <summary>
    /// The outer test on allowToWatchAtTheOpponent encloses both branches, so the first bot lead of
    /// more than 1 m after 30 m, with no winner yet, clears it for the rest of the level; this
    /// returns true at most once.
    /// </summary>
    private bool CanWatchOpponent()
    {
        if (allowToWatchAtTheOpponent)
        {
            if (GetPlayerDistance() > 30 && !PlayerWin() && !BotWin())
            {
                float difference = GetBotDistance() - GetPlayerDistance();
                if (difference > 1)
                {
                    allowToWatchAtTheOpponent = false;
                    return true;
                }
                else if (difference < -10)
                {
                    allowToWatchAtTheOpponent = true;
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// GamePause sets timeScale to 0, which makes deltaTime 0, so nothing below runs while paused.
    /// </summary>
    void Update()
    {
        if (isTutorial)
        {
            return;
        }
        if (Time.deltaTime == 0)
        {
            return;
        }

        if (rain != null)
        {
            rain.position = new Vector3(rain.position.x, rain.position.y, playerCarScript.transform.position.z);
        }

        OpenSpoiler();

        if (drive)
        {
            // The gear's optimum shift value is passed with the speed so the speedometer can mark
            // the shift point.
            if (unitMetrics == Metrics.KM)
            {
                speedometer.SetSpeed(playerCarScript.VelocityKmh, playerCarScript.GearNumber, playerCarScript.OptimumGearShift[playerCarScript.GearNumber]);
            }
            else
            {
                speedometer.SetSpeed(playerCarScript.VelocityMph, playerCarScript.GearNumber, playerCarScript.OptimumGearShift[playerCarScript.GearNumber]);
            }
            speedometer.SetNeedle(playerCarScript.EngineRPM);
            speedometer.SetOptimumRPM(playerCarScript.GearNumber, playerCarScript.OptimumGearShift[playerCarScript.GearNumber]);

            fastestBotDistance = GetFastestBot();
            CalculateTimes();
            //nitro sprite
            if (nitroInUse)
            {
                inGameInterface.FillNitroImage(playerCarScript.NitroTime / nitroTime);
            }
            //end nitro



            /***** FINISH CUTSCENE *****/
            if (raceDistance - playerCarScript.Distance < 20 && !cameraFinishIsActive)
            {
                cameraFinishIsActive = true;
				cameraManager.SwitchCamera(LevelCameras.Finish);// finishCamera
                playerCarScript.SetInteriorCamera(false);
                //play the end level music
                SoundLoader.AddLoopSound(SoundNames.EndLevel_Music, true, true);
                inGameInterface.DisableMenuButtons();
            }


            //when all cars passed the finish line
            if (!finishWasSeen && playerCarScript.Distance - raceDistance > 10)
            {
                bool carBotsPassedLine = true;

                for (int i = 0; i < nrOfBots; i++)
                {
                    if (botScript[i].Distance - raceDistance < 10)
                    {
                        carBotsPassedLine = false;
                        break;
                    }
                }

                if (carBotsPassedLine)
                {
                    finishWasSeen = true;
                    finishScript.FinishReached(playerWinTheRace);
                    speedometer.StopRunning();
                    Invoke("LevelCompleted", 2);
                }
            }

            if (dramaticStart)
            {
                if (playerCarScript.GearNumber > 1 || playerCarScript.IsSkidding)
                {
                    dramaticStart = false;
                    cameraManager.EndDramaticStart();
                }
            }

            // First-run shift tutorials: a Good shift arms both popups, a Perfect shift then shows
            // the shift popup once, and a Late shift with a higher gear left shows the force-shift
            // popup once.
            if (!dramaticStart && !tutorialWasSeenIntro)
            {

                if (playerCarScript.Distance < raceDistance)
                {
                    if (playerCarScript.CheckShiftPerformanceForTutorial() == ShiftPerformance.Good)
                    {
                        if (!allowToShowShiftTutorial || !allowToShowForceShiftTutorial)
                        {
                            allowToShowShiftTutorial = true;
                            allowToShowForceShiftTutorial = true;
                        }
                    }
                    if (playerCarScript.CheckShiftPerformanceForTutorial() == ShiftPerformance.Perfect && allowToShowShiftTutorial)
                    {
                        allowToShowShiftTutorial = false;
                        inGameInterface.shiftButton.SetActive(true);
                        GameManager.Instance.TutorialManager.ShowInterfaceTutorial(TutorialTypes.TutorialShiftGearPopup);
                    }
                    else if (playerCarScript.CheckShiftPerformanceForTutorial() == ShiftPerformance.Late && allowToShowForceShiftTutorial && playerCarScript.GearNumber < playerCarScript.NrOfGears)
                    {
                        allowToShowForceShiftTutorial = false;
                        GameManager.Instance.TutorialManager.ShowInterfaceTutorial(TutorialTypes.TutorialForceShiftGearPopup);
                    }
                }
            }

            //proximity sensor - after 3 seconds
            if (playerTime >= 3 && !playerWinTheRace)
            {
                float difference = fastestBotDistance - playerCarScript.Distance;
                if (difference > 0 || difference < -10)
                {
                    ProximitySensor(0);
                }
                else if (playerCarScript.Distance - raceDistance < 1)//stop charging the sensor after the finish line is passsed
                {
                    ProximitySensor(1 - (-difference)/10);
                }
            }

            /***** BOT REACHED END *****/
            bool levelNotCompleted = false;
            // levelNotCompleted ends up true if any bot is still short of the line. Each bot's
            // finish sound plays once, only after the player's finish sound has played.
            for (int i = 0; i < nrOfBots; i++)
            {
                if (botScript[i].Distance < raceDistance)
                {
                    levelNotCompleted = true;
                }
                else
                {
                    if (driveBySoundPlayed && !botsEndSound[i])
                    {
                        botsEndSound[i] = true;
                        if (botsSettings[i].carProperties.carSounds.finishSound != null)
                        {
                            SoundLoader.AddFxSound(botsSettings[i].carProperties.carSounds.finishSound);
                        }
                    }
                    botScript[i].DoLevelEndAnimation();
                }
            }

            /***** PLAYER REACHED END *****/
            if (playerCarScript.Distance > raceDistance)
            {
                playerCarScript.DoLevelEndAnimation();
                if (!driveBySoundPlayed)
                {
                    StopCarSounds();
                    driveBySoundPlayed = true;
                    if (playerCarSettings.carProperties.carSounds.finishSound != null)
                    {
                        SoundLoader.AddFxSound(playerCarSettings.carProperties.carSounds.finishSound);
                    }
                }
                if (!levelNotCompleted && !finishReached)
                {
                    finishReached = true;
                }
            }
        }
        else
        {	            
            playerCarScript.Accelerate(inGameInterface.IsAccelerating());
            speedometer.SetSpeed((int)playerCarScript.EngineRPM, 0, playerCarScript.OptimumGearShift[0]);
            speedometer.SetNeedle(playerCarScript.EngineRPM);
            speedometer.SetOptimumRPM(0, playerCarScript.OptimumGearShift[0]);
            ProximitySensor(0);
        }
    }

    private void ProximitySensor(float val)
    {
        inGameInterface.SetProximitySensor(val);
    }

    public void ESPSensor(bool val)
    {
        inGameInterface.SetESPSensor(val);
    }

    /// <summary>
    /// The Start trigger is set on every frame the car is at or above 100 km/h, for the player and
    /// for each bot.
    /// </summary>
    private void OpenSpoiler()
    {
        if (playerCarSettings.spoiler != null)
        {

            if (playerCarScript.VelocityKmh >= 100)
            {
                playerCarSettings.spoiler.SetTrigger("Start");
            }
        }

        for (int i = 0; i < nrOfBots; i++)
        {

            if (botsSettings[i].spoiler != null)
            {
                if (botScript[i].carEngine.VelocityKmh >= 100)
                {
                    botsSettings[i].spoiler.SetTrigger("Start");
                }
            }
        }
    }

    /// <summary>
    /// Called each driving frame from Update. The timers, progress bars and the 100 km/h time are
    /// updated before the line; the race winner is set once a car reaches raceDistance.
    /// </summary>
    private void CalculateTimes()
    {
        /***** PLAYER'S TIME *****/
        if (playerCarScript.Distance < raceDistance)
        {
            playerTime += Time.deltaTime;
            inGameInterface.UpdatePlayerTime(playerTime);
            inGameInterface.UpdatePlayerProgressBar(playerCarScript.Distance / raceDistance);

            if (playerCarScript.VelocityKmh >= 100 && !timeSpeedReached)
            {
                timeSpeedReached = true;
                timeSpeed = playerTime;
            }
        }
        else
        {
            // The first car to reach raceDistance decides the race: playerWinTheRace and
            // botWinTheRace are each set only while both are still false, except that a time trial
            // is judged on the player's time whatever the bots did. The player branch runs before
            // the bot loop in the same frame, so a tie goes to the player.
            if (playerCarScript.Distance >= raceDistance && (!botWinTheRace || GameStatus.lastRaceType == RaceTypes.TimeTrial) && !playerWinTheRace)
            {
                if (GameStatus.lastRaceType != RaceTypes.TimeTrial)
                {
                    playerWinTheRace = true;
                    ProximitySensor(0);
                }
                else
                {
                    // A time trial is won when the target time is at least the player's time: a
                    // target of 12.0 s and a run of 11.8 s wins.
                    if (GameStatus.timeTrialTargetTime >= playerTime)
                    {
                        playerWinTheRace = true;
                    }
                    else
                    {
                        playerWinTheRace = false;
                    }
                }
                if (playerWinTheRace)
                {
                    // The race counter in GameStatus advances only outside the first run.
                    if (tutorialWasSeenIntro)
                        GameStatus.IncreaseRaceNumber(GameStatus.lastRaceType, GameStatus.lastRaceTier);

                    playerCarScript.AnimationDriver(DriverAnimations.Win);
                }
            }
        }

        /***** BOTS TIME *****/
        for (int i = 0; i < botScript.Length; i++)
        {
            if (botScript[i].Distance < raceDistance)
            {
                botTime[i] += Time.deltaTime;
                inGameInterface.UpdateOpponentProgressBar(botScript[i].Distance / raceDistance, i);
            }
            else
            {
                if (botScript[i].Distance >= raceDistance && !botWinTheRace && !playerWinTheRace)
                {
                    botWinTheRace = true;

                    playerCarScript.AnimationDriver(DriverAnimations.Lost);
                }
            }
        }

        if (playerCarScript.Distance >= raceDistance)
        {
            if (!inGameInterfaceHide)
            {
                inGameInterfaceHide = true;

                if (unitMetrics == Metrics.KM)
                {
                    topSpeed = playerCarScript.VelocityKmh;
                }
                else
                {
                    topSpeed = playerCarScript.VelocityMph;
                }

                inGameInterface.GetComponent<Animator>().SetTrigger("Hide");
            }
        }
    }

    /// <summary>
    /// startTime passes 0, 1 and 2 on successive frames, so the three beeps sound at about 0, 1 and
    /// 2 s, and Go sounds at 3 s. Offline or in a one-player room the race starts here; otherwise
    /// the launch acceleration is sent to the other players.
    /// </summary>
    private IEnumerator Count()
    {
        inGameInterface.StartCOunting(true);
        float startTime = 0;
        int nr = 0;
        while (startTime < 3f)
        {
            startTime += Time.deltaTime;
            if (startTime > nr && nr < 3)
            {
                nr++;
                SoundLoader.AddFxSound(SoundNames.CountdownBeep);
            }
            yield return null;
        }

        SoundLoader.AddFxSound(SoundNames.CountdownGo);
        inGameInterface.SetStartLaunchText(playerCarScript.CheckStartPerformance());

        if (!PhotonNetwork.connected || (PhotonNetwork.connected && PhotonNetwork.room.MaxPlayers == 1))
        {
            StartRace(playerCarScript.AccelerationPercent);
        }
        else
        {
            Sync.SetStartAcceleration(playerCarScript.AccelerationPercent);
            view.RPC("SetStartValue", PhotonTargets.Others, playerCarScript.AccelerationPercent);
        }

        yield return new WaitForSeconds(1f);
        inGameInterface.StartCOunting(false);
    }

    /// <summary>
    /// The exterior camera is given the current gap to the leading bot and the player's speed when
    /// it is switched on.
    /// </summary>
    private void SetInteriorCamera()
    {
        playerCarScript.SetInteriorCamera(interiorIsActive);
        if (interiorIsActive)
        {
            cameraManager.SwitchCamera(LevelCameras.Interior);
        }
        else
        {
            cameraManager.SwitchCamera(LevelCameras.Exterior);
            exteriorDriver.SetActive(true);
            cameraManager.SetDistanceAndVelocity(fastestBotDistance - playerCarScript.Distance, playerCarScript.VelocityKMH);
        }
    }

    public void SwitchCamera()
    {
        interiorIsActive = !interiorIsActive;
        SetInteriorCamera();
    }

    /// <summary>
    /// The shift result is scored after the gear changes; Perfect and Good shifts add to the
    /// counters behind the shift prizes.
    /// </summary>
    internal void ShiftGear(int direction)
    {
        playerCarScript.ShiftGear(direction);
        ShiftPerformance shiftPerf = playerCarScript.CheckShiftPerformance();
        inGameInterface.SetShiftText(shiftPerf);

        if (shiftPerf == ShiftPerformance.Perfect)
        {
            numberOfPerfectShifts++;
        }
        else if (shiftPerf == ShiftPerformance.Good)
        {
            numberOfGoodShifts++;
        }
    }

    internal void StartManualShiftGear()
    {
        playerCarScript.ShiftGear(1, true);
    }

    /// <summary>
    /// Releasing the shift, with shifting false, passes straight to the car without scoring;
    /// pressing it scores the shift before the car acts.
    /// </summary>
    internal void ManualShiftGear(bool shifting)
    {
        if (!shifting)
        {
            playerCarScript.ShiftGearManual(shifting);
            return;
        }

        ShiftPerformance shiftPerf = playerCarScript.CheckShiftPerformance();
        inGameInterface.SetShiftText(shiftPerf);

        if (shiftPerf == ShiftPerformance.Perfect)
        {
            numberOfPerfectShifts++;
        }
        else if (shiftPerf == ShiftPerformance.Good)
        {
            numberOfGoodShifts++;
        }

        playerCarScript.ShiftGearManual(shifting);
    }


    private void GearChanged()
    {
        speedometer.SetNumberOfGear(playerCarScript.GearNumber);
    }

    /// <summary>
    /// StopNitro removes itself from the static event, so each UseNitro pairs with one stop
    /// callback.
    /// </summary>
    internal void UseNitro()
    {
        playerCarScript.UseNitro();
        nitroInUse = true;
        cameraManager.StartNitroEffect();
        GenericCar.onStopNitro += StopNitro;
    }

    private void StopNitro()
    {
        GenericCar.onStopNitro -= StopNitro;
        nitroInUse = false;
        // The fill shows remaining nitro over the amount at the start: 1.5 left of 3 gives 0.5,
        // and it is reset to 0 here.
        inGameInterface.FillNitroImage(0);
        cameraManager.StopNitroEffect();
    }

    public float GetPlayerDistance()
    {
        return playerCarScript.Distance;
    }

    public float GetMaxRPM()
    {
        return playerCarScript.MaxRPM;
    }

    public float GetBotDistance()
    {
        return fastestBotDistance;
    }

    /// <summary>
    /// Reached either by the Invoke in Update or through onLevelComplete; the levelComplete flag
    /// makes only the first call run.
    /// </summary>
    private void LevelCompleted()   //called from IU to open LevelComplete Panel
    {
        if (levelComplete == true)
        {
            return;
        }
        else
        {
            levelComplete = true;
        }

        cameraManager.DisableEnableActiveCamera(false);
        finishParking.SetActive(true);

        for (int i = 0; i < nrOfBots; i++)
        {
            botScript[i].gameObject.SetActive(false);
        }
        playerCarScript.gameObject.SetActive(false);

        if (GameStatus.Settings.quality.qualityLevel != QualityLevel.High)
        {
            finishParking.GetComponent<ParkingProperties>().glow.enabled = false;
        }
        else
        {
            finishParking.GetComponent<ParkingProperties>().glow.enabled = true;
        }

        if (!tutorialWasSeenIntro)
        {
            StartCoroutine(StartLoopSoundEngine());
        }
        // With other players in the room, the finish time is sent to them over RPC; in a
        // one-player room or offline, the result panel shows after a short wait.
        if (PhotonNetwork.connected)
        {
            if (PhotonNetwork.room.PlayerCount > 1)
            {
                view.RPC("RaceFinished", PhotonTargets.Others, playerTime);
            }
            else
            {
                StartCoroutine(ShowLevelComplete());
            }
        }
        else
        {
            Invoke("ShowLevelCompletePopup", 2);
        }
        CheckForAchievements();

        // A box is granted only on a win outside quick and multiplayer races, and not on the first
        // run.
        if (PlayerWin() && GameStatus.lastRaceType != RaceTypes.QuickRace && GameStatus.lastRaceType != RaceTypes.Multiplayer && tutorialWasSeenIntro)
        {
            GameManager.Instance.BoxManager.GenerateBox();
        }
    }

    /// <summary>
    /// Each frame the volume moves a Time.deltaTime share of the way toward 0.7, about 1.7% at 60
    /// fps, and the loop ends once it passes 0.65. The sound is restarted at volume 0 whenever it
    /// is not playing.
    /// </summary>
    IEnumerator StartLoopSoundEngine()
    {
        float vol1 = 0;
        while (vol1 < 0.65f)
        {
            if (!engineLoopSound.IsPlaying())
            {
                engineLoopSound.SetVolume(0);
                engineLoopSound.PlaySound();
            }
            vol1 = Mathf.Lerp(engineLoopSound.GetVolume(), 0.7f, Time.deltaTime);
            engineLoopSound.SetVolume(vol1);
            yield return null;
        }
    }

    /// <summary>
    /// Waits one frame if the level is not yet marked complete, then 2 s before the result panel,
    /// with ads 1 s after that.
    /// </summary>
    public IEnumerator ShowLevelComplete()
    {
        if (levelComplete == false)
        {
            yield return null;
        }
        yield return new WaitForSeconds(2);
        inGameInterface.LevelComplete();
        Invoke("ShowAds", 1);
    }

    /// <summary>
    /// On the first run the popup is not shown; TutorialIntroDone moves on to the garage instead.
    /// </summary>
    private void ShowLevelCompletePopup()
    {
        if (tutorialWasSeenIntro)
        {
            inGameInterface.LevelComplete();
            Invoke("ShowAds", 1);
        }
    }

    /// <summary>
    /// The counter advances only after the blueprints tutorial has been seen; with a frequency of
    /// 3, the interstitial can show on every third result, when one is available and the player is
    /// not ads-free.
    /// </summary>
    private void ShowAds()
    {
        if(GameStatus.TutorialWasSeen(TutorialTypes.TutorialBlueprintsPopup))
        GameStatus.showInterstitialNumber++;
        if (GameStatus.showInterstitialNumber % GameStatus.interstitialFrequency == 0 && Advertisements.Instance.IsInterstitialAvailable() && GameStatus.TutorialWasSeen(TutorialTypes.TutorialBlueprintsPopup) && !GameStatus.AdsFree)
        {
            initialSoundVolume = GameManager.Instance.SettingsManager.SoundVolume;
            Advertisements.Instance.ShowInterstitial(CompleteMethodInterstitial);
        }
    }

    private void CompleteMethodInterstitial(bool arg0)
    {
    }

    /// <summary>
    /// On the first call the three first-run tutorial steps are recorded and saved, and the garage
    /// loads 1 s later.
    /// </summary>
    public void TutorialIntroDone()//trigered from the animation
    {
        if (!GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
        {
            GameStatus.AddTutorialSequence(TutorialTypes.TutorialAccPedalPopup);
            GameStatus.AddTutorialSequence(TutorialTypes.TutorialShiftGearPopup);
            GameStatus.AddTutorialSequence(TutorialTypes.TutorialForceShiftGearPopup);
            GameStatus.SaveGameStatus();
        }
        Invoke("TutIntroDone", 1);
    }

    /// <summary>
    /// Stopping all coroutines also ends the engine-loop fade-in before the loop sound is stopped.
    /// </summary>
    private void TutIntroDone()
    {
        StopAllCoroutines();
        engineLoopSound.StopSound();
        GameStatus.lastScene = SceneNames.MainScene;
        AssetsLoader.Load(SceneNames.Garage.ToString(), GUIInterfaceNames.TopBar.ToString());
    }

    public void StopCarSounds()
    {
        playerCarScript.StopSounds();
    }

    /***** PUBLIC VALUES *****/
    public float GetPlayerTime()
    {
        return playerTime;
    }

    /// <summary>
    /// Sorts botTime ascending and stores it back, so val is a rank: 0 gives the fastest bot time.
    /// </summary>
    public float GetBotTime(int val)
    {
        if (botTimeMultiplayer != -1)
        {
            return botTimeMultiplayer;
        }
        else
        {
            botTime = botTime.OrderBy(cond => cond).ToArray();
            return botTime[val];
        }
    }

    public bool PlayerWin()
    {
        return playerWinTheRace;
    }

    public void SetPlayerWinTheRace(bool value)
    {
        playerWinTheRace = value;
    }

    public bool BotWin()
    {
        return botWinTheRace;
    }

    public float GetRaceDistance()
    {
        return raceDistance;
    }

    public int GetPerfectShiftPrize()
    {
        return numberOfPerfectShifts * prizeForPerfectShift;
    }
    public int GetGoodShiftPrize()
    {
        return numberOfGoodShifts * prizeForGoodShift;
    }

    public float GetPlayerTopSpeed()
    {
        return topSpeed;
    }

    public float GetSpeedTime()
    {
        return timeSpeed;
    }

    public Camera GetInputCamera()
    {
        if (inputCamera == null)
        {
            inputCamera = GameObject.Find("CanvasCamera").GetComponent<Camera>();
            return inputCamera;
        }
        else
        {
            return inputCamera;
        }
    }

    public int GetNumberOfGears()
    {
        return playerCarScript.NrOfGears;
    }

    public bool GetDramaticStart()
    {
        return dramaticStart;
    }

    /// <summary>
    /// Time.timeScale 0 freezes the Update logic through its deltaTime check; GameResume restores 1
    /// and restarts the engine sounds.
    /// </summary>
    public void GamePause()
    {
        Time.timeScale = 0;
        StopCarSounds();
    }

    public void GameResume()
    {
        Time.timeScale = 1;
        playerCarScript.PlayEngineSounds();
    }

    /// <summary>
    /// Removes every static subscription made in this class and leaves the Photon session when the
    /// level is torn down.
    /// </summary>
    private void OnDestroy()
    {
        CarEngine.onGearChanged -= GearChanged;
        onLevelComplete -= LevelCompleted;
        UserInputManager.onButtonDown -= StartTheRace;
        UserInputManager.onScreenTouch -= AccelerationButtonPressed;
        GenericCar.onStopNitro -= StopNitro;

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    /// <summary>
    /// Sets glow on the race camera and on the first child of the player's intro camera.
    /// </summary>
    public void EnableGlow(bool val)
    {
        cameraManager.ActivateCameraGlow(val);
        playerIntroAnimator.transform.GetChild(0).GetComponent<MKGlowSystem.MKGlow>().enabled = val;
    }

    /// <summary>
    /// Each else-if chain submits only the highest tier reached: 150 perfect starts submit the pro
    /// achievement, not the rookie one.
    /// </summary>
    private void CheckForAchievements()
    {

        if (GameStatus.GetAchievementPropertyVaue(PropetyToCount.PerfectStarts) >= 1000)
            GameManager.Instance.AchievementsManager.SumbitAchievement(AchievementName.achievement_start_master);
        else
        if (GameStatus.GetAchievementPropertyVaue(PropetyToCount.PerfectStarts) >= 100)
            GameManager.Instance.AchievementsManager.SumbitAchievement(AchievementName.achievement_start_pro);
        else
        if (GameStatus.GetAchievementPropertyVaue(PropetyToCount.PerfectStarts) >= 10)
            GameManager.Instance.AchievementsManager.SumbitAchievement(AchievementName.achievement_start_rookie);


        if (GameStatus.GetAchievementPropertyVaue(PropetyToCount.PerfectShifts) >= 10000)
            GameManager.Instance.AchievementsManager.SumbitAchievement(AchievementName.achievement_ultimate_shifter);
        else
        if (GameStatus.GetAchievementPropertyVaue(PropetyToCount.PerfectShifts) >= 500)
            GameManager.Instance.AchievementsManager.SumbitAchievement(AchievementName.achievement_master_shifter);
        else
        if (GameStatus.GetAchievementPropertyVaue(PropetyToCount.PerfectShifts) >= 50)
            GameManager.Instance.AchievementsManager.SumbitAchievement(AchievementName.achievement_pro_shifter);
    }
}
