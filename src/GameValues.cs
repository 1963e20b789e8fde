/*
 * Holds default game settings values in a form Unity can serialize.
 */
using UnityEngine;

[System.Serializable]
public class GameValues
{
    public double version = 0f;
    public int totalCoins = 0;
    public bool showVideo = true;
    public float musicVolume = 1f;
    public string randomText = "Random Text";
}
