// Stand-in for Unity's UI, events, scene management and audio mixer (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.SceneManagement, UnityEngine.Audio), for TextMeshPro (TMPro)
// and for the Input System (UnityEngine.InputSystem). Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Slider : MonoBehaviour
    {
        private float minimum, current;

        public float maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue
        {
            get => minimum;
            set
            {
                minimum = value;
                this.value = current;
            }
        }

        /// <summary>Kept between minValue and maxValue; a change is sent to onValueChanged.</summary>
        public float value
        {
            get => current;
            set
            {
                var clamped = Mathf.Clamp(value, minimum, maxValue);
                if (clamped == current) return;
                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene that the host registered under that name is built at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>While enabled, the Move input that the host holds reaches OnMove of its game object's components.</summary>
    public class PlayerInput : MonoBehaviour
    {
    }

    public class InputValue
    {
        private readonly object value;

        internal InputValue(object value) => this.value = value;

        public TValue Get<TValue>() => (TValue)value;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
