using UnityEngine;

/// <summary>
/// Base of the game's interfaces: button presses reach PerformClickActions by button name, and the
/// device's back key reaches BackButtonPresssed once until EnableButtons.
/// </summary>
public class GenericInterfaceController : MonoBehaviour
{
    public bool backButtonPressed;

    protected GameStatusTracker GameStatus
    {
        get { return GameManager.Instance.GameStatus; }
    }

    protected SoundLoaderManager SoundLoader
    {
        get { return GameManager.Instance.SoundLoader; }
    }

    protected AssetsLoaderManager AssetsLoader
    {
        get { return GameManager.Instance.AssetsLoader; }
    }

    public virtual void Start()
    {
        UserInputManager.onButtonDown += PerformClickActions;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !backButtonPressed)
        {
            BackButtonPresssed();
        }
    }

    /// <summary>
    /// Called when a popup opened by this interface closes.
    /// </summary>
    public virtual void EnableButtons()
    {
    }

    public virtual void BackButtonPresssed()
    {
        backButtonPressed = true;
    }

    public virtual void PerformClickActions(GameObject button)
    {
    }

    public virtual void OnDestroy()
    {
        UserInputManager.onButtonDown -= PerformClickActions;
    }
}
