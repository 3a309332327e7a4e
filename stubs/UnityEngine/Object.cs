// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// MonoBehaviour): only the members this game calls, run by the stand-in loop in Engine.cs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original is Component component ? component.gameObject : original as GameObject;
            var clones = new Dictionary<Object, Object>();
            var clone = source.CloneTree(clones);
            foreach (var copy in clones.Values.OfType<Component>())
            {
                foreach (var field in Engine.Fields(copy.GetType()))
                {
                    if (field.GetValue(copy) is Object value && clones.TryGetValue(value, out var target))
                    {
                        field.SetValue(copy, target);
                    }
                }
            }

            Engine.Wake(clone);
            return (T)clones[original];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            var wasActive = activeInHierarchy;
            _active = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.Enable(this, value);
            }
        }

        /// <summary>
        /// A component added here gets no Awake or OnEnable, even on an active object after
        /// Engine.Load, unlike Unity, which calls both at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { name = name, gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> clones)
        {
            var clone = new GameObject(name) { _active = _active };
            clones[this] = clone;
            clones[transform] = clone.transform;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localEulerAngles = transform.localEulerAngles;
            clone.transform.localScale = transform.localScale;
            foreach (var component in Components.Skip(1))
            {
                var copy = (Component)component.Copy();
                copy.gameObject = clone;
                clone.Components.Add(copy);
                clones[component] = copy;
            }

            foreach (var child in transform.Children)
            {
                child.gameObject.CloneTree(clones).transform.SetParent(clone.transform);
            }

            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(gameObject, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject owner, List<T> found)
        {
            if (!owner.activeInHierarchy)
            {
                return;
            }

            found.AddRange(owner.Components.OfType<T>());
            foreach (var child in owner.transform.Children.ToList())
            {
                Collect(child.gameObject, found);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// World position is the sum of the local positions up the chain and ignores rotation and
        /// scale, unlike Unity's Transform, which applies both.
        /// </summary>
        public Vector3 position => _parent == null ? localPosition : _parent.position + localPosition;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent)
        {
            _parent?.Children.Remove(this);
            _parent = newParent;
            newParent?.Children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// This stub starts the routine even on an inactive object, unlike Unity, which refuses and
        /// logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this, Routine = routine };
            Engine.Coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            Engine.Coroutines.RemoveAll(c => c.Owner == this);
        }

        internal void Send(string message)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal double ResumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }
}
