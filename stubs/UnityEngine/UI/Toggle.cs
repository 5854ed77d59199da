// Stand-in for Unity's UnityEngine.UI.Toggle and ToggleGroup: a toggle holds whether it is on.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;

        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
    }

    public class ToggleGroup : UIBehaviour
    {
    }
}
