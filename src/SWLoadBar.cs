/*
 * Drives a loading bar that slides its Root panel vertically in and out of view over several
 * frames. Progress shows as an image fill or a horizontal scale, with an optional percentage
 * label. Show and Hide start coroutines that move the panel, then run the given callback once the
 * movement ends. AddValue accumulates clamped progress, while SetValue overwrites the display
 * directly.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Стандартный прогресс-бар из двух спрайтов + мелкие возможности для аниимарии</summary>
public class SWLoadBar : SWLoadIndicator {
    public Image ProgressBar;
    public Text ProgressText;
    public RectTransform Root;
    private bool _showed;
    /// <summary>
    /// Static, so it is shared by every bar instance. A Show or Hide started before the previous
    /// movement ends replaces the pending callback.
    /// </summary>
    private static UnityAction _callback;
    private float _fullValue;


    public override bool Showed {
        get {
            return _showed;
        }
    }

    public override void ResetValue() {
        Root.anchoredPosition = new Vector2(0f, -180);
        SetValue(0);
        _fullValue = 0;
    }
    public override void ShowMessage(string msg) {
        if (ProgressText == null) return;
        ProgressText.text = msg;
    }

    public override void Hide(UnityAction callback) {
        _callback = callback;
        StartCoroutine(HideBar());
    }
    private IEnumerator HideBar() {
        // Steps from 10 down by 7, so the panel moves over 28 frames and stops at -179.
        for (int i = 10; i >-181; i -= 7) {
            Root.anchoredPosition = new Vector2(0, i);
            yield return new WaitForEndOfFrame();
        }
        _showed = false;
        if (_callback != null) {
            _callback();
        }
        _callback = null;
    }
    public override void Show(UnityAction callback) {
        _callback = callback;
        Root.anchoredPosition = new Vector2(0f, -180);
        StartCoroutine(ShowBar());
    }
    private IEnumerator ShowBar() {
        // Steps from -180 up by 7, taking 28 frames and ending at 9. Showed becomes true only
        // after the last step.
        for (int i = -180; i <10; i +=7) {
            Root.anchoredPosition = new Vector2(0,i);
            yield return new WaitForEndOfFrame();
        }
        _showed = true;
        if (_callback != null) {
            _callback();
        }
        _callback = null;
    }

    public override void AddValue(float val) {
        // The running sum is clamped to 0..1. For example, 0.4 plus 0.35 gives 0.75, and the label
        // reads "75 %". SetValue leaves this sum untouched, so later additions continue from the
        // last accumulated value.
        _fullValue = Mathf.Clamp(_fullValue + val, 0, 1);
        if (ProgressBar.type == Image.Type.Filled){
            ProgressBar.fillAmount = _fullValue;
        }else{
            ProgressBar.transform.localScale = new Vector3(_fullValue, 1, 1);
        }
        if (ProgressText == null) return;
        ProgressText.text = Mathf.FloorToInt((_fullValue*100)).ToString() +" %";
    }
    public override void SetValue(float val) {
        if (ProgressBar.type == Image.Type.Filled) {
            ProgressBar.fillAmount = val;
        }else {
            ProgressBar.transform.localScale = new Vector3(val, 1, 1);
        }
        if (ProgressText == null) return;
        ProgressText.text = Mathf.FloorToInt((val*100)).ToString() + " %";
    }




}
