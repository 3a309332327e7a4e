// Stand-in for the Unity engine's player loop: the host loads the scene once its objects and
// fields are set, runs frames and quits; the engine sends the messages Unity sends.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly HashSet<MonoBehaviour> Awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> Started = new HashSet<MonoBehaviour>();
        private static bool _loaded;
        private static double _time;

        public static void Load()
        {
            _loaded = true;
            foreach (var root in Objects.Where(o => o.transform.parent == null).ToList())
            {
                Wake(root);
            }
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            _time += deltaTime;
            var waiting = Coroutines.ToList();
            var behaviours = Behaviours().ToList();
            foreach (var behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy && Started.Add(b)))
            {
                behaviour.Send("Start");
            }

            foreach (var behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy))
            {
                behaviour.Send("Update");
            }

            foreach (var coroutine in waiting.Where(c => Coroutines.Contains(c) && _time >= c.ResumeAt - 1e-6))
            {
                Step(coroutine);
            }
        }

        public static void Quit()
        {
            foreach (var behaviour in Behaviours().ToList())
            {
                behaviour.Send("OnApplicationQuit");
            }

            Objects.Clear();
            Coroutines.Clear();
            Awoken.Clear();
            Started.Clear();
            _loaded = false;
        }

        internal static void Wake(GameObject root)
        {
            if (_loaded && root.activeInHierarchy)
            {
                Enable(root, true);
            }
        }

        internal static void Enable(GameObject owner, bool enable)
        {
            if (!_loaded)
            {
                return;
            }

            // Every MonoBehaviour gets OnEnable and OnDisable here, since this stub has no
            // per-component enabled flag; Unity sends them only to enabled components.
            foreach (var behaviour in owner.Components.OfType<MonoBehaviour>().ToList())
            {
                if (enable && Awoken.Add(behaviour))
                {
                    behaviour.Send("Awake");
                }

                behaviour.Send(enable ? "OnEnable" : "OnDisable");
                if (!enable)
                {
                    behaviour.StopAllCoroutines();
                }
            }

            foreach (var child in owner.transform.Children.ToList().Where(c => c.gameObject.activeSelf))
            {
                Enable(child.gameObject, enable);
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            if (coroutine.Routine.MoveNext())
            {
                coroutine.ResumeAt = _time + (coroutine.Routine.Current is WaitForSeconds wait ? wait.Seconds : 0);
            }
            else
            {
                Coroutines.Remove(coroutine);
            }
        }

        internal static IEnumerable<FieldInfo> Fields(System.Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<MonoBehaviour>();
        }
    }
}
