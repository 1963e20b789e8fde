/*
 * Serializable pair of an upgrade type and its value, set once through the constructor.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeValues
{
    public UpgradeType type;
    public float upgradeValue;

    public UpgradeValues(UpgradeType _type, float _upgradeValue)
    {
        this.type = _type;
        this.upgradeValue = _upgradeValue;
    }
}
