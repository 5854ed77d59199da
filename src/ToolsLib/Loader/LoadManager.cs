/*
 * Runs a full-screen fade and a progress indicator around scene loads, using static state set by
 * the first LoadManager to wake. LoadLevel fades in, shows the bar, loads the scene asynchronously
 * while feeding the bar, then activates the scene. The onLoad callback then runs from the
 * sceneLoaded event. Show and Hide fade the CanvasGroup by Value per frame and cancel each other's
 * fade. Modules are GameObjects registered by id that can be toggled, replaced or destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace ToolsLib.Loader
{

    public class LoadManager : MonoBehaviour
    {
        /// <summary>
        /// Static copies of the first instance's fields; every static method needs that Awake to
        /// have run.
        /// </summary>
        private static LoadManager _instance;
        private static GameObject _gameObject;
        private static LoadIndicator _bar;

        private static Dictionary<int, GameObject> _modules = new Dictionary<int, GameObject>();

        private static CanvasGroup _fadeGroup;

        /// <summary>
        /// Fade level shared by FideIn and FideOut, so a reversed fade continues from where the
        /// other stopped.
        /// </summary>
        private static float _opacity;
        private static float _wait;
        private static float _value;
        private static UnityAction _callback;
        private static Coroutine _fideIn;
        private static Coroutine _fideOut;

        public static bool Inited { get; private set; }

        public CanvasGroup FadeGroup;
        public LoadIndicator Bar;
        public float Wait = 0.01f;
        public float Value = 0.01f;
        public GameObject[] Modules;

        void Awake()
        {
            // Only the first instance registers; later ones leave the statics untouched.
            if (_instance != null)
                return;
            
            _instance = this;
            _gameObject = gameObject;
            _bar = Bar;
            _fadeGroup = FadeGroup;
            _wait = Wait;
            _value = Value;
            _bar.ResetValue();
            for (int i = 0; i < Modules.Length; i++)
                AddModule(i,Modules[i]);
            // Only an instance that wakes in build index 0 hooks sceneLoaded and sets Inited, so
            // LoadLevel's onLoad fires only in that case.
            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                SceneManager.sceneLoaded += OnLevelLoaded;
                Inited = true;
            }

        }

        public static void ShowModules(params int[] args)
        {
            foreach (var id in args)
            {
                // An id that was never added throws KeyNotFoundException.
                _modules[id].SetActive(true);
            }
        }

        public static void HideModules(params int[] args)
        {
            foreach (var id in args)
            {
                _modules[id].SetActive(false);
            }
        }

        public static void AddModule(int id, GameObject mod)
        {
            if (!_modules.ContainsKey(id))
                _modules.Add(id, mod);
            else
            {
                // The old object is destroyed and removed, then the indexer adds the new one under
                // the same id.
                RemoveModule(id);
                _modules[id] = mod;
            }
        }

        public static void RemoveModule(int id)
        {
            if (!_modules.ContainsKey(id))
                return;
            var module = _modules[id];
            _modules.Remove(id);
            Destroy(module);
        }

        public static void AddProgress(float val) { _bar.AddValue(val); }

        public static void SetText(string msg) { _bar.ShowMessage(msg); }

    
        /// <summary>
        /// The scene starts loading only after the fade-in and the bar's Show complete; the screen
        /// stays faded in until Hide is called.
        /// </summary>
        public static void LoadLevel(int lvl, bool hideBarOnLoad, UnityAction onLoad = null)
        {
            _callback = onLoad;
            Show(() => { _instance.StartCoroutine(Load(lvl, hideBarOnLoad)); }, true);
        }

   

        /// <summary>
        /// FideIn invokes callback without a null check, so one must be given; the object is
        /// activated first because coroutines cannot start on an inactive GameObject.
        /// </summary>
        public static void Show(UnityAction callback, bool showBar = true, float delay = 0f)
        {

            
            _gameObject.SetActive(true);
            if (_fideOut != null) _instance.StopCoroutine(_fideOut);
            _fideIn = _instance.StartCoroutine(FideIn(callback, delay, showBar));
        }

        public static void Hide( UnityAction callback=null)
        {
            _gameObject.SetActive(true);
            if (_fideIn != null) _instance.StopCoroutine(_fideIn);
            _fideOut = _instance.StartCoroutine(FideOut(callback));
        }



        static IEnumerator Load(int level, bool barAutoHide)
        {

            yield return new WaitForSeconds(0.01f);
            var ao = SceneManager.LoadSceneAsync(level);
            // With activation off, the load pauses at progress 0.9 until allowSceneActivation is
            // set, which lets the bar finish first.
            ao.allowSceneActivation = false;
            // When ao.progress reaches 0.5, progress steps from 0.1 to 0.5 and the bar gains about
            // 0.05+0.1+0.15+0.2+0.25, which is 0.75.
            var progress = 0f;
            while (ao.progress < 0.9f)
            {
                while (progress < ao.progress)
                {
                    // Each step adds progress*0.5, a growing amount, so the bar rises faster than the
                    // load; AddValue clamps the total at 1.
                    progress += 0.1f;
                    _bar.AddValue(progress * 0.5f);
                    yield return null;
                }
                yield return null;
            }

            // Shows a full bar once loading reaches 0.9.
            _bar.SetValue(1f);
            yield return new WaitForEndOfFrame();

            if (barAutoHide)
            {
                // With auto hide, the scene activates only after the bar's Hide completes.
                _bar.Hide(() =>
                {
                    ao.allowSceneActivation = true;
                });

            }
            else
            {

            ao.allowSceneActivation = true;
            }
        }

      

        static void OnLevelLoaded(Scene scene, LoadSceneMode mode)
        {
            // Cleared before invoking, so a LoadLevel started from the callback keeps its own
            // onLoad.
            var callback = _callback;
            _callback = null;
            if (callback != null)
                callback();
          
        }

        static IEnumerator FideIn(UnityAction callback, float delay, bool showBar)
        {
            yield return new WaitForSeconds(delay);
            // With Value 0.01 the fade takes about 100 frames, and the last step can take _opacity
            // past 1.
            while (_opacity < 1)
            {
                yield return null;
                _opacity += _value;
                _fadeGroup.alpha = _opacity;
            }
            yield return new WaitForSeconds(0.1f);
            // If the bar is already up or not wanted, the callback runs right away; otherwise the
            // bar restarts from zero and the callback runs when its Show completes.
            if (_bar.Showed || !showBar)
            {
                callback();

            }
            else
            {
                _bar.ResetValue();
                _bar.Show(callback);
            }
        }

        static IEnumerator FideOut(UnityAction callback)
        {
            yield return new WaitForSeconds(0.1f);
            while (_opacity > 0)
            {
                yield return null;
                _opacity -= _value;
                _fadeGroup.alpha = _opacity;
            }
            yield return new WaitForEndOfFrame();
            _gameObject.SetActive(false);
            // Stops every coroutine on this object, including any fade or load still running; the
            // callback runs after, so a Show or LoadLevel it starts keeps going.
            _instance.StopAllCoroutines();
            if (callback != null)
                callback();
        }

    }
}
