// Stand-in for Unity's Input: answers from what the Host or a test feeds in (SetKey, SetAxis, SetMousePosition).
// A key pressed reads as down for exactly one frame, released as up for one frame; a press and release fed
// between the same two frames are spread over two frames so both are seen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> _events = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        // ---- feeding (stand-in only) ----
        public static void SetKey(KeyCode key, bool held) { _events.Add(new KeyValuePair<KeyCode, bool>(key, held)); }
        public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        internal static void NextFrame()
        {
            _down.Clear(); _up.Clear();
            int i = 0;
            for (; i < _events.Count; i++)
            {
                var e = _events[i];
                if (_down.Contains(e.Key) || _up.Contains(e.Key)) break;   // second change of a key: next frame
                if (e.Value && _held.Add(e.Key)) _down.Add(e.Key);
                else if (!e.Value && _held.Remove(e.Key)) _up.Add(e.Key);
            }
            _events.RemoveRange(0, i);
        }

        internal static void Reset()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _events.Clear(); _axes.Clear();
            mousePosition = Vector3.zero;
        }

        // ---- reading ----
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetKey(int key) { return GetKey((KeyCode)key); }
        public static bool GetKeyDown(int key) { return GetKeyDown((KeyCode)key); }
        public static bool GetKeyUp(int key) { return GetKeyUp((KeyCode)key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }

        static KeyCode Parse(string name)
        {
            KeyCode k;
            return Enum.TryParse(name.Replace(" ", ""), true, out k) ? k : KeyCode.None;
        }

        public static float GetAxis(string axisName)
        {
            float v;
            return _axes.TryGetValue(axisName, out v) ? v : 0f;
        }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
    }
}
