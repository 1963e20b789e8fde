/*
 * Serializable settings record holding volume, the mirror and notification switches, the unit
 * system, the default resolution, graphics quality and language, each filled once by the
 * constructor. Quality groups the graphics options: anti-aliasing, shadows, and separate quality
 * and resolution levels. SettingsProperties holds Quality by reference, so whatever Quality object
 * is passed in is the one it keeps.
 */
using UnityEngine;

[System.Serializable]
public class SettingsProperties
{
    public float soundVolume;
    public bool mirror;
    public bool notification;
    public Metrics metric;
    public DeviceResolution defaultDeviceResolution;
    public Quality quality;
    public SuportedLanguages language;

    public SettingsProperties(float _soundVolume, bool _mirror, bool _notification, Metrics _metric, DeviceResolution _defaultDeviceResolution, Quality _quality, SuportedLanguages _language)
    {
        this.soundVolume = _soundVolume;
        this.mirror = _mirror;
        this.notification = _notification;
        this.metric = _metric;
        this.defaultDeviceResolution = _defaultDeviceResolution;
        this.quality = _quality;
        this.language = _language;
    }
}

[System.Serializable]
public class Quality
{
    public bool antiAliasing;
    public bool shadows;
    public QualityLevel qualityLevel;
    public QualityLevel resolutionLevel;

    public Quality(bool _antiAliasing, bool _shadows, QualityLevel _qualityLevel, QualityLevel _resolutionLevel)
    {
        this.antiAliasing = _antiAliasing;
        this.shadows = _shadows;
        this.qualityLevel = _qualityLevel;
        this.resolutionLevel = _resolutionLevel;
    }
}
