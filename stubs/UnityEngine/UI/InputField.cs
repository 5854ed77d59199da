// Stand-in for Unity's UnityEngine.UI.InputField: holds the typed text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        /// <summary>Unity focuses the field for typing; the stand-in has no focus.</summary>
        public void ActivateInputField() { }
    }
}
