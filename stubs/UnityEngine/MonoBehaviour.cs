// Plain stand-in for the game engine (not available here): script life (Awake, OnEnable, Start,
// Update, OnDisable, OnDestroy), coroutines advanced once a frame, and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private bool _started;
        private readonly List<IEnumerator> _coroutines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Runs to its first yield at once, as the engine does.
            if (Step(routine))
                _coroutines.Add(routine);
            return new Coroutine();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            _coroutines.Remove(routine);
        }

        internal void Invoke(string method)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (info != null)
                {
                    // As the engine does, a failing script is logged and the frame goes on.
                    try
                    {
                        info.Invoke(this, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                    return;
                }
            }
        }

        internal override void Awaken()
        {
            if (awakened)
            {
                if (enabled)
                    Invoke("OnEnable");
                return;
            }
            base.Awaken();
            Invoke("Awake");
            if (!destroyed && enabled && gameObject.activeInHierarchy)
                Invoke("OnEnable");
        }

        internal void Disabled()
        {
            if (awakened && enabled)
                Invoke("OnDisable");
        }

        internal override void DestroyComponent()
        {
            if (destroyed)
                return;
            if (gameObject.activeInHierarchy)
                Disabled();
            base.DestroyComponent();
            if (awakened)
                Invoke("OnDestroy");
            _coroutines.Clear();
        }

        private bool Running => !destroyed && awakened && enabled && gameObject.activeInHierarchy;

        /// <summary>
        /// Start runs once, in the frame's first pass, before any script's Update.
        /// </summary>
        internal void StartIfNew()
        {
            if (Running && !_started)
            {
                _started = true;
                Invoke("Start");
            }
        }

        internal void Frame()
        {
            if (!Running || !_started)
                return;
            Invoke("Update");
            foreach (var routine in _coroutines.ToList())
            {
                try
                {
                    if (_coroutines.Contains(routine) && !Step(routine))
                        _coroutines.Remove(routine);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    _coroutines.Remove(routine);
                }
            }
        }

        /// <summary>
        /// Advances a coroutine unless what it waits for is still pending; false once it ended.
        /// </summary>
        private static bool Step(IEnumerator routine)
        {
            switch (routine.Current)
            {
                case WaitForSeconds wait when wait.Until > Engine.Clock.Elapsed.TotalSeconds:
                    return true;
                case IEnumerator nested when Step(nested):
                    return true;
            }
            if (!routine.MoveNext())
                return false;
            if (routine.Current is WaitForSeconds started)
                started.Until = Engine.Clock.Elapsed.TotalSeconds + started.Seconds;
            return true;
        }
    }

    public sealed class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly double Seconds;
        internal double Until;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// The frame loop and the scene's objects. The program that stands in for the engine's player
    /// builds scenes through SceneManager.SceneBuilder and calls Frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly HashSet<GameObject> Kept = new HashSet<GameObject>();
        internal static readonly HashSet<GameObject> Prefabs = new HashSet<GameObject>();
        internal static readonly Stopwatch Clock = Stopwatch.StartNew();

        /// <summary>
        /// While a scene is built, components wait to be woken until its fields are all set.
        /// </summary>
        public static bool Loading { get; private set; }

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// The root objects of the scene, those kept across loads included.
        /// </summary>
        public static IReadOnlyList<GameObject> RootObjects => Roots;

        /// <summary>
        /// A template for Instantiate: never active, outside every scene.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name, false);
            Prefabs.Add(prefab);
            return prefab;
        }

        internal static bool IsPrefab(GameObject gameObject) => Prefabs.Contains(gameObject) || !Roots.Contains(gameObject);

        public static void BeginLoading() => Loading = true;

        /// <summary>
        /// Wakes every component of the scene built since BeginLoading.
        /// </summary>
        public static void EndLoading()
        {
            Loading = false;
            foreach (var root in Roots.ToList())
                root.RunAwakeIfActive();
        }

        /// <summary>
        /// A scene asked for in the last frame is loaded first, so its scripts start in this one.
        /// </summary>
        public static void Frame()
        {
            SceneManagement.SceneManager.LoadPendingScene();
            Input.BeginFrame();
            var behaviours = Roots.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(false)).ToList();
            foreach (var behaviour in behaviours)
                behaviour.StartIfNew();
            foreach (var behaviour in behaviours)
                behaviour.Frame();
            Input.EndFrame();
        }
    }
}
