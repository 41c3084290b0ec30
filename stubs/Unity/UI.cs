// Stand-in for the Unity engine's events and UI (UnityEngine.Events, UnityEngine.UI): listeners,
// canvases, texts and the controls the game reads. Nothing is drawn; the start clicks, toggles and
// types through the same members a touch would reach.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) { calls.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in calls.ToArray()) c(arg0, arg1); }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float referencePixelsPerUnit = 100f;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    /// <summary>
    /// Setting isOn fires onValueChanged when the value changes. In a group, turning one on first
    /// turns the others off, with their events.
    /// </summary>
    public class Toggle : Selectable
    {
        bool _isOn;
        ToggleGroup _group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null) _group.toggles.Remove(this);
                _group = value;
                if (_group != null) _group.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                if (value && _group != null)
                    foreach (Toggle other in _group.toggles.ToArray())
                        if (other != this)
                            other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// A value set is kept within minValue..maxValue; onValueChanged fires when the value changes.
    /// </summary>
    public class Slider : Selectable
    {
        float _value;
        public float minValue;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return _value; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (_value == value)
                    return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public Transform content;
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }
}
