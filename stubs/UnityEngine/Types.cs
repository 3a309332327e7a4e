// Stand-in for the Unity engine's value types and services that this game calls. No sound device
// exists here, so AudioSource prints the clip it would play.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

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

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public class Sprite : Object
    {
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return _random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class Animator : Component
    {
        private readonly System.Collections.Generic.Dictionary<int, bool> _bools = new System.Collections.Generic.Dictionary<int, bool>();

        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }

        public void SetBool(int id, bool value)
        {
            _bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return _bools.TryGetValue(StringToHash(name), out var value) && value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("(sound: " + clip.name + ")");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility writes public and [SerializeField] fields but no properties.
        /// System.Text.Json here writes public fields and public properties and skips private
        /// fields even when they are marked SerializeField.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Unity gives a per-application user data folder. This stub returns the current directory,
        /// so save files land beside the running process.
        /// </summary>
        public static string persistentDataPath => Directory.GetCurrentDirectory();
    }
}
