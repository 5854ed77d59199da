using System.Collections;
using UnityEngine;

namespace UnityTools.Tools
{
    /// <summary>
    /// Runs coroutines for static code on one runner object, made on the first call and kept
    /// across scene loads.
    /// </summary>
    public class MonoTools : MonoBehaviour
    {
        private static MonoTools _runner;

        public static Coroutine Coroutine(IEnumerator routine)
        {
            // A runner destroyed with everything else is equal to null, so a new one is made.
            if (_runner == null)
            {
                var go = new GameObject("MonoTools", typeof(MonoTools));
                DontDestroyOnLoad(go);
                _runner = go.GetComponent<MonoTools>();
            }
            return _runner.StartCoroutine(routine);
        }
    }
}
