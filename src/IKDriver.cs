using UnityEngine;

/// <summary>
/// The driver's body: hands on the wheel points, a hand move to the gear stick for each shift, and
/// the driver's animations.
/// </summary>
public class IKDriver : MonoBehaviour
{
    public float timeForShift = 0.15f;
    public bool shift;
    public Transform[] wheelPoints;
    private float shiftTimer;

    public void SetupPoints(Transform[] points)
    {
        wheelPoints = points;
    }

    void Update()
    {
        if (shift)
        {
            shiftTimer += Time.deltaTime;
            if (shiftTimer >= timeForShift)
            {
                shiftTimer = 0;
                shift = false;
            }
        }
    }

    public void DriverAnimation(DriverAnimations animation)
    {
        GetComponent<Animator>().SetTrigger(animation.ToString());
    }
}
