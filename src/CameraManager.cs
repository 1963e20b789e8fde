/*
 * Keeps the three race cameras in one array in interior, exterior and finish order, indexed by
 * casting LevelCameras, so those enum values must be 0, 1 and 2 in that order.
 * InitializeCameraManager must run first. It stores the player's car, adds a CameraController to
 * any camera without one, records the exterior camera's base field of view, sets the glow from the
 * quality level and activates the start camera. Each UpdateCamera call places the exterior camera
 * relative to the player and widens its view with speed and nitro. The dramatic-start flag and the
 * watch timer change the offset.
 */
using MKGlowSystem;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The race's cameras: interior, exterior (which follows the player, widens with speed and nitro,
/// and turns to the leading opponent) and finish.
/// </summary>
public class CameraManager : MonoBehaviour
{
    private CarSettings car;
    private GameObject[] cameras;
    private LevelCameras activeCamera;
    private float baseFov;
    private bool nitroEffect;
    private bool dramaticStart;
    private float watchOpponentTime;
    private float distanceToOpponent;
    private float speed;

    public void InitializeCameraManager(CarSettings carSettings, GameObject interiorCamera, GameObject exteriorCamera, GameObject finishCamera, LevelCameras startCamera, QualityLevel quality)
    {
        car = carSettings;
        cameras = new GameObject[] { interiorCamera, exteriorCamera, finishCamera };
        foreach (GameObject cameraObject in cameras)
        {
            if (cameraObject.GetComponent<CameraController>() == null)
            {
                cameraObject.AddComponent<CameraController>();
            }
        }
        // The base value is read before any widening, so every later field of view is built from
        // it.
        baseFov = exteriorCamera.GetComponent<Camera>().fieldOfView;
        ActivateCameraGlow(quality == QualityLevel.High);
        SwitchCamera(startCamera);
    }

    public CameraController GetActiveCameraScript()
    {
        return cameras[(int)activeCamera].GetComponent<CameraController>();
    }

    public void SwitchCamera(LevelCameras camera)
    {
        activeCamera = camera;
        for (int i = 0; i < cameras.Length; i++)
        {
            // Activates the chosen camera and deactivates the other two.
            cameras[i].SetActive(i == (int)camera);
        }
    }

    public void DisableEnableActiveCamera(bool val)
    {
        GetActiveCameraScript().EnableCamera(val);
    }

    public void DramaticStart()
    {
        dramaticStart = true;
    }

    public void EndDramaticStart()
    {
        dramaticStart = false;
    }

    public void SetDistanceAndVelocity(float distance, float velocity)
    {
        distanceToOpponent = distance;
        speed = velocity;
    }

    public void WatchAtTheOpponentIfIsClose()
    {
        // Ensures at least half a second of watching, without shortening a longer watch already
        // running.
        watchOpponentTime = Mathf.Max(watchOpponentTime, 0.5f);
    }

    public void WatchAtOponent()
    {
        watchOpponentTime = 3;
    }

    /// <summary>
    /// Places the exterior camera behind the player, low and close on a dramatic start, or beside the
    /// leading opponent while watching it.
    /// </summary>
    public void UpdateCamera(float velocity, float acceleration, float distance)
    {
        SetDistanceAndVelocity(distance, velocity);
        // The watch time counts down by the frame time and never goes below 0.
        watchOpponentTime = Mathf.Max(0, watchOpponentTime - Time.deltaTime);
        Transform exterior = cameras[(int)LevelCameras.Exterior].transform;
        // A normal offset moves back with acceleration: at acceleration 5 the camera is 7 units
        // behind instead of 6.
        Vector3 offset = dramaticStart ? new Vector3(1.5f, 0.4f, -3) : new Vector3(0, 1.5f, -6 - acceleration * 0.2f);
        if (watchOpponentTime > 0)
        {
            // Watching the opponent replaces both other offsets.
            offset = new Vector3(-2, 1.2f, distanceToOpponent + 4);
        }
        exterior.position = car.transform.position + offset;
        // With a base of 60, speed 40 gives 62, and 72 while nitro is on.
        exterior.GetComponent<Camera>().fieldOfView = baseFov + speed / 20f + (nitroEffect ? 10 : 0);
    }

    public void StartNitroEffect()
    {
        SetNitroEffect(true);
    }

    public void StopNitroEffect()
    {
        SetNitroEffect(false);
    }

    private void SetNitroEffect(bool val)
    {
        nitroEffect = val;
        // Motion blur is optional, so a camera without it still gets the nitro widening.
        MotionBlur blur = cameras[(int)LevelCameras.Exterior].GetComponent<MotionBlur>();
        if (blur != null)
        {
            blur.enabled = val;
        }
    }

    public void ActivateCameraGlow(bool val)
    {
        foreach (GameObject cameraObject in cameras)
        {
            MKGlow glow = cameraObject.GetComponent<MKGlow>();
            if (glow != null)
            {
                glow.enabled = val;
            }
        }
    }
}

/// <summary>
/// Switches one level camera's rendering on or off.
/// </summary>
public class CameraController : MonoBehaviour
{
    public void EnableCamera(bool val)
    {
        GetComponent<Camera>().enabled = val;
    }
}
