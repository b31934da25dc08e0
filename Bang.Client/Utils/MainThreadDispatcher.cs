/*
 * Lets code on other threads queue actions to run on Unity's main thread, where scene and object
 * calls must be made. Schedule only enqueues; Update runs the actions in the order they were
 * queued, one per frame.
 */
using System.Collections.Concurrent;
using UnityEngine;

namespace Bang.Client.Utils
{
    internal class MainThreadDispatcher : MonoBehaviour
    {
        public static MainThreadDispatcher? Singleton { get; private set; }

        /// <summary>
        /// A concurrent queue, so Schedule can be called from any thread without extra locking.
        /// </summary>
        private readonly ConcurrentQueue<System.Action> _queue = new ();
        private readonly object _lock = new();
        
        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }

            Singleton = this;
            // The whole GameObject survives scene loads, so queued actions still run after a scene
            // switch.
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        public void Schedule(System.Action action)
        {
            _queue.Enqueue(action);
        }

        private void Update()
        {
            // At most one action runs per frame, so a burst of N scheduled actions takes N frames
            // to drain.
            if (_queue.TryDequeue(out var action))
            {
                action();
            }
        }
    }
}
