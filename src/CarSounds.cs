/*
 * Per-car audio asset created from the Properties/CarSounds menu. PlayerCar copies its clips and
 * its engine-loop pitch and volume limits when the car is initialized.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Sounds", menuName = "Properties/CarSounds", order = 1)]
public class CarSounds : ScriptableObject {

	public AudioClip startEngine;
	public AudioClip loopEngineHigh;
	public AudioClip loopEngineLow;
	public AudioClip skid;
	public AudioClip gearShift;
	public AudioClip shiftPerfect;
	public AudioClip shiftLate;
	public AudioClip nitro;
	public AudioClip finishSound;
	public AudioClip revSound;
		
	/// <summary>
	/// Defaults that PlayerCar copies in InitializeSound. EngineLoopSound scales the max pitches
	/// and min volumes by the engine RPM.
	/// </summary>
	public float minPitchLoopEngineHigh = 0.7f;
    public float maxPitchLoopEngineHigh = 1.2f;
    public float minPitchLoopEngineLow = 1f;
    public float maxPitchLoopEngineLow = 1.4f;
    public float minVolumeLoopEngineHigh = 0.7f;
    public float minVolumeLoopEngineLow = 0.6f;
	public float secondToHighPartRevSound = 0.36f;
}
