// Stand-in for Unity's UI package and event system, not the package: images, sliders, toggles and
// buttons that hold their values and call their listeners, with nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> calls = new List<Action>();

        public void AddListener(Action call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> calls = new List<Action<T>>();

        public void AddListener(Action<T> call) => calls.Add(call);

        public void Invoke(T arg)
        {
            foreach (var call in calls.ToArray())
            {
                call(arg);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>
    /// The value stays within 0..1; listeners hear only a change.
    /// </summary>
    public class Slider : Behaviour
    {
        private float current;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get { return current; }
            set
            {
                var next = Mathf.Clamp(value, 0f, 1f);
                if (next != current)
                {
                    current = next;
                    onValueChanged.Invoke(next);
                }
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    /// <summary>
    /// Turning one toggle of a group on turns the others off; listeners hear only a change.
    /// </summary>
    public class Toggle : Behaviour
    {
        private bool on;
        private ToggleGroup toggleGroup;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup = value;
                value.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (value == on)
                {
                    return;
                }
                on = value;
                if (value && toggleGroup != null)
                {
                    foreach (var other in toggleGroup.toggles.ToArray())
                    {
                        if (other != this)
                        {
                            other.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The enabled one is current; pressing Submit clicks the selected button while it is shown.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private GameObject selected;

        public static EventSystem current { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        private void Update()
        {
            if (Input.GetButtonDown("Submit") && selected != null && selected.activeInHierarchy)
            {
                selected.GetComponent<Button>()?.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Calls its listeners when the pointer enters the object.
    /// </summary>
    public class EventTrigger : Behaviour
    {
        public UnityEvent pointerEnter { get; } = new UnityEvent();
    }
}
