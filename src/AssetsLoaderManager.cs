using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads popups over the current interface, and scenes with their interface.
/// </summary>
public class AssetsLoaderManager
{
    public delegate void InterfaceWasLoaded();
    public static event InterfaceWasLoaded onInterfaceWasLoaded;

    public GameObject currentInterface;

    public static void TriggerInterfaceWasLoadedEvent()
    {
        if (onInterfaceWasLoaded != null)
        {
            onInterfaceWasLoaded();
        }
    }

    /// <summary>
    /// Opens the popup Popups/popupName beside the interface that asked for it.
    /// </summary>
    public GameObject Load(string popupName, GenericInterfaceController caller)
    {
        GameObject popup = Object.Instantiate(Resources.Load<GameObject>("Popups/" + popupName));
        popup.name = popupName;
        popup.transform.SetParent(caller.transform.parent, false);
        return popup;
    }

    public void Load(string sceneName, string interfaceName)
    {
        SceneManager.LoadScene(sceneName);
        currentInterface = Object.Instantiate(Resources.Load<GameObject>("Interfaces/" + interfaceName));
        currentInterface.name = interfaceName;
    }
}
