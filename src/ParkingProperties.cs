/*
 * Holds the parking scene's car anchor and glow effect, and passes the end of the intro tutorial
 * on to LevelManager.
 */
using UnityEngine;

public class ParkingProperties : MonoBehaviour {

    [SerializeField] public Transform carHolder;
    [SerializeField] public MKGlowSystem.MKGlow glow;

    public void IntroTutorialFinish()
    {
        LevelManager.Instance.TutorialIntroDone();        
    }
}
