/*
 * Serializable record of one finished race, keyed by race type, tier and race number, filled once
 * by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class CompletedRace
{
    public int tier;
    public RaceTypes raceType;
    public int raceNumber;

    public CompletedRace(RaceTypes raceType, int tier, int raceNumber)
    {
        this.raceType = raceType;
        this.tier = tier;
        this.raceNumber = raceNumber;
    }
}
