// Stand-in for UnityEngine's value types and static helpers (Vector2/3/4, Quaternion, Color, Gradient,
// Mathf, Random, Debug, Time, Application, LayerMask): only the members src/ and its host call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    }

    /// <summary>
    /// Only Euler angles are kept, in degrees 0..360: the scripts set and read rotations, never compose them.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(Degrees(x), Degrees(y), Degrees(z)) };
        }

        static float Degrees(float angle) => (angle % 360 + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            float max = Math.Max(rgbColor.r, Math.Max(rgbColor.g, rgbColor.b));
            float range = max - Math.Min(rgbColor.r, Math.Min(rgbColor.g, rgbColor.b));
            V = max;
            S = max > 0 ? range / max : 0;
            if (range == 0) H = 0;
            else if (max == rgbColor.r) H = ((rgbColor.g - rgbColor.b) / range + 6) % 6 / 6;
            else if (max == rgbColor.g) H = ((rgbColor.b - rgbColor.r) / range + 2) / 6;
            else H = ((rgbColor.r - rgbColor.g) / range + 4) / 6;
        }

        /// <summary>
        /// Hue wraps around 0..1; saturation and value are not clamped.
        /// </summary>
        public static Color HSVToRGB(float H, float S, float V)
        {
            float sector = (H - MathF.Floor(H)) * 6, chroma = V * S, m = V - chroma;
            float x = chroma * (1 - Math.Abs(sector % 2 - 1));
            var (r, g, b) = (int)sector switch
            {
                0 => (chroma, x, 0f),
                1 => (x, chroma, 0f),
                2 => (0f, chroma, x),
                3 => (0f, x, chroma),
                4 => (x, 0f, chroma),
                _ => (chroma, 0f, x),
            };
            return new Color(r + m, g + m, b + m);
        }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    /// <summary>
    /// Colour keys only, each with its alpha; blended linearly between keys and clamped at both ends.
    /// </summary>
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0) };

        public Color Evaluate(float time)
        {
            for (int i = 1; i < colorKeys.Length; i++)
            {
                if (time < colorKeys[i].time)
                {
                    GradientColorKey from = colorKeys[i - 1], to = colorKeys[i];
                    return Color.Lerp(from.color, to.color, (time - from.time) / (to.time - from.time));
                }
            }
            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// Draws from 0 up to but not including 1, unlike Unity's Random.value, whose range
        /// includes 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to the console, unlike Unity, which sends the message to its own log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        /// <summary>
        /// The length of every frame the host runs, in unscaled seconds.
        /// </summary>
        internal const float frameTime = 0.02f;

        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// A fixed 0.02 s times timeScale, so 0 while paused; Unity measures each frame instead.
        /// </summary>
        public static float deltaTime => frameTime * timeScale;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host: false stands for the editor's edit mode.
        /// </summary>
        public static bool isPlaying { get; set; } = true;

        public static event Action quitting;

        /// <summary>
        /// Only raises quitting here; Unity's Quit also shuts the player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

        /// <summary>
        /// Each name gets its own number the first time it is asked for.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets the next free number, the count of names known so far, with
            // Default as 0. Unity returns -1 for an unknown name instead.
            if (!layers.TryGetValue(layerName, out int layer))
            {
                layers[layerName] = layer = layers.Count;
            }
            return layer;
        }
    }
}
