/*
 * Holds the handlers for one server target: a list of catch-all callbacks that receive every code,
 * plus at most one subscription per code. Call runs the catch-all list in insertion order, then
 * the handler keyed by the code, if any. Count, enumeration, Clear and the byte-keyed Remove
 * concern only the keyed subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class SWNetworkCallbacks : IEnumerable<KeyValuePair<byte, SWNetSubscribe>> {
    private readonly Dictionary<byte, SWNetSubscribe> _packets = new Dictionary<byte, SWNetSubscribe>();
    private readonly List<UnityAction<byte, byte[]>> _codeSubscribers = new List<UnityAction<byte, byte[]>>();

    public int Count {
        get {
            return _packets.Count;
        }
    }
    public SWNetSubscribe this[byte index] {
        get { return _packets[index]; }
    }

    public void Clear() {
        _packets.Clear();
    }
    public void Add(UnityAction<byte,byte[]> callback, bool replaced = false) {
        if (replaced) {
            // When replaced is true, all earlier catch-all callbacks are dropped, so this one is
            // left alone.
            _codeSubscribers.Clear();
        }
        _codeSubscribers.Add(callback);
    }
    public void Remove(UnityAction<byte, byte[]> callback) {
        _codeSubscribers.Remove(callback);
    }

    /// <summary>
    /// Привязка к возврату действия
    /// </summary>
    public void Add(byte key, SWNetSubscribe value) {
        if (_packets.ContainsKey(key)) {
            // A second subscription for the same code replaces the first rather than adding to it.
            _packets[key] = value;
        }
        else {
            _packets.Add(key, value);
        }
    }
    public void Remove(byte key) {
        if (!_packets.ContainsKey(key)) return;
        _packets.Remove(key);
    }

    public void Call(byte key, byte[] data) {
        foreach (var callback in _codeSubscribers) {
            callback(key, data);
        }
        if (!_packets.ContainsKey(key)) return;
        _packets[key].Callback(key,data);
    }

    public IEnumerator<KeyValuePair<byte, SWNetSubscribe>> GetEnumerator() {
        return _packets.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
