// Stand-in for Unity's packages that the scripts use: the Input System (UnityEngine.InputSystem), URP's
// volume overrides (UnityEngine.Rendering, UnityEngine.Rendering.Universal), TextMeshPro (TMPro) and
// Cinemachine. They hold values only; nothing reads devices or renders.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled, Waiting, Started, Performed, Canceled
    }

    public class InputAction
    {
        float value;

        public T ReadValue<T>() where T : struct => (T)(object)value;

        public struct CallbackContext
        {
            /// <summary>
            /// Built by the host, as the Input System would for one phase of an action and its value.
            /// </summary>
            public CallbackContext(InputActionPhase phase, float value = 0)
            {
                this.phase = phase;
                action = new InputAction { value = value };
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool canceled => phase == InputActionPhase.Canceled;
        }
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeManager
    {
        public static VolumeManager instance { get; } = new VolumeManager();

        /// <summary>
        /// Null until the render pipeline builds it; the host sets it.
        /// </summary>
        public VolumeStack stack { get; set; }
    }

    /// <summary>
    /// One component of each type, made the first time it is asked for.
    /// </summary>
    public class VolumeStack
    {
        readonly Dictionary<Type, VolumeComponent> components = new Dictionary<Type, VolumeComponent>();

        public T GetComponent<T>() where T : VolumeComponent, new()
        {
            if (!components.TryGetValue(typeof(T), out var component))
            {
                components[typeof(T)] = component = new T();
            }
            return (T)component;
        }
    }

    public class VolumeComponent : ScriptableObject { }

    public class ClampedFloatParameter
    {
        public readonly float value;

        public ClampedFloatParameter(float value, float min, float max)
        {
            this.value = Math.Clamp(value, min, max);
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1);
    }

    public class FilmGrain : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : UnityEngine.Component
    {
        public UnityEngine.Transform Follow, LookAt;
    }
}
