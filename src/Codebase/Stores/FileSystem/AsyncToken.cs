/*
 * A one-shot result holder. Ready either queues a callback or, once the token is finished, runs it
 * at once. Finish settles the outcome exactly once under the lock, takes the queued list and then
 * runs those callbacks outside the lock, in the order they were added. The lock stops a callback
 * from being queued after the list has been taken, where it would never be called.
 */
using System;
using System.Collections.Generic;

namespace LansaLix.FileSystem
{
    /// <summary>
    /// The producer's side of an IAsyncToken: Succeed or Fail once, and the waiting callbacks run
    /// (callbacks added after that run at once).
    /// </summary>
    public class AsyncToken<T> : IAsyncToken<T>
    {
        private readonly object _lock = new object();
        private List<Action<IAsyncToken<T>>> _callbacks = new List<Action<IAsyncToken<T>>>();

        public bool IsReady { get; private set; }
        public bool Success { get; private set; }
        public T Value { get; private set; }
        public object Error { get; private set; }

        public AsyncToken()
        {
        }

        /// <summary>
        /// A token that has already failed with the given error.
        /// </summary>
        public AsyncToken(object error)
        {
            // The token is finished before any callback can be added, so every later Ready runs
            // its callback at once.
            Fail(error);
        }

        public IAsyncToken<T> Ready(Action<IAsyncToken<T>> callback)
        {
            if (callback == null)
            {
                return this;
            }

            lock (_lock)
            {
                if (!IsReady)
                {
                    _callbacks.Add(callback);
                    return this;
                }
            }
            callback(this);
            return this;
        }

        public void Succeed(T value)
        {
            Finish(true, value, null);
        }

        public void Fail(object error = null)
        {
            Finish(false, default(T), error);
        }

        private void Finish(bool success, T value, object error)
        {
            List<Action<IAsyncToken<T>>> callbacks;
            lock (_lock)
            {
                // A second Succeed or Fail is ignored, so the first outcome stands.
                if (IsReady)
                {
                    return;
                }
                Success = success;
                Value = value;
                Error = error;
                IsReady = true;
                callbacks = _callbacks;
                // Nulling the list marks it as taken. Ready never reaches it again because IsReady
                // is already true.
                _callbacks = null;
            }
            foreach (Action<IAsyncToken<T>> callback in callbacks)
            {
                callback(this);
            }
        }
    }
}
