// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems (Unity engine API).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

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
        public int fontSize = 14;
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
    public class Button : Selectable
    {
        public UnityEvent onClick = new();
    }

    /// <summary>On/off switch.</summary>
    public class Toggle : Selectable
    {
        public bool isOn;
    }

    /// <summary>Value slider.</summary>
    public class Slider : Selectable
    {
        public float value, minValue, maxValue = 1f;
    }

    /// <summary>Text entry field.</summary>
    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Parameterless event with listeners.</summary>
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke()
        {
            foreach (var c in calls.ToArray())
            {
                c();
            }
        }
    }

    /// <summary>One-argument event with listeners.</summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var c in calls.ToArray())
            {
                c(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>UI raycasts hit the target of the last Input.Press.</summary>
    public class EventSystem
    {
        public static EventSystem current { get; set; } = new();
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
