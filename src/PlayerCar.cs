/*
 * Drives the player's car on top of GenericCar. InitializeCar builds the driver, the interior and
 * mirror cameras, the reflection quality component and the sound set. Each frame, Update then
 * moves the dashboard needles, runs automatic shifting, skid and engine-loop audio, and before the
 * race turns the throttle into idle RPM. ShiftGear passes shifts to the engine, to the driver IK
 * and, when Photon is connected, to the other player as an RPC. The engine's static onGearChanged
 * event then re-arms shifting through GearChanged. The Check*Performance methods grade the RPM at
 * a shift against a per-tier window taken from the space table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCar : GenericCar {

    #region PROPERTIES

    /// <summary>
    /// Seconds between position broadcasts to the other player. It serves as both the first delay
    /// and the repeat rate of UpdatePosition.
    /// </summary>
    private float updateInterval = 0.1f;   

    private SoundLoaderManager soundLoader;
    /// <summary>
    /// Fetched from GameManager on first access and cached for later reads.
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

    private GameStatusTracker gameStatus;
    /// <summary>
    /// Uses the same lazy lookup as SoundLoader. The MirrorChallenge check and the tier choice in
    /// the Check*Performance methods read it.
    /// </summary>
    public GameStatusTracker GameStatus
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

    /// <summary>
    /// When true, Update shifts up by itself whenever the engine reports that a change is required.
    /// </summary>
    private bool automatic = false;
    private bool goToStart = false;
    private Transform target;

    private float maxAcceleration;
    /// <summary>
    /// Pre-race throttle fill rate per second. From 0 it reaches 1 after 1.25 s of holding.
    /// Releasing drains it at this rate divided by 1.4, about 0.57 per second.
    /// </summary>
    private float accelerationSpeed = .8f;
    /// <summary>
    /// Target of DoBrakeAnimation. The exterior takes the negated value as its X angle, so it
    /// swings to 0.4 degrees and back at brakeSpeed degrees per second.
    /// </summary>
    private float maxZRotation = -0.4f;
    private float brakeSpeed = 1.5f;

    private ShiftPerformance lastShiftPerformance;
    private IKDriver ikDriverScript;
    private CarSettings settingsCar;
    /// <summary>
    /// Guards the shake loop so that Update schedules ShakeSteeringWheel only once.
    /// </summary>
    private bool shakeSteeringWheel = false;
    /// <summary>
    /// Set once the car passes first gear or starts skidding. Before that, Update ties the steering
    /// wheel's X angle to currentRotation.
    /// </summary>
    private bool dramaticStart = false;
    private AudioClip gearShiftSound, gearShiftPerfect, gearShiftLate;
    private SpecialSounds nitroSound, skidSound, engineStartSound, engineHighLoopSound, engineLowLoopSound;
    /// <summary>
    /// Kept false for one second after the start sound by AllowLoopSound, so the engine loops only
    /// start after that.
    /// </summary>
    private bool canEngineLoopSound = false;

    /// <summary>
    /// RPM window widths for grading shifts, indexed [tier, gear]: 8 tier rows and 11 gear columns,
    /// with column 0 used for the launch. A shift below OptimumGearShift[gear] minus this width is
    /// Early. The lower half of the window is Good and the upper half Perfect.
    /// </summary>
    internal int[,] space = new int[,] {
        { 2000, 1500, 1300, 1300, 1200, 1000, 800, 600, 500, 500, 500},
        { 1500, 1400, 1200, 1000, 800, 650, 500, 500, 350, 50, 50},
        { 1300, 1200, 1000, 800, 650, 650, 500, 500, 350, 50,50},
        { 500, 1000, 800, 800, 650, 500, 500, 350, 350, 50, 50},
        { 500, 1000, 800, 800, 650, 500, 500, 350, 350, 50, 50},
        { 500, 1000, 800, 800, 650, 500, 500, 350, 350, 50, 50},
        { 500, 1000, 800, 800, 650, 500, 500, 350, 350, 50,50},
        { 500, 1000, 800, 800, 650, 500, 500, 350, 350, 50, 50}
    };

    /// <summary>
    /// Defaults that InitializeSound overwrites from the car's CarSounds asset.
    /// </summary>
    private float minPitchHigh = 0.7f;
    private float maxPitchHigh = 1.2f;
    private float minPitchLow = 1f;
    private float maxPitchLow = 1.4f;
    private float minVolumeHigh = 0.7f;
    private float minVolumeLow = 0.6f;
    private float pitchSpeed = 5f;
    private float volumeSpeed = 5f;

    /// <summary>
    /// Set by StopSounds and cleared by PlayEngineSounds. While it is true, Update skips
    /// EngineLoopSound, so the loops stay stopped.
    /// </summary>
    private bool soundsHasStops = false;

    /// <summary>
    /// Starts true so the first automatic shift is allowed. ShiftGear clears it and GearChanged
    /// sets it again, so one shift must be reported before the next is requested.
    /// </summary>
    private bool gearWasChanged = true;

    Transform rpmNeedle;
    Transform speedNeedle;
    TextMesh digitalSpeedText;
    TextMesh digitalGearText;

    GameObject interiorCamera;
    CarQuality carQuality;

    /// <summary>
    /// Assigned only when Photon is connected at InitializeCar. Every RPC call that uses it sits
    /// behind a PhotonNetwork.connected check or in the repeating UpdatePosition started in that
    /// same branch.
    /// </summary>
    PhotonView view;

    #endregion  

    public override void InitializeCar(CarSettings settings, List<UpgradeMechanic> carUpgrade, FineTuning fineTuning, UpgradeVisual upgradeVisual)
    {
        // In a MirrorChallenge the Turbo upgrade is forced to level 3 before the base class
        // applies the upgrades. carUpgrade must therefore hold an entry at the Turbo index.
        if (GameStatus.lastRaceType == RaceTypes.MirrorChallenge)
        {
            for(int i = 0; i < GameStatus.NumberOfUpgradesTypes; i++)
            {
                if(i == (int)UpgradeType.Turbo)
                {
                    carUpgrade[i].UpgradeNumber = 3;
                }
            }
        }
        base.InitializeCar(settings, carUpgrade, fineTuning, upgradeVisual);

        // The driver prefab is parented without keeping its world position. Its first child must
        // carry the IKDriver, which receives the steering wheel grip points.
        GameObject driver = Instantiate(Resources.Load<GameObject>("CarParts/Driver"));
        driver.transform.SetParent(settings.driverPosition, false);
        driver.transform.localPosition = Vector3.zero;
        ikDriverScript = driver.transform.GetChild(0).GetComponent<IKDriver>();
        ikDriverScript.SetupPoints(settings.wheelPositionsForDriver);
             
        // The prefab's root is a holder and its first child is the camera. The holder is attached
        // to the car's interior mount, and the camera takes the car's field of view.
        interiorCamera = Instantiate(Resources.Load<GameObject>("Cameras/CameraHolderInterior")).transform.GetChild(0).gameObject;
        interiorCamera.transform.parent.SetParent(settings.interiorCameraHolder, false);
        interiorCamera.GetComponent<Camera>().fieldOfView = settings.fov;

        // The mirror camera is created only when the mirror setting is on.
        if (GameManager.Instance.SettingsManager.Mirror)
        {
            GameObject mirrorCamera = Instantiate(Resources.Load<GameObject>("Cameras/MirrorCamera"));
            mirrorCamera.transform.SetParent(settings.mirrorCameraHolder, false);
        }

        // The reflection component gets the body and window materials. LateUpdate later refreshes
        // its cube map.
        carQuality = gameObject.AddComponent<CarQuality>();
        carQuality.Initialize(settings.carVisual.bodyRenderer.material, settings.carVisual.windowsRenderer.material, settings.ReflectionCameraHolder);

        // Must be stored before InitializeSound and EngineStartSound, which read the car's
        // CarSounds through it.
        settingsCar = settings;

        InitializeSound();

        // Static event. OnDestroy removes this handler so that a destroyed car is not left
        // subscribed.
        CarEngine.onGearChanged += GearChanged;

        rpmNeedle = settings.RPMNeedle;        
        speedNeedle = settings.SpeedNeedle;
        digitalSpeedText = settings.digitalSpeedText;
        digitalGearText = settings.digitalGearText;

        // Plays the start clip at full volume and lets the engine loops begin one second later.
        EngineStartSound();

        NitroParticle(false);
        DustParticle(false);

        // The position broadcast repeats every updateInterval seconds until DoLevelEndAnimation or
        // OnDestroy cancels it.
        if (PhotonNetwork.connected)
        {
            view = LevelManager.Instance.view;
            InvokeRepeating("UpdatePosition", updateInterval, updateInterval);
        }
    }

    private void UpdatePosition()
    {
        // Sends this car's Distance and the Photon clock to the other clients. The arguments match
        // Sync.UpdatePosition(float, double).
        view.RPC("UpdatePosition", PhotonTargets.Others, Distance, PhotonNetwork.time);
    }

    public override void UseNitro()
    {
        if (PhotonNetwork.connected)
        {
            // The other client runs Sync.UseNitro, which fires nitro on its copy of this car.
            view.RPC("UseNitro",PhotonTargets.Others);
        }

        base.UseNitro();    
    }


    #region Sound
    /// <summary>
    /// Each clip is registered with the sound loader and stopped at once, so later code only
    /// toggles it through PlaySound and StopSound.
    /// </summary>
    private void InitializeSound()
    {
        gearShiftSound = settingsCar.carProperties.carSounds.gearShift;
        gearShiftPerfect = settingsCar.carProperties.carSounds.shiftPerfect;
        gearShiftLate = settingsCar.carProperties.carSounds.shiftLate;

        engineHighLoopSound = new SpecialSounds(settingsCar.carProperties.carSounds.loopEngineHigh, null);
        SoundLoader.AddSpecialSound(engineHighLoopSound, true);
        engineHighLoopSound.StopSound();

        engineLowLoopSound = new SpecialSounds(settingsCar.carProperties.carSounds.loopEngineLow, null);
        SoundLoader.AddSpecialSound(engineLowLoopSound, true);
        engineLowLoopSound.StopSound();

        engineStartSound = new SpecialSounds(settingsCar.carProperties.carSounds.startEngine, null);
        SoundLoader.AddSpecialSound(engineStartSound, true);
        engineStartSound.StopSound();

        skidSound = new SpecialSounds(settingsCar.carProperties.carSounds.skid, null);
        SoundLoader.AddSpecialSound(skidSound, true);
        skidSound.StopSound();

        nitroSound = new SpecialSounds(settingsCar.carProperties.carSounds.nitro, null);
        SoundLoader.AddSpecialSound(nitroSound, true);
        nitroSound.StopSound();

        // Copies the per-car pitch and volume limits that EngineLoopSound scales by RPM.
        minPitchHigh = settingsCar.carProperties.carSounds.minPitchLoopEngineHigh;
        maxPitchHigh = settingsCar.carProperties.carSounds.maxPitchLoopEngineHigh;
        minPitchLow = settingsCar.carProperties.carSounds.minPitchLoopEngineLow;
        maxPitchLow = settingsCar.carProperties.carSounds.maxPitchLoopEngineLow;
        minVolumeHigh = settingsCar.carProperties.carSounds.minVolumeLoopEngineHigh;
        minVolumeLow = settingsCar.carProperties.carSounds.minVolumeLoopEngineLow;
    }
    #endregion

    public GameObject GetInteriorCamera()
    {
        return interiorCamera;
    }

    void LateUpdate()
    {
        // The reflection cube map is refreshed only while the exterior body is shown and the car
        // is being driven.
        if (exterior.activeSelf && driving) {
            carQuality.UpdateCubeMap();
        }
    }

    public override void StopNitroEffect()
    {
        base.StopNitroEffect();
        // Lets listeners know that nitro stopped, after the base class has ended the effect.
        TriggerStopNitroEvent();
    }

    public override void SetInteriorCamera(bool state)
    {
        base.SetInteriorCamera(state);
        // Grip points are reapplied on every camera change. The shift time has a floor: a gearbox
        // shiftTime of 0.1 gives the driver 0.15 s for the shift animation, while 0.3 stays 0.3.
        ikDriverScript.SetupPoints(settingsCar.wheelPositionsForDriver);
        
        if (settingsCar.carProperties.gearbox.shiftTime < 0.15f)
        {
            ikDriverScript.timeForShift = 0.15f;
        }
        else
        {
            ikDriverScript.timeForShift = settingsCar.carProperties.gearbox.shiftTime;
        }
    }

    public void DramaticStartLaunch()
    {
        // Only triggers the shake when the steering wheel animator is active in the scene.
        if(settingsCar.steeringWheelController.gameObject.activeInHierarchy)
            settingsCar.steeringWheelController.SetTrigger("shake");
    }

    private void StopDramaticStartLaunch()
    {
        dramaticStart = true;
    }

    public override void DoLevelEndAnimation()
    {
        // Stops the position broadcast and the repeating steering wheel shake.
        CancelInvoke("UpdatePosition");

        CancelInvoke("ShakeSteeringWheel");
    }    

    public override void NitroParticle(bool val)
    {
        base.NitroParticle(val);
        // The nitro sound follows the particle state.
        if (val) { nitroSound.PlaySound(); } else { nitroSound.StopSound(); }
    }

    public override void Update()
    {
        UpdateNeedle();

        base.Update();

        if (driving)
        {
            // The dramatic start ends for good once the car passes first gear or skids. Until then
            // the wheel's X angle is currentRotation times 5, so 2 becomes 10 degrees.
            if (!dramaticStart && (carEngine.GearNumber > 1 || carEngine.IsSkidding))
            {
                StopDramaticStartLaunch();
            }
            else if (!dramaticStart)
            {
                settingsCar.steeringWheelObject.localEulerAngles = new Vector3(currentRotation * 5f, (settingsCar.steeringWheelObject.localEulerAngles.y), (settingsCar.steeringWheelObject.localEulerAngles.z));
            }

            // Schedules the first shake 2 to 5 seconds after the dramatic start ends.
            // ShakeSteeringWheel then reschedules itself.
            if (!shakeSteeringWheel && dramaticStart) {
                shakeSteeringWheel = true;
                Invoke("ShakeSteeringWheel", Random.Range(2f, 5f));
            }

            //Auto
            if (automatic)
            {
                // Requires gearWasChanged so automatic mode cannot request a second shift while
                // the previous one is still unreported.
                if (carEngine.RequireChange() && gearWasChanged)
                {
                    ShiftGear(1);
                }
            }

            if (carEngine.IsSkidding) {
                // A new skid starts silent, and each frame its volume eases toward 0.5 by 1.5
                // times the frame time. When the skid ends, the volume eases back to 0 while the
                // clip keeps playing. The ESP sensor gets the skid state in both branches.
                if (!skidSound.IsPlaying()) { skidSound.PlaySound(); skidSound.SetVolume(0); }
                float volume = Mathf.Lerp(skidSound.GetVolume(), 0.5f, Time.deltaTime * 1.5f); 
                skidSound.SetVolume(volume);
                LevelManager.Instance.ESPSensor(carEngine.IsSkidding);
            }
            else {
                float volume = Mathf.Lerp(skidSound.GetVolume(), 0, Time.deltaTime * 1.5f);
                skidSound.SetVolume(volume);
                LevelManager.Instance.ESPSensor(carEngine.IsSkidding);
            }
        }
        else
        {
            // Before driving, holding the throttle fills accelerationPercent at 0.8 per second,
            // and releasing drains it at about 0.57 per second, clamped to 0..1. Idle RPM is that
            // fraction of MaxRPM, so 0.5 of 8000 gives 4000.
            if (accelerating)
            {
                accelerationPercent += accelerationSpeed * Time.deltaTime;
                if(accelerationPercent > 1)
                {
                    accelerationPercent = 1;
                }
            }
            else
            {
                accelerationPercent -= (accelerationSpeed / 1.4f) * Time.deltaTime;
                if (accelerationPercent < 0)
                {
                    accelerationPercent = 0;
                }
            }
            carEngine.SetIdleRPM(AccelerationPercent * MaxRPM);
        }

        // The engine loops update every frame unless StopSounds silenced them.
        if (!soundsHasStops)
        {
            EngineLoopSound();
        }
    }

    private void UpdateNeedle()
    {
        //for rpm
        if (rpmNeedle)
        {
            // RPM maps linearly onto 0..210 degrees, so half of MaxRPM aims at 105. The needle
            // eases toward that angle at 5 times the frame time.
            float value = Mathf.Lerp(rpmNeedle.localEulerAngles.z, (carEngine.EngineRPM * 210f / carEngine.MaxRPM), 5 * Time.deltaTime);
            rpmNeedle.localEulerAngles = new Vector3(0f, 0f, value);
        }

        //for speed
        if (speedNeedle)
        {
            float value = Mathf.Lerp(speedNeedle.localEulerAngles.z, (carEngine.EngineRPM * 210f / carEngine.MaxRPM), 5 * Time.deltaTime);
            // Speed maps 240 km/h to 180 degrees, so 120 km/h sets 90, with no easing.
            value = 180*carEngine.VelocityKmh/240; 
            speedNeedle.localEulerAngles = new Vector3(0f, 0f, value);
        }

        //for digital
        if (digitalSpeedText != null)
        {
            // The digital readouts are optional on a car and are written only when assigned.
            digitalSpeedText.text = this.VelocityKMH.ToString();
        }

        if (digitalGearText != null)
        {
            digitalGearText.text = this.GearNumber.ToString();
        }
    }

    private void EngineLoopSound()
    { 
        // Stays silent until AllowLoopSound has run, one second after the start sound.
        if (!canEngineLoopSound)
        {
            return;
        }

        // A loop that is not playing, the first time or after StopSounds, is restarted here before
        // this frame's volume and pitch are applied.
        if (!engineLowLoopSound.IsPlaying()) { engineLowLoopSound.SetVolume(0); engineLowLoopSound.PlaySound(); }
        if (!engineHighLoopSound.IsPlaying()) { engineHighLoopSound.SetVolume(0); engineHighLoopSound.PlaySound(); }

        // Example with minVolumeLow 0.6, maxPitchLow 1.4, minVolumeHigh 0.7, maxPitchHigh 1.2,
        // full throttle, RPM 1750 and MaxRPM 3500: the low loop gets volume 0.6*(1-0.5)=0.3 and
        // pitch 0.5+1.4*0.5=1.2. The high loop gets volume 0.35+0.07=0.42 and pitch
        // 0.5+1.2*0.5=1.1. From 3500 RPM up, the low loop's volume is 0.
        float currentPercent = carEngine.EngineRPM / carEngine.MaxRPM;
        engineLowLoopSound.SetVolume(Mathf.Clamp01(minVolumeLow * (1 - (carEngine.EngineRPM / 3500))));
        engineLowLoopSound.SetPitch(0.5f + maxPitchLow * currentPercent);
        engineHighLoopSound.SetVolume(Mathf.Clamp01(accelerationPercent * minVolumeHigh * currentPercent + (minVolumeHigh*0.2f)*currentPercent));
        engineHighLoopSound.SetPitch(0.5f + maxPitchHigh * currentPercent);

        // The start clip fades out under the loops, losing a frame-time share of its volume each
        // frame.
        if (engineStartSound.GetVolume() > 0)
        {
            float volume = Mathf.Lerp(engineStartSound.GetVolume(), 0, Time.deltaTime * 1f);
            engineStartSound.SetVolume(volume);
        }
    }

    private void EngineStartSound()
    {        
        // Starts at full volume. EngineLoopSound fades it out later.
        if (!engineStartSound.IsPlaying()) { engineStartSound.PlaySound(); engineStartSound.SetVolume(1f); }
        StartCoroutine(AllowLoopSound());
    }

    public void StopSounds()
    {
        // Also keeps EngineLoopSound from restarting the loops until PlayEngineSounds is called.
        soundsHasStops = true;
        engineHighLoopSound.StopSound();
        engineLowLoopSound.StopSound();
        engineStartSound.StopSound();
        skidSound.StopSound();
        nitroSound.StopSound();
    }

    public void PlayEngineSounds()
    {
        // The loops resume on the next Update, when EngineLoopSound finds them stopped and plays
        // them again.
        soundsHasStops = false;
    }

    IEnumerator AllowLoopSound()
    {
        yield return new WaitForSeconds(1f);
        canEngineLoopSound = true;
    }

    private void ShakeSteeringWheel()
    {
        // The loop ends when the wheel animator is inactive, because no new Invoke is scheduled.
        if (!settingsCar.steeringWheelController.gameObject.activeInHierarchy) return;

        settingsCar.steeringWheelController.SetTrigger("shake");
        Invoke("ShakeSteeringWheel", Random.Range(2f, 5f));
    }

    IEnumerator DoBrakeAnimation()
    {
        bool done = false;
        float currentZ = 0;
        while (!done) 
        {
            // MoveTowards lands exactly on its target, so the equality checks end each phase. The
            // tilt takes about 0.27 s (0.4 / 1.5), and the return takes the same.
            currentZ = Mathf.MoveTowards(currentZ, maxZRotation, brakeSpeed * Time.deltaTime);
            exterior.transform.localEulerAngles = new Vector3(-currentZ, exterior.transform.localEulerAngles.y, exterior.transform.localEulerAngles.z);
            yield return null;
            if(currentZ == maxZRotation)
            {
                done = true;
            }
        }

        done = false;
        while (!done)
        {
            currentZ = Mathf.MoveTowards(currentZ, 0, brakeSpeed * Time.deltaTime);
            exterior.transform.localEulerAngles = new Vector3(-currentZ, exterior.transform.localEulerAngles.y, exterior.transform.localEulerAngles.z);
            yield return null;
            if (currentZ == 0)
            {
                done = true;
            }
        }
        
    }

    public void Accelerate(bool acc)
    {
        accelerating = acc;
    }

    //Auto&Manual
    public void ShiftGear(int nr, bool manual = false)
    {
        // The remote client runs Sync.ChangeGear, which shifts its copy of this car up one gear.
        // The log line records the gear and RPM before the local shift.
        if (PhotonNetwork.connected)
        {
            Sync.myMultiplayerLog += "MINE Shift Gear " + carEngine.GearNumber + " RPM " + carEngine.EngineRPM + " time " + PhotonNetwork.time + "\n";
            view.RPC("ChangeGear",PhotonTargets.Others);
        }
        carEngine.ShiftGear(nr,manual);
        // Starts the driver's shift animation. gearWasChanged stays false until the engine raises
        // onGearChanged.
        ikDriverScript.shift = true;
        gearWasChanged = false;
    }

    //Manual
    public void ShiftGearManual(bool shifting)
    {
        // Manual changes go straight to the engine, without the RPC or driver animation that
        // ShiftGear adds.
        carEngine.ChangeGear(shifting);
    }

    private void GearChanged()
    {
        // Re-arms automatic shifting and plays the shift sound for every gear change the engine
        // reports.
        gearWasChanged = true;
        SoundLoader.AddFxSound(gearShiftSound, false);
    }

    public void AnimationDriver(DriverAnimations anim)
    {
        // The IK driver animates only while the interior is active.
        if(interior.activeSelf)
            ikDriverScript.DriverAnimation(anim);
    }

    public ShiftPerformance CheckShiftPerformance()
    {
        // Tier 0's windows apply until the accelerator pedal tutorial popup has been seen. After
        // that, the current tier selects the row of space.
        int tier = 0;
        if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
        {
            tier = GameStatus.CurrentTier;
        }

        // With O = OptimumGearShift[gear] and W = space[tier, gear]: above O is Late, below O - W
        // is Early, from O - W up to O - W/2 is Good, and the rest up to O is Perfect. With tier
        // 0, gear 1, W = 1500 and O = 6000, that gives Early below 4500, Good from 4500 to under
        // 5250, and Perfect from 5250 to 6000. Early and Late play the late sound, Good and
        // Perfect the perfect one.
        if (carEngine.EngineRPM > carEngine.OptimumGearShift[carEngine.GearNumber])
        {
            SoundLoader.AddFxSound(gearShiftLate, false);
            return ShiftPerformance.Late;
        }
        if (carEngine.EngineRPM < carEngine.OptimumGearShift[carEngine.GearNumber] - space[tier, carEngine.GearNumber])
        {
            SoundLoader.AddFxSound(gearShiftLate, false);
            return ShiftPerformance.Early;
        }
        if (carEngine.EngineRPM >= carEngine.OptimumGearShift[carEngine.GearNumber] - space[tier, carEngine.GearNumber] && carEngine.EngineRPM < carEngine.OptimumGearShift[carEngine.GearNumber] - (space[tier, carEngine.GearNumber] / 2))
        {
            SoundLoader.AddFxSound(gearShiftPerfect, false);
            return ShiftPerformance.Good;
        }

        SoundLoader.AddFxSound(gearShiftPerfect, false);
        return ShiftPerformance.Perfect;
    }

    public ShiftPerformance CheckStartPerformance()
    {
        int tier = 0;
        if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
        {
            tier = GameStatus.CurrentTier;
        }

        // Grades the launch like CheckShiftPerformance, using column 0 of space and
        // OptimumGearShift[0], and plays no sound.
        if (carEngine.EngineRPM > carEngine.OptimumGearShift[0])
        {
            return ShiftPerformance.Late;
        }
        if (carEngine.EngineRPM < carEngine.OptimumGearShift[0] - space[tier, 0])
        {
            return ShiftPerformance.Early;
        }
        if (carEngine.EngineRPM >= carEngine.OptimumGearShift[0] - space[tier, 0] && carEngine.EngineRPM < carEngine.OptimumGearShift[0] - (space[tier, 0] / 2))
        {
            return ShiftPerformance.Good;
        }

        return ShiftPerformance.Perfect;
    }

    public ShiftPerformance CheckShiftPerformanceForTutorial()
    {
        int tier = 0;
        if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
        {
            tier = GameStatus.CurrentTier;
        }

        // Stricter variant: anything above O - 100 is already Late, and Good runs up to O - W/5.
        // With W = 1500 and O = 6000: Early below 4500, Good from 4500 to under 5700, Perfect from
        // 5700 to 5900, and Late above 5900.
        if (carEngine.EngineRPM > carEngine.OptimumGearShift[carEngine.GearNumber] - 100)
        {
            return ShiftPerformance.Late;
        }
        if (carEngine.EngineRPM < carEngine.OptimumGearShift[carEngine.GearNumber] - space[tier,carEngine.GearNumber])
        {
            return ShiftPerformance.Early;
        }
        if (carEngine.EngineRPM >= carEngine.OptimumGearShift[carEngine.GearNumber] - space[tier, carEngine.GearNumber] && carEngine.EngineRPM < carEngine.OptimumGearShift[carEngine.GearNumber] - (space[tier, carEngine.GearNumber] / 5f))
        {
            return ShiftPerformance.Good;
        }

        return ShiftPerformance.Perfect;
    }

    public float MaxRPM
    {
        get { return carEngine.MaxRPM; }
    }
    public int VelocityKmh
    {
        get { return carEngine.VelocityKmh; }
    }
    public int VelocityMph
    {
        // 2.23694 converts metres per second to miles per hour, so 20 gives 44 after truncation.
        get { return (int)(carEngine.Velocity * 2.23694f); }
    }
    public float EngineRPM
    {
        get { return carEngine.EngineRPM; }
    }
    public int GearNumber
    {
        get { return carEngine.GearNumber; }
    }
    public int[] OptimumGearShift
    {
        get { return carEngine.OptimumGearShift; }
    }
    public float AccelerationPercent
    {
        // The pre-race throttle fill. It also scales the high engine loop's volume.
        get { return accelerationPercent; }
    }
    public bool IsSkidding
    {
        get { return carEngine.IsSkidding; }
    }
    public float Acceleration
    {
        get { return carEngine.Acceleration; }
    }
    public int NrOfGears
    {
        get { return carEngine.NrOfGears; }
    }

    void OnDestroy()
    {
        // Cancels every pending Invoke, both the position broadcast and the wheel shake.
        CancelInvoke();
        CarEngine.onGearChanged -= GearChanged;
    }
}
