/*
 * Sets up the remote player's car through the shared GenericCar setup, then hides its interior and
 * turns off its nitro and dust particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerOpponent : GenericCar {

    public override void InitializeCar(CarSettings settings, List<UpgradeMechanic> carUpgrade, FineTuning fineTuning, UpgradeVisual upgradeVisual)
    {
        base.InitializeCar(settings, carUpgrade, fineTuning, upgradeVisual);
        settings.interior.SetActive(false);
        NitroParticle(false);
        DustParticle(false);
    }    
}
