using UnityEngine;

/// <summary>
/// Level bought of one mechanic upgrade.
/// </summary>
[System.Serializable]
public class UpgradeMechanic
{
    public UpgradeType type;
    public int UpgradeNumber { get; set; }

    public UpgradeMechanic(UpgradeType _type, int _upgradeNumber)
    {
        this.type = _type;
        this.UpgradeNumber = _upgradeNumber;
    }
}

/// <summary>
/// Multipliers the player tunes: gearing (final drive), engine power and tyre grip.
/// </summary>
[System.Serializable]
public class FineTuning
{
    public float gearing;
    public float power;
    public float grip;

    public FineTuning(float _gearing, float _power, float _grip)
    {
        this.gearing = _gearing;
        this.power = _power;
        this.grip = _grip;
    }
}

/// <summary>
/// Look bought for a car: its body paint.
/// </summary>
[System.Serializable]
public class UpgradeVisual
{
    public Color bodyColor = Color.white;
}

/// <summary>
/// The car a real opponent raced with, sent over for an online race.
/// </summary>
[System.Serializable]
public class OponentCar
{
    public int tier = 1;
    public UpgradeVisual upgradeVisual;
    public System.Collections.Generic.List<UpgradeMechanic> upgradeMechanic = new System.Collections.Generic.List<UpgradeMechanic>();
    public FineTuning fineTuning = new FineTuning(1, 1, 1);
}
