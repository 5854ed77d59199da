namespace UnityEngine.UI.Extensions {
	/// <summary>
	/// The layout group stacks and resizes the elements; the toggle group controls which elements
	/// are open together.
	/// </summary>
	[RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
	[AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
	public class Accordion : MonoBehaviour {
		/// <summary>
		/// Instant switches panels at once; Tween animates over transitionDuration.
		/// </summary>
		public enum Transition {
			Instant,
			Tween
		}

		[SerializeField] private Transition m_Transition;

		[SerializeField] private float m_TransitionDuration = 0.3f;

		/// <summary> Transition mode for the Accordion Element. </summary>
		public Accordion.Transition transition { get { return m_Transition; } set { m_Transition = value; } }

		/// <summary> Duration for the Tween mode, in seconds. </summary>
		public float transitionDuration       { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
	}
}
