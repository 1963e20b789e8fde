using UnityEngine;

/// <summary>
/// A car prefab's parts and figures; LevelManager and the car scripts read them.
/// </summary>
public class CarSettings : MonoBehaviour
{
    public GameObject interior;
    public GameObject exterior;
    public GameObject exteriorDriver;
    public Transform driverPosition;
    public Transform[] wheelPositionsForDriver;
    public Transform interiorCameraHolder;
    public Transform mirrorCameraHolder;
    public Transform ReflectionCameraHolder;
    public float fov = 60;
    public CarVisual carVisual;
    public Transform RPMNeedle;
    public Transform SpeedNeedle;
    public TextMesh digitalSpeedText;
    public TextMesh digitalGearText;
    public CarProperties carProperties;
    public Animator steeringWheelController;
    public Transform steeringWheelObject;
    public Animator cameraIntroAnimator;
    public GameObject carLights;
    public GameObject projectorLeftLight;
    public GameObject projectorRightLight;
    public GameObject lensFlares;
    public Transform nitroParticleHolder;
    public Transform nitroLightsParticleHolder;
    public Transform dustParticleHolder;
    public Animator spoiler;
    public Color botColor = Color.red;

    /// <summary>
    /// Paints a bot in its own colour, so it stands apart from the player's car.
    /// </summary>
    public void SetColorOnBot()
    {
        carVisual.bodyRenderer.material.color = botColor;
    }

    public void SetCarForGame(UpgradeVisual upgradeVisual)
    {
        if (upgradeVisual != null)
        {
            carVisual.bodyRenderer.material.color = upgradeVisual.bodyColor;
        }
    }
}

[System.Serializable]
public class CarVisual
{
    public Renderer bodyRenderer;
    public Renderer windowsRenderer;
}

/// <summary>
/// A car's engine, gearbox and body figures, and its sounds.
/// </summary>
[CreateAssetMenu(fileName = "CarProperties", menuName = "Properties/CarProperties", order = 2)]
public class CarProperties : ScriptableObject
{
    public CarSounds carSounds;
    public Gearbox gearbox = new Gearbox();
    public float maxRPM = 7500;
    public float idleRPM = 900;
    public float maxTorque = 450;
    public float mass = 1500;
    public float wheelRadius = 0.33f;
    public float grip = 8;
    public float drag = 0.35f;
    /// <summary>Best RPM to leave each gear at; index 0 is the launch, the top gear has 0.</summary>
    public int[] optimumGearShift = new int[] { 5500, 7000, 7000, 7000, 7000, 7000, 0 };
    public float nitroTimePerUpgrade = 1.5f;
    public float nitroAcceleration = 3;
}

[System.Serializable]
public class Gearbox
{
    public float shiftTime = 0.3f;
    public float[] gearRatios = new float[] { 3.2f, 2.1f, 1.5f, 1.15f, 0.92f, 0.78f };
    public float finalDrive = 3.5f;
}
