// Stand-in for Unity's UI, its events and its event system.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => new List<UnityAction>(listeners).ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Construction makes this the current event system in this stub, and nothing clears it;
        /// Unity sets current when an event system is enabled.
        /// </summary>
        public EventSystem()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}
