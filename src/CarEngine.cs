using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One car's drivetrain: speed from the engine's force, RPM from speed and gear, the gearbox's shift
/// delay, launch wheelspin or bogging, the rev limiter and the nitro boost.
/// </summary>
public class CarEngine
{
    public delegate void GearChanged();
    public static event GearChanged onGearChanged;

    private CarProperties properties;
    private float torque;
    private float grip;
    private float finalDrive;
    private float shiftTime;
    public float powerMultiplier = 1;
    public float NitroCapacity;

    private int gearNumber;
    private int pendingGear;
    private bool shifting;
    private bool waitingManualShift;
    private float shiftTimer;
    private float engineRPM;
    private float velocity;
    private float acceleration;
    private float launchRPM;
    private float launchTimer;
    private float launchFactor = 1;
    private float skidTime;

    public CarEngine(CarProperties carProperties, List<UpgradeMechanic> upgrades, FineTuning fineTuning)
    {
        properties = carProperties;
        torque = properties.maxTorque * (1 + 0.06f * Level(upgrades, UpgradeType.Engine) + 0.04f * Level(upgrades, UpgradeType.Turbo)) * fineTuning.power;
        shiftTime = properties.gearbox.shiftTime * (1 - 0.1f * Level(upgrades, UpgradeType.Transmission));
        grip = properties.grip * (1 + 0.05f * Level(upgrades, UpgradeType.Tires)) * fineTuning.grip;
        finalDrive = properties.gearbox.finalDrive * fineTuning.gearing;
        NitroCapacity = properties.nitroTimePerUpgrade * Level(upgrades, UpgradeType.Nitro);
        engineRPM = properties.idleRPM;
    }

    private static int Level(List<UpgradeMechanic> upgrades, UpgradeType type)
    {
        return upgrades.Count > (int)type ? upgrades[(int)type].UpgradeNumber : 0;
    }

    /// <summary>
    /// Puts the car in first gear at the pedal's RPM. Every launch breaks the tyres loose for a moment,
    /// above the launch optimum for a while; below it the car bogs until the clutch has caught.
    /// </summary>
    public void Launch(float rpm)
    {
        launchRPM = rpm;
        launchTimer = 1;
        int optimum = OptimumGearShift[0];
        skidTime = rpm > optimum ? 0.5f + 3 * (rpm - optimum) / MaxRPM : 0.1f;
        launchFactor = Mathf.Clamp(rpm / optimum, 0.3f, 1);
        SetGear(1);
    }

    /// <summary>
    /// Starts a shift; the gear changes once the gearbox's shift time has passed, or for a manual
    /// shift when ChangeGear ends it. GearNumber and EngineRPM keep their values until then.
    /// </summary>
    public void ShiftGear(int direction, bool manual = false)
    {
        int target = Mathf.Clamp(gearNumber + direction, 1, NrOfGears);
        if (shifting || target == gearNumber)
        {
            return;
        }
        pendingGear = target;
        shifting = true;
        waitingManualShift = manual;
        shiftTimer = shiftTime;
    }

    /// <summary>
    /// Ends a manual shift: into the new gear, or back into the old one.
    /// </summary>
    public void ChangeGear(bool shift)
    {
        if (!waitingManualShift)
        {
            return;
        }
        waitingManualShift = false;
        shifting = false;
        if (shift)
        {
            SetGear(pendingGear);
        }
    }

    private void SetGear(int gear)
    {
        gearNumber = gear;
        if (onGearChanged != null)
        {
            onGearChanged();
        }
    }

    public bool RequireChange()
    {
        return !shifting && gearNumber >= 1 && gearNumber < NrOfGears && engineRPM >= OptimumGearShift[gearNumber];
    }

    /// <summary>
    /// Free revving before the race.
    /// </summary>
    public void SetIdleRPM(float rpm)
    {
        engineRPM = Mathf.Clamp(rpm, properties.idleRPM, MaxRPM);
    }

    public void Step(float deltaTime, bool throttle, bool nitro)
    {
        if (deltaTime <= 0 || gearNumber == 0)
        {
            return;
        }
        if (shifting && !waitingManualShift)
        {
            shiftTimer -= deltaTime;
            if (shiftTimer <= 0)
            {
                shifting = false;
                SetGear(pendingGear);
            }
        }

        float ratio = properties.gearbox.gearRatios[gearNumber - 1] * finalDrive;
        float wheelRPM = velocity / (2 * Mathf.PI * properties.wheelRadius) * 60 * ratio;
        // The clutch slips at the launch RPM for a second at most, or until the wheels catch up.
        launchTimer -= deltaTime;
        bool launching = launchTimer > 0 && wheelRPM < launchRPM;
        engineRPM = Mathf.Clamp(launching ? launchRPM : wheelRPM, properties.idleRPM, MaxRPM);

        float force = 0;
        if (throttle && !shifting && wheelRPM < MaxRPM)
        {
            float t = engineRPM / MaxRPM;
            force = torque * powerMultiplier * (0.5f + t - 0.6f * t * t) * ratio / properties.wheelRadius;
            // Past the gear's optimum the power falls away towards the rev limiter.
            int optimum = OptimumGearShift[gearNumber];
            if (optimum > 0 && engineRPM > optimum)
            {
                force *= Mathf.Clamp01((MaxRPM - engineRPM) / (MaxRPM - optimum));
            }
            if (launching)
            {
                force *= launchFactor;
            }
        }
        float a = Mathf.Min(force / properties.mass, grip);
        if (skidTime > 0)
        {
            skidTime -= deltaTime;
            a = Mathf.Min(a, grip * 0.5f);
        }
        if (nitro)
        {
            a += properties.nitroAcceleration;
        }
        a -= properties.drag * velocity * velocity / properties.mass;
        velocity = Mathf.Max(0, velocity + a * deltaTime);
        acceleration = a;
    }

    public int GearNumber
    {
        get { return gearNumber; }
    }

    public float EngineRPM
    {
        get { return engineRPM; }
    }

    public float MaxRPM
    {
        get { return properties.maxRPM; }
    }

    public bool IsSkidding
    {
        get { return skidTime > 0; }
    }

    public int[] OptimumGearShift
    {
        get { return properties.optimumGearShift; }
    }

    public int VelocityKmh
    {
        get { return (int)(velocity * 3.6f); }
    }

    public float Velocity
    {
        get { return velocity; }
    }

    public float Acceleration
    {
        get { return acceleration; }
    }

    public int NrOfGears
    {
        get { return properties.gearbox.gearRatios.Length; }
    }
}
