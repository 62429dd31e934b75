// Stand-in for the ND framework.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ND
{
    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }

    public static class U3DUtil
    {
        public static void LogAppInfo(string message) => Console.WriteLine(message);
        public static void LogAppError(string message) => Console.Error.WriteLine(message);
    }

    // No scene or timer is ever set.
    public static class SceneM
    {
        public static void LinkScheduler(GameObject scheduler) { }
        public static void Update(float deltaTime) { }
    }

    public static class Timer
    {
        public static void Update() { }
    }

    public static class Coroutine
    {
        internal static readonly List<Action> Due = new();

        public static void Update()
        {
            foreach (var step in Due.ToArray())
            {
                Due.Remove(step);
                step();
            }
        }
    }

    public static class NDLoad
    {
        // A bundle is a file at path; a later tick hands over its asset, or null.
        public static void LoadPrefabAsync<T>(string path, string assetName, Action<GameObject> callback) =>
            Coroutine.Due.Add(() => callback(File.Exists(path) ? new GameObject(assetName) : null));

        public static GameObject Instantiate(GameObject prefab, Transform parent) =>
            prefab == null ? null : new GameObject(prefab.name) { transform = { parent = parent } };
    }
}
