// Stand-in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // One scene: nothing to keep.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Runs at once and only deactivates the object and fires OnDestroy, while Unity defers
        /// destruction to the end of the frame.
        /// </summary>
        public static void Destroy(GameObject target)
        {
            target.SetActive(false);
            foreach (var behaviour in MonoBehaviour.Live.FindAll(x => x.gameObject == target))
            {
                MonoBehaviour.Live.Remove(behaviour);
                MonoBehaviour.Call(behaviour, "OnDestroy");
            }
        }
    }

    public class GameObject : Object
    {
        public string name;
        public readonly Transform transform = new();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) => this.name = name;
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { gameObject = this };
            MonoBehaviour.Live.Add(component);
            // Only Awake runs here. Unity also runs OnEnable and, before the first Update, Start.
            MonoBehaviour.Call(component, "Awake");
            return component;
        }
    }

    public class Transform
    {
        public Transform parent;
        public Vector3 position;
        public Quaternion localRotation;
    }

    public record struct Vector3(float x, float y, float z);

    public record struct Quaternion(float x, float y, float z, float w);

    public class WaitForEndOfFrame { }

    public class SerializeFieldAttribute : Attribute { }

    public static class Time
    {
        // Only SceneM.Update reads it; it moves nothing.
        public static float deltaTime => 0;
    }

    public class MonoBehaviour : Object
    {
        internal static readonly List<MonoBehaviour> Live = new();
        private static readonly List<IEnumerator> coroutines = new();

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public void StartCoroutine(IEnumerator routine) => coroutines.Add(Run(routine));

        // A yielded IEnumerator runs nested; other yields wait a frame.
        private static IEnumerator Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                var steps = routine.Current is IEnumerator nested ? Run(nested) : new object[1].GetEnumerator();
                while (steps.MoveNext())
                {
                    yield return null;
                }
            }
        }

        public static void PlayFrame()
        {
            foreach (var behaviour in Live.ToArray())
            {
                Call(behaviour, "Update");
            }
            foreach (var routine in coroutines.ToArray())
            {
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
        }

        /// <summary>
        /// Only non-public methods are found, whereas Unity calls these messages whatever their
        /// access.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }
}
