/*
 * Base contract that LoadManager drives: Show and Hide report completion through their callback,
 * AddValue adds to the progress, and SetValue sets it outright.
 */
using UnityEngine;
using UnityEngine.Events;


namespace ToolsLib.Loader
{
 
    public abstract class LoadIndicator : MonoBehaviour
    {
        public abstract bool Showed { get; }

        public abstract void ResetValue();

        public abstract void ShowMessage(string msg);

        public abstract void Hide( UnityAction callback);

        public abstract void Show(UnityAction callback);

        public abstract void AddValue(float val);

        public abstract void SetValue(float val);
       
    }

}
