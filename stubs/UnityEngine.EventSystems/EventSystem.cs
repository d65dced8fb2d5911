// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (no UI raycasting): current, drag threshold, and a UI raycast that finds nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		// Enabled event systems in the order they were enabled; current is the latest.
		private static readonly List<EventSystem> s_systems = new List<EventSystem>();

		[SerializeField] private int m_DragThreshold = 10;

		public static EventSystem current
		{
			get
			{
				for (int i = s_systems.Count - 1; i >= 0; --i)
				{
					if (s_systems[i])
					{
						return s_systems[i];
					}
				}
				return null;
			}
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		private void OnEnable()
		{
			s_systems.Remove(this);
			s_systems.Add(this);
		}

		private void OnDisable()
		{
			s_systems.Remove(this);
		}
	}
}
