using System.Collections.Generic;

/// <summary>
/// A computer opponent: launches at its optimum and shifts at the optimum RPM of each gear. Its power
/// follows GameStatus.botUpgrades, in percent.
/// </summary>
public class Bot : GenericCar
{
    public override void InitializeCar(CarSettings settings, List<UpgradeMechanic> carUpgrade, FineTuning fineTuning, UpgradeVisual upgradeVisual = null)
    {
        base.InitializeCar(settings, carUpgrade, fineTuning, upgradeVisual);
        carEngine.powerMultiplier = 1 + GameManager.Instance.GameStatus.botUpgrades / 100f;
        accelerationPercent = carEngine.OptimumGearShift[0] / carEngine.MaxRPM;
    }

    public override void Update()
    {
        base.Update();
        if (driving && carEngine.RequireChange())
        {
            carEngine.ShiftGear(1);
        }
    }
}
