/*
 * Progress indicator that fills or stretches an Image without animation: Show and Hide set the
 * Showed flag and call back at once, and Hide also resets the bar to empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ToolsLib.Loader
{
    public class ImageBar : LoadIndicator
    {

        bool _showed;
        private float _fullValue;

        public override bool Showed{get { return _showed; }}

        public Image ProgressBar;


        public override void ResetValue()
        {
            SetValue(0);
            _fullValue = 0;
        }

        public override void Hide( UnityAction callback)
        {
            ResetValue();
            _showed = false;
            if (callback != null)
                callback();
        }

        public override void ShowMessage(string msg)
        {
        }

        public override void Show(UnityAction callback)
        {
            _showed = true;
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Accumulates into _fullValue, clamped to 0..1; a Filled image uses fillAmount, and any
        /// other image type is scaled along x.
        /// </summary>
        public override void AddValue(float val)
        {
            _fullValue = Mathf.Clamp(_fullValue + val, 0, 1);
            if (ProgressBar.type == Image.Type.Filled)
                ProgressBar.fillAmount = _fullValue;
            else
                ProgressBar.transform.localScale = new Vector3(_fullValue, 1, 1);
        }

        /// <summary>
        /// Sets the display without clamping and without touching _fullValue, so a later AddValue
        /// continues from the accumulated total.
        /// </summary>
        public override void SetValue(float val)
        {
            if (ProgressBar.type == Image.Type.Filled)
                ProgressBar.fillAmount = val;
            else
                ProgressBar.transform.localScale = new Vector3(val, 1, 1);
        }




       

    }
}
