/*
 * Progress indicator that slides its Root panel vertically and shows a percent label. Show and
 * Hide each stop any running slide and start a new one, frame by frame. Showed changes and the
 * stored callback fires only when the slide ends. AddValue keeps the value in _fullValue, while
 * SetValue only changes what is displayed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ToolsLib.Loader
{
    public class LoadBar : LoadIndicator
    {

        public Image ProgressBar;
        public Text ProgressText;
        public RectTransform Root;


        private bool _showed;

        public override bool Showed {get { return _showed; }}

        /// <summary>
        /// One pending callback per bar; a new Show or Hide stops the slide still running and
        /// replaces it.
        /// </summary>
        private UnityAction _callback;

        private float _fullValue;

        public override void ResetValue()
        {
            // y -180 is the hidden position that ShowBar starts from.
            Root.anchoredPosition = new Vector2(0, -180f);
            SetValue(0);
            _fullValue = 0;
        }

        public override void ShowMessage(string msg)
        {
            ProgressText.text = msg;
        }

        public override void Hide(UnityAction callback)
        {
            _callback = callback;
            StopAllCoroutines();
            StartCoroutine(HideBar());
        }

        IEnumerator HideBar()
        {
            // Moves 7 units per frame from 10 down to -179, in 28 steps, starting at 10 whatever
            // the current position.
            for (int i = 10; i > -181; i -= 7)
            {
                Root.anchoredPosition = new Vector2(0, i);
                yield return new WaitForEndOfFrame();
            }
            _showed = false;
            if (_callback != null)
                _callback();
            _callback = null;
        }

        public override void Show(UnityAction callback)
        {
            _callback = callback;
            StopAllCoroutines();
            // Restarting at -180 makes a Show that interrupts a Hide slide in from the bottom.
            Root.anchoredPosition = new Vector2(0, -180f);
            StartCoroutine(ShowBar());
        }

        IEnumerator ShowBar()
        {
            // Steps through -180, -173 and so on up to 9: 28 frames, each waiting for the end of
            // the frame.
            for (int i = -180; i < 10; i += 7)
            {

                Root.anchoredPosition = new Vector2(0, i);
                yield return new WaitForEndOfFrame();
            }
            _showed = true;
            if (_callback != null)
                _callback();
            _callback = null;
        }

        public override void AddValue(float val)
        {
            _fullValue = Mathf.Clamp(_fullValue + val, 0, 1);
            if (ProgressBar.type == Image.Type.Filled)
                ProgressBar.fillAmount = _fullValue;
            else
                ProgressBar.transform.localScale = new Vector3(_fullValue, 1, 1);
            // Floors the percent: 0.456 shows "45 %".
            ProgressText.text = Mathf.FloorToInt(_fullValue * 100) + " %";
        }

        public override void SetValue(float val)
        {
            if (ProgressBar.type == Image.Type.Filled)
                ProgressBar.fillAmount = val;
            else
                ProgressBar.transform.localScale = new Vector3(val, 1, 1);
            ProgressText.text = Mathf.FloorToInt(val * 100) + " %";
        }

     
    }
}
