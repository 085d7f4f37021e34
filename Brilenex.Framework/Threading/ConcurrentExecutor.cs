using System;
using System.Collections.Concurrent;

namespace Brilenex.Threading
{
    /// <summary>
    /// Runs actions so that two with the same key (e.g. a file path, compared ignoring case) never run at the
    /// same time; actions with different keys run freely.
    /// </summary>
    public sealed class ConcurrentExecutor
    {
        private readonly ConcurrentDictionary<string, object> _locks =
            new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs <paramref name="action"/> once no other action with <paramref name="key"/> is running.
        /// </summary>
        public void Execute(string key, Action action)
        {
            lock (GetLock(key))
            {
                action();
            }
        }

        /// <summary>
        /// Runs <paramref name="func"/> once no other action with <paramref name="key"/> is running, and returns its result.
        /// </summary>
        public T Execute<T>(string key, Func<T> func)
        {
            lock (GetLock(key))
            {
                return func();
            }
        }

        private object GetLock(string key)
        {
            return _locks.GetOrAdd(key ?? string.Empty, _ => new object());
        }
    }
}
