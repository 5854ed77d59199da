/*
 * Shows one text tooltip at a given position plus a fixed offset and hides it again on request.
 * Awake stores this component as the shared instance, finds a child Text if none is assigned, and
 * starts the tooltip hidden. Instance returns that stored component and falls back to a scene
 * search when none is stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Bound Tooltip/Tooltip Item")]
    public class BoundTooltipItem : MonoBehaviour
    {
         
        #region public fields
        public Text TooltipText;
        public Vector3 ToolTipOffset;

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        #endregion

        #region private fields
        private static BoundTooltipItem instance;

        #endregion

        #region public methods

        void Awake()
        {
            instance = this;
            if (!TooltipText) TooltipText = GetComponentInChildren<Text>();
            HideTooltip();
        }

        public void ShowTooltip(string text, Vector3 pos)
        {
            // The label is reassigned only when the text differs.
            if (TooltipText.text != text) TooltipText.text = text;
            transform.position = pos+ToolTipOffset;
            gameObject.SetActive(true);
        }

        public void HideTooltip()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region getter / setter

        public static BoundTooltipItem Instance {
            get { 
                // The scene search runs only when no instance is stored yet.
                if (instance == null)
                    instance = FindObjectOfType<BoundTooltipItem>();
                        
                return instance;
            }
        }

        #endregion

    }
}
