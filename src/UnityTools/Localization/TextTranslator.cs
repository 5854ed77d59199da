using UnityEngine;
using UnityEngine.UI;

namespace UnityTools.Localization
{
    /// <summary>
    /// Shows the translation of Key on the Text of its object, when it starts and again on each
    /// UpdateText (OptionsWindow calls it after a language change).
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextTranslator : MonoBehaviour
    {
        public string Key;

        void Start()
        {
            UpdateText();
        }

        public void UpdateText()
        {
            GetComponent<Text>().text = LanguageManager.Get(Key);
        }
    }
}
