using UnityEngine;

/// <summary>
/// The car's paint shaders for the quality setting, and its reflection probe on high quality.
/// </summary>
public class CarQuality : MonoBehaviour
{
    private Transform reflectionHolder;
    private bool reflections;

    public void Initialize(Material bodyMaterial, Material windowsMaterial, Transform reflectionCameraHolder)
    {
        reflections = GameManager.Instance.SettingsManager.QualityLevel == QualityLevel.High;
        Shader shader = Shader.Find(reflections ? "Reflective/Specular" : "Mobile/Diffuse");
        bodyMaterial.shader = shader;
        windowsMaterial.shader = shader;
        reflectionHolder = reflectionCameraHolder;
        reflectionHolder.gameObject.SetActive(reflections);
    }

    /// <summary>
    /// Keeps the reflection probe at the car as it drives.
    /// </summary>
    public void UpdateCubeMap()
    {
        if (reflections)
        {
            reflectionHolder.position = transform.position;
        }
    }
}
