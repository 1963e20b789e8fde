// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems (Unity engine API).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A 2D image asset.</summary>
    public class Sprite : Object { }
}

namespace UnityEngine.UI
{
    /// <summary>Base of drawn UI elements.</summary>
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    /// <summary>UI label.</summary>
    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>UI image.</summary>
    public class Image : Graphic
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    /// <summary>Base of interactive UI elements.</summary>
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    /// <summary>Clickable button.</summary>
    public class Button : Selectable { }

    /// <summary>On/off switch.</summary>
    public class Toggle : Selectable
    {
        public bool isOn;
    }

    /// <summary>Value slider.</summary>
    public class Slider : Selectable
    {
        public float value;
    }

    /// <summary>Text entry field.</summary>
    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}

namespace UnityEngine.EventSystems
{
    /// <summary>UI raycasts hit the target of the last Input.Press.</summary>
    public class EventSystem
    {
        public static EventSystem current { get; } = new();
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (IsPointerOverGameObject())
            {
                raycastResults.Add(new RaycastResult { gameObject = Input.target });
            }
        }
        public bool IsPointerOverGameObject() => Input.target != null && Input.target.activeInHierarchy;
    }

    /// <summary>Pointer event data.</summary>
    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    /// <summary>One UI raycast hit.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
