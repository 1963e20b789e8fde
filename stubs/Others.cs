// Stand-in for UnityEngine.SceneManagement/SocialPlatforms (Unity engine API) and third-party effects and ad service.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene.</summary>
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    /// <summary>Scene switching.</summary>
    public static class SceneManager
    {
        static string active = "";
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new() { name = active };
        public static void LoadScene(string sceneName)
        {
            foreach (var g in Engine.objects.ToArray())
            {
                if (g.transform.parent == null && !g.keep)
                {
                    Object.Destroy(g);
                }
            }
            active = sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
        internal static void Reset()
        {
            active = "";
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The signed-in user of a social platform.</summary>
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace MKGlowSystem
{
    /// <summary>Glow image effect; only enabled matters.</summary>
    public class MKGlow : UnityEngine.MonoBehaviour { }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Motion blur image effect.</summary>
    public class MotionBlur : UnityEngine.MonoBehaviour { }
}

/// <summary>Planar reflection effect; only enabled matters.</summary>
public class PlanarRealtimeReflection : UnityEngine.MonoBehaviour { }

/// <summary>Ad service; not rebuilt.</summary>
public class Advertisements
{
    public static Advertisements Instance { get; } = new();
    // No ad is available here and nothing can make one available.
    public bool IsInterstitialAvailable() => false;
    public void ShowInterstitial(UnityAction<bool> completeMethod) => completeMethod?.Invoke(false);
}
