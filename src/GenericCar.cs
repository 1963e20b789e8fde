using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What every car in a race does: it rolls to the start line, then drives along the z axis with its
/// CarEngine; its distance is its z position. Nitro burns NitroTime seconds once used.
/// </summary>
public class GenericCar : MonoBehaviour
{
    public delegate void StopNitro();
    public static event StopNitro onStopNitro;

    public CarEngine carEngine;
    public GameObject exterior;
    public GameObject interior;
    public bool driving;
    public bool accelerating;
    public float accelerationPercent;
    public float currentRotation;

    protected CarSettings carSettings;
    private float nitroTime;
    private bool nitroInUse;
    private Transform driveTarget;
    private float rollSpeed = 5;

    public virtual void InitializeCar(CarSettings settings, List<UpgradeMechanic> carUpgrade, FineTuning fineTuning, UpgradeVisual upgradeVisual = null)
    {
        carSettings = settings;
        exterior = settings.exterior;
        interior = settings.interior;
        carEngine = new CarEngine(settings.carProperties, carUpgrade, fineTuning);
        nitroTime = carEngine.NitroCapacity;
        settings.SetCarForGame(upgradeVisual);
    }

    public float Distance
    {
        get { return transform.position.z; }
        set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
    }

    public int VelocityKMH
    {
        get { return carEngine.VelocityKmh; }
    }

    public float NitroTime
    {
        get { return nitroTime; }
    }

    public virtual void Update()
    {
        if (driving)
        {
            carEngine.Step(Time.deltaTime, accelerating, nitroInUse);
            Distance += carEngine.Velocity * Time.deltaTime;
            // The body pitches back with the acceleration.
            currentRotation = carEngine.Acceleration / 10f;
            if (nitroInUse)
            {
                nitroTime -= Time.deltaTime;
                if (nitroTime <= 0)
                {
                    nitroTime = 0;
                    StopNitroEffect();
                }
            }
        }
        else if (driveTarget != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, driveTarget.position, rollSpeed * Time.deltaTime);
            if (transform.position == driveTarget.position)
            {
                driveTarget = null;
            }
        }
    }

    /// <summary>
    /// Rolls the car to target before the race.
    /// </summary>
    public void DriveTo(Transform target)
    {
        driveTarget = target;
    }

    public void SetStartPosition(Transform target)
    {
        driveTarget = null;
        transform.position = target.position;
    }

    /// <summary>
    /// Launches the car at acc of its max RPM; -1 keeps the pedal value it already has.
    /// </summary>
    public void StartDriving(float acc = -1)
    {
        if (acc != -1)
        {
            accelerationPercent = acc;
        }
        driveTarget = null;
        driving = true;
        accelerating = true;
        carEngine.Launch(accelerationPercent * carEngine.MaxRPM);
    }

    public virtual void UseNitro()
    {
        if (nitroInUse)
        {
            return;
        }
        nitroInUse = true;
        NitroParticle(true);
    }

    public virtual void StopNitroEffect()
    {
        nitroInUse = false;
        NitroParticle(false);
    }

    public void TriggerStopNitroEvent()
    {
        if (onStopNitro != null)
        {
            onStopNitro();
        }
    }

    public virtual void NitroParticle(bool val)
    {
        carSettings.nitroParticleHolder.gameObject.SetActive(val);
        carSettings.nitroLightsParticleHolder.gameObject.SetActive(val);
    }

    public void DustParticle(bool val)
    {
        carSettings.dustParticleHolder.gameObject.SetActive(val);
    }

    /// <summary>
    /// The flame from the exhaust while revving at the start line.
    /// </summary>
    public void ExhaustNitroAtStart(bool val)
    {
        NitroParticle(val);
    }

    public virtual void SetInteriorCamera(bool state)
    {
        interior.SetActive(state);
        exterior.SetActive(!state);
    }

    /// <summary>
    /// Past the line the driver lifts off and the car coasts.
    /// </summary>
    public virtual void DoLevelEndAnimation()
    {
        accelerating = false;
    }
}
