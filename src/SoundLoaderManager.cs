using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds on audio sources of the GameManager's object, at the settings' volume.
/// </summary>
public class SoundLoaderManager : MonoBehaviour
{
    private List<AudioSource> fxSources = new List<AudioSource>();
    private AudioSource loopSource;

    public float MasterVolume
    {
        get { return GameManager.Instance.SettingsManager.SoundVolume; }
    }

    /// <summary>
    /// Gives the sound its own source and starts it.
    /// </summary>
    public void AddSpecialSound(SpecialSounds sound, bool loop)
    {
        sound.source = gameObject.AddComponent<AudioSource>();
        sound.source.clip = sound.clip;
        sound.source.loop = loop;
        sound.manager = this;
        sound.SetVolume(1);
        sound.PlaySound();
    }

    public void AddFxSound(AudioClip clip, bool loop = false)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource source = fxSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            fxSources.Add(source);
        }
        source.clip = clip;
        source.loop = loop;
        source.volume = MasterVolume;
        source.Play();
    }

    public void AddFxSound(SoundNames sound)
    {
        AddFxSound(Resources.Load<AudioClip>("Sounds/" + sound));
    }

    /// <summary>
    /// Plays music on the one loop source; stopPrevious ends what it played before.
    /// </summary>
    public void AddLoopSound(SoundNames sound, bool stopPrevious, bool loop)
    {
        if (loopSource == null)
        {
            loopSource = gameObject.AddComponent<AudioSource>();
        }
        if (stopPrevious)
        {
            loopSource.Stop();
        }
        loopSource.clip = Resources.Load<AudioClip>("Sounds/" + sound);
        loopSource.loop = loop;
        loopSource.volume = MasterVolume;
        loopSource.Play();
    }
}

/// <summary>
/// A sound the caller controls: its own source, volume and pitch.
/// </summary>
public class SpecialSounds
{
    public AudioClip clip;
    public AudioSource source;
    public SoundLoaderManager manager;
    private float volume = 1;

    /// <summary>
    /// The second clip is not played; callers pass null.
    /// </summary>
    public SpecialSounds(AudioClip _clip, AudioClip _secondClip = null)
    {
        this.clip = _clip;
    }

    public void PlaySound()
    {
        source.Play();
    }

    public void StopSound()
    {
        source.Stop();
    }

    public bool IsPlaying()
    {
        return source.isPlaying;
    }

    public void SetVolume(float value)
    {
        volume = value;
        source.volume = value * manager.MasterVolume;
    }

    public float GetVolume()
    {
        return volume;
    }

    public void SetPitch(float value)
    {
        source.pitch = value;
    }
}
