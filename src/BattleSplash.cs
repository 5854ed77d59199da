using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Screen shown between the menu and the battle (prefab "battlesplash"). It keeps itself across
/// the scene load it starts, and stays until Hide.
/// </summary>
public class BattleSplash : MonoBehaviour {

    /// <summary>
    /// Set by Load when it has an onLoaded callback: lets the loaded scene in.
    /// </summary>
    public UnityAction OnContinueLoad;

    /// <summary>
    /// Shows the splash and loads the scene. Without onLoaded the scene comes in as soon as it is
    /// loaded; with it, the scene is held back, onLoaded runs and the scene comes in only on
    /// OnContinueLoad (so an interstitial can be shown first).
    /// </summary>
    public void Load(int sceneIndex, UnityAction onLoaded) {
        gameObject.SetActive(true);
        DontDestroyOnLoad(gameObject);
        StartCoroutine(LoadScene(sceneIndex, onLoaded));
    }

    /// <summary>
    /// Hides the splash; with destroy it is removed too, so the next Load makes a new one.
    /// </summary>
    public void Hide(bool destroy) {
        gameObject.SetActive(false);
        if (destroy)
            Destroy(gameObject);
    }

    private IEnumerator LoadScene(int sceneIndex, UnityAction onLoaded) {
        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneIndex);
        if (onLoaded == null) yield break;
        // With activation held, progress stops at 0.9 (as in SWLoadManager.Load).
        ao.allowSceneActivation = false;
        while (ao.progress < 0.9f) {
            yield return null;
        }
        OnContinueLoad = delegate { ao.allowSceneActivation = true; };
        onLoaded();
    }
}
