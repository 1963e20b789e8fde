// Stand-in for UnityEngine rendering, audio and animation (Unity engine API); no device, they only keep state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader, known by name only.</summary>
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader carrying the given name, unlike Unity, which returns null
        /// when no shader has that name.
        /// </summary>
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
        public Material sharedMaterial;
        [NonSerialized] Material own;
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial != own)
                {
                    // The copy keeps the source name unchanged, unlike Unity, which appends "
                    // (Instance)" to the name of the material it creates.
                    own = sharedMaterial = new Material(sharedMaterial);
                }
                return sharedMaterial;
            }
        }
    }
    /// <summary>Renderer of a mesh.</summary>
    public class MeshRenderer : Renderer { }

    /// <summary>A camera.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    /// <summary>3D text.</summary>
    public class TextMesh : Component
    {
        public string text;
    }

    /// <summary>Immediate-mode GUI style.</summary>
    public class GUIStyle { }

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
        void Update()
        {
            // Playback ends after clip.length of unscaled time whatever pitch is, unlike Unity,
            // where pitch changes playback speed.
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
        }
        /// <summary>
        /// Both ignore their arguments, unlike Unity, which stores the parameter values for
        /// transitions to read.
        /// </summary>
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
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
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
