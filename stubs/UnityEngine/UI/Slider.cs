// Stand-in for Unity's UnityEngine.UI.Slider: holds its value.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        public float value { get { return m_Value; } set { m_Value = value; } }
    }
}
