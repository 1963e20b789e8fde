// Stand-in for UnityEngine rendering, audio and animation (Unity engine API); no device, they only keep state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A shader, known by name only.</summary>
    public class Shader : Object
    {
        public static Shader Find(string name) => new() { name = name };
    }

    /// <summary>Rendering material: shader and main color.</summary>
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }
    }

    /// <summary>Draws an object; material copies sharedMaterial on first access.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material own;
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial != own)
                {
                    own = sharedMaterial = new Material(sharedMaterial);
                }
                return sharedMaterial;
            }
            set => own = sharedMaterial = value;
        }
    }
    /// <summary>Renderer of a mesh.</summary>
    public class MeshRenderer : Renderer { }

    /// <summary>A camera; main = first enabled one.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main => (Camera)Engine.Scene().SelectMany(g => g.comps).FirstOrDefault(c => c is Camera k && k.enabled);
    }

    /// <summary>3D text.</summary>
    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    /// <summary>Immediate-mode GUI style.</summary>
    public class GUIStyle
    {
        public int fontSize;
    }

    /// <summary>Sound data; only its length matters here.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays clips; non-looping ones stop after clip.length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f, pitch = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float start;
        public bool isPlaying => playing;
        public void Play()
        {
            playing = true;
            start = Time.unscaledTime;
        }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) { }
        void Update()
        {
            if (playing && !loop && Time.unscaledTime - start + 1e-4f >= (clip != null ? clip.length : 0f))
            {
                playing = false;
            }
        }
    }

    /// <summary>State machine driven by host-set triggerStates.</summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, string> triggerStates = new();
        public float stateLength = 0.5f;
        public List<StateMachineBehaviour> behaviours = new();
        public string lastTrigger, currentState;
        [NonSerialized] float elapsed;
        [NonSerialized] readonly Dictionary<string, object> values = new();

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            if (!triggerStates.TryGetValue(name, out var s))
            {
                return;
            }
            if (currentState != null)
            {
                Exit();
            }
            currentState = s;
            elapsed = 0f;
            foreach (var b in behaviours.ToArray())
            {
                b.OnStateEnter(this, new AnimatorStateInfo(s), 0);
            }
        }
        public void ResetTrigger(string name) { }
        public void SetInteger(string name, int value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetBool(string name, bool value) => values[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public float GetFloat(string name) => Get<float>(name);
        public bool GetBool(string name) => Get<bool>(name);
        T Get<T>(string name) => values.TryGetValue(name, out var v) && v is T x ? x : default;
        void Update()
        {
            if (currentState != null && (elapsed += Time.unscaledDeltaTime) + 1e-4f >= stateLength)
            {
                Exit();
            }
        }
        void Exit()
        {
            var s = currentState;
            currentState = null;
            foreach (var b in behaviours.ToArray())
            {
                b.OnStateExit(this, new AnimatorStateInfo(s), 0);
            }
        }
    }

    /// <summary>Information about an animator state.</summary>
    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(string name) { this.name = name; }
        public string name { get; }
        public bool IsName(string name) => name == this.name;
    }

    /// <summary>Script attached to animator states.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
