// Working replacement of the Valratra library's design patterns used by this game: the
// scene-wide singleton behaviour and the object pool.
using System.Collections.Generic;
using UnityEngine;

namespace Valratra.DesignPatterns
{
    public class SingletonMonobehaviour<T> : MonoBehaviour where T : SingletonMonobehaviour<T>
    {
        private static T _instance;

        public static T Instance => _instance ?? (_instance = FindObjectOfType<T>());

        protected virtual void Awake()
        {
            _instance = (T)this;
        }
    }

    public class Pool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly Stack<T> _released = new Stack<T>();

        public Pool(T prefab)
        {
            _prefab = prefab;
        }

        public T Get()
        {
            return _released.Count > 0 ? _released.Pop() : Object.Instantiate(_prefab);
        }

        public void Release(T item)
        {
            item.gameObject.SetActive(false);
            _released.Push(item);
        }
    }
}
