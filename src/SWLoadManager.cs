/*
 * Coordinates scene transitions through static members backed by the first instance to wake. It
 * fades a CanvasGroup in, slides an indicator into view, loads a scene asynchronously while
 * feeding the indicator, and fades out on request. LoadLevel chains Show, which runs FideIn, into
 * the Load coroutine. The onLoad callback waits in a static field until sceneLoaded fires. Module
 * objects are kept in a static dictionary by integer id and toggled in groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Контроллер загрузки тяжелых сцен. Позволяет более быстро и плавно показывать переходы между уровнями 
/// (Прячет и показывает лаги )
/// </summary>
public class SWLoadManager : MonoBehaviour {

    private static SWLoadManager _instance;
    private static Dictionary<int, GameObject> _modules = new Dictionary<int, GameObject>();
    private static GameObject _gameObject;
    private static SWLoadIndicator _bar;
    private static CanvasGroup _fadeGroup;
    /// <summary>
    /// Fade level shared by FideIn and FideOut, so each fade resumes from wherever the previous one
    /// stopped.
    /// </summary>
    private static float _opacity;
    private static float _wait;
    private static float _value;
    private static UnityAction _callback;
    private static Coroutine _fideOut;

    public CanvasGroup FadeGroup;
    public SWLoadIndicator Bar;
    public float Wait = 0.01f;
    public float Value = 0.01f;
    public GameObject[] Modules;

    public static bool Inited {
        get; private set;
    }
    void Awake() {
        // Only the first instance fills the static fields; later instances return here and
        // register nothing.
        if (_instance != null) return;
        _instance = this;
        _gameObject = gameObject;
        _bar = Bar;
        _fadeGroup = FadeGroup;
        _wait = Wait;
        _value = Value;

        _bar.ResetValue();

        for (int i = 0; i < Modules.Length; i++) {
            AddModule(i, Modules[i]);
        }
        // The sceneLoaded handler is attached, and Inited set, only when the first instance wakes
        // in build index 0. Otherwise this class does not invoke the onLoad callbacks given to
        // LoadLevel.
        if (SceneManager.GetActiveScene().buildIndex != 0) return;

        SceneManager.sceneLoaded += OnLevelLoaded;
        Inited = true;
    }
    public static void ShowModules(params int[] args) {
        foreach (int i in args) {
            _modules[i].SetActive(true);
        }
        
    }
    public static void HideModules(params int[] args) {
        foreach (int i in args) {
            _modules[i].SetActive(false);
        }
    }

    public static void AddModule(int id,GameObject mod) {
        if (!_modules.ContainsKey(id)) {
            _modules.Add(id, mod);
        }
        else
        {
            // Destroys the GameObject previously stored under this id before the new one takes its
            // place.
            RemoveModule(id);
            _modules[id] = mod;
        }
    }
    public static void RemoveModule(int id) {
        if (!_modules.ContainsKey(id)) return;
        var module = _modules[id];
        _modules.Remove(id);
        Destroy(module);
    }

    /// <summary>Добавить прогресса прогресс-бару</summary>
    public static void AddProgress(float val) {
        _bar.AddValue(val);
    }
    /// <summary>Добавить текстовую информацию</summary>
    public static void SetText(string msg) {
        _bar.ShowMessage(msg);
    }
    /// <summary>Загрузить сцену и показать прогресс-бар</summary>
    /// <param name="lvl">Номер уровня в настройках сборки</param>
    /// <param name="hideBarOnLoad">Автоматически скрыть бар после загрузки?</param>
    /// <param name="onLoad">Событие загрузки (У каждой загружаемой сцены должен быть такой метод</param>
    public static void LoadLevel(int lvl, bool hideBarOnLoad, UnityAction onLoad = null) {
        _callback = onLoad;
        Show(delegate {
            _instance.StartCoroutine(Load(lvl, hideBarOnLoad)); 
        }, true);
    }
    /// <summary>Проявить экран, и после отобразить бар</summary>
    /// <param name="callback">Вызвать после отображения бара</param>
    /// <param name="showBar">Показать бар?</param>
    /// <param name="delay">Задержка перед проявлением экрана</param>
    public static void Show(UnityAction callback, bool showBar = true, float delay = 0) {
        _gameObject.SetActive(true);
        // Stops a pending fade-out so it cannot deactivate the object after this fade-in begins.
        if (_fideOut != null) _instance.StopCoroutine(_fideOut);
        _instance.StartCoroutine(FideIn(callback, delay, showBar));
    }
    /// <summary>Скрыть бар</summary>
    /// <param name="callback">Вызвать после скрытия</param>
    public static void Hide(UnityAction callback = null) {
        // Reactivated first because Unity cannot start a coroutine on an inactive GameObject.
        _gameObject.SetActive(true);
        _fideOut = _instance.StartCoroutine(FideOut(callback));
    }
    private static IEnumerator Load(int level, bool barAutoHide) {
        yield return new WaitForSeconds(0.01f);
        AsyncOperation ao = SceneManager.LoadSceneAsync(level);
        // While activation is held back, Unity reports progress only up to 0.9, which is why the
        // loop waits for 0.9 rather than 1.
        ao.allowSceneActivation = false;
        float fakeLoader = 0;
        while (ao.progress < 0.9f) {
            while (fakeLoader < ao.progress) {
                fakeLoader += 0.1f;
                // Adds half of the running fakeLoader each step, so the increments grow 0.05, 0.1,
                // 0.15 and so on. With SWLoadBar the sum passes 1 and is clamped around the sixth
                // step.
                _bar.AddValue(fakeLoader * 0.5f);
                yield return null;
            }
            yield return null;
        }
        _bar.SetValue(1);

        yield return new WaitForEndOfFrame();
        if (barAutoHide) {
            // The new scene activates only once the bar's hide animation has finished.
            _bar.Hide(delegate { ao.allowSceneActivation = true; });
        }else {
            ao.allowSceneActivation = true;
        }
        
    }

    private static void OnLevelLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        // Cleared so the callback runs for one scene load only.
        if (_callback != null) { _callback(); }
        _callback = null;
    }

    private static IEnumerator FideIn(UnityAction callback, float delay, bool showBar) {
        yield return new WaitForSeconds(delay);
        // With the default step of 0.01 per frame this takes about 100 frames.
        while (_opacity < 1) {
            yield return null;
            _opacity += _value;
            _fadeGroup.alpha = _opacity;
        }
        yield return new WaitForSeconds(0.1f);

        // If the bar is already visible or not wanted, the callback runs right after the fade.
        // Otherwise the bar is reset and slid in, and the callback runs when that slide ends.
        if (_bar.Showed || !showBar) {
            callback();
        }else {
            _bar.ResetValue();
            _bar.Show(callback);
        }
    }
    private static IEnumerator FideOut(UnityAction callback) {
        yield return new WaitForSeconds(0.1f);
        while (_opacity > 0)
        {
            yield return null;
            _opacity -= _value;
            _fadeGroup.alpha = _opacity;
        }
        yield return new WaitForEndOfFrame();
        _gameObject.SetActive(false);
        // Stops any fade or load coroutine still running on this object; the callback runs after,
        // so a Show or LoadLevel started inside it keeps going.
        _instance.StopAllCoroutines();
        if (callback != null) callback();
    }
}
