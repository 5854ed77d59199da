using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One-shot sprite animation (bullet hits). After the last frame it switches itself off and
/// hands itself back through onDone, so BattleController can reuse it.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimBack : MonoBehaviour {
    public float FrameTime = 0.05f;

    public void Animate(Sprite[] frames, UnityAction<SpriteAnimBack> onDone) {
        gameObject.SetActive(true);
        StartCoroutine(Play(frames, onDone));
    }

    private IEnumerator Play(Sprite[] frames, UnityAction<SpriteAnimBack> onDone) {
        var sr = GetComponent<SpriteRenderer>();
        foreach (var frame in frames) {
            sr.sprite = frame;
            yield return new WaitForSeconds(FrameTime);
        }
        gameObject.SetActive(false);
        if (onDone != null) onDone(this);
    }
}
