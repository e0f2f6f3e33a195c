using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// The vertical layout stacks the items, the size fitter resizes the group to them, and the
	/// toggle group links the items' toggles.
	/// </summary>
	[AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
	[RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
	public class Accordion : MonoBehaviour
	{
		public enum Transition
		{
			Instant,
			Tween
		}

		[SerializeField] private Transition m_Transition;
		/// <summary>
		/// Measured in seconds.
		/// </summary>
		[SerializeField] private float m_TransitionDuration = 0.3f;

		/// <summary>
		/// Gets or sets a value indicating whether the element should transition instantly or should tween.
		/// </summary>
		/// <value>The transition.</value>
		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		/// <summary>
		/// Gets or sets the duration of time the animation will run of Tween is used.
		/// </summary>
		/// <value>The duration of the transition.</value>
		public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
	}
}
