/*
 * Reads the left mouse button or a touch once per frame and passes it on through static events. On
 * a press, the event system's topmost hit becomes the pressed object and onButtonDown fires. If
 * nothing is hit, onScreenTouch gets the screen position, but only while an input camera is set.
 * On release, onButtonUp fires for the object that was pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns the pointer into game input: presses and releases of interactable UI buttons, and touches
/// on the open screen while an input camera is set.
/// </summary>
public class UserInputManager : MonoBehaviour
{
    public delegate void ScreenTouch(Vector2 position);
    public static event ScreenTouch onScreenTouch;
    public delegate void ButtonAction(GameObject button);
    public static event ButtonAction onButtonDown;
    public static event ButtonAction onButtonUp;

    /// <summary>
    /// Static and shared by every instance; it works only as an on/off switch for screen touches
    /// and is never used to cast rays.
    /// </summary>
    private static Camera inputCamera;
    private GameObject pressedButton;

    public static void SetInputCamera(Camera camera)
    {
        inputCamera = camera;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, hits);
            if (hits.Count > 0)
            {
                // hits[0] is the topmost result that the event system's raycasters found.
                Button button = hits[0].gameObject.GetComponent<Button>();
                // Objects with no Button count as presses too, while a press on a disabled Button
                // fires no event at all, not even a screen touch.
                if (button == null || button.interactable)
                {
                    pressedButton = hits[0].gameObject;
                    if (onButtonDown != null)
                    {
                        onButtonDown(pressedButton);
                    }
                }
            }
            else if (inputCamera != null && onScreenTouch != null)
            {
                onScreenTouch(Input.mousePosition);
            }
        }

        // The release goes to the pressed object even when the pointer has moved off it, and it
        // never fires without a matching press.
        if (Input.GetMouseButtonUp(0) && pressedButton != null)
        {
            GameObject released = pressedButton;
            // Cleared before the event is raised, so a release is reported only once.
            pressedButton = null;
            if (onButtonUp != null)
            {
                onButtonUp(released);
            }
        }
    }
}
