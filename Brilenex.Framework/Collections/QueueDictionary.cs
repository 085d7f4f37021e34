using System.Collections.Generic;

namespace Brilenex.Framework.Collections
{
    /// <summary>
    /// A first-in first-out queue whose entries can also be found and taken out by key; one entry per key.
    /// All members are thread-safe.
    /// </summary>
    public class QueueDictionary<TKey, TValue>
    {
        private readonly object _sync = new object();
        private readonly LinkedList<KeyValuePair<TKey, TValue>> _order = new LinkedList<KeyValuePair<TKey, TValue>>();
        private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _nodes =
            new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();

        /// <summary>
        /// True when an entry with <paramref name="key"/> is waiting.
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            lock (_sync)
            {
                return _nodes.ContainsKey(key);
            }
        }

        /// <summary>
        /// Adds an entry at the end; an entry already held under <paramref name="key"/> is replaced and moves to the end.
        /// </summary>
        public void Enqueue(TKey key, TValue value)
        {
            lock (_sync)
            {
                RemoveNode(key);
                _nodes[key] = _order.AddLast(new KeyValuePair<TKey, TValue>(key, value));
            }
        }

        /// <summary>
        /// Takes out the oldest entry and returns its value; default (null) when empty.
        /// </summary>
        public TValue Dequeue()
        {
            lock (_sync)
            {
                var first = _order.First;
                if (first == null)
                {
                    return default(TValue);
                }

                _order.RemoveFirst();
                _nodes.Remove(first.Value.Key);
                return first.Value.Value;
            }
        }

        /// <summary>
        /// Takes out the entry held under <paramref name="key"/> and returns its value; default (null) when missing.
        /// </summary>
        public TValue Dequeue(TKey key)
        {
            lock (_sync)
            {
                var node = RemoveNode(key);
                return node == null ? default(TValue) : node.Value.Value;
            }
        }

        /// <summary>
        /// True when at least one entry is waiting.
        /// </summary>
        public bool IsAny()
        {
            lock (_sync)
            {
                return _order.Count > 0;
            }
        }

        /// <summary>
        /// The number of waiting entries.
        /// </summary>
        public int Count()
        {
            lock (_sync)
            {
                return _order.Count;
            }
        }

        private LinkedListNode<KeyValuePair<TKey, TValue>> RemoveNode(TKey key)
        {
            if (!_nodes.TryGetValue(key, out var node))
            {
                return null;
            }

            _nodes.Remove(key);
            _order.Remove(node);
            return node;
        }
    }
}
