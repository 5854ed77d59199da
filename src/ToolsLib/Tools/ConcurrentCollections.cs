using System.Collections.Generic;

namespace ToolsLib.Tools {
    #region ConcurrentList

    /// <summary>
    /// Class to support concurrent access to List
    /// </summary>
    internal class ConcurrentList<TValue> {
        private readonly List<TValue> _list;
        /// <summary>
        /// Every member takes this lock around one call on the list, so two calls in a row, such as
        /// Contains then Add, can interleave with other threads.
        /// </summary>
        readonly object _syncLock = new object();
        public ConcurrentList() {
            _list = new List<TValue>();
        }
        public TValue this[int index] {
            // An index outside 0 to Count-1 throws from the inner list, and the lock is still
            // released.
            get { lock (_syncLock) return _list[index]; }
            set { lock (_syncLock) _list[index] = value; }
        }
        public List<TValue> Values { get { return _list; } }
        public int Count { get { lock (_syncLock) return _list.Count; } }
        public void Add(TValue val) {
            lock (_syncLock) _list.Add(val);
        }

        public void Remove(TValue item) {
            // Removes only the first equal item; a missing item is ignored.
            lock (_syncLock) _list.Remove(item);
        }

        public void RemoveAt(int index) {
            lock (_syncLock) _list.RemoveAt(index);
        }

        public void Clear() {
            lock (_syncLock) _list.Clear();
        }
        public bool Contains(TValue item) { lock(_syncLock) return _list.Contains(item); }
    }

    #endregion

    #region ConcurrentDictionary

    /// <summary>
    /// Class to support concurrent access to Dictionary
    /// </summary>
    internal class ConcurrentDictionary<TKey, TValue> {
        private readonly Dictionary<TKey, TValue> _dict;
        /// <summary>
        /// The dictionary uses the same one-call-per-lock scheme as the list.
        /// </summary>
        readonly object _syncLock = new object();

        public ConcurrentDictionary() {
            _dict = new Dictionary<TKey, TValue>();
        }

        public TValue this[TKey key] {
            // The getter throws KeyNotFoundException for a missing key; the setter adds or
            // overwrites, while Add throws on a duplicate key.
            get { lock (_syncLock) return _dict[key]; }
            set { lock (_syncLock) _dict[key] = value; }
        }

        public void Add(TKey key, TValue val) {
            lock (_syncLock) _dict.Add(key, val);
        }

        public void Remove(TKey key) {
            // Removing a missing key does nothing.
            lock (_syncLock) _dict.Remove(key);
        }

        public void Clear() {
            lock (_syncLock) _dict.Clear();
        }

        public int Count { get { lock (_syncLock) return _dict.Count; } }
        
        /// <summary>
        /// Copies the keys under the lock into a new array, so callers can loop over it while other
        /// threads change the dictionary; three keys give a three-element array.
        /// </summary>
        public TKey[] GetKeysArray() { lock(_syncLock) { TKey[] arr = new TKey[_dict.Keys.Count]; _dict.Keys.CopyTo(arr, 0); return arr; }}
        public bool ContainsKey(TKey key) { lock(_syncLock) return _dict.ContainsKey(key); }
    }

    #endregion
}
