/*
 * Fades a TextMesh label in, holds it, then fades it out and either destroys it or deactivates it.
 * Update calls whichever stage _callback points to, and each stage switches it to the next one.
 */
using System;
using UnityEngine;

public class HudText : MonoBehaviour
{
    public float Duration;
    public float Speed;
    public TextMesh Text;
    public Color TargetColor;
    float _alpha;
    bool DestroyWhenFinish;
    Action<float> _callback;

    public void Init(string text, float time, bool destroy)
    {
        DestroyWhenFinish = destroy;
        // The hold time is the given time minus Speed × 0.1; a time of 2 with Speed 5 gives 1.5
        // seconds.
        Duration = time - Speed * 0.1f;
        TargetColor.a = 0;
        Text.text = text;
        Text.color = TargetColor;
        _callback = FadeIn;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_callback == null)
            return;
        _callback(Time.deltaTime);
    }

    void FadeIn(float dt)
    {
        TargetColor.a = _alpha;
        Text.color = TargetColor;

        // Alpha rises by dt × Speed each frame until it reaches 1, and only then does the hold
        // stage begin.
        if (_alpha < 1)
            _alpha += dt * Speed;
        else
            _callback = WaitShow;
    }

    void WaitShow(float dt)
    {
        if (Duration > 0)
            Duration -= dt;
        else
            _callback = FadeOut;
    }

    void FadeOut(float dt)
    {
        TargetColor.a = _alpha;
        Text.color = TargetColor;

        // When alpha reaches 0 or below, the callback is cleared, so Update stops doing work.
        if (_alpha > 0)
            _alpha -= dt * Speed;
        else
        {
            _callback = null;
            if (DestroyWhenFinish)
                Destroy(gameObject);
            else
                gameObject.SetActive(false);
        }
    }
}
