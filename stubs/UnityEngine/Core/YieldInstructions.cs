// Stand-in for Unity's yield instructions: YieldInstruction, Coroutine, WaitForSeconds, WaitForSecondsRealtime,
// WaitForEndOfFrame and AsyncOperation; Engine's coroutine scheduler reads them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs as a sub-coroutine).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal readonly string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal int _resumeFrame;
        internal double _until;
        internal bool _endOfFrame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            _owner = owner; _root = root; _methodName = methodName;
            _stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A scene load from LoadSceneAsync: progress stops at 0.9 until allowSceneActivation; the scene
    /// switches at the end of the frame in which it is allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
