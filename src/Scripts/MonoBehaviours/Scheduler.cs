/*
 * Keeps a single persistent Scheduler that runs App.Init once and then ticks Timer, ND.Coroutine
 * and SceneM every frame, unless it was created lazily through Instance.
 */
using System;
using ND;
using UnityEngine;

namespace RalvoRo
{
    public class Scheduler : MonoBehaviour
    {
        public bool ac;

        private static Scheduler _gInstance;
        private static bool lazyCreated;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);

            if (_gInstance == null)
            {
                _gInstance = this;
            }
            else
            {
                // A later Scheduler destroys its own GameObject, so only the first one ticks.
                Destroy(gameObject);
                return;
            }

            if (lazyCreated)
            {
                return;
            }

            SceneM.LinkScheduler(gameObject);
            App.Init();
        }

        public static Scheduler Instance
        {
            get
            {
                if (_gInstance == null)
                {
                    // Awake runs inside AddComponent with this flag already set, so this object
                    // skips linking, App.Init and every Update.
                    lazyCreated = true;
                    _gInstance = new GameObject("Scheduler").AddComponent<Scheduler>();
                }

                return _gInstance;
            }
        }

        private void Update()
        {
            if (lazyCreated)
            {
                return;
            }

            try
            {
                Timer.Update();
                ND.Coroutine.Update();
                SceneM.Update(UnityEngine.Time.deltaTime);
            }
            catch (Exception e)
            {
                // Only the message is logged; the remaining updates of this frame are skipped.
                U3DUtil.LogAppError(e.Message);
            }
        }
    }
}
